/*
  用户组模块的数据：ADM 下的几个组与成员、组对组的管理关系、分管角色组菜单、分类权限的分类与选项
*/

INSERT INTO EA_UserGroup (GroupCode, GroupName, ParentCode, GroupMemo, GroupType, IsInherit, IsLastLevel, UserID, sort)
VALUES ('ADMMGR', N'部门经理', 'ADM', N'各部门负责人', 0, 0, 1, 0, 3)
INSERT INTO EA_UserGroup (GroupCode, GroupName, ParentCode, GroupMemo, GroupType, IsInherit, IsLastLevel, UserID, sort)
VALUES ('ADMFIN', N'财务组', 'ADM', N'财务人员', 0, 0, 0, 0, 4)
INSERT INTO EA_UserGroup (GroupCode, GroupName, ParentCode, GroupMemo, GroupType, IsInherit, IsLastLevel, UserID, sort)
VALUES ('ADMFINACC', N'会计', 'ADMFIN', N'会计', 0, 0, 1, 0, 5)
GO

INSERT INTO EA_UserGroupUser (GroupCode, UserID, IsInherit) VALUES ('ADMMGR', 100001, 1)
INSERT INTO EA_UserGroupUser (GroupCode, UserID, IsInherit) VALUES ('ADMFIN', 100001, 1)
GO

-- 部门经理组的成员可管理财务组及其下级组（管理类型 0 = 所有）
INSERT INTO EA_GroupGroupAdmin (GroupCode, BeAdminGroupCode, AdminType, IsContainsBranch) VALUES ('ADMMGR', 'ADMFIN', 0, 1)
GO

INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFSYSGPT', 'EAFSYS', N'分管角色组', N'我可管理的角色组', '/UserGroup/listmygroups.aspx', 5, 0, 1, 0, 0, 0, 0, 1)
GO

INSERT INTO EA_ClassConfig (Type, Name) VALUES ('1', N'业务分类')
GO

INSERT INTO EA_ClassOption (Type, Value, Text, ParentValue) VALUES ('SubSystems', 'EAF', N'企业应用平台', '')
INSERT INTO EA_ClassOption (Type, Value, Text, ParentValue) VALUES ('1', '001', N'家电', '')
INSERT INTO EA_ClassOption (Type, Value, Text, ParentValue) VALUES ('1', '001001', N'空调', '001')
INSERT INTO EA_ClassOption (Type, Value, Text, ParentValue) VALUES ('1', '001002', N'冰箱', '001')
INSERT INTO EA_ClassOption (Type, Value, Text, ParentValue) VALUES ('1', '002', N'办公设备', '')
GO
