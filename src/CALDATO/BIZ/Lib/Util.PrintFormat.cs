using System;
using System.Globalization;
using System.Text;

namespace CALDATO.BIZ.Lib
{
    /// <summary>
    /// 打印模板（FormPrint）替换变量时用的格式化：日期按格式写出，金额写成中文大写
    /// </summary>
    public partial class Util
    {
        private const string UpperDigits = "零壹贰叁肆伍陆柒捌玖";
        private static readonly string[] InnerUnits = { "", "拾", "佰", "仟" };
        private static readonly string[] GroupUnits = { "", "万", "亿", "万亿" };

        /// <summary>
        /// 把日期值按格式写出；空值或不是日期时原样写出（空值为空串）
        /// </summary>
        /// <param name="value">日期值（DateTime 或可解析为日期的文字）</param>
        /// <param name="format">日期格式，如 yyyy-MM-dd</param>
        public static string FormatDate(object value, string format)
        {
            if (value == null || value is DBNull) return "";
            DateTime date;
            if (value is DateTime)
                date = (DateTime)value;
            else if (!DateTime.TryParse(value.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                return value.ToString();
            return date.ToString(string.IsNullOrEmpty(format) ? "yyyy-MM-dd" : format, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 金额的中文大写（到分），如 1203.5 写成 壹仟贰佰零叁元伍角整；不是数字时为空串
        /// </summary>
        /// <param name="money">金额</param>
        public static string MoneyToUpper(string money)
        {
            decimal amount;
            if (!decimal.TryParse(money, NumberStyles.Number, CultureInfo.InvariantCulture, out amount)) return "";
            StringBuilder sb = new StringBuilder();
            if (amount < 0)
            {
                sb.Append("负");
                amount = -amount;
            }
            amount = Math.Round(amount, 2, MidpointRounding.AwayFromZero);
            decimal whole = Math.Floor(amount);
            int cents = (int)((amount - whole) * 100);
            int jiao = cents / 10, fen = cents % 10;

            string digits = whole.ToString("0", CultureInfo.InvariantCulture);
            if (whole > 0)
            {
                bool zero = false;
                bool groupHasDigit = false;
                for (int i = 0; i < digits.Length; i++)
                {
                    int pos = digits.Length - 1 - i;
                    int d = digits[i] - '0';
                    if (d == 0)
                        zero = true;
                    else
                    {
                        if (zero) sb.Append('零');
                        zero = false;
                        groupHasDigit = true;
                        sb.Append(UpperDigits[d]).Append(InnerUnits[pos % 4]);
                    }
                    if (pos % 4 == 0)
                    {
                        if (groupHasDigit) sb.Append(GroupUnits[(pos / 4) % 4]);
                        groupHasDigit = false;
                    }
                }
                sb.Append('元');
            }

            if (jiao == 0 && fen == 0)
            {
                if (whole == 0) sb.Append("零元");
                sb.Append('整');
                return sb.ToString();
            }
            if (jiao > 0)
                sb.Append(UpperDigits[jiao]).Append('角');
            else if (whole > 0)
                sb.Append('零');
            if (fen > 0)
                sb.Append(UpperDigits[fen]).Append('分');
            else
                sb.Append('整');
            return sb.ToString();
        }
    }
}
