/*
 * Checks that SetOltreDbConnString keeps an explicit login in the connection string and turns on
 * integrated security when no user is given. It also checks that GetOltreDbConn fails with
 * SqlException when the server can't be reached.
 */
using System.Data.SqlClient;
using DRAROTEC.SMS.Data;
using Xunit;

namespace DalvaNix.Tests
{
    /// <summary>
    /// The practice database named by Connstr=.
    /// </summary>
    public class HandleDBTests
    {
        [Theory]
        [InlineData("Data Source=srv;Initial Catalog=pratiche;User ID=sms;Password=x", false)]
        [InlineData("Data Source=srv;Initial Catalog=pratiche;Integrated Security=True", true)]
        [InlineData("Data Source=srv;Initial Catalog=pratiche", true)]
        public void ConnstrKeepsItsLoginOrGetsIntegratedSecurity(string strConnstr, bool bIntegrated)
        {
            HandleDB db = new HandleDB();
            db.OltreConnString.ConnectionString = strConnstr;
            // The user is read before the call so the assertion can show it came through
            // unchanged, including when it is empty.
            string strUser = db.OltreConnString.UserID;

            db.SetOltreDbConnString(DbLogIn.AsIsOrDefaultLogInOltreDbOrSystemAdministrator);

            Assert.Equal(bIntegrated, db.OltreConnString.IntegratedSecurity);
            Assert.Equal(strUser, db.OltreConnString.UserID);
            Assert.Equal("srv", db.OltreConnString.DataSource);
        }

        [Fact]
        public void UnreachableDatabaseThrowsTheSqlExceptionTheLoadsCatch()
        {
            HandleDB db = new HandleDB();
            // No SQL Server is expected to listen on port 1 of the loopback address, and Connect
            // Timeout=2 keeps the failure to about two seconds.
            db.OltreConnString.ConnectionString = "Data Source=127.0.0.1,1;Initial Catalog=pratiche;Connect Timeout=2";
            db.SetOltreDbConnString(DbLogIn.AsIsOrDefaultLogInOltreDbOrSystemAdministrator);

            Assert.Throws<SqlException>(() => db.GetOltreDbConn());
        }
    }
}
