namespace InformTool.SMS
{
    public class CHNCat
    {
        /// <summary>
        /// 发送短信
        /// </summary>
        /// <param name="from">来源</param>
        /// <param name="number">手机号码，多个号码用英文逗号隔开</param>
        /// <param name="text">短信内容</param>
        /// <returns></returns>
        public static bool Send(string from, string number, string text)
        {
            try
            {
                return true;
            }
            catch { return false; }
        }
    }
}
