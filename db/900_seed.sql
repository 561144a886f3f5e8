/*
  启动所需的数据（框架部分）：单位、用户、用户组、系统菜单与功能、权限、配置、我的桌面
  密码均为 123456：MD5（StrLib.Encrypt_MD5，UTF-8，32 位大写十六进制）= E10ADC3949BA59ABBE56E057F20F883E
  单位 1 是 HDGrid 的试用单位，这里不建；单位 2、3 是普通的已购买单位。
*/

-- 单位
INSERT INTO ZZ_Unit (ID, PID, Name, AdminID, Addr, Tel, IsOA, CorpType)
VALUES (2, 0, N'示例科技有限公司', 100001, N'示例市示例路 1 号', '0000-00000001', 1, 1)
INSERT INTO ZZ_Unit (ID, PID, Name, AdminID, Addr, Tel, IsOA, CorpType)
VALUES (3, 0, N'示例科技第二分公司', 100003, N'示例市示例路 2 号', '0000-00000002', 1, 1)
GO

-- 部门（树根 1 是单位本身，部门编号从 2 起，一级部门的上级为 1）
INSERT INTO ZZ_Dept (id, pid, name, FullName, sort, layer, islast, enabled, IsAlone, CorpID)
VALUES (2, 1, N'综合部', N'综合部', 2, 1, 1, 1, 0, 2)
INSERT INTO ZZ_Dept (id, pid, name, FullName, sort, layer, islast, enabled, IsAlone, CorpID)
VALUES (3, 1, N'综合部', N'综合部', 3, 1, 1, 1, 0, 3)
GO

-- 登录用户：100001 超级管理员（单位 2，ADM 组）；100002 普通用户（单位 2）；100003 单位 3 的用户（与 100001 同用户名 admin，用于多单位选择）
INSERT INTO EA_User (UserID, Password, CorpID, ClassCode, JobState, IsOpen, DefaultSystemCode)
VALUES (100001, 'E10ADC3949BA59ABBE56E057F20F883E', 2, '01', 2, 1, 'EAF')
INSERT INTO EA_User (UserID, Password, CorpID, ClassCode, JobState, IsOpen, DefaultSystemCode)
VALUES (100002, 'E10ADC3949BA59ABBE56E057F20F883E', 2, '03', 2, 1, 'EAF')
INSERT INTO EA_User (UserID, Password, CorpID, ClassCode, JobState, IsOpen, DefaultSystemCode)
VALUES (100003, 'E10ADC3949BA59ABBE56E057F20F883E', 3, '03', 2, 1, 'EAF')
GO

INSERT INTO EAE_User (userid, corpid, username, pwd) VALUES (100001, 2, N'admin', 'E10ADC3949BA59ABBE56E057F20F883E')
INSERT INTO EAE_User (userid, corpid, username, pwd) VALUES (100002, 2, N'user1', 'E10ADC3949BA59ABBE56E057F20F883E')
INSERT INTO EAE_User (userid, corpid, username, pwd) VALUES (100003, 3, N'admin', 'E10ADC3949BA59ABBE56E057F20F883E')
GO

-- 人员（JobState 1 = 在职）
INSERT INTO ZZ_Person (UserID, CorpID, PersonName, PersonCode, DeptID, Email, Mobile, JobState, IsAdmin)
VALUES (100001, 2, N'系统管理员', N'admin', '2', 'admin@example.com', '13800000001', 1, 1)
INSERT INTO ZZ_Person (UserID, CorpID, PersonName, PersonCode, DeptID, Email, Mobile, JobState, IsAdmin)
VALUES (100002, 2, N'张三', N'user1', '2', 'user1@example.com', '13800000002', 1, 0)
INSERT INTO ZZ_Person (UserID, CorpID, PersonName, PersonCode, DeptID, Email, Mobile, JobState, IsAdmin)
VALUES (100003, 3, N'李四', N'admin', '3', 'admin3@example.com', '13800000003', 1, 1)
GO

-- 用户组：ADM 超级管理员组（根）；ADMWDA 普通员工（角色）
INSERT INTO EA_UserGroup (GroupCode, GroupName, ParentCode, GroupMemo, GroupType, IsInherit, IsLastLevel, UserID, sort)
VALUES ('ADM', N'超级管理员组', '0', N'拥有所有权限', 0, 0, 0, 0, 1)
INSERT INTO EA_UserGroup (GroupCode, GroupName, ParentCode, GroupMemo, GroupType, IsInherit, IsLastLevel, UserID, sort)
VALUES ('ADMWDA', N'普通员工', 'ADM', N'个人办公', 0, 0, 1, 0, 2)
GO

INSERT INTO EA_UserGroupUser (GroupCode, UserID) VALUES ('ADM', 100001)
INSERT INTO EA_UserGroupUser (GroupCode, UserID) VALUES ('ADMWDA', 100002)
INSERT INTO EA_UserGroupUser (GroupCode, UserID) VALUES ('ADMWDA', 100003)
GO

-- 维护账号 999999（单位 2，用户名 maint，密码同上）：012 清除数据页的两个按钮只对它启用，083 单位授权页只对它列出个性化功能。
-- 普通登录账号，不入任何组；个人授予两个菜单，工作台才列出这两处：清除数据 EAFSYSCLR（该页检查本页地址的权限），单位角色 EAFSYSCRL（由它进入 083）
INSERT INTO EA_User (UserID, Password, CorpID, ClassCode, JobState, IsOpen, DefaultSystemCode)
VALUES (999999, 'E10ADC3949BA59ABBE56E057F20F883E', 2, '03', 2, 1, 'EAF')
INSERT INTO EAE_User (userid, corpid, username, pwd) VALUES (999999, 2, N'maint', 'E10ADC3949BA59ABBE56E057F20F883E')
INSERT INTO EA_UserPurview (UserID, AgentID, Code, IsMenu, Type) VALUES (999999, 0, 'EAFSYSCLR', 1, 1)
INSERT INTO EA_UserPurview (UserID, AgentID, Code, IsMenu, Type) VALUES (999999, 0, 'EAFSYSCRL', 1, 1)
GO

-- 系统菜单：EAF 企业应用平台 → EAFONE 个人办公 / EAFSYS 系统管理 → 末级菜单
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAF', '0', N'企业应用平台', N'企业应用平台', '/mydesk.aspx', 1, 0, 1, 0, 0, 0, 0, 0)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFONE', 'EAF', N'个人办公', N'个人办公', NULL, 1, 0, 1, 0, 0, 0, 0, 0)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFSYS', 'EAF', N'系统管理', N'系统管理', NULL, 9, 0, 1, 0, 0, 0, 0, 0)
GO

INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFONEDSK', 'EAFONE', N'我的桌面', N'公告、邮件、待办与事件', '/mydesk.aspx', 1, 0, 1, 0, 1, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFONEPWD', 'EAFONE', N'修改密码', N'修改登录密码', '/ModifyPwd.aspx', 2, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFONESOR', 'EAFONE', N'系统排序', N'工作台的系统顺序与显示数量', '/SystemOrder.aspx', 3, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFONEAGT', 'EAFONE', N'我的代理', N'设置代理人', '/Agent/AgentList.aspx', 4, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFONEINF', 'EAFONE', N'个人资料', N'昵称、头像与个性签名', '/abc/perinfo.aspx', 5, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFSYSGDE', 'EAFSYS', N'设置向导', N'单位开始使用时的设置步骤与公告', '/SettingsGuide.aspx', 0, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFSYSNTC', 'EAFSYS', N'公告管理', N'发布与管理系统公告', '/NoticeManage/NoticeList.aspx', 1, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFSYSLOG', 'EAFSYS', N'日志查询', N'查询操作日志', '/LogManage/LogList.aspx', 2, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFSYSSMM', 'EAFSYS', N'菜单管理', N'系统菜单与功能', '/SystemMenu/ListMenu.aspx', 3, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFSYSGUP', 'EAFSYS', N'角色组管理', N'用户组、组成员与组权限', '/UserGroup/ListGroup.aspx', 4, 0, 1, 0, 0, 0, 0, 1)
INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFSYSLDS', 'EAFSYS', N'选择系统', N'可授权的系统及其一级菜单', '/SystemMenu/LoadSystem.aspx', 6, 0, 1, 0, 0, 0, 0, 1)
GO

-- 菜单功能
INSERT INTO EA_SystemFunction (FunctionCode, MenuCode, FunctionName, FunctionTip, TypeSelectionZone, OrderNum)
VALUES ('EAFSYSNTCADM', 'EAFSYSNTC', N'公告管理', N'发布、修改、删除公告', 'SubSystems', 1)
INSERT INTO EA_SystemFunction (FunctionCode, MenuCode, FunctionName, FunctionTip, TypeSelectionZone, OrderNum)
VALUES ('EAFSYSLOGSEL', 'EAFSYSLOG', N'日志查看', N'查看操作日志', 'SubSystems', 1)
INSERT INTO EA_SystemFunction (FunctionCode, MenuCode, FunctionName, FunctionTip, TypeSelectionZone, OrderNum)
VALUES ('EAFSYSSMMADM', 'EAFSYSSMM', N'菜单管理', N'增加、修改、删除菜单与功能', 'SubSystems', 1)
INSERT INTO EA_SystemFunction (FunctionCode, MenuCode, FunctionName, FunctionTip, TypeSelectionZone, OrderNum)
VALUES ('EAFSYSGUPALL', 'EAFSYSGUP', N'组配置管理', N'管理所有用户组', NULL, 1)
INSERT INTO EA_SystemFunction (FunctionCode, MenuCode, FunctionName, FunctionTip, TypeSelectionZone, OrderNum)
VALUES ('EAFSYSGUPPRT', 'EAFSYSGUP', N'组配置管理(分管)', N'管理分管的用户组', NULL, 2)
GO

-- 权限：ADM 组拥有全部编码，这里只给出带周边分类（全部子系统）的功能；普通员工可用个人办公的菜单
INSERT INTO EA_GroupFunctionPurview (GroupCode, FunctionCode, ClassXml)
VALUES ('ADM', 'EAFSYSNTCADM', N'<Classes><Class Type="SubSystems"><Item>*</Item></Class></Classes>')
INSERT INTO EA_GroupFunctionPurview (GroupCode, FunctionCode, ClassXml)
VALUES ('ADM', 'EAFSYSLOGSEL', N'<Classes><Class Type="SubSystems"><Item>*</Item></Class></Classes>')
INSERT INTO EA_GroupFunctionPurview (GroupCode, FunctionCode, ClassXml)
VALUES ('ADM', 'EAFSYSSMMADM', N'<Classes><Class Type="SubSystems"><Item>*</Item></Class></Classes>')
GO

INSERT INTO EA_GroupMenuPurview (GroupCode, MenuCode, ClassXml) VALUES ('ADMWDA', 'EAFONEDSK', NULL)
INSERT INTO EA_GroupMenuPurview (GroupCode, MenuCode, ClassXml) VALUES ('ADMWDA', 'EAFONEPWD', NULL)
INSERT INTO EA_GroupMenuPurview (GroupCode, MenuCode, ClassXml) VALUES ('ADMWDA', 'EAFONESOR', NULL)
INSERT INTO EA_GroupMenuPurview (GroupCode, MenuCode, ClassXml) VALUES ('ADMWDA', 'EAFONEAGT', NULL)
INSERT INTO EA_GroupMenuPurview (GroupCode, MenuCode, ClassXml) VALUES ('ADMWDA', 'EAFONEINF', NULL)
GO

-- 系统根地址：<BIZ>/... 等地址中的 <KEY> 换成 url。
-- 端口 8080 是 start.sh 的默认端口；start.sh 每次启动时把指向 127.0.0.1 的根改为本次的 WEB_PORT。
INSERT INTO EA_Config (Ip, [Key], Value, DN)
VALUES ('0.0.0.0', 'SystemRoot',
        N'<roots><root key="BIZ" name="业务系统" url="http://127.0.0.1:8080"/><root key="OA" name="办公系统" url="http://127.0.0.1:8080"/><root key="EA" name="企业应用平台" url="http://127.0.0.1:8080"/></roots>',
        '')
GO

-- 我的桌面：模块 1 系统公告、2 电子邮件、3 待办事宜、4 事件通知；默认列宽 l/c/r
INSERT INTO COS_DeskModule (ModuleID, Title, IsPaging, AllUrl, IsClosing, OtherTitle, OtherUrl, OtherGif, RefreshM, DefaultType, Place, LineCount, ShowType, Sort, Enabled)
VALUES (1, N'系统公告', 1, '/NoticeManage/NoticeList.aspx', 0, NULL, NULL, NULL, 0, 0, 1, 6, 0, 1, 1)
INSERT INTO COS_DeskModule (ModuleID, Title, IsPaging, AllUrl, IsClosing, OtherTitle, OtherUrl, OtherGif, RefreshM, DefaultType, Place, LineCount, ShowType, Sort, Enabled)
VALUES (2, N'电子邮件', 1, '<BIZ>/oa/email/email.aspx', 0, NULL, NULL, NULL, 0, 0, 2, 6, 0, 2, 1)
INSERT INTO COS_DeskModule (ModuleID, Title, IsPaging, AllUrl, IsClosing, OtherTitle, OtherUrl, OtherGif, RefreshM, DefaultType, Place, LineCount, ShowType, Sort, Enabled)
VALUES (3, N'待办事宜', 1, NULL, 0, NULL, NULL, NULL, 5, 0, 3, 6, 0, 3, 1)
INSERT INTO COS_DeskModule (ModuleID, Title, IsPaging, AllUrl, IsClosing, OtherTitle, OtherUrl, OtherGif, RefreshM, DefaultType, Place, LineCount, ShowType, Sort, Enabled)
VALUES (4, N'事件通知', 1, NULL, 0, NULL, NULL, NULL, 5, 0, 3, 6, 0, 4, 1)
GO

INSERT INTO COS_DeskSet (UserID, l, c, r) VALUES (0, 35, 35, 30)
GO

-- 一条公告（单位 2），桌面的公告模块有内容可显示
INSERT INTO EA_SystemNews (CorpID, Title, Content, Type, TitleColor, TopDays, ReadCount, RealName, UserID, SystemCode)
VALUES (2, N'欢迎使用企业应用平台', N'<p>系统已开通。初始密码为 123456，请登录后在“个人办公 → 修改密码”中修改。</p>', 0, '#000000', 0, 0, N'系统管理员', 100001, 'EAF')
GO
