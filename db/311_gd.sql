/*
  工单（gd）与其基础资料
  COD_*          省/市/区县/乡镇/村（区县→乡镇→村，交通距离单位公里）
  ZZ_SubUnit     子公司/服务网点：品牌为逗号分隔的品牌编号，服务区域为 ,d区县, ,t乡镇, 标记
  CRM_客户信息   客户；销售商场=1 的是购买商场
  SBI_*          基础资料（公共）与业务库的用户、用户电器、组合机、备件、服务单
  SBS_*设置      单位选用的基础资料（设置列 + CorpID）
  SBE_工程师     工程师：押金、额度、结算类别、服务区域与权限（t乡镇/d区县，l类别/n名称/p品牌）
  SGD_*          工单及其派工、修改、审核、配件申请与使用、旧件、费用
  SCK_* / SBJ_*  库存与服务单领用
*/
CREATE TABLE COD_Village (
    VillageID         int           NOT NULL PRIMARY KEY,
    VillageName       nvarchar(50)  NULL,
    TownID            int           NULL,
    Sort              int           NULL DEFAULT 0,
    交通距离          decimal(18,2) NULL
)
GO

CREATE TABLE ZZ_SubUnit (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CorpID            int           NULL,
    Name              nvarchar(100) NULL,
    名称              nvarchar(100) NULL,
    Sort              int           NULL DEFAULT 0,
    品牌              varchar(500)  NULL,
    服务区域          varchar(2000) NULL
)
GO
CREATE TABLE CRM_客户信息 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    客户名称          nvarchar(100) NULL,
    销售商场          int           NULL DEFAULT 0,
    序号              int           NULL DEFAULT 0,
    CorpID            int           NULL
)
GO

-- 基础资料：字典
CREATE TABLE SBI_工单类别 (ID int NOT NULL PRIMARY KEY, 工单类别 nvarchar(50) NULL, 代码 varchar(10) NULL, 序号 int NULL DEFAULT 0)
GO
CREATE TABLE SBI_保修类型 (ID int NOT NULL PRIMARY KEY, 保修类型 nvarchar(50) NULL, 序号 int NULL DEFAULT 0)
GO
CREATE TABLE SBI_服务方式 (ID int NOT NULL PRIMARY KEY, 服务方式 nvarchar(50) NULL, 序号 int NULL DEFAULT 0)
GO
CREATE TABLE SBI_信息来源 (ID int NOT NULL PRIMARY KEY, 信息来源 nvarchar(50) NULL, 序号 int NULL DEFAULT 0)
GO
CREATE TABLE SBI_服务类别 (ID int NOT NULL PRIMARY KEY, 服务类别 nvarchar(50) NULL, 工单类别 int NULL, 序号 int NULL DEFAULT 0)
GO
CREATE TABLE SBI_电器类别 (ID int NOT NULL PRIMARY KEY, 电器类别 nvarchar(50) NULL, 序号 int NULL DEFAULT 0)
GO
CREATE TABLE SBI_电器品牌 (ID int NOT NULL PRIMARY KEY, 电器品牌 nvarchar(50) NULL, 序号 int NULL DEFAULT 0)
GO
CREATE TABLE SBI_电器名称 (ID int NOT NULL PRIMARY KEY, 电器名称 nvarchar(50) NULL, 电器类别 int NULL, 序号 int NULL DEFAULT 0, 分机数 int NULL, Num int NULL)
GO
CREATE TABLE SBI_电器名称品牌 (
    ID                int           NOT NULL PRIMARY KEY,
    电器名称          int           NULL,
    电器品牌          int           NULL,
    电器类别          int           NULL,
    序号              int           NULL DEFAULT 0,
    是否分机结算      int           NULL DEFAULT 0,
    机器编码位数      int           NULL
)
GO
CREATE TABLE SBI_电器型号 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    电器类别          int           NULL,
    电器名称          int           NULL,
    电器品牌          int           NULL,
    电器型号          nvarchar(100) NULL,
    电器尺寸          nvarchar(50)  NULL,
    型号编码          nvarchar(50)  NULL,
    工单号            varchar(50)   NULL,
    录入单位          int           NULL,
    录入员            nvarchar(50)  NULL,
    录入时间          datetime      NULL,
    状态              int           NULL DEFAULT 0        -- 0 工单中录入，1 导入/审核
)
GO
CREATE TABLE SBI_进程状态 (ID int NOT NULL PRIMARY KEY, 进程状态 nvarchar(50) NULL, 序号 int NULL DEFAULT 0)
GO
CREATE TABLE SBI_进程状态原因 (ID int NOT NULL PRIMARY KEY, 状态原因 nvarchar(100) NULL, 进程状态 int NULL, 序号 int NULL DEFAULT 0)
GO
CREATE TABLE SBI_故障现象 (ID int NOT NULL PRIMARY KEY, 故障现象 nvarchar(100) NULL, 电器类别 int NULL, 电器名称 int NULL, 序号 int NULL DEFAULT 0)
GO
CREATE TABLE SBI_故障原因 (ID int NOT NULL PRIMARY KEY, 故障原因 nvarchar(100) NULL, 故障现象 int NULL, 序号 int NULL DEFAULT 0)
GO
CREATE TABLE SBI_措施类别 (
    ID                int           NOT NULL PRIMARY KEY,
    措施类别          nvarchar(100) NULL,
    工单类别          int           NULL,
    电器类别          int           NULL,
    电器名称          int           NULL,
    电器品牌          int           NULL,                 -- NULL = 所有品牌
    服务类别          int           NULL,
    故障现象          int           NULL,
    故障原因          int           NULL,
    措施等级          int           NULL,
    工厂措施等级      int           NULL,
    需换配件          int           NULL,
    上传附件          nvarchar(200) NULL,
    上传附件n         nvarchar(200) NULL,
    启用日期          datetime      NULL,
    失效日期          datetime      NULL,
    适用类型          int           NULL,
    序号              int           NULL DEFAULT 0,
    CorpID            int           NULL,
    f                 int           NULL DEFAULT 0
)
GO
CREATE TABLE SBI_措施类别金额 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    措施类别          int           NULL,
    型号尺寸          nvarchar(50)  NULL,                 -- NULL = 任何尺寸
    结算类别          int           NULL,
    结算金额          decimal(18,2) NULL,
    措施备件码        nvarchar(50)  NULL,
    CorpID            int           NULL
)
GO

-- 单位选用的基础资料
CREATE TABLE SBS_工单类别设置 (工单类别 int NULL, CorpID int NULL)
GO
CREATE TABLE SBS_服务类别设置 (服务类别 int NULL, CorpID int NULL)
GO
CREATE TABLE SBS_电器类别设置 (电器类别 int NULL, CorpID int NULL)
GO
CREATE TABLE SBS_电器名称设置 (电器名称 int NULL, CorpID int NULL)
GO
CREATE TABLE SBS_电器品牌设置 (电器品牌 int NULL, CorpID int NULL)
GO
CREATE TABLE SBS_电器名称品牌设置 (电器名称品牌 int NULL, CorpID int NULL)
GO

-- 工程师
CREATE TABLE SBE_工程师 (
    UserID            bigint        NOT NULL,
    CorpID            int           NULL,
    工程师            nvarchar(50)  NULL,
    工程师类别        varchar(20)   NULL,                 -- 1 安装配送，2 维修，3 保养
    服务区域          varchar(2000) NULL,                 -- t乡镇 / d区县
    保内维修权限      varchar(2000) NULL,                 -- l类别 / n名称 / p品牌
    保外维修权限      varchar(2000) NULL,
    新机安装权限      varchar(2000) NULL,
    旧机移装权限      varchar(2000) NULL,
    押金余额          decimal(18,2) NULL DEFAULT 0,
    临时额度          decimal(18,2) NULL DEFAULT 0,
    备件领用信用额度  decimal(18,2) NULL DEFAULT 0,
    定额结算类别      int           NULL,
    出库单价类别      int           NULL
)
GO

-- 业务库：用户、用户电器、组合机
CREATE TABLE SBI_用户信息 (
    ID                int           NOT NULL PRIMARY KEY,
    姓名              nvarchar(50)  NULL,
    用户类别          int           NULL,
    电话1             varchar(50)   NULL,
    电话2             varchar(50)   NULL,
    电话3             varchar(50)   NULL,
    电话4             varchar(50)   NULL,
    省                int           NULL,
    市                int           NULL,
    区县              int           NULL,
    乡镇              int           NULL,
    村                int           NULL,
    住址              nvarchar(200) NULL,
    交通距离          decimal(18,2) NULL,
    报单区县          int           NULL,
    报单乡镇          int           NULL,
    报单村            int           NULL,
    报单距离          decimal(18,2) NULL,
    是否黑名单        int           NULL DEFAULT 0,
    登记时间          datetime      NULL,
    登记人            nvarchar(50)  NULL,
    UserID            bigint        NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE SBI_用户电器信息 (
    ID                int           NOT NULL PRIMARY KEY,
    用户              int           NULL,
    电器类别          int           NULL,
    电器名称          int           NULL,
    电器品牌          int           NULL,
    电器型号          int           NULL,
    购买日期          datetime      NULL,
    购买商场          int           NULL,
    购买价格          decimal(18,2) NULL,
    发票号码          nvarchar(50)  NULL,
    房间号码          nvarchar(50)  NULL,
    是否组合机        int           NULL DEFAULT 0,
    机器号            nvarchar(100) NULL,
    是否工程机        int           NULL DEFAULT 0,
    台数              int           NULL,
    工程审批号        nvarchar(50)  NULL,
    登记时间          datetime      NULL,
    登记人            nvarchar(50)  NULL,
    UserID            bigint        NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE SBI_组合机信息 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    用户电器          int           NULL,
    机器类型          int           NULL,                 -- 0 内机，1 外机
    机器号            nvarchar(100) NULL,
    CorpID            int           NULL
)
GO

-- 备件、服务单、自购件
CREATE TABLE SBI_备件信息 (
    ID                int           NOT NULL PRIMARY KEY,
    CorpID            int           NULL,
    备件名称          nvarchar(100) NULL,
    备件编码          nvarchar(50)  NULL,
    备件类别          int           NULL,
    来源品牌          varchar(200)  NULL,
    措施码            nvarchar(50)  NULL,
    进货价            decimal(18,2) NULL DEFAULT 0,
    零售单价          decimal(18,2) NULL DEFAULT 0,
    出库单价          decimal(18,2) NULL DEFAULT 0,
    出库单价2         decimal(18,2) NULL DEFAULT 0,
    出库单价3         decimal(18,2) NULL DEFAULT 0,
    下级出库单价      decimal(18,2) NULL DEFAULT 0,
    库存              int           NULL DEFAULT 0,
    已使用数量        int           NULL DEFAULT 0
)
GO
CREATE TABLE SBI_服务单信息 (
    ID                int           NOT NULL PRIMARY KEY,
    服务单            nvarchar(50)  NULL,
    CorpID            int           NULL,
    单据类别          int           NULL,
    电器品牌          int           NULL,
    库存数量          int           NULL DEFAULT 0
)
GO
CREATE TABLE SBI_自购件 (
    ID                int           NOT NULL PRIMARY KEY,
    自购件            nvarchar(100) NULL,
    单价              decimal(18,2) NULL DEFAULT 0,
    数量              int           NULL DEFAULT 0,
    已使用数量        int           NULL DEFAULT 0,
    工程师编号        bigint        NULL,
    CorpID            int           NULL
)
GO

-- 工单：AI 必须是第一列（多台同参工单以 INSERT INTO ... SELECT 去掉 AI 的全部字段复制）
CREATE TABLE SGD_工单信息 (
    AI                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    工单号            varchar(50)   NULL,
    用户              int           NULL,
    用户机器          int           NULL,
    SubID             int           NULL,
    CorpID            int           NULL,
    TipID             int           NULL,
    工单性质          int           NULL,
    信息来源          int           NULL,
    系统单号          nvarchar(50)  NULL,
    商场报单号        nvarchar(50)  NULL,
    服务单号          nvarchar(50)  NULL,
    机器号            nvarchar(200) NULL,
    反映情况          ntext         NULL,
    要求服务时间      datetime      NULL,
    预约上门时间      datetime      NULL,
    工单类别          int           NULL,
    保修类型          int           NULL,
    保修类型0         int           NULL,
    服务类别          int           NULL,
    服务类别0         int           NULL,
    服务方式          int           NULL,
    服务方式0         int           NULL,
    工单状态          int           NULL DEFAULT 0,       -- 0 接单，5 已派工，9 保外结算待审核，10 已完工 ...
    进程状态          int           NULL,
    状态原因          int           NULL,
    接单人            nvarchar(50)  NULL,
    接单人编号        bigint        NULL,
    接单时间          datetime      NULL,
    接收人            nvarchar(50)  NULL,
    接收人编号        bigint        NULL,
    接收时间          datetime      NULL,
    派单人            nvarchar(50)  NULL,
    派单人编号        bigint        NULL,
    派单时间          datetime      NULL,
    工程师            nvarchar(50)  NULL,
    工程师编号        bigint        NULL,
    录单人            nvarchar(50)  NULL,
    录单人编号        bigint        NULL,
    录单时间          datetime      NULL,
    完成时间          datetime      NULL,
    故障现象          int           NULL,
    现象描述          ntext         NULL,
    故障原因          int           NULL,
    原因描述          ntext         NULL,
    措施类别          int           NULL,
    措施描述          ntext         NULL,
    劳务费            decimal(18,2) NULL,
    保修部位          nvarchar(100) NULL,
    保修元件          nvarchar(100) NULL,
    元件位号          nvarchar(100) NULL,
    备注              ntext         NULL,
    收费金额          decimal(18,2) NULL,
    其他收费金额      decimal(18,2) NULL,
    其他收费说明      nvarchar(200) NULL,
    收费异常          int           NULL DEFAULT 0,
    保外结算单位      nvarchar(100) NULL,
    保外结算单位ID    int           NULL,
    回访              int           NULL,
    回访结果          int           NULL,
    回访人            nvarchar(50)  NULL,
    回访人编号        bigint        NULL,
    回访时间          datetime      NULL,
    审核结果          int           NULL,
    审核措施类别      int           NULL,
    审核人            nvarchar(50)  NULL,
    审核人编号        bigint        NULL,
    审核时间          datetime      NULL,
    审核通过          int           NULL DEFAULT 0,
    收单状态          int           NULL DEFAULT 0,
    收单人            nvarchar(50)  NULL,
    收单时间          datetime      NULL,
    交单人            nvarchar(50)  NULL,
    交单时间          datetime      NULL,
    交单金额          decimal(18,2) NULL,
    结算状态          int           NULL DEFAULT 0,
    是否结算工资      int           NULL DEFAULT 0,
    旧件返还          int           NULL DEFAULT 0,
    取机状态          int           NULL DEFAULT 0,
    是否报单          int           NULL DEFAULT 0
)
GO
-- 工单修改申请（审核状态 3 = 已处理）
CREATE TABLE SGD_工单信息修改 (
    AI                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    工单号            varchar(50)   NULL,
    修改说明          ntext         NULL,
    修改原因          int           NULL,                 -- CO_TypeName SGD_工单信息修改.修改原因
    提交人编号        bigint        NULL,
    提交人            nvarchar(50)  NULL,
    提交时间          datetime      NULL DEFAULT GETDATE(),
    CorpID            int           NULL,
    TipID             int           NULL,
    审核状态          int           NULL DEFAULT 0
)
GO
CREATE TABLE SGD_工单派工 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    单号              varchar(50)   NULL,
    工单类别          int           NULL,
    工单号            varchar(50)   NULL,
    工程师编号        bigint        NULL,
    工程师            nvarchar(50)  NULL,
    是否改派          int           NULL DEFAULT 0,
    改派原因          nvarchar(200) NULL,
    是否自动派单      int           NULL DEFAULT 0,
    派单人编号        bigint        NULL,
    派单人            nvarchar(50)  NULL,
    派单时间          datetime      NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE SGD_工单审核 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    工单号            varchar(50)   NULL,
    系统单号          nvarchar(50)  NULL,
    审核结果          int           NULL,
    审核人编号        bigint        NULL,
    审核人            nvarchar(50)  NULL,
    审核时间          datetime      NULL,
    措施类别          int           NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE SGD_工单配件申请 (
    AI                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    单号              varchar(50)   NULL,
    工单号            varchar(50)   NULL,
    备件              int           NULL,
    数量              int           NULL,
    单价              decimal(18,2) NULL,
    订购单价          decimal(18,2) NULL,
    金额              decimal(18,2) NULL,
    保内保外          int           NULL,
    需求人编号        bigint        NULL,
    需求人            nvarchar(50)  NULL,
    申请人编号        bigint        NULL,
    申请人            nvarchar(50)  NULL,
    申请时间          datetime      NULL,
    配件状态          int           NULL DEFAULT 0,
    模糊申请ID        int           NULL,
    子公司            int           NULL,
    使用情况          int           NULL DEFAULT 0,
    已出库数量        int           NULL DEFAULT 0,
    订购单号          varchar(50)   NULL,
    订购人编号        bigint        NULL,
    订购人            nvarchar(50)  NULL,
    订购时间          datetime      NULL,
    入库单号          varchar(50)   NULL,
    入库人编号        bigint        NULL,
    入库人            nvarchar(50)  NULL,
    入库时间          datetime      NULL,
    出库单号          varchar(50)   NULL,
    出库人编号        bigint        NULL,
    出库人            nvarchar(50)  NULL,
    出库时间          datetime      NULL,
    发货仓库          int           NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE SGD_工单配件使用 (
    AI                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    工单号            varchar(50)   NULL,
    备件              int           NULL,
    备件批次          varchar(50)   NULL,
    数量              int           NULL,
    单价              decimal(18,2) NULL,
    零售单价          decimal(18,2) NULL,
    配件来源          int           NULL DEFAULT 0,       -- 3 = 自购件
    状态              int           NULL DEFAULT 0,       -- 0 未提交
    保内保外          int           NULL,
    工单类别          int           NULL,
    是否返厂          int           NULL DEFAULT 0,
    旧件登记          int           NULL,
    旧件回收          int           NULL DEFAULT 0,
    旧件处理          int           NULL DEFAULT 0,
    报销单号          varchar(50)   NULL,
    消账单号          varchar(50)   NULL,
    子公司            int           NULL,
    工程师编号        bigint        NULL,
    工程师            nvarchar(50)  NULL,
    UserID            bigint        NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE SGD_维修旧件登记 (
    ID                int           NOT NULL PRIMARY KEY,  -- 表格新增时生成，钩子按它登记到配件使用行
    工单号            varchar(50)   NULL,
    旧件              int           NULL,
    数量              int           NULL,
    新件AI            int           NULL,
    旧件去向          int           NULL DEFAULT 0,
    是否返厂          int           NULL DEFAULT 0,
    工程师编号        bigint        NULL,
    仓库接收人编号    bigint        NULL,
    仓库接收人        nvarchar(50)  NULL,
    仓库接收时间      datetime      NULL,
    返厂人编号        bigint        NULL,
    返厂人            nvarchar(50)  NULL,
    返厂时间          datetime      NULL,
    UserID            bigint        NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE SGD_工单费用 (
    ID                int           NOT NULL PRIMARY KEY,  -- 表格新增时生成（单位编号前缀），钩子按它写 TipID
    工单号            varchar(50)   NULL,
    费用名称          int           NULL,                 -- 1 服务费（服务方式2 改记工单的服务方式）
    服务方式2         int           NULL,
    费用金额          decimal(18,2) NULL,
    费用说明          nvarchar(200) NULL,
    审核结果1         int           NULL,                 -- 三级审核：0 不通过（状态退回 1）
    审核结果2         int           NULL,
    审核结果3         int           NULL,
    状态              int           NULL DEFAULT 1,       -- 1 待审/退回，3 待二审，4 待三审，5 审核完毕
    TipID             int           NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE SGD_空调加管登记 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    工单号            varchar(50)   NULL,
    加管金额          decimal(18,2) NULL,
    CorpID            int           NULL
)
GO

-- 库存
CREATE TABLE SCK_备件库存状况 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    仓库              int           NULL,
    备件              int           NULL,
    备件批次          varchar(50)   NULL,
    进货单价          decimal(18,2) NULL,
    入库数量          int           NULL,
    入库时间          datetime      NULL,
    库存数量          int           NULL DEFAULT 0,
    库位              int           NULL,
    供应商            int           NULL,
    子公司            int           NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE SCK_工程师新件库存 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    工程师编号        bigint        NULL,
    工程师            nvarchar(50)  NULL,
    备件              int           NULL,
    备件批次          varchar(50)   NULL,
    进货单价          decimal(18,2) NULL,
    领用数量          int           NULL,
    领用时间          datetime      NULL,
    库存数量          int           NULL DEFAULT 0,
    子公司            int           NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE SCK_工程师旧件库存 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    工程师编号        bigint        NULL,
    工程师            nvarchar(50)  NULL,
    新件              int           NULL,
    旧件              int           NULL,
    工单号            varchar(50)   NULL,
    新件单价          decimal(18,2) NULL,
    进货单价          decimal(18,2) NULL,
    库存数量          int           NULL DEFAULT 0,
    子公司            int           NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE SCK_服务单工程师库存 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    工程师编号        bigint        NULL,
    工程师            nvarchar(50)  NULL,
    服务单            int           NULL,
    库存数量          int           NULL DEFAULT 0,
    CorpID            int           NULL
)
GO
CREATE TABLE SBJ_服务单领用 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    服务单            int           NULL,
    数量              int           NULL,
    起始编号          varchar(50)   NULL,
    结尾编号          varchar(50)   NULL,
    已使用            varchar(4000) NULL,
    工程师编号        bigint        NULL,
    工程师            nvarchar(50)  NULL,
    出库时间          datetime      NULL,
    CorpID            int           NULL
)
GO
