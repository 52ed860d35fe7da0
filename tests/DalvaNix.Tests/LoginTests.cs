/*
 * Saves a Login to a temporary file for each test and loads it back. The round trip checks which
 * fields survive depending on RicordaLoginData and that the password is not written as plain text.
 * A missing or unreadable file must yield an empty Login with no message. The remaining tests
 * check the sender rules of the Mittente setter, which throws ApplicationException on a rejected
 * value.
 */
using System;
using System.IO;
using System.Text;
using DRAROTEC.SMS.Data;
using Xunit;

namespace DalvaNix.Tests
{
    /// <summary>
    /// The login remembered between runs (App.OnStartup loads it, App.OnExit saves it) and the
    /// sender rules (Mittente= and the sender box).
    /// </summary>
    public class LoginTests : IDisposable
    {
        /// <summary>
        /// A Guid in the name gives each test instance its own file, since xUnit builds a new
        /// instance for each test and calls Dispose after it.
        /// </summary>
        private readonly string m_strFile = Path.Combine(Path.GetTempPath(), "DalvaNixLogin_" + Guid.NewGuid() + ".Dat");

        public void Dispose()
        {
            File.Delete(m_strFile);
        }

        private Login SaveAndLoad(bool bRicorda)
        {
            StringBuilder sbMsg = new StringBuilder();
            // The file doesn't exist yet, so this gives an empty Login whose ObjectFileName is
            // this path, and SaveState then writes to it.
            Login login = Login.LoadState(m_strFile, sbMsg);
            login.UserName = "studio";
            login.Password = "segreta";
            login.Mittente = "Studio";
            login.RicordaLoginData = bRicorda;
            Assert.True(login.SaveState(sbMsg));

            Login loaded = Login.LoadState(m_strFile, sbMsg);
            // Any text appended to sbMsg by either the first load, the save or the reload fails
            // the round trip.
            Assert.Equal("", sbMsg.ToString());
            return loaded;
        }

        [Fact]
        public void RememberedLoginComesBackWithTheSender()
        {
            Login loaded = SaveAndLoad(true);

            Assert.Equal("studio", loaded.UserName);
            Assert.Equal("segreta", loaded.Password);
            Assert.Equal("Studio", loaded.Mittente);
            Assert.True(loaded.RicordaLoginData);
            // The saved password must not appear verbatim in the file.
            Assert.DoesNotContain("segreta", File.ReadAllText(m_strFile, Encoding.UTF8));
        }

        [Fact]
        public void LoginNotRememberedLeavesOnlyTheSender()
        {
            Login loaded = SaveAndLoad(false);

            Assert.Equal("", loaded.UserName);
            Assert.Equal("", loaded.Password);
            Assert.Equal("Studio", loaded.Mittente);
            // A sender read back from the file counts as not modified.
            Assert.False(loaded.IsMittenteModified);
            Assert.DoesNotContain("Password", File.ReadAllText(m_strFile, Encoding.UTF8));
        }

        [Fact]
        public void MissingOrUnreadableFileGivesAnEmptyLoginWithoutMessage()
        {
            StringBuilder sbMsg = new StringBuilder();
            Login missing = Login.LoadState(m_strFile, sbMsg);

            File.WriteAllText(m_strFile, "not a login");
            Login unreadable = Login.LoadState(m_strFile, sbMsg);

            Assert.Equal("", sbMsg.ToString());
            foreach (Login login in new[] { missing, unreadable })
            {
                Assert.False(login.IsLoginImpostato);
                Assert.Equal("", login.Mittente);
                Assert.Equal(m_strFile, login.ObjectFileName);
            }
        }

        [Theory]
        [InlineData("Studio12345", true)]        // description, 11 letters or digits
        [InlineData("+391234567890123", true)]   // number, 16 characters
        [InlineData("+3912345678901234", false)] // number, 17 characters
        [InlineData("Dr.Rossi", false)]          // neither a description nor a number
        public void SenderIsSetOnlyWithinItsRules(string strMittente, bool bImpostato)
        {
            Login login = new Login();
            // Record.Exception captures whatever the setter throws. 16 characters is the longest
            // accepted number, and the dot makes Dr.Rossi neither a description nor a number.
            Exception ex = Record.Exception(() => login.Mittente = strMittente);

            Assert.Equal(!bImpostato, ex is ApplicationException);
            Assert.Equal(bImpostato, login.IsMittenteImpostato);
        }

        [Fact]
        public void DescriptionLongerThanElevenThrowsTheSizeMessage()
        {
            Login login = new Login();

            ApplicationException ex = Assert.Throws<ApplicationException>(() => login.Mittente = "Studio123456");
            Assert.Contains("11", ex.Message);
        }
    }
}
