/*
 * Splits a string into groups of three characters, putting a dash after each full group.
 */
using System.Text;

namespace DorraTor.FrameWork.Web
{
    /// <summary>
    /// StringUtil 的摘要说明。
    /// </summary>
    public class StringUtil
    {
        /// <summary>
        /// 向某一个字段里面插入破折号，以便测试一个集合里字段是否相同的性能
        /// </summary>
        /// <param name="input">带处理的字符串</param>
        /// <returns>处理后的字符串</returns>
        public static string Process(string input)
        {
            // Null or empty input gives an empty string.
            if (string.IsNullOrEmpty(input))
            {
                return "";
            }
            StringBuilder sb = new StringBuilder();

            // temp counts the characters of the current group: at 1 and 2 the character is
            // appended alone, and at 3 it is appended with "-" and the count is reset to 0. So
            // "abcdefg" gives "abc-def-g", and "abc" gives "abc-" with a trailing dash.
            int temp = 0;
            //按一定规则插入破折号字符
            foreach (char ch in input)
            {
                temp = temp + 1;
                if (temp < 3)
                {
                    sb.Append(ch);
                }
                else
                {
                    temp = 0;//每处理的字符序列达到n个以后，清零
                    sb.Append(ch + "-");//插入破折号
                }
            }
            return sb.ToString();
        }
    }
}
