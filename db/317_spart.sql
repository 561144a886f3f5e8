/*
  备件仓库与工程师库存：CALDATO.BIZ.Lib.AI_Spart / AI_RALVORIA 这两个 HDGrid 业务钩子写的表
  入库单/出库单/订购单及明细、补库/退料/返库申请、临时额度申请、盘点单及明细、旧件库存、工单进程反馈与结算表、
  工程师出库配件对账、工程师配件押金、自购件报销。明细表的 mt/isdel 是表格编辑明细时的“已确认/待删除”标记。
  SGD_进程反馈（316_gd_hooks.sql）、SCW_工单结算表（312_cw.sql）也由这些钩子写
*/
CREATE TABLE SBJ_入库单 (
    单号              varchar(50)   NOT NULL PRIMARY KEY,
    业务类型          int           NULL,
    仓库              int           NULL,
    供应商            int           NULL,
    供货商出库号      nvarchar(50)  NULL,
    直接入库          int           NULL DEFAULT 0,
    入库状态          int           NULL DEFAULT 0,
    申请人编号        bigint        NULL,
    申请人            nvarchar(50)  NULL,
    入库金额          decimal(18,2) NULL DEFAULT 0,
    入库人编号        bigint        NULL,
    入库人            nvarchar(50)  NULL,
    入库时间          datetime      NULL,
    备注              nvarchar(500) NULL,
    子公司            int           NULL,
    UserID            bigint        NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE SBJ_入库单明细 (
    AI                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    单号              varchar(50)   NULL,
    业务单号          varchar(50)   NULL,
    申请单号          varchar(50)   NULL,
    工单号            varchar(50)   NULL,
    仓库              int           NULL,
    备件              int           NULL,
    备件批次          varchar(50)   NULL,
    数量              int           NULL DEFAULT 0,
    单价              decimal(18,2) NULL,
    进货单价          decimal(18,2) NULL,
    库位              int           NULL,
    供应商            int           NULL,
    入库状态          int           NULL DEFAULT 0,
    入库人编号        bigint        NULL,
    入库人            nvarchar(50)  NULL,
    入库时间          datetime      NULL,
    mt                int           NULL DEFAULT 0,
    isdel             int           NULL DEFAULT 0,
    子公司            int           NULL,
    UserID            bigint        NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE SBJ_出库单 (
    单号              varchar(50)   NOT NULL PRIMARY KEY,
    业务类型          int           NULL,
    仓库              int           NULL,
    申请人编号        bigint        NULL,
    申请人            nvarchar(50)  NULL,
    出库金额          decimal(18,2) NULL DEFAULT 0,
    出库人编号        bigint        NULL,
    出库人            nvarchar(50)  NULL,
    出库时间          datetime      NULL,
    备注              nvarchar(500) NULL,
    子公司            int           NULL,
    UserID            bigint        NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE SBJ_出库单明细 (
    AI                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    单号              varchar(50)   NULL,
    申请单号          varchar(50)   NULL,
    仓库              int           NULL,
    备件              int           NULL,
    备件批次          varchar(50)   NULL,
    数量              int           NULL DEFAULT 0,
    单价              decimal(18,2) NULL,
    金额              decimal(18,2) NULL,
    库位              int           NULL,
    出库状态          int           NULL DEFAULT 0,
    出库人编号        bigint        NULL,
    出库人            nvarchar(50)  NULL,
    出库时间          datetime      NULL,
    mt                int           NULL DEFAULT 0,
    isdel             int           NULL DEFAULT 0,
    子公司            int           NULL,
    UserID            bigint        NULL,
    CorpID            int           NULL
)
GO
-- 执行情况：0 已订购，1 待入库，2 部分入库，3 全部入库，4 部分取消，5 已取消
CREATE TABLE SBJ_备件订购单 (
    单号              varchar(50)   NOT NULL PRIMARY KEY,
    订购类型          int           NULL,                 -- 0 工单订购，1 备库订购
    供应商            int           NULL,
    供货商订单号      nvarchar(50)  NULL,
    订购人编号        bigint        NULL,
    订购人            nvarchar(50)  NULL,
    订购时间          datetime      NULL,
    执行情况          int           NULL DEFAULT 0,
    备注              nvarchar(500) NULL,
    子公司            int           NULL,
    UserID            bigint        NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE SBJ_备件订购单明细 (
    AI                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    单号              varchar(50)   NULL,
    工单号            varchar(50)   NULL,
    备件              int           NULL,
    数量              int           NULL DEFAULT 0,
    单价              decimal(18,2) NULL,
    已入库数量        int           NULL DEFAULT 0,
    执行情况          int           NULL DEFAULT 0,
    mt                int           NULL DEFAULT 0,
    isdel             int           NULL DEFAULT 0,
    子公司            int           NULL,
    UserID            bigint        NULL,
    CorpID            int           NULL
)
GO
-- 配件状态：0 未提交，4 已申请，5 部分出库，6 已出库，7 部分取消，8 已取消
CREATE TABLE SBJ_补库配件申请 (
    AI                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    单号              varchar(50)   NULL,
    备件              int           NULL,
    数量              int           NULL DEFAULT 0,
    单价              decimal(18,2) NULL,
    金额              decimal(18,2) NULL,
    已出库数量        int           NULL DEFAULT 0,
    配件状态          int           NULL DEFAULT 0,
    需求人编号        bigint        NULL,
    需求人            nvarchar(50)  NULL,
    申请时间          datetime      NULL,
    发货仓库          int           NULL,
    出库人编号        bigint        NULL,
    出库人            nvarchar(50)  NULL,
    出库时间          datetime      NULL,
    子公司            int           NULL,
    UserID            bigint        NULL,
    CorpID            int           NULL
)
GO
-- 配件状态：0 未提交，1 已申请，2 已入库
CREATE TABLE SBJ_新件退料申请 (
    AI                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    单号              varchar(50)   NULL,
    备件              int           NULL,
    备件批次          varchar(50)   NULL,
    数量              int           NULL DEFAULT 0,
    单价              decimal(18,2) NULL,
    配件状态          int           NULL DEFAULT 0,
    申请人编号        bigint        NULL,
    申请人            nvarchar(50)  NULL,
    申请时间          datetime      NULL,
    收货仓库          int           NULL,
    入库人编号        bigint        NULL,
    入库人            nvarchar(50)  NULL,
    入库时间          datetime      NULL,
    子公司            int           NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE SBJ_旧件返库申请 (
    AI                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    单号              varchar(50)   NULL,
    工单号            varchar(50)   NULL,
    旧件              int           NULL,
    数量              int           NULL DEFAULT 0,
    配件状态          int           NULL DEFAULT 0,
    申请人编号        bigint        NULL,
    申请人            nvarchar(50)  NULL,
    申请时间          datetime      NULL,
    收货仓库          int           NULL,
    入库人编号        bigint        NULL,
    入库人            nvarchar(50)  NULL,
    入库时间          datetime      NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE SBJ_服务单入库 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    服务单            int           NULL,
    数量              int           NULL DEFAULT 0,
    入库人            nvarchar(50)  NULL,
    入库时间          datetime      NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE SBJ_备件领用临时额度申请 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    工程师编号        bigint        NULL,
    工程师            nvarchar(50)  NULL,
    申请额度          decimal(18,2) NULL DEFAULT 0,
    申请理由          nvarchar(500) NULL,
    申请时间          datetime      NULL,
    审核结果          int           NULL,
    审核人            nvarchar(50)  NULL,
    审核时间          datetime      NULL,
    CorpID            int           NULL
)
GO

-- 盘点：单据与明细（明细先按操作人记下，单号在保存单据时回填）
CREATE TABLE SCK_库存盘点单 (
    单号              varchar(50)   NOT NULL PRIMARY KEY,
    盘点人            nvarchar(50)  NULL,
    盘点时间          datetime      NULL,
    调整库存          int           NULL DEFAULT 0,
    备注              nvarchar(500) NULL,
    UserID            bigint        NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE SCK_库存盘点明细 (
    AI                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    单号              varchar(50)   NULL,
    仓库              int           NULL,
    备件              int           NULL,
    备件批次          varchar(50)   NULL,
    账面库存          int           NULL,
    盘点库存          int           NULL,
    库位              int           NULL,
    UserID            bigint        NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE SCK_旧件盘点单 (
    单号              varchar(50)   NOT NULL PRIMARY KEY,
    盘点人            nvarchar(50)  NULL,
    盘点时间          datetime      NULL,
    调整库存          int           NULL DEFAULT 0,
    备注              nvarchar(500) NULL,
    UserID            bigint        NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE SCK_旧件盘点明细 (
    AI                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    单号              varchar(50)   NULL,
    仓库              int           NULL,
    备件              int           NULL,
    工单号            varchar(50)   NULL,
    账面库存          int           NULL,
    盘点库存          int           NULL,
    库位              int           NULL,
    UserID            bigint        NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE SCK_工程师库存盘点单 (
    单号              varchar(50)   NOT NULL PRIMARY KEY,
    工程师编号        bigint        NULL,
    工程师            nvarchar(50)  NULL,
    盘点时间          datetime      NULL,
    备注              nvarchar(500) NULL,
    UserID            bigint        NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE SCK_工程师库存盘点明细 (
    AI                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    单号              varchar(50)   NULL,
    工程师编号        bigint        NULL,
    备件              int           NULL,
    备件批次          varchar(50)   NULL,
    账面库存          int           NULL,
    盘点库存          int           NULL,
    UserID            bigint        NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE SCK_工程师旧件盘点单 (
    单号              varchar(50)   NOT NULL PRIMARY KEY,
    工程师编号        bigint        NULL,
    工程师            nvarchar(50)  NULL,
    盘点时间          datetime      NULL,
    备注              nvarchar(500) NULL,
    UserID            bigint        NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE SCK_工程师旧件盘点明细 (
    AI                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    单号              varchar(50)   NULL,
    工程师编号        bigint        NULL,
    旧件              int           NULL,
    工单号            varchar(50)   NULL,
    账面库存          int           NULL,
    盘点库存          int           NULL,
    UserID            bigint        NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE SCK_旧件库存状况 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    仓库              int           NULL,
    备件              int           NULL,
    工单号            varchar(50)   NULL,
    新件单价          decimal(18,2) NULL,
    进货单价          decimal(18,2) NULL,
    入库数量          int           NULL,
    入库时间          datetime      NULL,
    库存数量          int           NULL DEFAULT 0,
    库位              int           NULL,
    子公司            int           NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE SCK_新件调拨 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    源工程师编号      bigint        NULL,
    源工程师          nvarchar(50)  NULL,
    目标工程师编号    bigint        NULL,
    目标工程师        nvarchar(50)  NULL,
    备件              int           NULL,
    备件批次          varchar(50)   NULL,
    数量              int           NULL DEFAULT 0,
    子公司            int           NULL,
    调拨时间          datetime      NULL,
    UserID            bigint        NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE SGD_旧件销账 (
    单号              varchar(50)   NOT NULL PRIMARY KEY,
    销账人            nvarchar(50)  NULL,
    销账时间          datetime      NULL,
    备注              nvarchar(500) NULL,
    UserID            bigint        NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE STAT_工程师出库配件明细对账 (
    AI                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    工程师编号        bigint        NULL,
    工程师            nvarchar(50)  NULL,
    备件              int           NULL,
    期末数量          int           NULL DEFAULT 0,
    f                 int           NULL DEFAULT 0,
    子公司            int           NULL,
    CorpID            int           NULL
)
GO
-- 交退类型：1 交配件款，2 退配件款；状态 5 = 已通过
CREATE TABLE CW_工程师领用配件押金 (
    单号              varchar(50)   NOT NULL PRIMARY KEY,
    工程师编号        bigint        NULL,
    工程师            nvarchar(50)  NULL,
    交退类型          int           NULL,
    押金金额          decimal(18,2) NULL DEFAULT 0,
    状态              int           NULL DEFAULT 0,
    审批结果          int           NULL,
    审批意见          nvarchar(500) NULL,
    审批人            nvarchar(50)  NULL,
    审批时间          datetime      NULL,
    TipID             int           NULL,
    申请时间          datetime      NULL,
    UserID            bigint        NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE CW_自购件报销 (
    单号              varchar(50)   NOT NULL PRIMARY KEY,
    收款人编号        bigint        NULL,
    收款人            nvarchar(50)  NULL,
    报销金额          decimal(18,2) NULL DEFAULT 0,
    状态              int           NULL DEFAULT 0,
    审批结果          int           NULL,
    审批意见          nvarchar(500) NULL,
    审批人            nvarchar(50)  NULL,
    审批时间          datetime      NULL,
    TipID             int           NULL,
    申请时间          datetime      NULL,
    UserID            bigint        NULL,
    CorpID            int           NULL
)
GO
-- 电子申请待出库、电子申请取消两个表格列出的申请：补库配件申请与工单配件申请（单号 SQGD 开头）并列，钩子按“AI,单号”的单号分辨两种
CREATE VIEW V_BJ_电子申请 AS
SELECT AI,单号,备件,数量,单价,金额,已出库数量,配件状态,需求人编号,需求人,申请时间,CorpID FROM SBJ_补库配件申请
UNION ALL
SELECT AI,单号,备件,数量,单价,金额,已出库数量,配件状态,需求人编号,需求人,申请时间,CorpID FROM SGD_工单配件申请
GO
