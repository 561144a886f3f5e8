/*
  进销存统计、打印模板
  JXCI_商品分类      商品分类树（CommonTree：id、pid、name、islast、sort、layer；根节点为 1）
  JXCI_商品信息      商品（ID 九位数字；品牌 = CO_TypeName2 中 t='JXCI_商品信息' AND f='品牌' 的 i）
  JXCI_仓库信息      仓库/门店；小票模板、退货小票模板为 CO_表单模板 的编号
  JXCX_销售订单(明细)  销售订单；按已出库数量 × 单价 统计销售额
  JXC_入库单(明细)     入库单；业务类型 2 为销售退货，入库状态 1 的明细从销售中减去
  JXC_库存状况表     各仓库各商品的库存数量与进货金额（进货单价 为该行库存的金额，统计时求和）
  CO_表单模板        打印模板：模板类型 21 销售订单、22 销售报价、23 收款小票、24 退货小票、25 采购入库、27 采购预购；
                     f=0 且 CorpID=0 为系统内置（按 Lang 分语言），f=1 为单位自定义
*/
CREATE TABLE JXCI_商品分类 (
    id                int            NOT NULL PRIMARY KEY,
    pid               int            NULL,
    name              nvarchar(100)  NULL,
    islast            int            NULL DEFAULT 0,
    sort              int            NULL DEFAULT 0,
    layer             int            NULL DEFAULT 1,
    enabled           int            NULL DEFAULT 1,
    CorpID            int            NULL
)
GO

CREATE TABLE JXCI_商品信息 (
    ID                int            NOT NULL PRIMARY KEY,
    编号              nvarchar(50)   NULL,
    名称              nvarchar(100)  NULL,
    型号              nvarchar(100)  NULL,
    品牌              int            NULL,
    类别编号          int            NULL,
    专属商店          int            NULL,
    团队结算          decimal(18,2)  NULL DEFAULT 0,
    进货价            decimal(18,2)  NULL,                 -- 进货价～最低售价、提成比例、兼职提成：业务员提成
    市场价            decimal(18,2)  NULL,
    零售价            decimal(18,2)  NULL,
    最低售价          decimal(18,2)  NULL,
    提成比例          decimal(18,4)  NULL,
    兼职提成          decimal(18,4)  NULL,
    CorpID            int            NULL
)
GO

CREATE TABLE JXCI_仓库信息 (
    Item              int            IDENTITY(1,1) NOT NULL PRIMARY KEY,
    仓库名称          nvarchar(100)  NULL,
    排序号            int            NULL DEFAULT 0,
    禁用              int            NULL DEFAULT 0,
    小票模板          int            NULL,
    退货小票模板      int            NULL,
    CorpID            int            NULL
)
GO

CREATE TABLE JXCX_销售订单 (
    单号              varchar(30)    NOT NULL PRIMARY KEY,
    单据日期          datetime       NULL,
    销售日期          datetime       NULL,
    经手人编号        bigint         NULL,
    经手人            nvarchar(50)   NULL,
    业务员编号        bigint         NULL,
    CorpID            int            NULL
)
GO

CREATE TABLE JXCX_销售订单明细 (
    AI                int            IDENTITY(1,1) NOT NULL PRIMARY KEY,
    单号              varchar(30)    NULL,
    商品编号          int            NULL,
    数量              decimal(18,2)  NULL DEFAULT 0,
    已出库数量        decimal(18,2)  NULL DEFAULT 0,
    单价              decimal(18,2)  NULL DEFAULT 0,
    金额              decimal(18,2)  NULL DEFAULT 0,       -- 业务员提成按金额
    入库状态          int            NULL DEFAULT 0,
    结算单号          int            NULL,
    结算状态          int            NULL DEFAULT 0,
    CorpID            int            NULL
)
GO

CREATE TABLE JXC_入库单 (
    单号              varchar(30)    NOT NULL PRIMARY KEY,
    入库时间          datetime       NULL,
    业务类型          int            NULL,
    CorpID            int            NULL
)
GO

CREATE TABLE JXC_入库单明细 (
    AI                int            IDENTITY(1,1) NOT NULL PRIMARY KEY,
    单号              varchar(30)    NULL,
    商品编号          int            NULL,
    数量              decimal(18,2)  NULL DEFAULT 0,
    单价              decimal(18,2)  NULL DEFAULT 0,
    入库状态          int            NULL DEFAULT 0,
    CorpID            int            NULL
)
GO

CREATE TABLE JXC_库存状况表 (
    AI                int            IDENTITY(1,1) NOT NULL PRIMARY KEY,
    仓库              int            NULL,
    商品编号          int            NULL,
    库存数量          int            NULL DEFAULT 0,
    进货单价          decimal(18,2)  NULL DEFAULT 0,
    CorpID            int            NULL
)
GO

CREATE TABLE CO_表单模板 (
    编号              int            IDENTITY(1,1) NOT NULL PRIMARY KEY,
    模板类型          int            NULL,
    模板名称          nvarchar(100)  NULL,
    模板设置          ntext          NULL,
    分页模板内容      ntext          NULL,
    末页模板内容      ntext          NULL,
    日期格式          varchar(30)    NULL,
    单页显示项目数    int            NULL,
    备注条款          ntext          NULL,
    CorpID            int            NULL DEFAULT 0,
    f                 int            NULL DEFAULT 0,
    Lang              varchar(10)    NULL
)
GO
