/*
  HDGrid 表格的菜单与示例数据
  EAFXTP 系统平台：表格设计（EAFXTPHDG，也是 HDGrid 的设计权限）、下拉选项、下拉类型、分类、网络硬盘
*/

INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFXTP', 'EAF', N'系统平台', N'HDGrid 表格与网络硬盘', NULL, 8, 0, 1, 0, 0, 0, 0, 0)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFXTPHDG', 'EAFXTP', N'表格设计', N'HDGrid 表格配置', '/hdgrid/griddesign.aspx?fc=CO_TypeName2', 1, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFXTPTYP', 'EAFXTP', N'下拉选项', N'单位的下拉选项', '/hdgrid/hdgrid.aspx?fc=CO_TypeName2', 2, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFXTPTPT', 'EAFXTP', N'下拉类型', N'下拉选项的类型', '/hdgrid/jqqrid.aspx?fc=CO_TypeName2_Type', 3, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFXTPCLS', 'EAFXTP', N'分类', N'单位的分类树', '/hdgrid/hdgrid.aspx?fc=CO_Class', 4, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFXTPNDK', 'EAFXTP', N'网络硬盘', N'网络硬盘', '/hdgrid/netdisk.aspx?fc=NetDisk', 5, 0, 1, 0, 0, 0, 0, 1)
GO

-- 单位 2 的下拉选项（12 行，表格分两页）
INSERT INTO CO_TypeName2 (t, f, v, s, d) VALUES (N'OA_考勤设置', N'排班类型', N'正常班', 1, 2)
INSERT INTO CO_TypeName2 (t, f, v, s, d) VALUES (N'OA_考勤设置', N'排班类型', N'早班', 2, 2)
INSERT INTO CO_TypeName2 (t, f, v, s, d) VALUES (N'OA_考勤设置', N'排班类型', N'晚班', 3, 2)
INSERT INTO CO_TypeName2 (t, f, v, s, d) VALUES (N'OA_通讯簿', N'分组', N'客户', 1, 2)
INSERT INTO CO_TypeName2 (t, f, v, s, d) VALUES (N'OA_通讯簿', N'分组', N'供应商', 2, 2)
INSERT INTO CO_TypeName2 (t, f, v, s, d) VALUES (N'OA_通讯簿', N'分组', N'同事', 3, 2)
INSERT INTO CO_TypeName2 (t, f, v, s, d) VALUES (N'KF_客户信息', N'客户类型', N'个人', 1, 2)
INSERT INTO CO_TypeName2 (t, f, v, s, d) VALUES (N'KF_客户信息', N'客户类型', N'企业', 2, 2)
INSERT INTO CO_TypeName2 (t, f, v, s, d) VALUES (N'KF_客户信息', N'客户来源', N'电话', 1, 2)
INSERT INTO CO_TypeName2 (t, f, v, s, d) VALUES (N'KF_客户信息', N'客户来源', N'网站', 2, 2)
INSERT INTO CO_TypeName2 (t, f, v, s, d) VALUES (N'KF_客户信息', N'客户来源', N'介绍', 3, 2)
INSERT INTO CO_TypeName2 (t, f, v, s, d) VALUES (N'KF_客户信息', N'客户来源', N'其他', 4, 2)
INSERT INTO CO_TypeName2 (t, f, v, s, d) VALUES (N'OA_通讯簿', N'分组', N'客户', 1, 3)
GO

-- 单位 2 的分类树
INSERT INTO CO_分类 (id, pid, name, islast, sort, layer, enabled, CorpID) VALUES (2, 1, N'办公用品', 0, 2, 1, 1, 2)
INSERT INTO CO_分类 (id, pid, name, islast, sort, layer, enabled, CorpID) VALUES (3, 2, N'纸张', 1, 3, 2, 1, 2)
INSERT INTO CO_分类 (id, pid, name, islast, sort, layer, enabled, CorpID) VALUES (4, 2, N'文具', 1, 4, 2, 1, 2)
GO
