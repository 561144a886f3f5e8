/*
  HDGrid 业务钩子：工单流程（CALDATO.BIZ.Lib.AjaxInvoke）写的表；工单、派工、审核、费用、配件、库存表在 311_gd.sql
  SGD_用户投诉          受理状态 0 待受理、1 已受理、5 负激励（写一条 SGD_正负激励）
  SGD_正负激励          激励类型 1 正、-1 负；处理状态 0 待审核、1 审核通过（可申诉）、2 不通过、3 申诉中、4 申诉完结
  SGD_进程反馈          工单处理进程（配件需求 7-4 模糊申请、7-5 配件申请）
  SGD_特殊申请          申请类别 5 保修变更、6 责任认定、8 一键完工；状态 0 待审、1 退回、3 待二审、4 待三审、5 审核完毕
  SGD_备件模糊申请      受理后转为一条 SGD_工单配件申请
  SGD_工单收单/交单     网点工程师交单（收单状态 1）、汇总交单、呼叫中心收单（收单状态 2）
  SGD_工单取机          用户取机；实收与结单金额不一致时审核状态 0
  SCW_工单结算表        （表在 312_cw.sql）结算状态 3 待交单待收单、2 待收单、1 待交单、0 已结清
  SBI_激励原因 / SBI_审核结果  基础资料（LS_EAF 四段名解析到同一库）
*/
CREATE TABLE SGD_用户投诉 (
    ID                int           NOT NULL PRIMARY KEY,
    工单号            varchar(50)   NULL,
    投诉对象编号      bigint        NULL,
    投诉对象          nvarchar(50)  NULL,
    投诉内容          ntext         NULL,
    投诉人            nvarchar(50)  NULL,
    投诉时间          datetime      NULL DEFAULT GETDATE(),
    受理状态          int           NULL DEFAULT 0,
    受理说明          nvarchar(500) NULL,
    负激励原因        int           NULL,
    负激励金额        decimal(18,2) NULL,
    TipID             int           NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE SGD_正负激励 (
    ID                int           NOT NULL PRIMARY KEY,
    工单号            varchar(50)   NULL,
    激励对象编号      bigint        NULL,
    激励对象          nvarchar(50)  NULL,
    激励类型          int           NULL,
    激励原因          int           NULL,
    激励金额          decimal(18,2) NULL,
    激励说明          nvarchar(500) NULL,
    提交人编号        bigint        NULL,
    提交人            nvarchar(50)  NULL,
    提交时间          datetime      NULL,
    处理状态          int           NULL DEFAULT 0,
    审核意见          nvarchar(500) NULL,
    申诉理由          nvarchar(500) NULL,
    TipID             int           NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE SGD_进程反馈 (
    ID                int           NOT NULL PRIMARY KEY,
    工单号            varchar(50)   NULL,
    进程状态          int           NULL,
    状态原因          int           NULL,
    进程描述          ntext         NULL,
    预约上门时间      datetime      NULL,
    反馈人编号        bigint        NULL,
    反馈人            nvarchar(50)  NULL,
    反馈时间          datetime      NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE SGD_特殊申请 (
    ID                int           NOT NULL PRIMARY KEY,
    单号              varchar(50)   NULL,
    工单号            varchar(50)   NULL,
    申请类别          int           NULL,
    申请说明          ntext         NULL,
    提交人编号        bigint        NULL,
    提交人            nvarchar(50)  NULL,
    提交时间          datetime      NULL DEFAULT GETDATE(),
    审核结果1         int           NULL,
    审核结果2         int           NULL,
    审核结果3         int           NULL,
    状态              int           NULL DEFAULT 0,
    EXTS1             nvarchar(50)  NULL,
    EXTI1             bigint        NULL,
    EXTS2             nvarchar(50)  NULL,
    EXTN1             decimal(18,2) NULL,
    TipID             int           NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE SGD_工单附件 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    工单号            varchar(50)   NULL,
    业务类型          int           NULL,                 -- 1 特殊申请
    业务单号          varchar(50)   NULL,
    附件类型          nvarchar(50)  NULL,
    文件              nvarchar(200) NULL,
    UserID            bigint        NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE SGD_服务责任兑现 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    单号              varchar(50)   NULL,
    特殊申请          int           NULL,
    工单号            varchar(50)   NULL,
    责任人编号        bigint        NULL,
    责任人            nvarchar(50)  NULL,
    责任兑现金额      decimal(18,2) NULL,
    责任说明          ntext         NULL,
    提交人编号        bigint        NULL,
    提交人            nvarchar(50)  NULL,
    提交时间          datetime      NULL,
    状态              int           NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE SGD_备件模糊申请 (
    ID                int           NOT NULL PRIMARY KEY,
    工单号            varchar(50)   NULL,
    备件名称          nvarchar(100) NULL,
    备件描述          nvarchar(500) NULL,
    机器型号          nvarchar(100) NULL,
    机器编号          nvarchar(100) NULL,
    申请数量          int           NULL,
    申请人编号        bigint        NULL,
    申请人            nvarchar(50)  NULL,
    申请时间          datetime      NULL,
    子公司            int           NULL,
    受理状态          int           NULL DEFAULT 0,
    TipID             int           NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE SGD_工单交单 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    单号              varchar(50)   NULL,
    交单人编号        bigint        NULL,
    交单人            nvarchar(50)  NULL,
    工单数            int           NULL,
    备注              nvarchar(500) NULL,
    收单人编号        bigint        NULL,
    收单人            nvarchar(50)  NULL,
    收单时间          datetime      NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE SGD_工单收单 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    单号              varchar(50)   NULL,
    收单金额          decimal(18,2) NULL,
    备注              nvarchar(500) NULL,
    收单人编号        bigint        NULL,
    收单时间          datetime      NULL DEFAULT GETDATE(),
    CorpID            int           NULL
)
GO
CREATE TABLE SGD_工单收单明细 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    收单号            varchar(50)   NULL,
    交单号            varchar(50)   NULL,
    工单号            varchar(50)   NULL,
    状态              int           NULL DEFAULT 0,
    CorpID            int           NULL
)
GO
CREATE TABLE SGD_工单取机 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    工单号            varchar(50)   NULL,
    结单金额          decimal(18,2) NULL,
    实收金额          decimal(18,2) NULL,
    审核状态          int           NULL DEFAULT 1,
    取机时间          datetime      NULL DEFAULT GETDATE(),
    CorpID            int           NULL
)
GO
CREATE TABLE CRM_客户联系人 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    单位编号          int           NULL,                 -- CRM_客户信息.ID
    联系人            nvarchar(50)  NULL,
    电话              varchar(50)   NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE SBI_激励原因 (ID int NOT NULL PRIMARY KEY, 激励原因 nvarchar(100) NULL, 序号 int NULL DEFAULT 0)
GO
CREATE TABLE SBI_审核结果 (ID int NOT NULL PRIMARY KEY, 审核结果 nvarchar(100) NULL, 激励金额 decimal(18,2) NULL, 是否可以申诉 int NULL DEFAULT 0)
GO
