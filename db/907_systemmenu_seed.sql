/*
  系统菜单管理的数据：周边分类。
  菜单管理的入口（EAFSYSSMM 菜单管理 → /SystemMenu/ListMenu.aspx）与其功能 EAFSYSSMMADM 在 900_seed.sql；
  添加/修改菜单、末级菜单与功能的页面由 ListMenu.aspx 打开。
*/
INSERT INTO EA_ClassConfig (Name, Type) VALUES (N'子系统', 'SubSystems')
GO
