/*
  工单回访（029 gdrevisit）的种子数据：回访结果、回访项目与选项、公共与单位 2 的类别组合，
  单位 2 的回访开场白
*/

-- 回访结果：满意无激励；不满意记负激励；收费不满意只用于保外
INSERT INTO SBI_回访结果 (ID, 回访结果, 激励金额, 是否可以申诉, 是否发送短信, 适用保内保外, 序号) VALUES (1, N'满意', 0, 0, 0, 2, 1)
INSERT INTO SBI_回访结果 (ID, 回访结果, 激励金额, 是否可以申诉, 是否发送短信, 适用保内保外, 序号) VALUES (2, N'不满意', -50, 1, 1, 2, 2)
INSERT INTO SBI_回访结果 (ID, 回访结果, 激励金额, 是否可以申诉, 是否发送短信, 适用保内保外, 序号) VALUES (3, N'收费不满意', -20, 1, 0, 1, 3)
GO

-- 回访项目（10 = 实收金额，与结单收费金额不符时工单记收费异常）
INSERT INTO SBI_回访项目 (ID, 项目名称, 控件类型, 控件宽度, 禁用) VALUES (1, N'服务态度', 3, NULL, 0)
INSERT INTO SBI_回访项目 (ID, 项目名称, 控件类型, 控件宽度, 禁用) VALUES (2, N'是否按时上门', 4, NULL, 0)
INSERT INTO SBI_回访项目 (ID, 项目名称, 控件类型, 控件宽度, 禁用) VALUES (3, N'迟到原因', 1, 200, 0)
INSERT INTO SBI_回访项目 (ID, 项目名称, 控件类型, 控件宽度, 禁用) VALUES (4, N'上门次数', 2, NULL, 0)
INSERT INTO SBI_回访项目 (ID, 项目名称, 控件类型, 控件宽度, 禁用) VALUES (5, N'赠品是否收到', 4, NULL, 1)
INSERT INTO SBI_回访项目 (ID, 项目名称, 控件类型, 控件宽度, 禁用) VALUES (10, N'实收金额', 1, 80, 0)
INSERT INTO SBI_回访项目选项值 (ID, 回访项目, 选项值, 选中隐藏项目, 序号) VALUES (1, 1, N'满意', '', 1)
INSERT INTO SBI_回访项目选项值 (ID, 回访项目, 选项值, 选中隐藏项目, 序号) VALUES (2, 1, N'不满意', '', 2)
INSERT INTO SBI_回访项目选项值 (ID, 回访项目, 选项值, 选中隐藏项目, 序号) VALUES (3, 2, N'是', '3', 1)
INSERT INTO SBI_回访项目选项值 (ID, 回访项目, 选项值, 选中隐藏项目, 序号) VALUES (4, 2, N'否', '', 2)
INSERT INTO SBI_回访项目选项值 (ID, 回访项目, 选项值, 选中隐藏项目, 序号) VALUES (5, 4, N'一次', '', 1)
INSERT INTO SBI_回访项目选项值 (ID, 回访项目, 选项值, 选中隐藏项目, 序号) VALUES (6, 4, N'多次', '', 2)
GO

-- 类别组合：公共的保内维修、新机安装；单位 2 自己的保内柜机维修
INSERT INTO SBI_工单回访类别组合 (ID, f, CorpID, 保修类型, 服务类别, 电器类别, 电器名称, 电器品牌) VALUES (1, 0, NULL, 0, 2, NULL, NULL, NULL)
INSERT INTO SBI_工单回访类别组合 (ID, f, CorpID, 保修类型, 服务类别, 电器类别, 电器名称, 电器品牌) VALUES (2, 1, 2, 0, 2, 1, 12, NULL)
INSERT INTO SBI_工单回访类别组合 (ID, f, CorpID, 保修类型, 服务类别, 电器类别, 电器名称, 电器品牌) VALUES (3, 0, NULL, 0, 1, NULL, NULL, NULL)
INSERT INTO SBI_工单回访项目设置 (类别组合, 回访项目, 序号) VALUES (1, 1, 1)
INSERT INTO SBI_工单回访项目设置 (类别组合, 回访项目, 序号) VALUES (1, 2, 2)
INSERT INTO SBI_工单回访项目设置 (类别组合, 回访项目, 序号) VALUES (1, 3, 3)
INSERT INTO SBI_工单回访项目设置 (类别组合, 回访项目, 序号) VALUES (1, 5, 4)
INSERT INTO SBI_工单回访项目设置 (类别组合, 回访项目, 序号) VALUES (1, 10, 5)
INSERT INTO SBI_工单回访项目设置 (类别组合, 回访项目, 序号) VALUES (2, 4, 1)
INSERT INTO SBI_工单回访项目设置 (类别组合, 回访项目, 序号) VALUES (2, 10, 2)
INSERT INTO SBI_工单回访项目设置 (类别组合, 回访项目, 序号) VALUES (3, 1, 1)
INSERT INTO SBI_工单回访项目设置 (类别组合, 回访项目, 序号) VALUES (3, 10, 2)
GO

-- 分机结算的电器名称品牌：美的柜机（一张安装单装几台时，回访满意后按机器号分成几张）
INSERT INTO SBI_电器名称品牌 (ID, 电器名称, 电器品牌, 电器类别, 序号, 是否分机结算, 机器编码位数) VALUES (122, 12, 2, 1, 5, 1, NULL)
GO

-- 单位 2：回访开场白（正负激励审核人 ZFIncentiveAudit 见 db/916_gd_hooks_seed.sql）
INSERT INTO CO_Config (CorpID, Type, Name, Value, subs, IsShow) VALUES (2, 2, 'GD_ReVisitOpeningWords', N'您好，这里是示例服务中心，耽误您一分钟做个回访。', 'SYS', 1)
GO
