using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Text;
using Properties = DalvaNix.Properties;

namespace DRAROTEC.SMS.Data
{
    /// <summary>
    /// Gestione del database delle pratiche (Oltre): stringa di connessione, connessione e comandi.
    /// </summary>
    public class HandleDB
    {
        private readonly SqlConnectionStringBuilder m_OltreConnString = new SqlConnectionStringBuilder();
        private SqlConnection m_OltreDbConn;

        /// <summary>
        /// Stringa di connessione al database delle pratiche (argomento Connstr).
        /// </summary>
        public SqlConnectionStringBuilder OltreConnString { get { return m_OltreConnString; } }

        /// <summary>
        /// A string that names a login (a user, or integrated security) is kept as given; one that
        /// names none logs in with Windows integrated security.
        /// </summary>
        public void SetOltreDbConnString(DbLogIn eLogIn)
        {
            if (eLogIn == DbLogIn.AsIsOrDefaultLogInOltreDbOrSystemAdministrator &&
                m_OltreConnString.UserID.Length == 0 && !m_OltreConnString.IntegratedSecurity)
            {
                m_OltreConnString.IntegratedSecurity = true;
            }
        }

        /// <summary>
        /// The connection on OltreConnString, opened on first use and kept; a failure to open
        /// throws SqlException.
        /// </summary>
        public SqlConnection GetOltreDbConn()
        {
            if (m_OltreDbConn == null)
                m_OltreDbConn = new SqlConnection(m_OltreConnString.ConnectionString);
            if (m_OltreDbConn.State == ConnectionState.Closed)
                m_OltreDbConn.Open();
            return m_OltreDbConn;
        }

        public DbDataReader ReadSingleResultsetData(SqlConnection conn, string strSql)
        {
            SqlCommand cmd = new SqlCommand(strSql, conn);
            return cmd.ExecuteReader();
        }

        public int GetCount(SqlConnection conn, string strSql)
        {
            SqlCommand cmd = new SqlCommand(strSql, conn);
            return Convert.ToInt32(cmd.ExecuteScalar());
        }

        /// <summary>
        /// Runs the insert and returns the new row's identity, or -1 with the reason in sbResMsg.
        /// </summary>
        public int InsertData(SqlConnection conn, string strSql, SqlTransaction transaction, StringBuilder sbResMsg)
        {
            SqlCommand cmd = new SqlCommand(strSql + "; SELECT CAST(SCOPE_IDENTITY() AS int)", conn, transaction);
            try
            {
                object objNewCod = cmd.ExecuteScalar();
                if (objNewCod == null || objNewCod is DBNull)
                {
                    sbResMsg.Append(Properties.Resources.USRMSGTXT_UPD_FAIL_DETT);
                    return -1;
                }
                return (int)objNewCod;
            }
            catch (SqlException ex)
            {
                sbResMsg.Append(ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Runs the command on the Oltre connection with the given execute method; returns the
        /// rows affected.
        /// </summary>
        public int UpdateOltreDbData(string strSql, ExecSqlCmndTypes eExecType)
        {
            SqlCommand cmd = new SqlCommand(strSql, GetOltreDbConn());
            switch (eExecType)
            {
                case ExecSqlCmndTypes.ExecuteScalar:
                    // for a command that selects its own count
                    return Convert.ToInt32(cmd.ExecuteScalar());
                case ExecSqlCmndTypes.ExecuteReader:
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        reader.Close();
                        return reader.RecordsAffected;
                    }
                default:
                    return cmd.ExecuteNonQuery();
            }
        }

        public void CloseOltreDbConn(bool bDispose)
        {
            if (m_OltreDbConn == null)
                return;

            m_OltreDbConn.Close();
            if (bDispose)
            {
                m_OltreDbConn.Dispose();
                m_OltreDbConn = null;
            }
        }
    }
}
