/*
  OA 邮件与短信的菜单、权限与基础行
  个人办公：写邮件、我的邮件模板、我的 SMTP 邮箱、手机短信、邮件帮助；系统管理：单位 SMTP 邮箱
  单位 2 启用短信平台（使用系统短信猫）并填了自己的 Nexmo 帐户；剩余短信数不预置（由系统方充值）
*/
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFONEEML', 'EAFONE', N'写邮件', N'写内部与外部邮件', '/oa/email/write.aspx', 11, 0, 1, 0, 1, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFONEETP', 'EAFONE', N'我的邮件模板', N'写信时存的模板', '/oa/email/mytemplate.aspx', 12, 0, 1, 0, 1, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFONESMT', 'EAFONE', N'我的SMTP邮箱', N'给外部收件人发信的个人邮箱', '/oa/email/mysmtp.aspx', 13, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFONESMS', 'EAFONE', N'手机短信', N'发送手机短信', '/oa/sms/sendsms.aspx', 14, 0, 1, 0, 1, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFONEEHP', 'EAFONE', N'邮件帮助', N'邮件与短信的使用说明', '/oa/htmlview.aspx?id=OA_EmailHelp', 15, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFSYSUSM', 'EAFSYS', N'单位SMTP邮箱', N'单位发信用的邮箱', '/Organ/unitsmtp.aspx', 11, 0, 1, 0, 0, 0, 0, 1)
GO

INSERT INTO EA_GroupMenuPurview (GroupCode, MenuCode, ClassXml) VALUES ('ADMWDA', 'EAFONEEML', NULL)
INSERT INTO EA_GroupMenuPurview (GroupCode, MenuCode, ClassXml) VALUES ('ADMWDA', 'EAFONEETP', NULL)
INSERT INTO EA_GroupMenuPurview (GroupCode, MenuCode, ClassXml) VALUES ('ADMWDA', 'EAFONESMT', NULL)
INSERT INTO EA_GroupMenuPurview (GroupCode, MenuCode, ClassXml) VALUES ('ADMWDA', 'EAFONESMS', NULL)
INSERT INTO EA_GroupMenuPurview (GroupCode, MenuCode, ClassXml) VALUES ('ADMWDA', 'EAFONEEHP', NULL)
GO

-- 邮件帮助（所有单位共用，c=0）
INSERT INTO CO_HtmlVar (k, n, h, p, subs, c)
VALUES ('OA_EmailHelp', N'邮件帮助', N'<p>写邮件：内部收件人收到消息提示；外部收件人通过所选的发送邮箱（我的SMTP邮箱或单位SMTP邮箱）发出。</p>', NULL, 'OA', 0)
GO

-- 单位 2 的短信平台设置（与 /oa/functionset.aspx 存的相同：Type=2，subs='OA'）
INSERT INTO CO_Config (CorpID, Type, Name, Value, subs) VALUES (2, 2, 'SMS_Enabled', '1', 'OA')
INSERT INTO CO_Config (CorpID, Type, Name, Value, subs) VALUES (2, 2, 'SMS_CatFrom', '2', 'OA')
INSERT INTO CO_Config (CorpID, Type, Name, Value, subs) VALUES (2, 2, 'SMS_NexmoKey', 'unit2key&unit2secret', 'OA')
GO
