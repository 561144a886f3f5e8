/*
  HDGrid 业务钩子：OA 办公（DRASANEX.OA.Lib.AjaxInvoke）与 POS 会员（DRASANEX.JXC.Lib.AI_SY）写的表
  OA_考勤设置 / OA_考勤记录          考勤规则（上班日 0 每天、1–7 星期几、8 周末；登记类型 0 上班、1 下班；时间 'HH:mm'）与登记
  OA_深圳中控考勤机数据              考勤机导入的每日数据，月报表按它统计
  OA_工作计划 / OA_工作总结          Type 1 周、2 月、3 年；交给上级主管（TipID 为给主管的提示）
  OA_待办事宜                        状态 0 未办、1 办理中、2 已完成、4 已取消；提醒时间交数据服务
  OAB_*                             办公用品：用品信息、库存状况、入库单（入库类型 1 采购入库、2 领用退回）、
                                    出库单（出库类型 1 领用、2 退货）与明细、库存盘点单与明细（单号为空的明细是本人未提交的盘点）
  XM_任务单                          任务状态 0 已下达、1 已接受、2 已结单、3 申请结单、4 已取消
  XM_问题反馈                        处理状态 0 待处理、1 处理中、2 已解决、4 不处理
  OA_公告通知                        状态 0 待审核、1 审核通过（显示）、2 审核不通过、3 屏蔽
  SY_会员信息 / SY_积分兑换 / SY_充值  POS 会员的余额与积分；兑换类型 1 换余额、2 换礼品
*/

CREATE TABLE OA_考勤设置 (
    编号              int            IDENTITY(1,1) NOT NULL PRIMARY KEY,
    上班日            int            NULL DEFAULT 0,
    排班类型          int            NULL,
    班次              int            NULL DEFAULT 1,
    登记次序          int            NULL DEFAULT 1,
    登记类型          int            NULL DEFAULT 0,
    规定时间          varchar(5)     NULL,
    起始时间          varchar(5)     NULL,
    终止时间          varchar(5)     NULL,
    CorpID            int            NULL
)
GO

CREATE TABLE OA_考勤记录 (
    编号              int            IDENTITY(1,1) NOT NULL PRIMARY KEY,
    登记编号          int            NULL,
    排班类型          int            NULL,
    班次              int            NULL,
    登记类型          int            NULL,
    姓名              nvarchar(50)   NULL,
    年度              int            NULL,
    月份              int            NULL,
    日期              int            NULL,
    登记时间          datetime       NULL,
    违规类型          int            NULL DEFAULT 0,
    违规分钟数        int            NULL DEFAULT 0,
    IP                varchar(50)    NULL,
    照片              nvarchar(200)  NULL,
    备注              nvarchar(500)  NULL,
    CorpID            int            NULL,
    UserID            bigint         NULL
)
GO

CREATE TABLE OA_深圳中控考勤机数据 (
    编号              int            IDENTITY(1,1) NOT NULL PRIMARY KEY,
    UserID            bigint         NULL,
    姓名              nvarchar(50)   NULL,
    部门              nvarchar(100)  NULL,
    日期              datetime       NULL,
    应到              decimal(18,2)  NULL,
    实到              decimal(18,2)  NULL,
    平日加班          decimal(18,2)  NULL,
    周末加班          decimal(18,2)  NULL,
    节假日加班        decimal(18,2)  NULL,
    是否旷工          int            NULL DEFAULT 0,
    CorpID            int            NULL
)
GO

CREATE TABLE OA_工作计划 (
    Item              int            IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Type              int            NULL DEFAULT 1,
    姓名              nvarchar(50)   NULL,
    计划日期          datetime       NULL,
    计划内容          ntext          NULL,
    附件              nvarchar(500)  NULL,
    上级主管          nvarchar(50)   NULL,
    上级主管编号      bigint         NULL,
    TipID             int            NULL,
    CorpID            int            NULL,
    UserID            bigint         NULL
)
GO

CREATE TABLE OA_工作总结 (
    Item              int            IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Type              int            NULL DEFAULT 1,
    姓名              nvarchar(50)   NULL,
    总结日期          datetime       NULL,
    总结内容          ntext          NULL,
    附件              nvarchar(500)  NULL,
    上级主管          nvarchar(50)   NULL,
    上级主管编号      bigint         NULL,
    TipID             int            NULL,
    CorpID            int            NULL,
    UserID            bigint         NULL
)
GO

CREATE TABLE OA_待办事宜 (
    编号              int            IDENTITY(1,1) NOT NULL PRIMARY KEY,
    标题              nvarchar(200)  NULL,
    内容              ntext          NULL,
    提醒时间          datetime       NULL,
    状态              int            NULL DEFAULT 0,
    CorpID            int            NULL,
    UserID            bigint         NULL
)
GO

CREATE TABLE OAB_办公用品信息 (
    ID                int            NOT NULL PRIMARY KEY,
    名称              nvarchar(100)  NULL,
    规格              nvarchar(100)  NULL,
    单位              nvarchar(20)   NULL,
    进货价            decimal(18,2)  NULL DEFAULT 0,
    期初库存          int            NULL DEFAULT 0,
    库存              int            NULL DEFAULT 0,
    用量              int            NULL DEFAULT 0,
    CorpID            int            NULL
)
GO

CREATE TABLE OAB_用品库存状况 (
    编号              int            IDENTITY(1,1) NOT NULL PRIMARY KEY,
    用品编号          int            NOT NULL,
    用品名称          nvarchar(100)  NULL,
    进货单价          decimal(18,2)  NULL DEFAULT 0,
    入库数量          int            NULL DEFAULT 0,
    入库时间          datetime       NULL,
    库存数量          int            NULL DEFAULT 0,
    期初数量          int            NULL DEFAULT 0,
    供货商            nvarchar(100)  NULL,
    CorpID            int            NULL
)
GO

CREATE TABLE OAB_用品入库单 (
    单号              varchar(50)    NOT NULL PRIMARY KEY,
    入库类型          int            NULL DEFAULT 1,
    直接入库          int            NULL DEFAULT 0,
    供货商            nvarchar(100)  NULL,
    入库状态          int            NULL DEFAULT 0,
    入库人编号        bigint         NULL,
    入库人            nvarchar(50)   NULL,
    入库时间          datetime       NULL,
    备注              nvarchar(500)  NULL,
    CorpID            int            NULL,
    UserID            bigint         NULL
)
GO

CREATE TABLE OAB_用品入库单明细 (
    编号              int            IDENTITY(1,1) NOT NULL PRIMARY KEY,
    单号              varchar(50)    NULL,
    用品编号          int            NULL,
    用品名称          nvarchar(100)  NULL,
    数量              int            NULL DEFAULT 0,
    单价              decimal(18,2)  NULL DEFAULT 0,
    入库状态          int            NULL DEFAULT 0,
    CorpID            int            NULL
)
GO

CREATE TABLE OAB_用品出库单 (
    单号              varchar(50)    NOT NULL PRIMARY KEY,
    出库类型          int            NULL DEFAULT 1,
    领用人            nvarchar(50)   NULL,
    出库状态          int            NULL DEFAULT 0,
    出库时间          datetime       NULL,
    备注              nvarchar(500)  NULL,
    CorpID            int            NULL,
    UserID            bigint         NULL
)
GO

CREATE TABLE OAB_用品出库单明细 (
    编号              int            IDENTITY(1,1) NOT NULL PRIMARY KEY,
    单号              varchar(50)    NULL,
    用品编号          int            NULL,
    用品名称          nvarchar(100)  NULL,
    数量              int            NULL DEFAULT 0,
    出库状态          int            NULL DEFAULT 0,
    CorpID            int            NULL
)
GO

CREATE TABLE OAB_库存盘点单 (
    单号              varchar(50)    NOT NULL PRIMARY KEY,
    调整库存          int            NULL DEFAULT 0,
    盘点日期          datetime       NULL,
    备注              nvarchar(500)  NULL,
    CorpID            int            NULL,
    UserID            bigint         NULL
)
GO

CREATE TABLE OAB_库存盘点单明细 (
    编号              int            IDENTITY(1,1) NOT NULL PRIMARY KEY,
    单号              varchar(50)    NULL,
    用品编号          int            NULL,
    用品名称          nvarchar(100)  NULL,
    单价              decimal(18,2)  NULL,
    应有库存          int            NULL,
    盘点库存          int            NULL,
    差异库存          int            NULL,
    CorpID            int            NULL,
    UserID            bigint         NULL
)
GO

CREATE TABLE XM_任务单 (
    编号              int            IDENTITY(1,1) NOT NULL PRIMARY KEY,
    任务单号          varchar(50)    NULL,
    任务名称          nvarchar(200)  NULL,
    任务描述          ntext          NULL,
    附件              nvarchar(500)  NULL,
    下达人            nvarchar(50)   NULL,
    执行人            nvarchar(50)   NULL,
    执行人编号        bigint         NULL,
    完成期限          datetime       NULL,
    任务状态          int            NULL DEFAULT 0,
    TipID             int            NULL,
    CorpID            int            NULL,
    UserID            bigint         NULL
)
GO

CREATE TABLE XM_问题反馈 (
    编号              varchar(50)    NOT NULL PRIMARY KEY,
    标题              nvarchar(200)  NULL,
    内容              ntext          NULL,
    提交人            nvarchar(50)   NULL,
    接收人            nvarchar(50)   NULL,
    接收人编号        bigint         NULL,
    处理状态          int            NULL DEFAULT 0,
    处理结果          ntext          NULL,
    TipID             int            NULL,
    CorpID            int            NULL,
    UserID            bigint         NULL
)
GO

CREATE TABLE OA_公告通知 (
    AI                int            IDENTITY(1,1) NOT NULL PRIMARY KEY,
    标题              nvarchar(200)  NULL,
    内容              ntext          NULL,
    发布人            nvarchar(50)   NULL,
    发布时间          datetime       NULL DEFAULT GETDATE(),
    审核人            nvarchar(200)  NULL,
    审核人编号        varchar(500)   NULL,
    状态              int            NULL DEFAULT 0,
    TipID             int            NULL,
    CorpID            int            NULL,
    UserID            bigint         NULL
)
GO

CREATE TABLE SY_会员信息 (
    ID                int            IDENTITY(1,1) NOT NULL PRIMARY KEY,
    会员卡号          varchar(50)    NULL,
    姓名              nvarchar(50)   NULL,
    手机              varchar(50)    NULL,
    余额              decimal(18,2)  NULL DEFAULT 0,
    积分              int            NULL DEFAULT 0,
    sync              int            NULL DEFAULT 1,
    ut                datetime       NULL,
    CorpID            int            NULL
)
GO

CREATE TABLE SY_积分兑换 (
    ID                int            IDENTITY(1,1) NOT NULL PRIMARY KEY,
    会员标识          int            NULL,
    兑换类型          int            NULL DEFAULT 1,
    兑换积分          int            NULL DEFAULT 0,
    礼品              nvarchar(100)  NULL,
    兑换时间          datetime       NULL DEFAULT GETDATE(),
    sync              int            NULL DEFAULT 1,
    CorpID            int            NULL,
    UserID            bigint         NULL
)
GO

CREATE TABLE SY_充值 (
    ID                int            IDENTITY(1,1) NOT NULL PRIMARY KEY,
    会员标识          int            NULL,
    充值金额          decimal(18,2)  NULL DEFAULT 0,
    赠送金额          decimal(18,2)  NULL DEFAULT 0,
    当前余额          decimal(18,2)  NULL DEFAULT 0,
    充值时间          datetime       NULL DEFAULT GETDATE(),
    sync              int            NULL DEFAULT 1,
    CorpID            int            NULL,
    UserID            bigint         NULL
)
GO
