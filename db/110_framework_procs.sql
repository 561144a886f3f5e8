/*
  框架的存储过程（登录、用户信息、权限检测、工作台菜单、配置）
  返回码与结果列按调用方（124 UserHandleRemoting、126 BaseClass_Purview / BaseClass_old、122 DB_Config）读取的方式编写。

  EA_spUserLoginCheck            登录验证：@LoginFlag 1 成功（记录 @validate 与登录时间），3 账号或密码错误（用户不存在或密码不符），
                                 4 账号未开通（EA_User.IsOpen=0 或所在单位不存在）；不限制 IP（5 不会出现）
  EA_spUserInfoGet               当前登录用户信息（@validate 须与登录时记录的一致；代理时为被代理人的信息、代理人与代理期）
  EA_spCheckPurview              权限检测（菜单/功能编码，或含 '.' 的页面地址）
  EA_spUserGroupUserGetByGroupCode   组（及下级组）的成员与其代理人
  EA_spSystemConfigGet2          读取配置 EA_Config
  EA_spSystemMenuAndLastPurviewGetByMenuCode / EA_spSystemSubMenuPurviewGetByMenuCode /
  EA_spSystemMenuLastPurviewGetByMenuCode / EA_spSystemMenuAndLastPurviewCodeGetByMenuCode   工作台菜单
  EA_spSystemMenuAndLastPurviewGetByMenuCodeAndGroupCode   组可见的菜单
  EA_spFunctionPurviewGetByMenuCode   菜单下用户有权限的功能
  EA_spGrantConfigGetList        个人授权配置
  EA_spMenuOrFunctionPurviewGrant    给个人授予菜单/功能权限
  EA_spUserGroupAgentUserGetList 用户的代理人列表
  EA_spUserDelete                删除用户的登录信息

  权限规则（EA_spCheckPurview 与菜单过程相同）：
  - 超级管理员组 ADM 的成员拥有所有编码；
  - 否则由用户所在组的 EA_GroupMenuPurview / EA_GroupFunctionPurview，或个人的 EA_UserPurview(Type=1) 授予；
    个人的 EA_UserPurview(Type=0) 收回组（或 ADM）授予的权限；组之间不继承；
  - 代理（@agentUserID<>0，@userID 为被代理人）：须有启用(IsInherit=1)且在代理期内的 EA_UserGroupAgentUser，
    此时只有 CanAgent=1 的菜单（及其功能）与被代理人的代理组（GroupCode='#被代理人'）中的菜单与功能沿用被代理人的权限，
    另加授予该代理人的 EA_UserPurview(AgentID=代理人)；
  - 关闭(IsOpen=0)的菜单不显示；开发中(Deving=1)的菜单只对 ADM 成员显示。
*/

-- 登录验证
CREATE PROCEDURE EA_spUserLoginCheck
    @userID bigint,
    @pwd varchar(50),
    @validate varchar(100),
    @ip varchar(50),
    @LoginFlag int OUTPUT,
    @LoginType int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @password varchar(50), @isOpen int, @corpID int
    SET @LoginFlag = 0
    SET @LoginType = 0

    IF NOT EXISTS (SELECT 1 FROM EA_User WHERE UserID = @userID)
    BEGIN
        SET @LoginFlag = 3          -- 用户不存在
        RETURN
    END

    SELECT @password = Password, @isOpen = ISNULL(IsOpen, 1), @corpID = CorpID
      FROM EA_User WHERE UserID = @userID

    IF @password IS NULL OR @pwd IS NULL OR UPPER(@password) <> UPPER(@pwd)
    BEGIN
        SET @LoginFlag = 3          -- 账号或密码错误（调用方把 2 当作“禁用”）
        RETURN
    END

    IF @isOpen = 0 OR NOT EXISTS (SELECT 1 FROM ZZ_Unit WHERE ID = @corpID)
    BEGIN
        SET @LoginFlag = 4          -- 用户未开通
        RETURN
    END

    IF ISNULL(@validate, '') = ''
    BEGIN
        SET @LoginFlag = 0          -- 没有身份验证码
        RETURN
    END

    -- 记录本次登录的身份验证码，EA_spUserInfoGet 据此验证；登出时 PasswordDe 置空
    UPDATE EA_User
       SET PasswordDe = @validate, LastLoginTime = GETDATE(), LastLoginIP = @ip
     WHERE UserID = @userID

    SET @LoginFlag = 1
    SET @LoginType = 1
END
GO

-- 登录用户信息：@agentUserID=0 为本人；否则 @userID 为被代理人，@agentUserID 为登录的代理人
CREATE PROCEDURE EA_spUserInfoGet
    @userID bigint,
    @validate varchar(100),
    @agentUserID bigint = 0
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @ok int, @beginTime datetime, @endTime datetime, @agentName nvarchar(50)
    SET @agentUserID = ISNULL(@agentUserID, 0)
    SET @ok = 0

    IF @agentUserID = 0
    BEGIN
        IF ISNULL(@validate, '') <> '' AND EXISTS (SELECT 1 FROM EA_User WHERE UserID = @userID AND PasswordDe = @validate)
            SET @ok = 1
    END
    ELSE
    BEGIN
        -- 代理：验证码是登录的代理人的；代理关系须已启用
        IF ISNULL(@validate, '') <> ''
           AND EXISTS (SELECT 1 FROM EA_User WHERE UserID = @agentUserID AND PasswordDe = @validate)
           AND EXISTS (SELECT 1 FROM EA_UserGroupAgentUser WHERE UserID = @userID AND AgentUserID = @agentUserID AND IsInherit = 1)
        BEGIN
            SET @ok = 1
            SELECT TOP 1 @beginTime = BeginTime, @endTime = EndTime
              FROM EA_UserGroupAgentUser
             WHERE UserID = @userID AND AgentUserID = @agentUserID AND IsInherit = 1
             ORDER BY CASE WHEN (BeginTime IS NULL OR BeginTime <= GETDATE()) AND (EndTime IS NULL OR EndTime >= GETDATE()) THEN 0 ELSE 1 END, AutoCode
            SELECT @agentName = PersonName FROM ZZ_Person WHERE UserID = @agentUserID
            IF @agentName IS NULL
                SELECT @agentName = username FROM EAE_User WHERE userid = @agentUserID
        END
    END

    SELECT U.UserID,
           (SELECT TOP 1 E.username FROM EAE_User E WHERE E.userid = U.UserID) AS UserName,
           P.PersonName AS RealName,
           U.CorpID,
           ISNULL(N.RoleGroup, '') AS CorpRoleGroup,
           U.DefaultSystemCode,
           U.StyleFolder,
           U.LastClickMenu1 AS LastClickMenu,
           U.UserCode,
           P.DeptID AS DeptCode,
           U.ClassCode,
           U.JobState,
           N.IsOA,
           N.CorpType,
           @agentUserID AS AgentUserID,
           ISNULL(@agentName, '') AS AgentUserName,
           @beginTime AS AgentBeginTime,
           @endTime AS AgentEndTime
      FROM EA_User U
      LEFT JOIN ZZ_Person P ON P.UserID = U.UserID
      LEFT JOIN ZZ_Unit N ON N.ID = U.CorpID
     WHERE U.UserID = @userID AND @ok = 1
END
GO

-- 权限检测：每行 第 1 列 1 有权限 / 0 无权限，第 2 列 周边分类 XML 或 ''，第 3 列 编码
-- @purviewCode 含 '.' 时为页面地址（根可能已换成 <KEY>），对应到末级菜单的 LinkUrl 后按该菜单判断；
-- 不是任何末级菜单的页面不受菜单权限限制（返回 1）。
CREATE PROCEDURE EA_spCheckPurview
    @userID bigint,
    @agentUserID bigint = 0,
    @purviewCode varchar(1000)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @code varchar(1000), @path varchar(1000), @pos int,
            @isAdm int, @canAgent int, @denied int, @useGroups int, @granted int
    SET @agentUserID = ISNULL(@agentUserID, 0)
    SET @code = ISNULL(@purviewCode, '')
    SET @isAdm = 0
    SET @granted = 0

    IF @agentUserID <> 0 AND NOT EXISTS (SELECT 1 FROM EA_UserGroupAgentUser
                                          WHERE UserID = @userID AND AgentUserID = @agentUserID AND IsInherit = 1
                                            AND (BeginTime IS NULL OR BeginTime <= GETDATE())
                                            AND (EndTime IS NULL OR EndTime >= GETDATE()))
    BEGIN
        SELECT 0 AS Flag, '' AS ClassXml, @code AS Code
        RETURN
    END

    IF EXISTS (SELECT 1 FROM EA_UserGroupUser WHERE UserID = @userID AND GroupCode = 'ADM')
        SET @isAdm = 1

    IF CHARINDEX('.', @code) > 0
    BEGIN
        -- 页面地址：去掉根（<KEY> 或 http://主机:端口）
        SET @path = @code
        IF LEFT(@path, 1) = '<' AND CHARINDEX('>', @path) > 0
            SET @path = SUBSTRING(@path, CHARINDEX('>', @path) + 1, 1000)
        ELSE IF LEFT(@path, 7) = 'http://' OR LEFT(@path, 8) = 'https://'
        BEGIN
            SET @pos = CHARINDEX('/', @path, 9)
            IF @pos > 0
                SET @path = SUBSTRING(@path, @pos, 1000)
            ELSE
                SET @path = '/'
        END

        -- 末级菜单的地址（去掉 <KEY>）与之相同，或是它去掉后面查询参数的部分；有权限的菜单优先
        SET @code = NULL
        SELECT TOP 1 @code = M.MenuCode
          FROM EA_SystemMenu M
         WHERE M.IsLastMenu = 1 AND ISNULL(M.LinkUrl, '') <> ''
           AND (CASE WHEN LEFT(M.LinkUrl, 1) = '<' AND CHARINDEX('>', M.LinkUrl) > 0
                     THEN SUBSTRING(M.LinkUrl, CHARINDEX('>', M.LinkUrl) + 1, 1000) ELSE M.LinkUrl END = @path
                OR LEFT(@path, LEN(CASE WHEN LEFT(M.LinkUrl, 1) = '<' AND CHARINDEX('>', M.LinkUrl) > 0
                                        THEN SUBSTRING(M.LinkUrl, CHARINDEX('>', M.LinkUrl) + 1, 1000) ELSE M.LinkUrl END) + 1)
                   = CASE WHEN LEFT(M.LinkUrl, 1) = '<' AND CHARINDEX('>', M.LinkUrl) > 0
                          THEN SUBSTRING(M.LinkUrl, CHARINDEX('>', M.LinkUrl) + 1, 1000) ELSE M.LinkUrl END
                     + CASE WHEN CHARINDEX('?', M.LinkUrl) > 0 THEN '&' ELSE '?' END)
         ORDER BY CASE WHEN @isAdm = 1
                         OR EXISTS (SELECT 1 FROM EA_GroupMenuPurview P INNER JOIN EA_UserGroupUser G ON G.GroupCode = P.GroupCode
                                     WHERE G.UserID = @userID AND P.MenuCode = M.MenuCode)
                         OR EXISTS (SELECT 1 FROM EA_UserPurview U
                                     WHERE U.UserID = @userID AND ISNULL(U.AgentID, 0) = @agentUserID AND U.Code = M.MenuCode AND ISNULL(U.Type, 1) = 1)
                       THEN 0 ELSE 1 END,
                  M.MenuCode

        IF @code IS NULL
        BEGIN
            SELECT 1 AS Flag, '' AS ClassXml, '' AS Code
            RETURN
        END
    END
    ELSE
        SET @code = UPPER(REPLACE(@code, '-', ''))

    -- 代理人可用：菜单 CanAgent=1，或功能所属菜单 CanAgent=1，或在被代理人的代理组（#被代理人）中
    SET @canAgent = 0
    IF EXISTS (SELECT 1 FROM EA_SystemMenu WHERE MenuCode = @code AND CanAgent = 1)
       OR EXISTS (SELECT 1 FROM EA_SystemFunction F INNER JOIN EA_SystemMenu M ON M.MenuCode = F.MenuCode
                   WHERE F.FunctionCode = @code AND M.CanAgent = 1)
       OR EXISTS (SELECT 1 FROM EA_GroupMenuPurview WHERE GroupCode = '#' + CONVERT(varchar(20), @userID) AND MenuCode = @code)
       OR EXISTS (SELECT 1 FROM EA_GroupFunctionPurview WHERE GroupCode = '#' + CONVERT(varchar(20), @userID) AND FunctionCode = @code)
        SET @canAgent = 1

    SET @denied = 0
    IF EXISTS (SELECT 1 FROM EA_UserPurview
                               WHERE UserID = @userID AND ISNULL(AgentID, 0) = @agentUserID AND Code = @code AND Type = 0)
        SET @denied = 1

    SET @useGroups = 0
    IF @denied = 0 AND (@agentUserID = 0 OR @canAgent = 1)
        SET @useGroups = 1

    IF @isAdm = 1 AND @useGroups = 1
        SET @granted = 1
    IF @useGroups = 1
       AND (EXISTS (SELECT 1 FROM EA_GroupMenuPurview P INNER JOIN EA_UserGroupUser G ON G.GroupCode = P.GroupCode
                     WHERE G.UserID = @userID AND P.MenuCode = @code)
            OR EXISTS (SELECT 1 FROM EA_GroupFunctionPurview P INNER JOIN EA_UserGroupUser G ON G.GroupCode = P.GroupCode
                        WHERE G.UserID = @userID AND P.FunctionCode = @code))
        SET @granted = 1
    IF EXISTS (SELECT 1 FROM EA_UserPurview
                WHERE UserID = @userID AND ISNULL(AgentID, 0) = @agentUserID AND Code = @code AND ISNULL(Type, 1) = 1)
        SET @granted = 1

    IF @granted = 0
    BEGIN
        SELECT 0 AS Flag, '' AS ClassXml, @code AS Code
        RETURN
    END

    -- 有权限：每个授予来源一行（带其周边分类 XML）；ADM 成员没有明细时返回一行
    IF (@useGroups = 1
        AND (EXISTS (SELECT 1 FROM EA_GroupMenuPurview P INNER JOIN EA_UserGroupUser G ON G.GroupCode = P.GroupCode
                      WHERE G.UserID = @userID AND P.MenuCode = @code)
             OR EXISTS (SELECT 1 FROM EA_GroupFunctionPurview P INNER JOIN EA_UserGroupUser G ON G.GroupCode = P.GroupCode
                         WHERE G.UserID = @userID AND P.FunctionCode = @code)))
       OR EXISTS (SELECT 1 FROM EA_UserPurview
                   WHERE UserID = @userID AND ISNULL(AgentID, 0) = @agentUserID AND Code = @code AND ISNULL(Type, 1) = 1)
    BEGIN
        SELECT 1 AS Flag, ISNULL(P.ClassXml, '') AS ClassXml, @code AS Code
          FROM EA_GroupMenuPurview P INNER JOIN EA_UserGroupUser G ON G.GroupCode = P.GroupCode
         WHERE G.UserID = @userID AND P.MenuCode = @code AND @useGroups = 1
        UNION ALL
        SELECT 1, ISNULL(P.ClassXml, ''), @code
          FROM EA_GroupFunctionPurview P INNER JOIN EA_UserGroupUser G ON G.GroupCode = P.GroupCode
         WHERE G.UserID = @userID AND P.FunctionCode = @code AND @useGroups = 1
        UNION ALL
        SELECT 1, ISNULL(U.ClassXml, ''), @code
          FROM EA_UserPurview U
         WHERE U.UserID = @userID AND ISNULL(U.AgentID, 0) = @agentUserID AND U.Code = @code AND ISNULL(U.Type, 1) = 1
    END
    ELSE
        SELECT 1 AS Flag, '' AS ClassXml, @code AS Code
END
GO

-- 组（含下级组）的成员，及这些成员的代理人（用于清除登录缓存中的权限）
CREATE PROCEDURE EA_spUserGroupUserGetByGroupCode
    @groupCode varchar(60)
AS
BEGIN
    SET NOCOUNT ON
    SET @groupCode = ISNULL(@groupCode, '')
    SELECT G.UserID, CAST(0 AS bigint) AS AgentUserID
      FROM EA_UserGroupUser G
     WHERE @groupCode <> '' AND LEFT(G.GroupCode, LEN(@groupCode)) = @groupCode
    UNION
    SELECT A.UserID, A.AgentUserID
      FROM EA_UserGroupAgentUser A
     WHERE @groupCode <> ''
       AND A.UserID IN (SELECT G.UserID FROM EA_UserGroupUser G WHERE LEFT(G.GroupCode, LEN(@groupCode)) = @groupCode)
END
GO

-- 读取配置：@ip 为 '0.0.0.0'（全局）或用户号；DN 相同者优先，DN 为空的对所有域名有效
CREATE PROCEDURE EA_spSystemConfigGet2
    @ip varchar(50),
    @key varchar(100),
    @dn varchar(100) = ''
AS
BEGIN
    SET NOCOUNT ON
    SET @dn = ISNULL(@dn, '')
    SELECT TOP 1 Value AS value
      FROM EA_Config
     WHERE Ip = @ip AND [Key] = @key AND (ISNULL(DN, '') = @dn OR ISNULL(DN, '') = '')
     ORDER BY CASE WHEN ISNULL(DN, '') = @dn THEN 0 ELSE 1 END, AutoCode
END
GO

-- 系统（@menuCode）下用户可见的各级菜单与末级菜单：末级菜单有权限即可见，其上级随之可见。len(MenuCode)=6 为一级菜单
CREATE PROCEDURE EA_spSystemMenuAndLastPurviewGetByMenuCode
    @userID bigint,
    @agentUserID bigint = 0,
    @menuCode varchar(60)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @isAdm int, @agentOK int
    SET @agentUserID = ISNULL(@agentUserID, 0)
    SET @menuCode = ISNULL(@menuCode, '')
    SET @isAdm = 0
    SET @agentOK = 1
    IF EXISTS (SELECT 1 FROM EA_UserGroupUser WHERE UserID = @userID AND GroupCode = 'ADM')
        SET @isAdm = 1
    IF @agentUserID <> 0 AND NOT EXISTS (SELECT 1 FROM EA_UserGroupAgentUser
                                          WHERE UserID = @userID AND AgentUserID = @agentUserID AND IsInherit = 1
                                            AND (BeginTime IS NULL OR BeginTime <= GETDATE())
                                            AND (EndTime IS NULL OR EndTime >= GETDATE()))
        SET @agentOK = 0

    SELECT M.MenuCode, M.ParentCode, M.MenuName, M.MenuTip, M.LinkUrl, M.OrderNum, M.Type AS [type], M.IsLastMenu,
           M.IsOpen, M.CanAgent, M.Deving, M.IsLoading, M.RelateCode, M.AutoCode
      FROM EA_SystemMenu M
     WHERE @agentOK = 1
       AND LEFT(M.MenuCode, LEN(@menuCode)) = @menuCode
       AND LEN(M.MenuCode) > LEN(@menuCode)
       AND EXISTS (SELECT 1 FROM EA_SystemMenu L
                    WHERE LEFT(L.MenuCode, LEN(M.MenuCode)) = M.MenuCode
                      AND L.IsLastMenu = 1 AND ISNULL(L.IsOpen, 1) <> 0 AND (ISNULL(L.Deving, 0) = 0 OR @isAdm = 1)
                      AND (
                          (@isAdm = 1 AND (@agentUserID = 0 OR L.CanAgent = 1 OR EXISTS (SELECT 1 FROM EA_GroupMenuPurview A WHERE A.GroupCode = '#' + CONVERT(varchar(20), @userID) AND A.MenuCode = L.MenuCode)) AND NOT EXISTS (SELECT 1 FROM EA_UserPurview D WHERE D.UserID = @userID AND ISNULL(D.AgentID, 0) = @agentUserID AND D.Code = L.MenuCode AND D.Type = 0))
                          OR (
                              NOT EXISTS (SELECT 1 FROM EA_UserPurview D
                                           WHERE D.UserID = @userID AND ISNULL(D.AgentID, 0) = @agentUserID AND D.Code = L.MenuCode AND D.Type = 0)
                              AND (
                                  EXISTS (SELECT 1 FROM EA_GroupMenuPurview P INNER JOIN EA_UserGroupUser G ON G.GroupCode = P.GroupCode
                                           WHERE G.UserID = @userID AND P.MenuCode = L.MenuCode AND (@agentUserID = 0 OR L.CanAgent = 1 OR EXISTS (SELECT 1 FROM EA_GroupMenuPurview A WHERE A.GroupCode = '#' + CONVERT(varchar(20), @userID) AND A.MenuCode = L.MenuCode)))
                                  OR EXISTS (SELECT 1 FROM EA_UserPurview U
                                              WHERE U.UserID = @userID AND ISNULL(U.AgentID, 0) = @agentUserID AND U.Code = L.MenuCode AND ISNULL(U.Type, 1) = 1)
                              )
                          )
                      ))
     ORDER BY M.OrderNum, M.MenuCode
END
GO

-- @menuCode 的下一级中用户可见的菜单（判断系统是否有菜单、分层加载菜单）
CREATE PROCEDURE EA_spSystemSubMenuPurviewGetByMenuCode
    @userID bigint,
    @agentUserID bigint = 0,
    @menuCode varchar(60)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @isAdm int, @agentOK int
    SET @agentUserID = ISNULL(@agentUserID, 0)
    SET @menuCode = ISNULL(@menuCode, '')
    SET @isAdm = 0
    SET @agentOK = 1
    IF EXISTS (SELECT 1 FROM EA_UserGroupUser WHERE UserID = @userID AND GroupCode = 'ADM')
        SET @isAdm = 1
    IF @agentUserID <> 0 AND NOT EXISTS (SELECT 1 FROM EA_UserGroupAgentUser
                                          WHERE UserID = @userID AND AgentUserID = @agentUserID AND IsInherit = 1
                                            AND (BeginTime IS NULL OR BeginTime <= GETDATE())
                                            AND (EndTime IS NULL OR EndTime >= GETDATE()))
        SET @agentOK = 0

    SELECT M.MenuCode, M.ParentCode, M.MenuName, M.MenuTip, M.LinkUrl, M.OrderNum, M.Type AS [type], M.IsLastMenu,
           M.IsOpen, M.CanAgent, M.Deving, M.IsLoading, M.RelateCode, M.AutoCode
      FROM EA_SystemMenu M
     WHERE @agentOK = 1
       AND LEFT(M.MenuCode, LEN(@menuCode)) = @menuCode
       AND LEN(M.MenuCode) = LEN(@menuCode) + 3
       AND EXISTS (SELECT 1 FROM EA_SystemMenu L
                    WHERE LEFT(L.MenuCode, LEN(M.MenuCode)) = M.MenuCode
                      AND L.IsLastMenu = 1 AND ISNULL(L.IsOpen, 1) <> 0 AND (ISNULL(L.Deving, 0) = 0 OR @isAdm = 1)
                      AND (
                          (@isAdm = 1 AND (@agentUserID = 0 OR L.CanAgent = 1 OR EXISTS (SELECT 1 FROM EA_GroupMenuPurview A WHERE A.GroupCode = '#' + CONVERT(varchar(20), @userID) AND A.MenuCode = L.MenuCode)) AND NOT EXISTS (SELECT 1 FROM EA_UserPurview D WHERE D.UserID = @userID AND ISNULL(D.AgentID, 0) = @agentUserID AND D.Code = L.MenuCode AND D.Type = 0))
                          OR (
                              NOT EXISTS (SELECT 1 FROM EA_UserPurview D
                                           WHERE D.UserID = @userID AND ISNULL(D.AgentID, 0) = @agentUserID AND D.Code = L.MenuCode AND D.Type = 0)
                              AND (
                                  EXISTS (SELECT 1 FROM EA_GroupMenuPurview P INNER JOIN EA_UserGroupUser G ON G.GroupCode = P.GroupCode
                                           WHERE G.UserID = @userID AND P.MenuCode = L.MenuCode AND (@agentUserID = 0 OR L.CanAgent = 1 OR EXISTS (SELECT 1 FROM EA_GroupMenuPurview A WHERE A.GroupCode = '#' + CONVERT(varchar(20), @userID) AND A.MenuCode = L.MenuCode)))
                                  OR EXISTS (SELECT 1 FROM EA_UserPurview U
                                              WHERE U.UserID = @userID AND ISNULL(U.AgentID, 0) = @agentUserID AND U.Code = L.MenuCode AND ISNULL(U.Type, 1) = 1)
                              )
                          )
                      ))
     ORDER BY M.OrderNum, M.MenuCode
END
GO

-- @menuCode 下用户有权限的末级菜单
CREATE PROCEDURE EA_spSystemMenuLastPurviewGetByMenuCode
    @userID bigint,
    @agentUserID bigint = 0,
    @menuCode varchar(60)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @isAdm int, @agentOK int
    SET @agentUserID = ISNULL(@agentUserID, 0)
    SET @menuCode = ISNULL(@menuCode, '')
    SET @isAdm = 0
    SET @agentOK = 1
    IF EXISTS (SELECT 1 FROM EA_UserGroupUser WHERE UserID = @userID AND GroupCode = 'ADM')
        SET @isAdm = 1
    IF @agentUserID <> 0 AND NOT EXISTS (SELECT 1 FROM EA_UserGroupAgentUser
                                          WHERE UserID = @userID AND AgentUserID = @agentUserID AND IsInherit = 1
                                            AND (BeginTime IS NULL OR BeginTime <= GETDATE())
                                            AND (EndTime IS NULL OR EndTime >= GETDATE()))
        SET @agentOK = 0

    SELECT M.MenuCode, M.ParentCode, M.MenuName, M.MenuTip, M.LinkUrl, M.OrderNum, M.Type AS [type], M.IsLastMenu,
           M.IsOpen, M.CanAgent, M.Deving, M.IsLoading, M.RelateCode, M.AutoCode
      FROM EA_SystemMenu M
     WHERE @agentOK = 1
       AND LEFT(M.MenuCode, LEN(@menuCode)) = @menuCode
       AND M.IsLastMenu = 1 AND LEN(M.MenuCode) > LEN(@menuCode)
       AND EXISTS (SELECT 1 FROM EA_SystemMenu L
                    WHERE LEFT(L.MenuCode, LEN(M.MenuCode)) = M.MenuCode
                      AND L.IsLastMenu = 1 AND ISNULL(L.IsOpen, 1) <> 0 AND (ISNULL(L.Deving, 0) = 0 OR @isAdm = 1)
                      AND (
                          (@isAdm = 1 AND (@agentUserID = 0 OR L.CanAgent = 1 OR EXISTS (SELECT 1 FROM EA_GroupMenuPurview A WHERE A.GroupCode = '#' + CONVERT(varchar(20), @userID) AND A.MenuCode = L.MenuCode)) AND NOT EXISTS (SELECT 1 FROM EA_UserPurview D WHERE D.UserID = @userID AND ISNULL(D.AgentID, 0) = @agentUserID AND D.Code = L.MenuCode AND D.Type = 0))
                          OR (
                              NOT EXISTS (SELECT 1 FROM EA_UserPurview D
                                           WHERE D.UserID = @userID AND ISNULL(D.AgentID, 0) = @agentUserID AND D.Code = L.MenuCode AND D.Type = 0)
                              AND (
                                  EXISTS (SELECT 1 FROM EA_GroupMenuPurview P INNER JOIN EA_UserGroupUser G ON G.GroupCode = P.GroupCode
                                           WHERE G.UserID = @userID AND P.MenuCode = L.MenuCode AND (@agentUserID = 0 OR L.CanAgent = 1 OR EXISTS (SELECT 1 FROM EA_GroupMenuPurview A WHERE A.GroupCode = '#' + CONVERT(varchar(20), @userID) AND A.MenuCode = L.MenuCode)))
                                  OR EXISTS (SELECT 1 FROM EA_UserPurview U
                                              WHERE U.UserID = @userID AND ISNULL(U.AgentID, 0) = @agentUserID AND U.Code = L.MenuCode AND ISNULL(U.Type, 1) = 1)
                              )
                          )
                      ))
     ORDER BY M.OrderNum, M.MenuCode
END
GO

-- 同 EA_spSystemMenuAndLastPurviewGetByMenuCode，只取编码
CREATE PROCEDURE EA_spSystemMenuAndLastPurviewCodeGetByMenuCode
    @userID bigint,
    @agentUserID bigint = 0,
    @menuCode varchar(60)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @isAdm int, @agentOK int
    SET @agentUserID = ISNULL(@agentUserID, 0)
    SET @menuCode = ISNULL(@menuCode, '')
    SET @isAdm = 0
    SET @agentOK = 1
    IF EXISTS (SELECT 1 FROM EA_UserGroupUser WHERE UserID = @userID AND GroupCode = 'ADM')
        SET @isAdm = 1
    IF @agentUserID <> 0 AND NOT EXISTS (SELECT 1 FROM EA_UserGroupAgentUser
                                          WHERE UserID = @userID AND AgentUserID = @agentUserID AND IsInherit = 1
                                            AND (BeginTime IS NULL OR BeginTime <= GETDATE())
                                            AND (EndTime IS NULL OR EndTime >= GETDATE()))
        SET @agentOK = 0

    SELECT M.MenuCode, M.ParentCode, M.IsLastMenu, M.Type AS [type]
      FROM EA_SystemMenu M
     WHERE @agentOK = 1
       AND LEFT(M.MenuCode, LEN(@menuCode)) = @menuCode
       AND LEN(M.MenuCode) > LEN(@menuCode)
       AND EXISTS (SELECT 1 FROM EA_SystemMenu L
                    WHERE LEFT(L.MenuCode, LEN(M.MenuCode)) = M.MenuCode
                      AND L.IsLastMenu = 1 AND ISNULL(L.IsOpen, 1) <> 0 AND (ISNULL(L.Deving, 0) = 0 OR @isAdm = 1)
                      AND (
                          (@isAdm = 1 AND (@agentUserID = 0 OR L.CanAgent = 1 OR EXISTS (SELECT 1 FROM EA_GroupMenuPurview A WHERE A.GroupCode = '#' + CONVERT(varchar(20), @userID) AND A.MenuCode = L.MenuCode)) AND NOT EXISTS (SELECT 1 FROM EA_UserPurview D WHERE D.UserID = @userID AND ISNULL(D.AgentID, 0) = @agentUserID AND D.Code = L.MenuCode AND D.Type = 0))
                          OR (
                              NOT EXISTS (SELECT 1 FROM EA_UserPurview D
                                           WHERE D.UserID = @userID AND ISNULL(D.AgentID, 0) = @agentUserID AND D.Code = L.MenuCode AND D.Type = 0)
                              AND (
                                  EXISTS (SELECT 1 FROM EA_GroupMenuPurview P INNER JOIN EA_UserGroupUser G ON G.GroupCode = P.GroupCode
                                           WHERE G.UserID = @userID AND P.MenuCode = L.MenuCode AND (@agentUserID = 0 OR L.CanAgent = 1 OR EXISTS (SELECT 1 FROM EA_GroupMenuPurview A WHERE A.GroupCode = '#' + CONVERT(varchar(20), @userID) AND A.MenuCode = L.MenuCode)))
                                  OR EXISTS (SELECT 1 FROM EA_UserPurview U
                                              WHERE U.UserID = @userID AND ISNULL(U.AgentID, 0) = @agentUserID AND U.Code = L.MenuCode AND ISNULL(U.Type, 1) = 1)
                              )
                          )
                      ))
     ORDER BY M.OrderNum, M.MenuCode
END
GO

-- 组可见的菜单（组有权限的末级菜单及其上级；ADM 组为全部）
CREATE PROCEDURE EA_spSystemMenuAndLastPurviewGetByMenuCodeAndGroupCode
    @userID bigint,
    @menuCode varchar(60),
    @groupCode varchar(60)
AS
BEGIN
    SET NOCOUNT ON
    SET @menuCode = ISNULL(@menuCode, '')
    SELECT M.MenuCode, M.ParentCode, M.IsLastMenu, M.MenuName, M.MenuTip, M.LinkUrl, M.OrderNum, M.Type AS [type]
      FROM EA_SystemMenu M
     WHERE LEFT(M.MenuCode, LEN(@menuCode)) = @menuCode
       AND LEN(M.MenuCode) > LEN(@menuCode)
       AND EXISTS (SELECT 1 FROM EA_SystemMenu L
                    WHERE LEFT(L.MenuCode, LEN(M.MenuCode)) = M.MenuCode
                      AND L.IsLastMenu = 1 AND ISNULL(L.IsOpen, 1) <> 0
                      AND (@groupCode = 'ADM'
                           OR EXISTS (SELECT 1 FROM EA_GroupMenuPurview P WHERE P.GroupCode = @groupCode AND P.MenuCode = L.MenuCode)))
     ORDER BY M.OrderNum, M.MenuCode
END
GO

-- @menuCode 下用户有权限的功能
CREATE PROCEDURE EA_spFunctionPurviewGetByMenuCode
    @userID bigint,
    @agentUserID bigint = 0,
    @menuCode varchar(60)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @isAdm int, @agentOK int
    SET @agentUserID = ISNULL(@agentUserID, 0)
    SET @menuCode = ISNULL(@menuCode, '')
    SET @isAdm = 0
    SET @agentOK = 1
    IF EXISTS (SELECT 1 FROM EA_UserGroupUser WHERE UserID = @userID AND GroupCode = 'ADM')
        SET @isAdm = 1
    IF @agentUserID <> 0 AND NOT EXISTS (SELECT 1 FROM EA_UserGroupAgentUser
                                          WHERE UserID = @userID AND AgentUserID = @agentUserID AND IsInherit = 1
                                            AND (BeginTime IS NULL OR BeginTime <= GETDATE())
                                            AND (EndTime IS NULL OR EndTime >= GETDATE()))
        SET @agentOK = 0
    SELECT F.FunctionCode, F.MenuCode, F.FunctionName, F.FunctionTip, F.TypeSelectionZone, F.OrderNum
      FROM EA_SystemFunction F
      LEFT JOIN EA_SystemMenu M ON M.MenuCode = F.MenuCode
     WHERE @agentOK = 1
       AND LEFT(F.MenuCode, LEN(@menuCode)) = @menuCode
       AND (
            (@isAdm = 1 AND (@agentUserID = 0 OR M.CanAgent = 1 OR EXISTS (SELECT 1 FROM EA_GroupFunctionPurview A WHERE A.GroupCode = '#' + CONVERT(varchar(20), @userID) AND A.FunctionCode = F.FunctionCode)) AND NOT EXISTS (SELECT 1 FROM EA_UserPurview D WHERE D.UserID = @userID AND ISNULL(D.AgentID, 0) = @agentUserID AND D.Code = F.FunctionCode AND D.Type = 0))
            OR (
                NOT EXISTS (SELECT 1 FROM EA_UserPurview D
                             WHERE D.UserID = @userID AND ISNULL(D.AgentID, 0) = @agentUserID AND D.Code = F.FunctionCode AND D.Type = 0)
                AND (
                    EXISTS (SELECT 1 FROM EA_GroupFunctionPurview P INNER JOIN EA_UserGroupUser G ON G.GroupCode = P.GroupCode
                             WHERE G.UserID = @userID AND P.FunctionCode = F.FunctionCode AND (@agentUserID = 0 OR M.CanAgent = 1 OR EXISTS (SELECT 1 FROM EA_GroupFunctionPurview A WHERE A.GroupCode = '#' + CONVERT(varchar(20), @userID) AND A.FunctionCode = F.FunctionCode)))
                    OR EXISTS (SELECT 1 FROM EA_UserPurview U
                                WHERE U.UserID = @userID AND ISNULL(U.AgentID, 0) = @agentUserID AND U.Code = F.FunctionCode AND ISNULL(U.Type, 1) = 1)
                )
            )
           )
     ORDER BY F.MenuCode, F.OrderNum, F.FunctionCode
END
GO

-- 个人授权配置：验证码 → 可授权的菜单编码前缀
CREATE PROCEDURE EA_spGrantConfigGetList
AS
BEGIN
    SET NOCOUNT ON
    SELECT Validate, MenuCode FROM EA_GrantConfig ORDER BY AutoCode
END
GO

-- 给个人授予菜单(@type=1)或功能(@type=2)权限；@grantorID 为授权人（0 不检查授权人）
-- @result：0 成功，1 参数错误，2 受派者未开通（或不是授权人单位的人员），3 不可以给上级（超级管理员组成员）授权，
--          4 功能菜单都未授权（菜单或功能不存在，或授权人自己没有这个权限）
CREATE PROCEDURE EA_spMenuOrFunctionPurviewGrant
    @userID bigint,
    @agentID bigint = 0,
    @purviewCode varchar(60),
    @classXml nvarchar(4000) = '',
    @type int,
    @grantorID bigint = 0,
    @result int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    SET @agentID = ISNULL(@agentID, 0)
    SET @purviewCode = UPPER(REPLACE(ISNULL(@purviewCode, ''), '-', ''))
    SET @result = 1
    IF ISNULL(@userID, 0) = 0 OR @purviewCode = '' OR (ISNULL(@type, 0) <> 1 AND ISNULL(@type, 0) <> 2)
        RETURN

    SET @grantorID = ISNULL(@grantorID, 0)
    IF NOT EXISTS (SELECT 1 FROM EA_User WHERE UserID = @userID AND ISNULL(IsOpen, 1) = 1)
       OR (@grantorID <> 0 AND NOT EXISTS (SELECT 1 FROM EA_User U INNER JOIN EA_User G ON G.CorpID = U.CorpID
                                            WHERE U.UserID = @userID AND G.UserID = @grantorID))
    BEGIN
        SET @result = 2
        RETURN
    END

    -- 授予代理人（@agentID<>0）：须是被代理人本人授予自己的代理人；不受“上级”限制
    IF @agentID <> 0 AND (NOT EXISTS (SELECT 1 FROM EA_UserGroupAgentUser WHERE UserID = @userID AND AgentUserID = @agentID)
                          OR (@grantorID <> 0 AND @grantorID <> @userID))
        RETURN

    IF @agentID = 0 AND EXISTS (SELECT 1 FROM EA_UserGroupUser WHERE UserID = @userID AND GroupCode = 'ADM')
    BEGIN
        SET @result = 3
        RETURN
    END

    IF (@type = 1 AND NOT EXISTS (SELECT 1 FROM EA_SystemMenu WHERE MenuCode = @purviewCode AND IsLastMenu = 1))
       OR (@type = 2 AND NOT EXISTS (SELECT 1 FROM EA_SystemFunction WHERE FunctionCode = @purviewCode))
    BEGIN
        SET @result = 4
        RETURN
    END

    IF @grantorID <> 0
       AND NOT EXISTS (SELECT 1 FROM EA_UserGroupUser WHERE UserID = @grantorID AND GroupCode = 'ADM')
       AND (EXISTS (SELECT 1 FROM EA_UserPurview WHERE UserID = @grantorID AND ISNULL(AgentID, 0) = 0 AND Code = @purviewCode AND Type = 0)
            OR NOT (EXISTS (SELECT 1 FROM EA_GroupMenuPurview P INNER JOIN EA_UserGroupUser G ON G.GroupCode = P.GroupCode
                             WHERE G.UserID = @grantorID AND P.MenuCode = @purviewCode)
                    OR EXISTS (SELECT 1 FROM EA_GroupFunctionPurview P INNER JOIN EA_UserGroupUser G ON G.GroupCode = P.GroupCode
                                WHERE G.UserID = @grantorID AND P.FunctionCode = @purviewCode)
                    OR EXISTS (SELECT 1 FROM EA_UserPurview WHERE UserID = @grantorID AND ISNULL(AgentID, 0) = 0
                                                             AND Code = @purviewCode AND ISNULL(Type, 1) = 1)))
    BEGIN
        SET @result = 4
        RETURN
    END

    IF EXISTS (SELECT 1 FROM EA_UserPurview WHERE UserID = @userID AND ISNULL(AgentID, 0) = @agentID AND Code = @purviewCode)
        UPDATE EA_UserPurview
           SET Type = 1,
               IsMenu = CASE WHEN @type = 1 THEN 1 ELSE 0 END,
               ClassXml = CASE WHEN ISNULL(@classXml, '') = '' THEN ClassXml ELSE @classXml END
         WHERE UserID = @userID AND ISNULL(AgentID, 0) = @agentID AND Code = @purviewCode
    ELSE
        INSERT INTO EA_UserPurview (UserID, AgentID, Code, IsMenu, Type, ClassXml)
        VALUES (@userID, @agentID, @purviewCode, CASE WHEN @type = 1 THEN 1 ELSE 0 END, 1,
                CASE WHEN ISNULL(@classXml, '') = '' THEN NULL ELSE @classXml END)

    SET @result = 0
END
GO

-- 用户（被代理人）的代理人列表
CREATE PROCEDURE EA_spUserGroupAgentUserGetList
    @userID bigint
AS
BEGIN
    SET NOCOUNT ON
    SELECT A.AutoCode, A.UserID, A.AgentUserID, P.PersonName AS AgentUserName, A.GroupCode,
           A.BeginTime, A.EndTime, A.IsInherit, A.Memo, A.AddTime
      FROM EA_UserGroupAgentUser A
      LEFT JOIN ZZ_Person P ON P.UserID = A.AgentUserID
     WHERE A.UserID = @userID
     ORDER BY A.AutoCode
END
GO

-- 删除用户的登录信息（账号、组成员、个人权限、代理、工作台设置；人员资料 ZZ_Person 保留）
CREATE PROCEDURE EA_spUserDelete
    @userId bigint
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM EA_UserGroupUser WHERE UserID = @userId
    DELETE FROM EA_UserPurview WHERE UserID = @userId OR AgentID = @userId
    DELETE FROM EA_UserGroupAgentUser WHERE UserID = @userId OR AgentUserID = @userId
    DELETE FROM EA_UserSystemOrder WHERE UserID = @userId
    DELETE FROM EA_UserSystemConfig WHERE UserID = @userId
    DELETE FROM EA_UserLastMenu WHERE UserID = @userId
    DELETE FROM COS_DeskUserModule WHERE UserID = @userId
    DELETE FROM COS_DeskSet WHERE UserID = @userId AND @userId <> 0
    DELETE FROM EAE_User WHERE userid = @userId
    DELETE FROM EA_User WHERE UserID = @userId
END
GO
