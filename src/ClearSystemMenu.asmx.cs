/*
 * Removes the two system menu entries from the ASP.NET application cache through a web method, so
 * the next code that reads either cache key has to rebuild it.
 */
using System.Web;
using DorraTor.FrameWork.Utility;
using System.Web.Services;

/// <summary>
/// DESC：清除服务端系统菜单缓存
/// </summary>
[WebService(Namespace = "http://tempuri.org/")]
[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
public class ClearSystemMenu : System.Web.Services.WebService
{
    public ClearSystemMenu()
    { }

    [WebMethod]
    public void ClearMenuCache()
    {
        HttpContext.Current.Cache.Remove(Const.CACHE_SYSTEM_MENU);
        HttpContext.Current.Cache.Remove(Const.CACHE_SYSTEM_MENU_LAST);
    }
}
