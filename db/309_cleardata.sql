/*
  清除单位业务数据（011 bj_cleardata）所清的表中，只有它用到的财务、仓储与对账表：本程序中没有别的作业写它们，
  这里以最简形式建出（编号与单位），使清除的批处理能在任何单位上执行；CW_银行账户 另有清除时复位的余额
*/
CREATE TABLE CW_一般费用 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CorpID            int           NULL
)
GO

CREATE TABLE CW_一般费用明细 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CorpID            int           NULL
)
GO

CREATE TABLE CW_付款单 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CorpID            int           NULL
)
GO

CREATE TABLE CW_供货商押金 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CorpID            int           NULL
)
GO

CREATE TABLE CW_供货商押金期初余额 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CorpID            int           NULL
)
GO

CREATE TABLE CW_借款管理 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CorpID            int           NULL
)
GO

CREATE TABLE CW_公司员工期初余额 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CorpID            int           NULL
)
GO

CREATE TABLE CW_其它收入 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CorpID            int           NULL
)
GO

CREATE TABLE CW_其它收入明细 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CorpID            int           NULL
)
GO

CREATE TABLE CW_对冲应付账款 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CorpID            int           NULL
)
GO

CREATE TABLE CW_对冲应收账款 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CorpID            int           NULL
)
GO

CREATE TABLE CW_工程师押金期初余额 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CorpID            int           NULL
)
GO

CREATE TABLE CW_往来单位期初余额 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CorpID            int           NULL
)
GO

CREATE TABLE CW_押金管理 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CorpID            int           NULL
)
GO

CREATE TABLE CW_收款单 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CorpID            int           NULL
)
GO

CREATE TABLE CW_银行现金存取 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CorpID            int           NULL
)
GO

CREATE TABLE CW_银行账户 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    账户余额          decimal(18,2) NULL DEFAULT 0,
    期初余额          decimal(18,2) NULL DEFAULT 0,
    CorpID            int           NULL
)
GO

CREATE TABLE CW_银行账户间转账 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CorpID            int           NULL
)
GO

CREATE TABLE SBI_仓库信息 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CorpID            int           NULL
)
GO

CREATE TABLE SBI_套件明细 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CorpID            int           NULL
)
GO

CREATE TABLE SBI_库位信息 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CorpID            int           NULL
)
GO

CREATE TABLE SCK_工程师调拨单 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CorpID            int           NULL
)
GO

CREATE TABLE SCW_工厂结算导入表 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CorpID            int           NULL
)
GO

CREATE TABLE STAT_供货商往来配件明细对账 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CorpID            int           NULL
)
GO

CREATE TABLE STAT_供货商押金对账 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CorpID            int           NULL
)
GO

CREATE TABLE STAT_工程师押金对账 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CorpID            int           NULL
)
GO
