/*
 * Looks up display text for numeric type codes in the CO_TypeName and CO_TypeName2 tables,
 * returning an empty string without querying when the code is empty or not numeric.
 */
using System;
using System.Globalization;
using QUALARA.Components.Database;
using DorraTor.EaLogin;
using DorraTor.FrameWork.Utility;

namespace HDGrid_dll
{
    public class Util
    {
        public static string GetFieldTypeName(string tableName, string fieldName, string val)
        {
            if (string.IsNullOrEmpty(val)) return "";
            if (!IsNumber(val)) return "";
            // The code value goes into the SQL unquoted once it passes IsNumber; table and field
            // names are quoted by doubling apostrophes.
            return StaticSqlDbOperator.ExecuteScalarForNotNull(Common.EACommonConnStr, string.Format("SELECT v FROM CO_TypeName WHERE t='{0}' AND f='{1}' AND s={2}", Quote(tableName), Quote(fieldName), val));
        }

        public static string GetFieldTypeName2(DbOperator objDB, string val)
        {
            if (string.IsNullOrEmpty(val)) return "";
            if (!IsNumber(val)) return "";
            // A null objDB runs the query on a static DataSqlConnStr connection; otherwise the
            // caller's operator is used.
            if (objDB == null)
                return StaticSqlDbOperator.ExecuteScalarForNotNull(Common.DataSqlConnStr, string.Format("SELECT v FROM CO_TypeName2 WHERE i={0}", val));
            else
                return objDB.ExecuteScalarForNotNull(string.Format("SELECT v FROM CO_TypeName2 WHERE i={0}", val));

        }

        private static bool IsNumber(string val)
        {
            decimal number;
            // Accepts a sign, a decimal point and surrounding spaces in invariant culture, so "
            // -3.5 " passes while "1,000" and "1e5" fail.
            return decimal.TryParse(val, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, CultureInfo.InvariantCulture, out number);
        }

        private static string Quote(string text)
        {
            return text == null ? null : text.Replace("'", "''");
        }
    }
}
