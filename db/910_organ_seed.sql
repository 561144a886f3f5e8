/*
  组织与单位、单位设置的数据：系统管理下的菜单（超级管理员组 ADM 拥有全部权限）、个人办公的通讯录，
  注册单位时可选的角色与个性化功能，以及地区选择用的少量地区。
*/

-- 系统管理 → 组织与单位、单位设置
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFSYSORG', 'EAFSYS', N'组织机构', N'部门树：增加、改名、移动、删除部门与部门信息', '/Organ/DeptAdmin.aspx', 10, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFSYSUNT', 'EAFSYS', N'单位信息', N'本单位的名称、联系方式、地址与开户信息', '/Organ/unit.aspx', 11, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFSYSREG', 'EAFSYS', N'注册单位', N'注册新单位及其管理员', '/admin/registeruser.aspx', 12, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFSYSCRL', 'EAFSYS', N'单位角色', N'角色授予哪些单位；为单位的管理员授权', '/admin/setcorpsforarole.aspx', 13, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFSYSSYS', 'EAFSYS', N'业务参数', N'服务区域、回访开场白、报价公式等', '/admin/functionset.aspx', 14, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFSYSSMS', 'EAFSYS', N'短信设置', N'短信平台与短信猫', '/oa/functionset.aspx', 15, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFSYSZXT', 'EAFSYS', N'销售团队设置', N'提成方式与考核基数', '/zxtd/functionset.aspx', 16, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFSYSJXC', 'EAFSYS', N'进销存设置', N'税率、价格与库存方式', '/inv/functionset.aspx', 17, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFSYSOAC', 'EAFSYS', N'期初建账', N'完成或恢复期初建账', '/bj/openaccount.aspx', 18, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFONEORU', 'EAFONE', N'通讯录', N'本单位的部门与人员（在线/全部）', '/Organ/orguser.aspx', 5, 0, 1, 0, 1, 0, 0, 1)
GO

INSERT INTO EA_GroupMenuPurview (GroupCode, MenuCode, ClassXml) VALUES ('ADMWDA', 'EAFONEORU', NULL)
GO

-- 注册单位、单位授权时可选的角色（ADM 的下级组）
INSERT INTO EA_UserGroup (GroupCode, GroupName, ParentCode, GroupMemo, GroupType, IsInherit, IsLastLevel, UserID, sort)
VALUES ('ADMYJA', N'邮件短信', 'ADM', N'邮件与短信', 0, 0, 1, 0, 3)
GO

-- 个性化功能
INSERT INTO CO_SpecialFunction (Code, Name, sort) VALUES ('ZXT', N'销售团队提成', 1)
INSERT INTO CO_SpecialFunction (Code, Name, sort) VALUES ('JXC', N'进销存', 2)
GO

-- 地区
INSERT INTO COD_Province (ProvinceID, ProvinceName, Sort) VALUES (1, N'示例省', 1)
INSERT INTO COD_City (CityID, CityName, ProvinceID, Sort) VALUES (101, N'示例市', 1, 1)
INSERT INTO COD_District (DistrictID, DistrictName, CityID, Sort) VALUES (10101, N'示例区', 101, 1)
INSERT INTO COD_District (DistrictID, DistrictName, CityID, Sort) VALUES (10102, N'示例县', 101, 2)
INSERT INTO COD_Town (TownID, TownName, DistrictID, Sort) VALUES (1010101, N'示例镇', 10101, 1)
GO
