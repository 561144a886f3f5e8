/*
  进销存统计与打印模板的菜单与示例数据
  EAFJXC 进销存：销售构成、销售趋势、库存分布、打印模板（销售订单）、收款小票模板（超级管理员组 ADM 拥有全部权限）
*/
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFJXC', 'EAF', N'进销存', N'销售与库存统计、打印模板', NULL, 7, 0, 1, 0, 0, 0, 0, 0)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFJXCXSG', 'EAFJXC', N'销售构成', N'按商品类别或品牌的销售额、商品数量构成图', '/inv/stats/saleelement.aspx', 1, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFJXCXSQ', 'EAFJXC', N'销售趋势', N'按日、月、年的销售额、商品数量趋势图', '/inv/stats/saletrend.aspx', 2, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFJXCKCF', 'EAFJXC', N'库存分布', N'按商品分类列出各仓库的库存数量与金额', '/inv/storedistribute.aspx', 3, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFJXCDYM', 'EAFJXC', N'打印模板', N'销售订单的打印模板设计', '/inv/print/tdesign.aspx?t=21', 4, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFJXCXPM', 'EAFJXC', N'小票模板', N'总店收款小票的模板设计', '/inv/print/tdesign.aspx?t=23&pos=1&sid=1', 5, 0, 1, 0, 0, 0, 0, 1)
GO

-- 单位 2 的商品分类（根节点 1）、品牌、商品与仓库
INSERT INTO JXCI_商品分类 (id, pid, name, islast, sort, layer, enabled, CorpID) VALUES (2, 1, N'饮料', 0, 2, 1, 1, 2)
INSERT INTO JXCI_商品分类 (id, pid, name, islast, sort, layer, enabled, CorpID) VALUES (3, 2, N'果汁', 1, 3, 2, 1, 2)
INSERT INTO JXCI_商品分类 (id, pid, name, islast, sort, layer, enabled, CorpID) VALUES (4, 2, N'矿泉水', 1, 4, 2, 1, 2)
INSERT INTO JXCI_商品分类 (id, pid, name, islast, sort, layer, enabled, CorpID) VALUES (5, 1, N'零食', 1, 5, 1, 1, 2)
INSERT INTO CO_TypeName2 (t, f, v, s, d) VALUES (N'JXCI_商品信息', N'品牌', N'果园', 1, 2)
INSERT INTO CO_TypeName2 (t, f, v, s, d) VALUES (N'JXCI_商品信息', N'品牌', N'清泉', 2, 2)
GO

INSERT INTO JXCI_商品信息 (ID, 编号, 名称, 型号, 品牌, 类别编号, CorpID)
SELECT 100000001, 'P001', N'橙汁', N'1L', i, 3, 2 FROM CO_TypeName2 WHERE t = N'JXCI_商品信息' AND f = N'品牌' AND v = N'果园' AND d = 2
INSERT INTO JXCI_商品信息 (ID, 编号, 名称, 型号, 品牌, 类别编号, CorpID)
SELECT 100000002, 'P002', N'苹果汁', N'1L', i, 3, 2 FROM CO_TypeName2 WHERE t = N'JXCI_商品信息' AND f = N'品牌' AND v = N'果园' AND d = 2
INSERT INTO JXCI_商品信息 (ID, 编号, 名称, 型号, 品牌, 类别编号, CorpID)
SELECT 100000003, 'P003', N'矿泉水', N'550ml', i, 4, 2 FROM CO_TypeName2 WHERE t = N'JXCI_商品信息' AND f = N'品牌' AND v = N'清泉' AND d = 2
INSERT INTO JXCI_商品信息 (ID, 编号, 名称, 型号, 品牌, 类别编号, CorpID) VALUES (100000004, 'P004', N'薯片', N'100g', NULL, 5, 2)
INSERT INTO JXCI_仓库信息 (仓库名称, 排序号, 禁用, CorpID) VALUES (N'总店', 1, 0, 2)
INSERT INTO JXCI_仓库信息 (仓库名称, 排序号, 禁用, CorpID) VALUES (N'分店', 2, 0, 2)
GO

-- 库存（总店 1、分店 2）
INSERT INTO JXC_库存状况表 (仓库, 商品编号, 库存数量, 进货单价, CorpID) VALUES (1, 100000001, 40, 320, 2)
INSERT INTO JXC_库存状况表 (仓库, 商品编号, 库存数量, 进货单价, CorpID) VALUES (1, 100000003, 100, 150, 2)
INSERT INTO JXC_库存状况表 (仓库, 商品编号, 库存数量, 进货单价, CorpID) VALUES (2, 100000002, 20, 180, 2)
INSERT INTO JXC_库存状况表 (仓库, 商品编号, 库存数量, 进货单价, CorpID) VALUES (2, 100000004, 30, 90, 2)
GO

-- 2026 年 11、12 月的销售与一笔退货
INSERT INTO JXCX_销售订单 (单号, 单据日期, 销售日期, 经手人编号, 经手人, 业务员编号, CorpID) VALUES ('XS2026110001', '2026-11-05 10:00:00', '2026-11-05 10:00:00', 100001, N'系统管理员', 100001, 2)
INSERT INTO JXCX_销售订单明细 (单号, 商品编号, 数量, 已出库数量, 单价, CorpID) VALUES ('XS2026110001', 100000001, 10, 10, 12, 2)
INSERT INTO JXCX_销售订单明细 (单号, 商品编号, 数量, 已出库数量, 单价, CorpID) VALUES ('XS2026110001', 100000003, 24, 24, 2, 2)
INSERT INTO JXCX_销售订单 (单号, 单据日期, 销售日期, 经手人编号, 经手人, 业务员编号, CorpID) VALUES ('XS2026120001', '2026-12-02 15:30:00', '2026-12-02 15:30:00', 100001, N'系统管理员', 100001, 2)
INSERT INTO JXCX_销售订单明细 (单号, 商品编号, 数量, 已出库数量, 单价, CorpID) VALUES ('XS2026120001', 100000002, 5, 5, 11, 2)
INSERT INTO JXCX_销售订单明细 (单号, 商品编号, 数量, 已出库数量, 单价, CorpID) VALUES ('XS2026120001', 100000004, 8, 8, 5, 2)
INSERT INTO JXC_入库单 (单号, 入库时间, 业务类型, CorpID) VALUES ('TH2026120001', '2026-12-03 09:00:00', 2, 2)
INSERT INTO JXC_入库单明细 (单号, 商品编号, 数量, 单价, 入库状态, CorpID) VALUES ('TH2026120001', 100000001, 1, 12, 1, 2)
GO

-- 系统内置的收款小票与退货小票模板（中文）
INSERT INTO CO_表单模板 (模板类型, 模板名称, 模板设置, 分页模板内容, 末页模板内容, CorpID, f, Lang)
VALUES (23, N'收款小票', N'{"us":"0","ls":"0"}', NULL,
N'<div>[Co_Name]</div><div>[ShopName]</div><div>[VoucherNO] [ReceiptDate]</div><table><tr><td>[ItemName]</td><td>[Quantity]</td><td>[UnitPrice]</td><td>[LineTotal]</td></tr></table><div>[Total]</div>', 0, 0, 'cn')
INSERT INTO CO_表单模板 (模板类型, 模板名称, 模板设置, 分页模板内容, 末页模板内容, CorpID, f, Lang)
VALUES (24, N'退货小票', N'{"us":"0","ls":"0"}', NULL,
N'<div>[Co_Name]</div><div>[ReturnNO] [RefundDate]</div><table><tr><td>[ItemName]</td><td>[Quantity]</td><td>[UnitPrice]</td><td>[LineTotal]</td></tr></table><div>[Total]</div>', 0, 0, 'cn')
GO
