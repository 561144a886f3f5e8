/*
  用户组（角色组）模块：分类权限的分类与其选项（组、组成员、组对组管理的表在 100_framework.sql）
  EA_ClassConfig  分类：Type 为分类类型（如 SubSystems；功能的 TypeSelectionZone 以 | 分隔列出可选的分类），Name 为名称
  EA_ClassOption  分类的选项：编码分级（下级编码以上级编码开头），ParentValue 顶级为空
*/

CREATE TABLE EA_ClassConfig (
    AutoCode          int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Type              varchar(60)   NOT NULL,
    Name              nvarchar(100) NULL,
    SelectUrl         varchar(500)  NULL,                 -- 选择分类项的页面
    Memo              nvarchar(500) NULL
)
GO

CREATE TABLE EA_ClassOption (
    AutoCode          int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Type              varchar(60)   NOT NULL,
    Value             varchar(60)   NOT NULL,
    Text              nvarchar(100) NOT NULL,
    ParentValue       varchar(60)   NULL DEFAULT ''
)
GO
