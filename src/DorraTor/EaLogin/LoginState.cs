namespace DorraTor.EaLogin
{
    /// <summary>
    /// 登录结果（UserHandle.LoginCheck 的返回值：1验证通过 2禁用 3账号/密码错误 4不允许登录 5过期 6多单位 7单位类型不符 9数据库异常 0未登录）
    /// </summary>
    public enum LoginState
    {
        NoLogin = 0,
        Success = 1,
        FireOut = 2,
        Failure = 3,
        UnAllowLogin = 4,
        Expired = 5,
        ManyCorp = 6,
        UnCorp = 7,
        DbConnErr = 9
    }
}
