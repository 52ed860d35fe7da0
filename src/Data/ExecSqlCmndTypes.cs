/*
 * Lists three ways to run a SQL command, each with an explicit integer value.
 */
using System.Data.SqlClient;

using DRAROTEC.Data;
using DRAROTEC.Common;

namespace DRAROTEC.SMS.Data
{
    public enum ExecSqlCmndTypes
    {
        ExecuteNonQuery = 0,
        ExecuteScalar = 1,
        ExecuteReader = 2
    }
}
