/*
  HDGrid 表格：下拉字典与分类树
  CO_TypeName   代码→文字（t 表名，f 字段名，s 代码，v 文字，o 顺序；HDGrid_dll.Util.GetFieldTypeName）
  CO_TypeName2  单位的下拉选项（i 编号，t 表名，f 字段，v 文字，s 排序，d 单位；表格 CO_TypeName2、AjaxInvoke_EA.GetTypeName2DT）
                isdel 为 HDGrid 的软删除标记（RealDelete=0 时删除只置 isdel=1）
  CO_TypeName3  个人的下拉选项（u 用户）
  CO_分类       单位的分类树（HDGrid.CommonTree：id,pid,name,islast,sort,layer,enabled,CorpID）
*/

CREATE TABLE CO_TypeName (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    t                 nvarchar(100) NULL,
    f                 nvarchar(100) NULL,
    s                 int           NULL,
    v                 nvarchar(200) NULL,
    o                 int           NULL DEFAULT 0
)
GO

CREATE TABLE CO_TypeName2 (
    i                 int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    t                 nvarchar(100) NULL,
    f                 nvarchar(100) NULL,
    v                 nvarchar(200) NULL,
    s                 int           NULL DEFAULT 0,
    d                 int           NULL,
    isdel             int           NULL DEFAULT 0
)
GO

CREATE TABLE CO_TypeName3 (
    i                 int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    t                 nvarchar(100) NULL,
    f                 nvarchar(100) NULL,
    v                 nvarchar(200) NULL,
    s                 int           NULL DEFAULT 0,
    u                 bigint        NULL
)
GO

CREATE TABLE CO_分类 (
    id                int           NOT NULL PRIMARY KEY,
    pid               int           NULL,
    name              nvarchar(100) NULL,
    islast            int           NULL DEFAULT 1,
    sort              int           NULL DEFAULT 0,
    layer             int           NULL DEFAULT 1,
    enabled           int           NULL DEFAULT 1,
    CorpID            int           NULL
)
GO
