/*
  公告、日志、缓存与维护：系统管理下的菜单（公告管理 EAFSYSNTC、日志查询 EAFSYSLOG 已在 900_seed.sql）
  超级管理员组 ADM 拥有全部编码，不另授权
*/
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFSYSCAC', 'EAFSYS', N'缓存管理', N'查看与清除程序缓存', '/cache.aspx', 20, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFSYSCLR', 'EAFSYS', N'清除数据', N'清除全部单位的业务数据（维护账号）', '/admin/cleardata.aspx', 21, 0, 1, 0, 0, 0, 0, 1)
GO

-- 清除本单位的业务数据（011 bj_cleardata）
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFSYSBCD', 'EAFSYS', N'清除本单位数据', N'清除本单位的业务单据或全部业务数据', '/WebAdmin/bj_cleardata.aspx', 22, 0, 1, 0, 0, 0, 0, 1)
GO
