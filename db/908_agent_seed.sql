/*
  代理的数据：个人办公下的“切换代理”（代理人可用，代理时也能切换回自己）。
  “我的代理”（/Agent/AgentList.aspx）已在 900_seed.sql；代理人授权、代理组与代理人权限页由“我的代理”的按钮打开。
*/

INSERT INTO EA_SystemMenu (MenuCode, ParentCode, MenuName, MenuTip, LinkUrl, OrderNum, Type, IsOpen, Deving, CanAgent, CanDel, IsLoading, IsLastMenu)
VALUES ('EAFONECAG', 'EAFONE', N'切换代理', N'以被代理人的身份工作，或切换回自己', '/Agent/changeagent.aspx', 6, 0, 1, 0, 1, 0, 0, 1)
GO

INSERT INTO EA_GroupMenuPurview (GroupCode, MenuCode, ClassXml) VALUES ('ADMWDA', 'EAFONECAG', NULL)
GO
