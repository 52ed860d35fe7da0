// Stand-in for the shared DRAROTEC.* libraries (not to be had here): the SQL helpers this program
// calls. No type here has a WPF member.
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;

namespace DRAROTEC.Data
{
    public static class SqlExtensions
    {
        /// <summary>
        /// The text as a quoted SQL literal, its quotes doubled.
        /// </summary>
        public static string ToSqlString(this string text)
        {
            return "'" + text.Replace("'", "''") + "'";
        }

        /// <summary>
        /// The quoted SQL Server literal 'yyyyMMdd HH:mm:ss'.
        /// </summary>
        public static string ToIso8601BasicFormatFullString(this DateTime date)
        {
            return "'" + date.ToString("yyyyMMdd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
        }

        /// <summary>
        /// Whether the reader has the column (its ordinal in index, -1 when it has none) and, with
        /// bNotNull, whether the current row's value is not null.
        /// </summary>
        public static bool IsValidColumn(this DbDataReader reader, string strName, out int index, bool bNotNull = true)
        {
            index = -1;
            for (int i = 0; i < reader.FieldCount; i++)
            {
                if (string.Equals(reader.GetName(i), strName, StringComparison.OrdinalIgnoreCase))
                {
                    index = i;
                    return !bNotNull || !reader.IsDBNull(i);
                }
            }
            return false;
        }

        public static void AddSqlParameter(this SqlParameterCollection parameters, string strName, DbType type, int size, object value,
                                           ParameterDirection direction = ParameterDirection.Input)
        {
            SqlParameter parameter = new SqlParameter(strName, value ?? DBNull.Value);
            parameter.DbType = type;
            parameter.Size = size;
            parameter.Direction = direction;
            parameters.Add(parameter);
        }
    }
}
