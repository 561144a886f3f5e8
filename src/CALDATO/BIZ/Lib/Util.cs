using System.Data.SqlClient;
using DorraTor.EaLogin;

namespace CALDATO.BIZ.Lib
{
    public partial class Util
    {
        public static string GetVoucherSuf(EaUser u)
        {
            return u.CorpID.ToString() + u.UserID.ToString().Substring(System.Math.Max(0, u.UserID.ToString().Length - 3));
        }

        public static string GetVoucherSuf2(EaUser u)
        {
            return u.CorpID.ToString() + u.UserID.ToString().Substring(System.Math.Max(0, u.UserID.ToString().Length - 2));
        }
    }
}
