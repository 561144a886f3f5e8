/*
  工单的种子数据：单位 2 的所在地与服务区域、地区、基础资料与单位选用、购买商场、子公司、工程师、
  工单管理菜单（EAF → EAFGDM → 末级菜单）
*/

-- 地区：示例省 → 示例市 → 两个区县 → 乡镇 → 村
INSERT INTO COD_Province (ProvinceID, ProvinceName, Sort) VALUES (11, N'示例省', 1)
INSERT INTO COD_City (CityID, CityName, ProvinceID, Sort) VALUES (1101, N'示例市', 11, 1)
INSERT INTO COD_District (DistrictID, DistrictName, CityID, Sort) VALUES (110101, N'东城区', 1101, 1)
INSERT INTO COD_District (DistrictID, DistrictName, CityID, Sort) VALUES (110102, N'西城区', 1101, 2)
INSERT INTO COD_Town (TownID, TownName, DistrictID, Sort, 交通距离) VALUES (11010101, N'东华街道', 110101, 1, 3)
INSERT INTO COD_Town (TownID, TownName, DistrictID, Sort, 交通距离) VALUES (11010102, N'景山街道', 110101, 2, 5)
INSERT INTO COD_Town (TownID, TownName, DistrictID, Sort, 交通距离) VALUES (11010201, N'西长安街道', 110102, 1, 8)
INSERT INTO COD_Village (VillageID, VillageName, TownID, Sort, 交通距离) VALUES (1101010101, N'东华社区', 11010101, 1, 4)
INSERT INTO COD_Village (VillageID, VillageName, TownID, Sort, 交通距离) VALUES (1101010102, N'王府井社区', 11010101, 2, 6)
GO

-- 单位 2 的所在地；服务区域（SYS_ServiceDistrictID 为区县编号列表）
UPDATE ZZ_Unit SET Province=11, City=1101, County=110101 WHERE ID=2
INSERT INTO CO_Config (CorpID, Type, Name, Value, subs, IsShow) VALUES (2, 2, 'SYS_ServiceDistrictID', '110101,110102', 'SYS', 1)
GO

-- 字典
INSERT INTO SBI_工单类别 (ID, 工单类别, 代码, 序号) VALUES (0, N'安装', 'AZ', 1)
INSERT INTO SBI_工单类别 (ID, 工单类别, 代码, 序号) VALUES (1, N'维修', 'WX', 2)
INSERT INTO SBI_工单类别 (ID, 工单类别, 代码, 序号) VALUES (2, N'保养', 'BY', 3)
INSERT INTO SBI_工单类别 (ID, 工单类别, 代码, 序号) VALUES (3, N'配送', 'PS', 4)
INSERT INTO SBI_保修类型 (ID, 保修类型, 序号) VALUES (0, N'保内', 1)
INSERT INTO SBI_保修类型 (ID, 保修类型, 序号) VALUES (1, N'保外', 2)
INSERT INTO SBI_服务方式 (ID, 服务方式, 序号) VALUES (1, N'上门', 1)
INSERT INTO SBI_服务方式 (ID, 服务方式, 序号) VALUES (2, N'送修', 2)
INSERT INTO SBI_信息来源 (ID, 信息来源, 序号) VALUES (1, N'电话', 1)
INSERT INTO SBI_信息来源 (ID, 信息来源, 序号) VALUES (2, N'商场', 2)
INSERT INTO SBI_服务类别 (ID, 服务类别, 工单类别, 序号) VALUES (1, N'新机安装', 0, 1)
INSERT INTO SBI_服务类别 (ID, 服务类别, 工单类别, 序号) VALUES (2, N'故障维修', 1, 2)
INSERT INTO SBI_服务类别 (ID, 服务类别, 工单类别, 序号) VALUES (7, N'旧机移装', 1, 3)
INSERT INTO SBI_服务类别 (ID, 服务类别, 工单类别, 序号) VALUES (3, N'清洗保养', 2, 4)
INSERT INTO SBI_电器类别 (ID, 电器类别, 序号) VALUES (1, N'空调', 1)
INSERT INTO SBI_电器类别 (ID, 电器类别, 序号) VALUES (2, N'冰箱', 2)
INSERT INTO SBI_电器名称 (ID, 电器名称, 电器类别, 序号) VALUES (11, N'挂机', 1, 1)
INSERT INTO SBI_电器名称 (ID, 电器名称, 电器类别, 序号) VALUES (12, N'柜机', 1, 2)
INSERT INTO SBI_电器名称 (ID, 电器名称, 电器类别, 序号) VALUES (21, N'双门冰箱', 2, 3)
INSERT INTO SBI_电器品牌 (ID, 电器品牌, 序号) VALUES (1, N'格力', 1)
INSERT INTO SBI_电器品牌 (ID, 电器品牌, 序号) VALUES (2, N'美的', 2)
INSERT INTO SBI_电器品牌 (ID, 电器品牌, 序号) VALUES (3, N'海尔', 3)
INSERT INTO SBI_电器名称品牌 (ID, 电器名称, 电器品牌, 电器类别, 序号, 是否分机结算, 机器编码位数) VALUES (111, 11, 1, 1, 1, 0, NULL)
INSERT INTO SBI_电器名称品牌 (ID, 电器名称, 电器品牌, 电器类别, 序号, 是否分机结算, 机器编码位数) VALUES (112, 11, 2, 1, 2, 0, NULL)
INSERT INTO SBI_电器名称品牌 (ID, 电器名称, 电器品牌, 电器类别, 序号, 是否分机结算, 机器编码位数) VALUES (121, 12, 1, 1, 3, 0, NULL)
INSERT INTO SBI_电器名称品牌 (ID, 电器名称, 电器品牌, 电器类别, 序号, 是否分机结算, 机器编码位数) VALUES (213, 21, 3, 2, 4, 0, NULL)
INSERT INTO SBI_电器型号 (电器类别, 电器名称, 电器品牌, 电器型号, 电器尺寸, 录入单位, 录入员, 录入时间, 状态) VALUES (1, 11, 1, 'KFR-35GW', '1.5P', 2, N'系统管理员', GETDATE(), 1)
INSERT INTO SBI_进程状态 (ID, 进程状态, 序号) VALUES (1, N'待上门', 1)
INSERT INTO SBI_进程状态原因 (ID, 状态原因, 进程状态, 序号) VALUES (1, N'用户不在家', 1, 1)
INSERT INTO SBI_故障现象 (ID, 故障现象, 电器类别, 电器名称, 序号) VALUES (1, N'不制冷', 1, NULL, 1)
INSERT INTO SBI_故障原因 (ID, 故障原因, 故障现象, 序号) VALUES (1, N'缺氟', 1, 1)
INSERT INTO SBI_措施类别 (ID, 措施类别, 工单类别, 电器类别, 电器名称, 电器品牌, 服务类别, 故障现象, 故障原因, 措施等级, 需换配件, 序号, CorpID, f)
VALUES (1, N'加氟', 1, 1, 11, NULL, 2, 1, 1, 1, 0, 1, 2, 0)
INSERT INTO SBI_措施类别金额 (措施类别, 型号尺寸, 结算类别, 结算金额, CorpID) VALUES (1, NULL, 1, 80, 2)
GO

-- 单位 2 选用的基础资料
INSERT INTO SBS_工单类别设置 (工单类别, CorpID) VALUES (0, 2)
INSERT INTO SBS_工单类别设置 (工单类别, CorpID) VALUES (1, 2)
INSERT INTO SBS_服务类别设置 (服务类别, CorpID) VALUES (1, 2)
INSERT INTO SBS_服务类别设置 (服务类别, CorpID) VALUES (2, 2)
INSERT INTO SBS_电器类别设置 (电器类别, CorpID) VALUES (1, 2)
INSERT INTO SBS_电器名称设置 (电器名称, CorpID) VALUES (11, 2)
INSERT INTO SBS_电器名称设置 (电器名称, CorpID) VALUES (12, 2)
INSERT INTO SBS_电器品牌设置 (电器品牌, CorpID) VALUES (1, 2)
INSERT INTO SBS_电器品牌设置 (电器品牌, CorpID) VALUES (2, 2)
INSERT INTO SBS_电器名称品牌设置 (电器名称品牌, CorpID) VALUES (111, 2)
INSERT INTO SBS_电器名称品牌设置 (电器名称品牌, CorpID) VALUES (112, 2)
GO

-- 购买商场、子公司、工程师（管理员 100001 兼任工程师，服务东城区）
INSERT INTO CRM_客户信息 (客户名称, 销售商场, 序号, CorpID) VALUES (N'示例电器商场', 1, 1, 2)
INSERT INTO ZZ_SubUnit (CorpID, Name, 名称, Sort, 品牌, 服务区域) VALUES (2, N'东城网点', N'东城网点', 1, '1,2', ',d110101,t11010101,')
INSERT INTO SBE_工程师 (UserID, CorpID, 工程师, 工程师类别, 服务区域, 保内维修权限, 保外维修权限, 新机安装权限, 旧机移装权限, 押金余额, 临时额度, 备件领用信用额度, 定额结算类别, 出库单价类别)
VALUES (100001, 2, N'系统管理员', '1,2,3', ',d110101,t11010101,', ',l1,', ',n11,', ',l1,', ',n11,', 1000, 0, 2000, 1, 1)
GO

-- 备件与工程师库存（结果反馈时扣减）
INSERT INTO SBI_备件信息 (ID, CorpID, 备件名称, 备件编码, 备件类别, 进货价, 零售单价, 出库单价, 库存) VALUES (1, 2, N'压缩机电容', 'DR-35', 1, 10, 30, 15, 0)
INSERT INTO SCK_工程师新件库存 (工程师编号, 工程师, 备件, 备件批次, 进货单价, 领用数量, 领用时间, 库存数量, 子公司, CorpID)
VALUES (100001, N'系统管理员', 1, 'P2026001', 10, 5, GETDATE(), 5, 1, 2)
GO

-- 工单管理菜单
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFGDM', 'EAF', N'工单管理', N'工单登记、处理与基础资料', NULL, 5, 0, 1, 0, 0, 0, 0, 0)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFGDMREG', 'EAFGDM', N'工单登记', N'查找用户后登记工单', '/gd/regentrance.aspx', 1, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFGDMSRG', 'EAFGDM', N'工程师自接单', N'工程师登记工单并派给自己', '/gds/regentrance.aspx', 2, 0, 1, 0, 0, 0, 0, 1)
GO

-- 代码 → 文字
INSERT INTO CO_TypeName (t, f, s, v, o) VALUES ('SGD_工单信息', '工单状态', 0, N'已接单', 1)
INSERT INTO CO_TypeName (t, f, s, v, o) VALUES ('SGD_工单信息', '工单状态', 5, N'已派工', 2)
INSERT INTO CO_TypeName (t, f, s, v, o) VALUES ('SGD_工单信息', '工单状态', 9, N'保外结算待审核', 3)
INSERT INTO CO_TypeName (t, f, s, v, o) VALUES ('SGD_工单信息', '工单状态', 10, N'已完工', 4)
INSERT INTO CO_TypeName (t, f, s, v, o) VALUES ('SBI_措施类别', '网点措施类别', 1, N'一级', 1)
INSERT INTO CO_TypeName (t, f, s, v, o) VALUES ('SBI_措施类别', '网点措施类别', 2, N'二级', 2)
INSERT INTO CO_TypeName (t, f, s, v, o) VALUES ('SBI_措施类别', '工厂措施类别', 1, N'A类', 1)
INSERT INTO CO_TypeName (t, f, s, v, o) VALUES ('SBI_措施类别', '工厂措施类别', 2, N'B类', 2)
INSERT INTO CO_TypeName (t, f, s, v, o) VALUES ('SBI_措施类别', '适用类型', 0, N'保内', 1)
INSERT INTO CO_TypeName (t, f, s, v, o) VALUES ('SBI_措施类别', '适用类型', 1, N'保外', 2)
GO

-- 工单基础资料菜单
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFGDMDLB', 'EAFGDM', N'电器类别设置', N'本单位使用的电器类别', '/gd/ms/dqtypeset.aspx', 11, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFGDMDMC', 'EAFGDM', N'电器名称设置', N'本单位使用的电器名称', '/gd/ms/dqnameset.aspx', 12, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFGDMDPP', 'EAFGDM', N'电器品牌设置', N'本单位使用的电器品牌', '/gd/ms/dqbrandset.aspx', 13, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFGDMDMP', 'EAFGDM', N'电器名称品牌设置', N'本单位使用的电器名称与品牌组合', '/gd/ms/dqnamebrandset.aspx', 14, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFGDMFWL', 'EAFGDM', N'服务类别设置', N'本单位使用的服务类别', '/gd/ms/servicetypeset.aspx', 15, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFGDMXHD', 'EAFGDM', N'电器型号导入', N'从 Excel 文件导入电器型号', '/baseinfo/inputmodeldata_fromexcel.aspx', 16, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFGDMCSD', 'EAFGDM', N'措施类别导入', N'从 Excel 文件导入措施类别', '/baseinfo/leadinmeasuretype_fromexcel.aspx', 17, 0, 1, 0, 0, 0, 0, 1)
GO

-- 工单查询：单位的全部工单，每行链到查看、修改、结果反馈与回访页
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFGDMCXG', 'EAFGDM', N'工单查询', N'查看、修改、反馈与回访工单', '/hdgrid/jqqrid.aspx?fc=GD_WorkOrders', 3, 0, 1, 0, 0, 0, 0, 1)
GO
