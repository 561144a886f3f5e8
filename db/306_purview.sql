/*
  权限：组与个人的可授权菜单、周边分类（权限范围）的配置
  组与个人的可使用权限表（EA_GroupMenuPurview、EA_GroupFunctionPurview、EA_UserPurview）与授权配置 EA_GrantConfig 在 100_framework.sql。
*/

-- 组可授权的菜单（系统或菜单）：组成员可以把这些系统/菜单下的权限授予别人
CREATE TABLE EA_GroupMenuGrant (
    AutoCode          int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    GroupCode         varchar(60)   NOT NULL,
    MenuCode          varchar(60)   NOT NULL
)
GO

-- 个人的可授权菜单：Type 1 可授权，0 拒绝（不继承所在组的这一项）
CREATE TABLE EA_UserMenuGrant (
    AutoCode          int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    UserID            bigint        NOT NULL,
    MenuCode          varchar(60)   NOT NULL,
    Type              int           NOT NULL DEFAULT 1
)
GO

-- 周边分类（权限范围）的配置：ClassXml 中 <Class Type="..."> 的类型
