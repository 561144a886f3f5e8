/*
  系统菜单管理（菜单、末级菜单与功能在 100_framework.sql 的 EA_SystemMenu / EA_SystemFunction）
  EA_ClassConfig  周边分类（权限范围）的配置：功能页列出可选的分类（TypeSelectionZone）
*/
CREATE TABLE EA_ClassConfig (
    AutoCode          int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name              nvarchar(100) NOT NULL,
    Type              varchar(60)   NOT NULL
)
GO
