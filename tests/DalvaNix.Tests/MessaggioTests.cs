/*
 * Checks the SQL INSERT text that Messaggio and AllegatoSMS build for a sent SMS, including that
 * single quotes inside values are doubled. It also checks which destination numbers count as set
 * on Messaggio and the PropertyChanged notifications they raise.
 */
using System;
using System.Collections.Generic;
using DRAROTEC.SMS.Data;
using Xunit;

namespace DalvaNix.Tests
{
    /// <summary>
    /// The record of a sent SMS (HandleData.SaveSMSToMessaggi) and the destination number.
    /// </summary>
    public class MessaggioTests
    {
        [Fact]
        public void SentSmsIsRecordedWithItsValues()
        {
            Messaggio messaggio = new Messaggio();
            messaggio.DataInvio = new DateTime(2026, 3, 5, 14, 7, 9);
            messaggio.NomeMittente = "Studio";
            messaggio.NomeDestinatario = "D'Angelo";
            messaggio.CodiceDestinatario = "C7";
            messaggio.TipoDestinatario = 2;
            messaggio.CellulareDestinatario = "+393331234567";

            // The send time is written as a yyyyMMdd HH:mm:ss literal, the apostrophe in D'Angelo
            // becomes two quotes, and the sender code, which the test doesn't set, is written as
            // an empty string.
            Assert.Equal("INSERT INTO messaggi (msg_tipo, msg_descr, msg_data, msg_mitt_descr, msg_mitt_cod, msg_mitt_tipo, "
                       + "msg_dest_descr, msg_dest_cod, msg_dest_tipo, msg_ric_ritorno, msg_dest_cell, msg_prot_tipo, msg_prot_versione) "
                       + "VALUES (505, 'SMS', '20260305 14:07:09', 'Studio', '', 3, 'D''Angelo', 'C7', 2, 0, '+393331234567', 13, '1.0' )",
                         messaggio.GetWriteRowSqlCmd());

            AllegatoSMS allegato = new AllegatoSMS();
            allegato.DescrizioneAllegato = "Promemoria per l'appuntamento";
            allegato.PraCod = "P-1";
            allegato.CodiceMessaggio = 42;

            // CodiceMessaggio goes to msg_cod and PraCod to pra_cod, and the quote in the
            // description is doubled here too.
            Assert.Equal("INSERT INTO msg_allegati (msg_all_descr, msg_cod, pra_cod)VALUES ('Promemoria per l''appuntamento', 42, 'P-1')",
                         allegato.GetWriteRowSqlCmd());
        }

        [Fact]
        public void OnlyANumberBeyondThePrefixSetsTheDestination()
        {
            Messaggio messaggio = new Messaggio();
            List<string> changed = new List<string>();
            messaggio.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            Assert.False(messaggio.IsCellDestImpostato);

            messaggio.CellulareDestinatario = "+393331234567";
            Assert.True(messaggio.IsCellDestModified);
            Assert.True(messaggio.IsCellDestImpostato);
            // Setting the number raises CellulareDestinatario first and then IsCellDestImpostato,
            // in that order.
            Assert.Equal(new[] { "CellulareDestinatario", "IsCellDestImpostato" }, changed);

            // Both the bare +39 prefix and an empty string leave the destination unset and not
            // modified, even after a full number was set.
            foreach (string strCell in new[] { "+39", "" })
            {
                messaggio.CellulareDestinatario = strCell;
                Assert.False(messaggio.IsCellDestModified);
                Assert.False(messaggio.IsCellDestImpostato);
            }
        }
    }
}
