/*
  OA 邮件与短信
  OA_EmailTemplate   我的邮件模板（写信页“存为模板”，模板页列出、取内容、删除）
  OA_EmailSMTPSet    发送邮箱：类型 0 = 个人（mysmtp），1 = 单位（unitsmtp，每单位一行）
  COS_EmailSet       系统发送邮箱（按代码取，如 smtp_jqea；InformTool.Common.SSendEmail）
  COS_EmailFunction  邮件功能模板（按功能代码，{键} 替换）
  COS_SMFunction     短信功能模板
  COS_Config         系统设置（ToUserID_AdviceAndData、ToEmail_AdviceAndData）
  HR_Person          人员手机（按工号发短信）
  CO_SMS / CO_SMSRead  内部短信及其已读记录（对象类型 0 全部，1 部门，2 角色，3 用户）
  SMS_发送短信       手机短信的草稿、定时与发送记录（发送状态 1 = 已发送，0 = 未发送/失败）
  SMS_短信余额       单位在系统短信猫上剩余可发的短信数（由系统方充值，单位设置页不能改）
  CO_HtmlVar         按键取的 HTML 片段（c = 单位，0 = 默认；p 有值时转向 p）
  KF_客户联系人      客户联系人（写信页按联系人姓名取邮箱）
*/
CREATE TABLE OA_EmailTemplate (
    编号              int            IDENTITY(1,1) NOT NULL PRIMARY KEY,
    模板名称          nvarchar(100)  NULL,
    模板内容          ntext          NULL,
    排序              int            NULL DEFAULT 0,
    CorpID            int            NULL,
    UserID            bigint         NULL
)
GO

CREATE TABLE OA_EmailSMTPSet (
    编号              int            IDENTITY(1,1) NOT NULL PRIMARY KEY,
    类型              int            NOT NULL DEFAULT 0,
    发送服务器        varchar(100)   NULL,
    发送端口          int            NULL DEFAULT 25,
    显示名            nvarchar(100)  NULL,
    邮件地址          varchar(100)   NULL,
    帐户              varchar(100)   NULL,
    密码              varchar(100)   NULL,
    是否默认邮箱      int            NULL DEFAULT 0,
    排序号            int            NULL DEFAULT 0,
    CorpID            int            NULL,
    UserID            bigint         NULL
)
GO

CREATE TABLE COS_EmailSet (
    编号              int            IDENTITY(1,1) NOT NULL PRIMARY KEY,
    代码              varchar(50)    NOT NULL,
    发送服务器        varchar(100)   NULL,
    发送端口          int            NULL DEFAULT 25,
    显示名            nvarchar(100)  NULL,
    邮件地址          varchar(100)   NULL,
    帐户              varchar(100)   NULL,
    密码              varchar(100)   NULL
)
GO

CREATE TABLE COS_EmailFunction (
    编号              int            IDENTITY(1,1) NOT NULL PRIMARY KEY,
    功能代码          varchar(50)    NOT NULL,
    邮件标题          nvarchar(200)  NULL,
    内容模板          ntext          NULL,
    是否来自网页      int            NULL DEFAULT 0,
    是否启用          int            NULL DEFAULT 1
)
GO

CREATE TABLE COS_SMFunction (
    编号              int            IDENTITY(1,1) NOT NULL PRIMARY KEY,
    功能代码          varchar(50)    NOT NULL,
    发送者            nvarchar(50)   NULL,
    内容模板          nvarchar(1000) NULL,
    是否启用          int            NULL DEFAULT 1
)
GO

CREATE TABLE COS_Config (
    Name              varchar(100)   NOT NULL PRIMARY KEY,
    Value             nvarchar(4000) NULL
)
GO

CREATE TABLE HR_Person (
    PersonCode        varchar(50)    NOT NULL PRIMARY KEY,
    PersonName        nvarchar(50)   NULL,
    Mobile            varchar(50)    NULL
)
GO

CREATE TABLE CO_SMS (
    Item              int            IDENTITY(1,1) NOT NULL PRIMARY KEY,
    内容              ntext          NULL,
    发送者编号        bigint         NULL,
    发送者            nvarchar(50)   NULL,
    对象类型          int            NULL DEFAULT 3,
    接收对象          varchar(4000)  NULL,
    接收对象名称      nvarchar(4000) NULL,
    发送邮件          int            NULL DEFAULT 0,
    发送时间          datetime       NULL DEFAULT GETDATE(),
    EmailState        int            NULL DEFAULT 0,
    State             int            NULL DEFAULT 0,
    Viewed            int            NULL DEFAULT 0,
    CorpID            int            NULL,
    UserID            bigint         NULL,
    Lang              varchar(10)    NULL,
    isdel             int            NULL DEFAULT 0
)
GO

CREATE TABLE CO_SMSRead (
    AutoCode          int            IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ID                int            NOT NULL,
    UserID            bigint         NOT NULL,
    ViewTime          datetime       NULL DEFAULT GETDATE()
)
GO

CREATE TABLE SMS_发送短信 (
    Item              int            IDENTITY(1,1) NOT NULL PRIMARY KEY,
    接收者号码        varchar(4000)  NULL,
    接收者名称        nvarchar(4000) NULL,
    短信类型          int            NULL DEFAULT 0,
    短信内容          ntext          NULL,
    发送者名称        nvarchar(50)   NULL,
    是否定时发送      int            NULL DEFAULT 0,
    发送时间          datetime       NULL,
    发送状态          int            NULL DEFAULT 0,
    操作员            nvarchar(50)   NULL,
    CorpID            int            NULL,
    UserID            bigint         NULL,
    Lang              varchar(10)    NULL
)
GO

CREATE TABLE SMS_短信余额 (
    CorpID            int            NOT NULL PRIMARY KEY,
    剩余条数          int            NOT NULL DEFAULT 0
)
GO

CREATE TABLE CO_HtmlVar (
    ID                int            IDENTITY(1,1) NOT NULL PRIMARY KEY,
    k                 varchar(100)   NOT NULL,
    n                 nvarchar(100)  NULL,
    h                 ntext          NULL,
    p                 varchar(500)   NULL,
    subs              varchar(20)    NULL,
    c                 int            NOT NULL DEFAULT 0
)
GO

CREATE TABLE KF_客户联系人 (
    编号              int            IDENTITY(1,1) NOT NULL PRIMARY KEY,
    姓名              nvarchar(100)  NULL,
    联系人姓名        nvarchar(50)   NULL,
    联系人类型        nvarchar(50)   NULL,
    电子邮件          varchar(100)   NULL,
    手机              varchar(50)    NULL,
    UserID            bigint         NULL,
    CorpID            int            NULL
)
GO
