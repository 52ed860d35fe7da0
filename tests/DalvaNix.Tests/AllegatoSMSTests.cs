/*
 * Checks how AllegatoSMS derives its length rules from IsMultiText. A single text is cut to 160
 * characters and sent as TEXT. A multi-text one is cut to 918 characters and sent as MULTITEXT.
 * Each test sets the flag and the text on a new instance and reads back the derived counts.
 */
using System;
using DRAROTEC.SMS.Data;
using Xunit;

namespace DalvaNix.Tests
{
    /// <summary>
    /// The SMS text: the text box, the predefined texts and Testosms= all set it.
    /// </summary>
    public class AllegatoSMSTests
    {
        [Fact]
        public void SingleTextIsCutAt160AndSentAsText()
        {
            AllegatoSMS allegato = new AllegatoSMS();
            allegato.DescrizioneAllegato = new string('a', 200);

            Assert.Equal(160, allegato.DescrizioneAllegato.Length);
            Assert.Equal("0", allegato.NumCharTextDisponibili);
            Assert.Equal(0, allegato.NumSMSMultipliPrevisti);
            Assert.Equal("TEXT", allegato.SendSMSOperation);
        }

        [Fact]
        public void MultiTextIsCutAt918AndCounts153CharactersAPart()
        {
            AllegatoSMS allegato = new AllegatoSMS();
            allegato.IsMultiText = true;

            // 154 characters exceed one 153-character part, so two parts are counted, and 918 −
            // 154 leaves 764 characters available.
            allegato.DescrizioneAllegato = new string('a', 154);
            Assert.Equal(2, allegato.NumSMSMultipliPrevisti);
            Assert.Equal("764", allegato.NumCharTextDisponibili);

            // 1000 characters are cut to 918, which is exactly 6 parts of 153.
            allegato.DescrizioneAllegato = new string('b', 1000);
            Assert.Equal(918, allegato.DescrizioneAllegato.Length);
            Assert.Equal(6, allegato.NumSMSMultipliPrevisti);
            Assert.Equal("MULTITEXT", allegato.SendSMSOperation);
        }

        [Fact]
        public void TurningMultiTextOffCutsTheTextBack()
        {
            AllegatoSMS allegato = new AllegatoSMS();
            allegato.IsMultiText = true;
            allegato.DescrizioneAllegato = new string('a', 300);

            // Clearing the flag after the text is set applies the 160 limit again to the text
            // already held.
            allegato.IsMultiText = false;

            Assert.Equal(160, allegato.DescrizioneAllegato.Length);
            Assert.Equal("0", allegato.NumCharTextDisponibili);
            Assert.Equal("TEXT", allegato.SendSMSOperation);
        }
    }
}
