using System.Data.SqlClient;

using DRAROTEC.Data;
using DRAROTEC.Logging;
using DRAROTEC.Common;
using DRAROTEC.Cryptography.GOST;

using DRAROTEC.SMS.JsonResponseClasses;


namespace DRAROTEC.SMS.Data
{
    /// <summary>
    /// Names the SqlCommand execute method used to run a command.
    /// </summary>
    public enum ExecSqlCmndTypes
    {
        ExecuteNonQuery = 0,
        ExecuteScalar = 1,
        ExecuteReader = 2
    }
}
