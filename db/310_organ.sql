/*
  组织与单位、单位设置所用的表（ZZ_Unit、ZZ_Dept、ZZ_Person、EAE_*、CO_Config 在 100_framework.sql）

  COD_Province / COD_City / COD_District / COD_Town   省、市、区县、乡镇（单位信息与注册单位的地区选择、服务区域设置）
  CO_SpecialFunction      个性化功能：授予单位后，编码以逗号分隔存于 ZZ_Unit.Belong
*/

CREATE TABLE COD_Province (
    ProvinceID        int           NOT NULL PRIMARY KEY,
    ProvinceName      nvarchar(50)  NULL,
    Sort              int           NULL DEFAULT 0
)
GO

CREATE TABLE COD_City (
    CityID            int           NOT NULL PRIMARY KEY,
    CityName          nvarchar(50)  NULL,
    ProvinceID        int           NULL,
    Sort              int           NULL DEFAULT 0
)
GO

CREATE TABLE COD_District (
    DistrictID        int           NOT NULL PRIMARY KEY,
    DistrictName      nvarchar(50)  NULL,
    CityID            int           NULL,
    Sort              int           NULL DEFAULT 0
)
GO

CREATE TABLE COD_Town (
    TownID            int           NOT NULL PRIMARY KEY,
    TownName          nvarchar(50)  NULL,
    DistrictID        int           NULL,
    Sort              int           NULL DEFAULT 0,
    交通距离          decimal(18,2) NULL
)
GO

CREATE TABLE CO_SpecialFunction (
    Code              varchar(50)   NOT NULL PRIMARY KEY,
    Name              nvarchar(100) NULL,
    sort              int           NULL DEFAULT 0
)
GO

