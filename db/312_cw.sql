/*
  收入统计与结算（cw、zxtd）
  SCW_工单结算表          每个结算过的工单一行（AI_CW.WOSettle）：工时费 + 审核通过的工单费用 = 结算金额；
                          结算状态 1 位待交单、2 位待旧件返还，为 0 时是否结算工资=1；工资年度/月份、信息费年度/月份 为计入的统计月份
  SCW_工程师月度收入统计  AI_CW.RALVORIAIncomeStats
  SCW_信息员月度收入统计  AI_CW.XXYIncomeStats（信息员为工单的接单人；信息费标准取单位设置 CW_XXYFee）
  ZXT_*                   业务员（ZZ_Person.IsSalesman=1）的销售业绩结算、收入统计与导师奖金分配规则（ZXTManager）
*/
CREATE TABLE SCW_工单结算表 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    工单号            varchar(50)   NULL,
    工程师编号        bigint        NULL,
    工程师            nvarchar(50)  NULL,
    信息员编号        bigint        NULL,
    信息员            nvarchar(50)  NULL,
    工时费            decimal(18,2) NULL DEFAULT 0,
    费用金额          decimal(18,2) NULL DEFAULT 0,
    加管金额          decimal(18,2) NULL DEFAULT 0,
    收费金额          decimal(18,2) NULL DEFAULT 0,
    结算金额          decimal(18,2) NULL DEFAULT 0,
    结算状态          int           NULL DEFAULT 0,
    是否结算工资      int           NULL DEFAULT 0,
    工资年度          int           NULL,
    工资月份          int           NULL,
    信息费年度        int           NULL,
    信息费月份        int           NULL,
    结算人编号        bigint        NULL,
    结算人            nvarchar(50)  NULL,
    结算时间          datetime      NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE SCW_工程师月度收入统计 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    年度              int           NULL,
    月份              int           NULL,
    工程师编号        bigint        NULL,
    工程师            nvarchar(50)  NULL,
    工单数            int           NULL DEFAULT 0,
    工时费            decimal(18,2) NULL DEFAULT 0,
    费用金额          decimal(18,2) NULL DEFAULT 0,
    收入合计          decimal(18,2) NULL DEFAULT 0,
    统计人编号        bigint        NULL,
    统计人            nvarchar(50)  NULL,
    统计时间          datetime      NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE SCW_信息员月度收入统计 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    年度              int           NULL,
    月份              int           NULL,
    信息员编号        bigint        NULL,
    信息员            nvarchar(50)  NULL,
    工单数            int           NULL DEFAULT 0,
    信息费标准        decimal(18,2) NULL DEFAULT 0,
    信息费            decimal(18,2) NULL DEFAULT 0,
    统计人编号        bigint        NULL,
    统计人            nvarchar(50)  NULL,
    统计时间          datetime      NULL,
    CorpID            int           NULL
)
GO

-- 产品（非商品销售时，ZXT_NonGoodsSale=1）
CREATE TABLE ZXT_产品信息 (
    ID                int           NOT NULL PRIMARY KEY,
    名称              nvarchar(100) NULL,
    团队结算          decimal(18,4) NULL DEFAULT 0,
    进货价            decimal(18,2) NULL,
    市场价            decimal(18,2) NULL,
    零售价            decimal(18,2) NULL,
    最低售价          decimal(18,2) NULL,
    提成比例          decimal(18,4) NULL,
    兼职提成          decimal(18,4) NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE ZXT_产品销售单 (
    单号              varchar(30)   NOT NULL PRIMARY KEY,
    销售日期          datetime      NULL,
    业务员编号        bigint        NULL,
    业务员            nvarchar(50)  NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE ZXT_产品销售单明细 (
    AI                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    单号              varchar(30)   NULL,
    商品编号          int           NULL,
    数量              decimal(18,2) NULL DEFAULT 0,
    单价              decimal(18,2) NULL DEFAULT 0,
    金额              decimal(18,2) NULL DEFAULT 0,
    结算单号          int           NULL,
    结算状态          int           NULL DEFAULT 0,       -- 0 未结算，1 取消结算，2 已结算
    CorpID            int           NULL
)
GO
CREATE TABLE ZXT_业务员业绩结算 (
    ID                int           NOT NULL PRIMARY KEY,
    年度              int           NULL,
    月份              int           NULL,
    结算金额          decimal(18,2) NULL DEFAULT 0,
    团队结算金额      decimal(18,2) NULL DEFAULT 0,
    业务员编号        bigint        NULL,
    业务员            nvarchar(50)  NULL,
    结算人编号        bigint        NULL,
    结算人            nvarchar(50)  NULL,
    结算时间          datetime      NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE ZXT_业务员收入统计 (
    ID                int           NOT NULL PRIMARY KEY,
    年度              int           NULL,
    月份              int           NULL,
    业务员编号        bigint        NULL,
    业务员            nvarchar(50)  NULL,
    结算金额          decimal(18,2) NULL DEFAULT 0,
    团队结算金额      decimal(18,2) NULL DEFAULT 0,
    下级团队结算金额  decimal(18,2) NULL DEFAULT 0,
    提成收入          decimal(18,2) NULL DEFAULT 0,
    奖金收入          decimal(18,2) NULL DEFAULT 0,
    总收入            decimal(18,2) NULL DEFAULT 0,
    统计人编号        bigint        NULL,
    统计人            nvarchar(50)  NULL,
    统计时间          datetime      NULL,
    CorpID            int           NULL
)
GO
-- 下级销售额达到时上级（导师）的奖金比例
CREATE TABLE ZXT_导师奖金分配规则 (
    编号              int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    下级销售额        decimal(18,2) NULL DEFAULT 0,
    上级奖金比例      decimal(18,4) NULL DEFAULT 0,
    领导奖金          decimal(18,2) NULL,
    备注              nvarchar(200) NULL,
    UserID            bigint        NULL,
    CorpID            int           NULL
)
GO
