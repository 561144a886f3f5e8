/*
  权限的菜单、功能与配置。超级管理员组 ADM 拥有全部编码；
  PurviewConst 中的编码：EAFSYSPURGRAGGM 组可授权管理，EAFSYSPURGRAUGM 人员可授权管理，EAFSYSPURUSGGUM 组可使用权限，
  EAFSYSPURUSGUUM 人员自定义权限，EAFSYSPURGTPTGP / EAFSYSPURGTPTSP 拥有某权限的组 / 人员；各自的 ...ADM 功能为管理（可修改）。
*/

INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFSYSPUR', 'EAFSYS', N'权限管理', N'组与人员的权限', NULL, 5, 0, 1, 0, 0, 0, 0, 0)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFSYSPURGRA', 'EAFSYSPUR', N'可授权管理', N'可以授予别人的系统与菜单', NULL, 1, 0, 1, 0, 0, 0, 0, 0)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFSYSPURUSG', 'EAFSYSPUR', N'可使用权限', N'组与人员可使用的菜单与功能', NULL, 2, 0, 1, 0, 0, 0, 0, 0)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFSYSPURGTP', 'EAFSYSPUR', N'权限查询', N'拥有某权限的组与人员', NULL, 3, 0, 1, 0, 0, 0, 0, 0)
GO

INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFSYSPURIDG', 'EAFSYSPUR', N'权限授予', N'可授权管理的各页', '/Purview/purviewindex.aspx', 4, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFSYSPURIDU', 'EAFSYSPUR', N'权限使用', N'可使用权限的各页', '/Purview/purviewindex.aspx?type=Usage', 5, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFSYSPURGRAGGM', 'EAFSYSPURGRA', N'组可授权管理', N'组可以授予别人的系统与菜单', '/Purview/UserGroupGrant.aspx', 1, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFSYSPURGRAUGM', 'EAFSYSPURGRA', N'人员可授权管理', N'人员可以授予别人的系统与菜单', '/Purview/UserGrant.htm', 2, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFSYSPURUSGGUM', 'EAFSYSPURUSG', N'组可使用权限', N'组可使用的菜单与功能', '/UserGroup/grouppurview.aspx', 1, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFSYSPURUSGUUM', 'EAFSYSPURUSG', N'人员自定义权限', N'人员自定义的菜单与功能', '/UserGroup/UserPurview_SelectUser.aspx', 2, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFSYSPURGTPTGP', 'EAFSYSPURGTP', N'拥有某权限的组', N'按菜单或功能查看拥有它的组及其成员', '/Purview/PurviewToGroupOrPerson.aspx', 1, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFSYSPURGTPTSP', 'EAFSYSPURGTP', N'拥有某权限的人员', N'按菜单或功能查看拥有它的人员', '/Purview/PurviewToGroupOrPerson.aspx?to=person', 2, 0, 1, 0, 0, 0, 0, 1)
GO

INSERT INTO EA_SystemFunction (FunctionCode, MenuCode, FunctionName, FunctionTip, TypeSelectionZone, OrderNum)
VALUES ('EAFSYSPURGRAGGMADM', 'EAFSYSPURGRAGGM', N'组可授权管理(修改)', N'修改组可授权的系统与菜单', NULL, 1)
INSERT INTO EA_SystemFunction (FunctionCode, MenuCode, FunctionName, FunctionTip, TypeSelectionZone, OrderNum)
VALUES ('EAFSYSPURGRAUGMADM', 'EAFSYSPURGRAUGM', N'人员可授权管理(修改)', N'修改人员可授权的系统与菜单', NULL, 1)
INSERT INTO EA_SystemFunction (FunctionCode, MenuCode, FunctionName, FunctionTip, TypeSelectionZone, OrderNum)
VALUES ('EAFSYSPURUSGGUMADM', 'EAFSYSPURUSGGUM', N'组可使用权限(修改)', N'修改组可使用的菜单与功能', NULL, 1)
INSERT INTO EA_SystemFunction (FunctionCode, MenuCode, FunctionName, FunctionTip, TypeSelectionZone, OrderNum)
VALUES ('EAFSYSPURUSGUUMADM', 'EAFSYSPURUSGUUM', N'人员自定义权限(修改)', N'修改人员自定义的菜单与功能', NULL, 1)
INSERT INTO EA_SystemFunction (FunctionCode, MenuCode, FunctionName, FunctionTip, TypeSelectionZone, OrderNum)
VALUES ('EAFSYSPURGTPTGPADM', 'EAFSYSPURGTPTGP', N'拥有某权限的组(修改)', N'在查询页修改组的权限', NULL, 1)
INSERT INTO EA_SystemFunction (FunctionCode, MenuCode, FunctionName, FunctionTip, TypeSelectionZone, OrderNum)
VALUES ('EAFSYSPURGTPTSPADM', 'EAFSYSPURGTPTSP', N'拥有某权限的人员(修改)', N'在查询页修改人员的权限', NULL, 1)
GO

-- 周边分类：SubSystems 子系统（菜单管理、公告、日志等功能按子系统限定范围）
INSERT INTO EA_ClassConfig (Type, Name, SelectUrl, Memo)
VALUES ('SubSystems', N'子系统', '/SystemMenu/selectsystem.aspx', N'项为 3 位系统编码，* 为全部')
GO

-- 个人授权配置（Purview.UserGrant）：验证码（权限码第三、四位）→ 可授权的菜单编码前缀
INSERT INTO EA_GrantConfig (Validate, MenuCode) VALUES ('FO', 'EAFONE')
GO
