/*
  工单回访（029 gdrevisit）
  SBI_回访结果           回访结果及其激励金额（非 0 时给工程师记一条正负激励）；适用保内保外 0 保内，1 保外，2 都适用
  SBI_回访项目           回访时问的项目：控件类型 1 文本框，2 下拉列表，3 单选，4 是/否；禁用=1 不问
  SBI_回访项目选项值     下拉与单选的选项；选中隐藏项目为选中时隐藏的回访项目编号（以“,”分隔）
  SBI_工单回访类别组合   按保修类型、服务类别与电器（类别/名称/品牌，NULL 为任意）选用一组回访项目；
                         f=1 为单位自己的（CorpID），先于 f=0 的公共组合
  SBI_工单回访项目设置   组合中的回访项目及其次序
  SGD_工单回访 / SGD_工单回访选项值   回访记录与各项目的答案
  回访结果的激励记在 SGD_正负激励（db/316_gd_hooks.sql）
*/
CREATE TABLE SBI_回访结果 (
    ID                int           NOT NULL PRIMARY KEY,
    回访结果          nvarchar(50)  NULL,
    激励金额          decimal(18,2) NULL DEFAULT 0,
    是否可以申诉      int           NULL DEFAULT 0,
    是否发送短信      int           NULL DEFAULT 0,
    适用保内保外      int           NULL DEFAULT 2,
    序号              int           NULL DEFAULT 0
)
GO
CREATE TABLE SBI_回访项目 (
    ID                int           NOT NULL PRIMARY KEY,
    项目名称          nvarchar(100) NULL,
    控件类型          int           NULL DEFAULT 1,
    控件宽度          int           NULL,
    禁用              int           NULL DEFAULT 0
)
GO
CREATE TABLE SBI_回访项目选项值 (
    ID                int           NOT NULL PRIMARY KEY,
    回访项目          int           NULL,
    选项值            nvarchar(100) NULL,
    选中隐藏项目      varchar(200)  NULL,
    序号              int           NULL DEFAULT 0
)
GO
CREATE TABLE SBI_工单回访类别组合 (
    ID                int           NOT NULL PRIMARY KEY,
    f                 int           NULL DEFAULT 0,
    CorpID            int           NULL,
    保修类型          int           NULL,
    服务类别          int           NULL,
    电器类别          int           NULL,
    电器名称          int           NULL,
    电器品牌          int           NULL
)
GO
CREATE TABLE SBI_工单回访项目设置 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    类别组合          int           NULL,
    回访项目          int           NULL,
    序号              int           NULL DEFAULT 0
)
GO
CREATE TABLE SGD_工单回访 (
    ID                int           NOT NULL PRIMARY KEY,
    工单号            varchar(50)   NULL,
    用户意见          nvarchar(1000) NULL,
    回访结果          int           NULL,
    回访人编号        bigint        NULL,
    回访人            nvarchar(50)  NULL,
    回访时间          datetime      NULL,
    CorpID            int           NULL
)
GO
CREATE TABLE SGD_工单回访选项值 (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    回访              int           NULL,
    回访项目          int           NULL,
    选项答案          nvarchar(500) NULL
)
GO
