using DRAROTEC.SMS.Data;
using Xunit;

namespace DalvaNix.Tests
{
    public class HandleDBTests
    {
        [Fact]
        public void ConnstrWithoutLoginGetsIntegratedSecurity()
        {
            HandleDB db = new HandleDB();
            db.OltreConnString.ConnectionString = "Data Source=srv;Initial Catalog=pratiche";
            db.SetOltreDbConnString(DbLogIn.AsIsOrDefaultLogInOltreDbOrSystemAdministrator);
            Assert.True(db.OltreConnString.IntegratedSecurity);
        }
    }
}
