/*
  收入统计与结算的种子：菜单“收入统计与结算”（EAF → EAFCWM → 末级菜单），
  单位 2 的业务员提成设置、导师奖金分配规则、信息费标准（CW_XXYFee，元/单），以及业务员团队与其上月的销售
*/
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFCWM', 'EAF', N'收入统计与结算', N'工单结算、工程师与信息员收入、业务员业绩与收入', NULL, 6, 0, 1, 0, 0, 0, 0, 0)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFCWMJSW', 'EAFCWM', N'工单结算', N'结算已审核的工单', '/cw/settlewo.aspx', 1, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFCWMGCS', 'EAFCWM', N'工程师收入统计', N'工程师月度收入', '/cw/gcsincomestats.aspx', 2, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFCWMXXY', 'EAFCWM', N'信息员收入统计', N'信息员月度信息费', '/cw/xxyincomestats.aspx', 3, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFCWMYWJ', 'EAFCWM', N'业务员业绩结算', N'结算销售明细的业绩', '/hdgrid/hdgrid.aspx?fc=ZXT_SaleSettle', 4, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFCWMJSD', 'EAFCWM', N'业绩结算单', N'业务员的月度业绩结算单', '/hdgrid/hdgrid.aspx?fc=ZXT_SettleVoucher', 5, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFCWMYWS', 'EAFCWM', N'业务员收入计算', N'业务员月度提成与领导奖金', '/employee/xtsz/incomestats.aspx', 6, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFCWMWSR', 'EAFCWM', N'我的收入计算', N'业务员本人的收入公式', '/zxtd/ywyselfincomecalculate.aspx', 7, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFCWMDSJ', 'EAFCWM', N'导师奖金规则', N'领导奖金分配规则与示例', '/zxtd/leaderbonusrule.aspx', 8, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFCWMXSJ', 'EAFCWM', N'下级结算记录', N'我的所有下级的业绩结算', '/hdgrid/jqqrid.aspx?fc=ZXT_MySubSettle', 9, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFCWMXSR', 'EAFCWM', N'下级收入记录', N'我的所有下级的收入统计', '/hdgrid/jqqrid.aspx?fc=ZXT_MySubIncome', 10, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFCWMTDC', 'EAFCWM', N'我的团队', N'我的所有下级业务员', '/hdgrid/jqqrid.aspx?fc=ZXT_MySubTeam', 11, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFCWMCPX', 'EAFCWM', N'产品销售单', N'产品销售单（非商品销售）', '/hdgrid/hdgrid.aspx?fc=ZXT_SaleOrder', 12, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFCWMGJB', 'EAFCWM', N'导师奖金分配规则', N'下级销售额与上级奖金比例', '/hdgrid/hdgrid.aspx?fc=ZXT_BonusRule', 13, 0, 1, 0, 0, 0, 0, 1)
GO

INSERT INTO CO_Config (CorpID, Type, Name, Value, subs, IsShow) VALUES (2, 2, 'ZXT_TiChenProportion', '0.1', 'ZXT', 1)
INSERT INTO CO_Config (CorpID, Type, Name, Value, subs, IsShow) VALUES (2, 2, 'ZXT_TiChenPriceType', '1', 'ZXT', 1)
INSERT INTO CO_Config (CorpID, Type, Name, Value, subs, IsShow) VALUES (2, 2, 'ZXT_AverageMonthlySales', '10000', 'ZXT', 1)
INSERT INTO CO_Config (CorpID, Type, Name, Value, subs, IsShow) VALUES (2, 2, 'ZXT_AverageMonthlyDevelop', '3', 'ZXT', 1)
INSERT INTO CO_Config (CorpID, Type, Name, Value, subs, IsShow) VALUES (2, 2, 'CW_XXYFee', '5', 'SYS', 1)
INSERT INTO ZXT_导师奖金分配规则 (下级销售额, 上级奖金比例, 领导奖金, 备注, CorpID) VALUES (10000, 0.02, 200, N'下级销售满一万', 2)
INSERT INTO ZXT_导师奖金分配规则 (下级销售额, 上级奖金比例, 领导奖金, 备注, CorpID) VALUES (50000, 0.04, 2000, N'下级销售满五万', 2)
INSERT INTO ZXT_导师奖金分配规则 (下级销售额, 上级奖金比例, 领导奖金, 备注, CorpID) VALUES (100000, 0.06, 6000, N'下级销售满十万', 2)
GO

-- 业务员团队：管理员 100001 为领导，业务员赵（100121）、钱（100122）为其直属下级；
-- 各人一张上月（按建库之日算）的销售单，商品 100000121 团队结算 1、提成比例 10%、兼职提成 5%
UPDATE ZZ_Person SET IsSalesman = 1 WHERE UserID = 100001
INSERT INTO ZZ_Person (UserID, CorpID, PersonName, PersonCode, Mobile, JobState, IsAdmin, IsSalesman, PUserID)
VALUES (100121, 2, N'业务员赵', N'ywy121', '13800000121', 1, 0, 1, 100001)
INSERT INTO ZZ_Person (UserID, CorpID, PersonName, PersonCode, Mobile, JobState, IsAdmin, IsSalesman, PUserID)
VALUES (100122, 2, N'业务员钱', N'ywy122', '13800000122', 1, 0, 1, 100001)
INSERT INTO JXCI_商品信息 (ID, 编号, 名称, 型号, 团队结算, 提成比例, 兼职提成, CorpID) VALUES (100000121, 'Z121', N'净水器', N'RO-50', 1, 0.1, 0.05, 2)
INSERT INTO JXCX_销售订单 (单号, 单据日期, 销售日期, 经手人编号, 经手人, 业务员编号, CorpID) VALUES ('XSZXT121', DATEADD(MONTH, -1, GETDATE()), DATEADD(MONTH, -1, GETDATE()), 100001, N'系统管理员', 100001, 2)
INSERT INTO JXCX_销售订单明细 (单号, 商品编号, 数量, 已出库数量, 单价, 金额, CorpID) VALUES ('XSZXT121', 100000121, 3, 3, 1000, 3000, 2)
INSERT INTO JXCX_销售订单 (单号, 单据日期, 销售日期, 经手人编号, 经手人, 业务员编号, CorpID) VALUES ('XSZXT122', DATEADD(MONTH, -1, GETDATE()), DATEADD(MONTH, -1, GETDATE()), 100121, N'业务员赵', 100121, 2)
INSERT INTO JXCX_销售订单明细 (单号, 商品编号, 数量, 已出库数量, 单价, 金额, CorpID) VALUES ('XSZXT122', 100000121, 8, 8, 1000, 8000, 2)
INSERT INTO JXCX_销售订单 (单号, 单据日期, 销售日期, 经手人编号, 经手人, 业务员编号, CorpID) VALUES ('XSZXT123', DATEADD(MONTH, -1, GETDATE()), DATEADD(MONTH, -1, GETDATE()), 100122, N'业务员钱', 100122, 2)
INSERT INTO JXCX_销售订单明细 (单号, 商品编号, 数量, 已出库数量, 单价, 金额, CorpID) VALUES ('XSZXT123', 100000121, 6, 6, 1000, 6000, 2)
GO
