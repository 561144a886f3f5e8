/*
  OA 邮件（我的桌面的邮件模块读 V_OA_Email；写信页 104 写 OA_Email / OA_EmailRead）
  OA_Email      邮件：内部收件人账号为逗号分隔的用户号；邮件状态 0 = 草稿，1 = 定时，2 = 已发送；isdel 1 = 已删除
  OA_EmailRead  已读记录（ID = OA_Email.编号）
  V_OA_Email    邮件及其是否已读（BRead）
*/
CREATE TABLE OA_Email (
    编号              int            IDENTITY(1,1) NOT NULL PRIMARY KEY,
    内部收件人姓名    nvarchar(4000) NULL,
    内部收件人账号    varchar(4000)  NULL,
    外部收件人姓名    nvarchar(4000) NULL,
    外部收件人账号    varchar(4000)  NULL,
    发送邮箱编号      int            NULL,
    邮件主题          nvarchar(200)  NULL,
    邮件重要度        int            NULL DEFAULT 0,
    邮件内容          ntext          NULL,
    附件              nvarchar(1000) NULL,
    发件人            nvarchar(50)   NULL,
    发送时间          datetime       NULL DEFAULT GETDATE(),
    邮件状态          int            NULL DEFAULT 0,
    CorpID            int            NULL,
    UserID            bigint         NULL,
    OutSendState      int            NULL DEFAULT 0,       -- 外部收件人是否发送成功
    修改时间          datetime       NULL,                 -- 草稿的保存时间
    isdel             int            NULL DEFAULT 0
)
GO

CREATE TABLE OA_EmailRead (
    AutoCode          int            IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ID                int            NOT NULL,
    UserID            bigint         NOT NULL,
    ViewTime          datetime       NULL DEFAULT GETDATE()
)
GO

CREATE VIEW V_OA_Email AS
SELECT E.*, CASE WHEN EXISTS(SELECT 1 FROM OA_EmailRead R WHERE R.ID=E.编号) THEN 1 ELSE 0 END AS BRead
FROM OA_Email E
GO
