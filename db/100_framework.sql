/*
  框架部分的表（登录、工作台及其菜单、用户组与权限、代理、消息、公告、日志、单位与组织、单位配置）
  所有连接键（FrameSqlConnStr / CommonSqlConnStr / DataSqlConnStr / HDSSqlConnStr）指向同一个库。

  EA_User                 登录用户：密码(MD5)、当前登录随机码 PasswordDe、所在单位、工作状态 JobState(<=1 禁用)、开通标志 IsOpen
  EAE_User                按用户名登录：userid / corpid / username / pwd(MD5)；同名多单位时让用户选单位
  ZZ_Unit                 单位：IsOA 购买开通标志(须为 1 或 NULL 才能登录)、CorpType 单位类型(>3 不能登录)、RoleGroup 单位角色组前缀
  EAE_CorpConfig          单位 → 节点服务器
  EAE_DNServer            节点服务器及其域名（域名与当前访问地址不符时转到该域名）
  EA_Config               配置：Ip='0.0.0.0' 为全局，Ip=用户号 为个人配置；[Key]、Value、DN(空=所有域名)
  ZZ_Dept                 部门树（id/pid/name/islast/sort/layer/enabled/CorpID ...）
  ZZ_Person               人员（JobState<2 或 NULL = 在职，组织树中列出；与 EA_User.JobState 不是一回事）
  EA_SystemMenu           系统菜单：每级 3 位编码（系统 EAF → 一级 EAFSYS → 末级 EAFSYSxxx...），IsLastMenu=1 为末级菜单
  EA_SystemFunction       菜单下的功能（FunctionCode = 末级菜单编码 + 3 位）
  EA_UserGroup            用户组/角色组（ADM 为超级管理员组，其子组 ADMxxx 为角色）
  EA_GroupGroupAdmin      组对组的管理关系
  EA_UserGroupUser        组成员
  EA_GroupMenuPurview     组的菜单权限（ClassXml 为周边分类权限 XML）
  EA_GroupFunctionPurview 组的功能权限
  EA_UserPurview          个人自定义权限：Type=1 授予，Type=0 收回；AgentID<>0 为授予该代理人的权限
  EA_UserGroupAgentUser   代理：UserID=被代理人（委托人），AgentUserID=代理人；IsInherit=1 启用；BeginTime~EndTime 代理期
  EA_UserSystemOrder      个人的系统排序
  EA_UserSystemConfig     个人工作台设置：首页显示系统数、最后进入的系统、快速启动菜单
  EA_UserLastMenu         个人在各系统最后点击的菜单（常用菜单/管理菜单）
  EA_GrantConfig          个人授权验证码 → 可授权的菜单编码前缀
  COS_DeskModule          我的桌面模块（1 系统公告、2 电子邮件、3 待办事宜、4 事件通知）
  COS_DeskSet             我的桌面列宽 l/c/r（UserID=0 为默认布局）
  COS_DeskUserModule      个人的桌面模块设置
  CO_MsgTip               消息提示/待办/事件（Rectime 默认当前时间）
  CO_MsgTipRead           广播消息的已读记录
  CO_Lang                 语言字典（运行中按需插入）
  EA_SystemNews           系统公告
  EA_SystemNewsRead       公告已读记录
  EA_Log                  操作日志
  CO_Config               单位业务配置（Type=2，subs=SYS/OA/JXC/ZXT/COM）
*/

-- 登录用户
CREATE TABLE EA_User (
    UserID            bigint        NOT NULL PRIMARY KEY,
    Password          varchar(50)   NULL,                 -- MD5(32 位大写十六进制)
    PasswordDe        varchar(100)  NULL,                 -- 当前登录的随机码(validate)，登出时置空
    CorpID            int           NULL,                 -- 所在单位 ZZ_Unit.ID
    UserCode          int           NULL,                 -- 用户代码(数字)
    ClassCode         varchar(10)   NULL,                 -- 用户类型，'05' 不能登录，NULL 视为 '03'
    JobState          int           NULL DEFAULT 2,       -- 工作状态：<=1 禁用，2 正常
    IsOpen            int           NULL DEFAULT 1,       -- 账号开通：0 未开通
    DefaultSystemCode varchar(20)   NULL,                 -- 默认进入的系统
    StyleFolder       varchar(50)   NULL,                 -- 风格
    LastClickMenu1    varchar(500)  NULL,                 -- 最后点击的菜单
    LastLoginTime     datetime      NULL,
    LastLoginIP       varchar(50)   NULL,
    AddTime           datetime      NULL DEFAULT GETDATE()
)
GO

-- 按用户名登录
CREATE TABLE EAE_User (
    userid            bigint        NOT NULL PRIMARY KEY,
    corpid            int           NULL,
    username          nvarchar(50)  NULL,
    pwd               varchar(50)   NULL
)
GO

-- 单位
CREATE TABLE ZZ_Unit (
    ID                int           NOT NULL PRIMARY KEY,
    PID               int           NULL DEFAULT 0,
    Name              nvarchar(100) NULL,
    AdminID           bigint        NULL,
    Belong            nvarchar(500) NULL,                 -- 个性化功能
    Province          int           NULL,
    City              int           NULL,
    County            int           NULL,
    Addr              nvarchar(200) NULL,
    Tel               varchar(50)   NULL,
    Fax               varchar(50)   NULL,
    PostCode          varchar(20)   NULL,
    WebSite           varchar(200)  NULL,
    Email             varchar(100)  NULL,
    KaiHuHang         nvarchar(100) NULL,
    KaiHuMing         nvarchar(100) NULL,
    BankAccount       varchar(50)   NULL,
    CheckHeader       nvarchar(100) NULL,
    OrganChart        nvarchar(200) NULL,
    Intro             ntext         NULL,
    Logo              nvarchar(200) NULL,
    LeaderID          bigint        NULL,
    Leader            nvarchar(50)  NULL,
    IsOA              int           NULL DEFAULT 0,       -- 购买开通标志：1 已购买；0 登录时拒绝（“单位购买使用已到期”）
    CorpType          int           NULL DEFAULT 1,       -- 单位类型：>3 登录时拒绝
    RoleGroup         varchar(50)   NULL,                 -- 单位角色组编码前缀（EaUser.CorpRoleGroup），空 = 不限
    AddTime           datetime      NULL DEFAULT GETDATE()
)
GO

-- 单位 → 节点服务器
CREATE TABLE EAE_CorpConfig (
    corpid            int           NOT NULL PRIMARY KEY,
    dnserver          int           NULL
)
GO

-- 节点服务器
CREATE TABLE EAE_DNServer (
    id                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name              nvarchar(50)  NULL,
    dn                varchar(200)  NULL
)
GO

-- 配置
CREATE TABLE EA_Config (
    AutoCode          int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Ip                varchar(50)   NULL,                 -- '0.0.0.0' 全局；或用户号（个人配置）
    [Key]             varchar(100)  NULL,
    Value             ntext         NULL,
    DN                varchar(100)  NULL                  -- 域名标识(web.config 的 DN)；空 = 所有
)
GO

-- 部门
CREATE TABLE ZZ_Dept (
    id                int           NOT NULL PRIMARY KEY,
    pid               int           NULL DEFAULT 0,
    name              nvarchar(100) NULL,
    FullName          nvarchar(200) NULL,
    sort              int           NULL DEFAULT 0,
    layer             int           NULL DEFAULT 1,
    islast            int           NULL DEFAULT 1,
    enabled           int           NULL DEFAULT 1,
    IsAlone           int           NULL DEFAULT 0,
    CorpID            int           NULL,
    电话              varchar(50)   NULL,
    传真              varchar(50)   NULL,
    部门地址          nvarchar(200) NULL,
    部门职能          nvarchar(500) NULL,
    部门主管          nvarchar(200) NULL,
    部门主管IDs       varchar(500)  NULL,
    上级主管领导      nvarchar(200) NULL,
    上级主管领导IDs   varchar(500)  NULL,
    上级分管领导      nvarchar(200) NULL,
    上级分管领导IDs   varchar(500)  NULL
)
GO

-- 人员
CREATE TABLE ZZ_Person (
    UserID            bigint        NOT NULL PRIMARY KEY,
    CorpID            int           NULL,
    PersonName        nvarchar(50)  NULL,
    PersonCode        nvarchar(50)  NULL,
    DeptID            varchar(500)  NULL,                 -- 部门 id，多个用逗号分隔
    Email             varchar(100)  NULL,
    Mobile            varchar(50)   NULL,
    JobState          int           NULL,                 -- <2 或 NULL 在职
    IsAdmin           int           NULL DEFAULT 0,
    IsSalesman        int           NULL DEFAULT 0,
    KQType            int           NULL,
    PUserID           bigint        NULL,
    基本工资          decimal(18,2) NULL,
    是否兼职          int           NULL DEFAULT 0,
    TichenType        int           NULL DEFAULT 0,
    昵称              nvarchar(50)  NULL,
    头像              nvarchar(200) NULL,
    个性签名          nvarchar(200) NULL
)
GO

-- 系统菜单（系统、各级菜单与末级菜单同表）
CREATE TABLE EA_SystemMenu (
    AutoCode          int           IDENTITY(1,1) NOT NULL,
    MenuCode          varchar(60)   NOT NULL PRIMARY KEY,
    ParentCode        varchar(60)   NULL,                 -- 系统的上级为 '0'
    MenuName          nvarchar(100) NULL,
    MenuTip           nvarchar(200) NULL,
    LinkUrl           varchar(500)  NULL,                 -- 站内地址，或 <KEY>/... （KEY 见 EA_Config 的 SystemRoot）
    OrderNum          int           NULL DEFAULT 0,
    Type              int           NULL DEFAULT 0,       -- 工作台按 type 分组显示（0 常用菜单）
    IsOpen            int           NULL DEFAULT 1,       -- 0 关闭（不显示）
    Deving            int           NULL DEFAULT 0,       -- 1 开发中（只有超级管理员组可见）
    CanAgent          int           NULL DEFAULT 0,       -- 1 代理人可用
    CanDel            int           NULL DEFAULT 1,
    IsLoading         int           NULL DEFAULT 0,
    RelateCode        varchar(60)   NULL,                 -- 关联的末级菜单
    IsLastMenu        int           NULL DEFAULT 0        -- 1 末级菜单
)
GO

-- 菜单功能
CREATE TABLE EA_SystemFunction (
    AutoCode          int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    FunctionCode      varchar(60)   NOT NULL,
    MenuCode          varchar(60)   NULL,                 -- 所属末级菜单
    FunctionName      nvarchar(100) NULL,
    FunctionTip       nvarchar(200) NULL,
    TypeSelectionZone varchar(200)  NULL,                 -- 可选的周边分类（如 SubSystems）
    OrderNum          int           NULL DEFAULT 0
)
GO

-- 用户组
CREATE TABLE EA_UserGroup (
    AutoCode          int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    GroupCode         varchar(60)   NOT NULL,
    GroupName         nvarchar(100) NULL,
    ParentCode        varchar(60)   NULL,                 -- 根组为 '0'
    GroupMemo         nvarchar(500) NULL,
    GroupType         int           NULL DEFAULT 0,
    IsInherit         int           NULL DEFAULT 0,
    IsLastLevel       int           NULL DEFAULT 1,
    UserType          int           NULL DEFAULT 0,
    UserID            bigint        NULL DEFAULT 0,       -- 建组人
    sort              int           NULL DEFAULT 0
)
GO

-- 组对组的管理关系：GroupCode 组的成员可管理 BeAdminGroupCode 组（AdminType 按位：1 建组、2 权限、4 成员；0 所有）
CREATE TABLE EA_GroupGroupAdmin (
    AutoCode          int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    GroupCode         varchar(60)   NOT NULL,
    BeAdminGroupCode  varchar(60)   NOT NULL,
    AdminType         int           NOT NULL DEFAULT 0,
    IsContainsBranch  int           NOT NULL DEFAULT 0
)
GO

-- 组成员
CREATE TABLE EA_UserGroupUser (
    AutoCode          int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    GroupCode         varchar(60)   NOT NULL,
    UserID            bigint        NOT NULL,
    IsInherit         int           NULL DEFAULT 0,
    UserType          int           NULL DEFAULT 0,
    AddTime           datetime      NULL DEFAULT GETDATE()
)
GO

-- 组的菜单权限
CREATE TABLE EA_GroupMenuPurview (
    AutoCode          int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    GroupCode         varchar(60)   NOT NULL,
    MenuCode          varchar(60)   NOT NULL,
    ClassXml          nvarchar(4000) NULL                 -- <Classes><Class Type="..."><Item>..</Item></Class></Classes>
)
GO

-- 组的功能权限
CREATE TABLE EA_GroupFunctionPurview (
    AutoCode          int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    GroupCode         varchar(60)   NOT NULL,
    FunctionCode      varchar(60)   NOT NULL,
    ClassXml          nvarchar(4000) NULL
)
GO

-- 个人自定义权限
CREATE TABLE EA_UserPurview (
    AutoCode          int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    UserID            bigint        NOT NULL,
    AgentID           bigint        NULL DEFAULT 0,       -- 0 本人；否则为代理人（代理时才有效）
    Code              varchar(60)   NOT NULL,             -- 菜单或功能编码
    IsMenu            int           NULL DEFAULT 1,
    Type              int           NULL DEFAULT 1,       -- 1 授予，0 收回
    ClassXml          nvarchar(4000) NULL
)
GO

-- 代理
CREATE TABLE EA_UserGroupAgentUser (
    AutoCode          int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    UserID            bigint        NOT NULL,             -- 被代理人（委托人）
    AgentUserID       bigint        NOT NULL,             -- 代理人
    GroupCode         varchar(60)   NULL,
    BeginTime         datetime      NULL,
    EndTime           datetime      NULL,
    IsInherit         int           NULL DEFAULT 0,       -- 1 启用
    Memo              nvarchar(500) NULL,
    AddTime           datetime      NULL DEFAULT GETDATE()
)
GO

-- 个人的系统排序
CREATE TABLE EA_UserSystemOrder (
    AutoCode          int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    UserID            bigint        NOT NULL,
    SystemCode        varchar(20)   NOT NULL,
    OrderNum          int           NULL DEFAULT 0
)
GO

-- 个人工作台设置
CREATE TABLE EA_UserSystemConfig (
    UserID            bigint        NOT NULL PRIMARY KEY,
    ShowSystemNum     int           NULL,
    LastSystemCode    varchar(20)   NULL,
    QuickStartMenu    ntext         NULL
)
GO

-- 个人在各系统最后点击的菜单
CREATE TABLE EA_UserLastMenu (
    AutoCode          int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    UserID            bigint        NOT NULL,
    SystemCode        varchar(20)   NOT NULL,
    MenuCode          varchar(200)  NULL                  -- 常用菜单/管理菜单
)
GO

-- 个人授权配置
CREATE TABLE EA_GrantConfig (
    AutoCode          int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Validate          varchar(20)   NOT NULL,
    MenuCode          varchar(60)   NOT NULL
)
GO

-- 我的桌面模块
CREATE TABLE COS_DeskModule (
    ModuleID          int           NOT NULL PRIMARY KEY,
    Title             nvarchar(50)  NULL,
    IsPaging          int           NULL DEFAULT 0,
    AllUrl            varchar(500)  NULL,
    IsClosing         int           NULL DEFAULT 0,
    OtherTitle        nvarchar(50)  NULL,
    OtherUrl          varchar(500)  NULL,
    OtherGif          varchar(200)  NULL,
    RefreshM          int           NULL DEFAULT 0,
    DefaultType       int           NULL DEFAULT 0,
    Place             int           NULL DEFAULT 1,       -- 1 左列，2 中列，3 右列，0 隐藏
    LineCount         int           NULL DEFAULT 5,
    ShowType          int           NULL DEFAULT 0,       -- 1 滚动
    Sort              int           NULL DEFAULT 0,
    Enabled           int           NULL DEFAULT 1
)
GO

-- 我的桌面列宽(%)
CREATE TABLE COS_DeskSet (
    UserID            bigint        NOT NULL PRIMARY KEY, -- 0 = 默认布局
    l                 int           NULL DEFAULT 35,
    c                 int           NULL DEFAULT 35,
    r                 int           NULL DEFAULT 30
)
GO

-- 个人的桌面模块
CREATE TABLE COS_DeskUserModule (
    AutoCode          int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    UserID            bigint        NOT NULL,
    ModuleID          int           NOT NULL,
    Place             int           NULL DEFAULT 1,
    LineCount         int           NULL DEFAULT 5,
    ShowType          int           NULL DEFAULT 0,
    Sort              int           NULL DEFAULT 0
)
GO

-- 消息提示
CREATE TABLE CO_MsgTip (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CorpID            int           NULL,
    UserID            bigint        NULL,                 -- NULL = 发给 Persons/Depts/Roles
    Persons           varchar(4000) NULL,
    Depts             varchar(4000) NULL,
    Roles             varchar(4000) NULL,
    Type              int           NULL DEFAULT 0,       -- 0 系统，1 待办，2 事件
    SType             varchar(50)   NULL,
    Title             nvarchar(200) NULL,
    Detail            ntext         NULL,
    Url               nvarchar(500) NULL,
    ValidDate         datetime      NULL,
    IKeyValue         int           NULL,
    SKeyValue         nvarchar(100) NULL,
    IFunc             int           NULL,
    Enabled           int           NULL DEFAULT 1,
    Viewed            int           NULL DEFAULT 0,
    Rectime           datetime      NULL DEFAULT GETDATE()
)
GO

-- 广播消息已读
CREATE TABLE CO_MsgTipRead (
    AutoCode          int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ID                int           NOT NULL,
    UserID            bigint        NOT NULL,
    ReadTime          datetime      NULL DEFAULT GETDATE()
)
GO

-- 语言字典
CREATE TABLE CO_Lang (
    id                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    keyname           nvarchar(200) NULL,
    keyvalue          nvarchar(1000) NULL,
    lang              varchar(10)   NULL,
    pageurl           nvarchar(200) NULL,
    subs              varchar(20)   NULL,
    flag              int           NULL DEFAULT 0
)
GO

-- 系统公告
CREATE TABLE EA_SystemNews (
    AutoCode          int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CorpID            int           NULL,
    Title             nvarchar(200) NULL,
    Content           ntext         NULL,
    AddTime           datetime      NULL DEFAULT GETDATE(),
    Type              int           NULL DEFAULT 0,
    Depts             varchar(4000) NULL,
    Persons           varchar(4000) NULL,
    Roles             varchar(4000) NULL,
    ValidDate         datetime      NULL,
    TitleColor        varchar(20)   NULL,
    TopDays           int           NULL DEFAULT 0,
    ReadCount         int           NULL DEFAULT 0,
    RealName          nvarchar(50)  NULL,
    UserID            bigint        NULL,
    SystemCode        varchar(20)   NULL
)
GO

-- 公告已读
CREATE TABLE EA_SystemNewsRead (
    AutoCode          int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ID                int           NOT NULL,             -- EA_SystemNews.AutoCode
    UserID            bigint        NOT NULL,
    ReadTime          datetime      NULL DEFAULT GETDATE()
)
GO

-- 操作日志
CREATE TABLE EA_Log (
    AutoCode          int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CorpID            int           NULL,
    UserID            bigint        NULL,
    UserName          nvarchar(50)  NULL,
    AgentUserID       bigint        NULL DEFAULT 0,
    AgentUserName     nvarchar(50)  NULL,
    LogType           int           NULL DEFAULT 0,
    LogDetail         nvarchar(4000) NULL,
    Url               varchar(1000) NULL,
    SystemCode        varchar(20)   NULL,
    EventID           varchar(60)   NULL,                 -- 相关的权限编码
    IP                varchar(50)   NULL,
    AddTime           datetime      NULL DEFAULT GETDATE()
)
GO

-- 单位业务配置
CREATE TABLE CO_Config (
    ID                int           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CorpID            int           NULL,
    Type              int           NULL DEFAULT 2,
    Name              varchar(100)  NULL,
    Value             ntext         NULL,
    subs              varchar(20)   NULL,
    IsShow            int           NULL DEFAULT 1
)
GO
