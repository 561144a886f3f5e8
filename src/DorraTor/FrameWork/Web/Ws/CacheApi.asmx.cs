/*
 * Exposes ASMX web methods that let a caller drop server-side caches: the UserHandle user cache
 * together with the HR user list, one user's or agent's cached entry, or both department lists.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Services;
using DorraTor.EaLogin;
using DorraTor.FrameWork.Utility;

namespace DorraTor.FrameWork.Web.Ws
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class CacheApi : System.Web.Services.WebService
    {
        [WebMethod]
        public void ClearUser()
        {
            UserHandle.ClearCache();
            HttpContext.Current.Cache.Remove(Const.CACHE_ALL_HR_USER); //清掉用户目录缓存
        }
        [WebMethod]
        public void RemoveUser(long userID)
        {
            // A plain user is removed as the pair of that user and agent 0.
            RemoveAgent(userID, 0);
        }
        [WebMethod]
        public void RemoveAgent(long userID, long agentUserID)
        {
            UserHandle.RemoveCacheUser(userID, agentUserID);
        }
        [WebMethod]
        public void ClearDeparments()
        {
            HttpContext.Current.Cache.Remove(Const.CACHE_ORIGINAL_DEPARMENTS);
            HttpContext.Current.Cache.Remove(Const.CACHE_ALL_DEPARMENTS);
        }

    }
}
