// Stand-in for the SMS gateway's client library (no gateway can be reached here). The gateway's
// side is a plain account file that the domain names as a file: URI, a line per user:
//     user;password;credit;SMS left
// Each SMS sent is appended, a line per recipient, to outbox.txt beside it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Mobyt.SMS
{
    public class SMSManager
    {
        private const int SINGLE_SMS_CHARS = 160;
        private const int MULTITEXT_PART_CHARS = 153;

        private readonly string m_strUser;
        private readonly string m_strPassword;
        private string m_strDomain = string.Empty;
        private string m_strFrom = string.Empty;

        public SMSManager(string strUser, string strPassword)
        {
            m_strUser = strUser;
            m_strPassword = strPassword;
        }

        public void SetDomain(string strDomain)
        {
            m_strDomain = strDomain;
        }

        public void SetFrom(string strFrom)
        {
            m_strFrom = strFrom;
        }

        /// <summary>
        /// The account file has a single kind of SMS, so the quality asked for changes nothing.
        /// </summary>
        public void SetQualityHighNotify()
        {
        }

        /// <summary>
        /// The outbox keeps no batch code.
        /// </summary>
        public void SetBatchCode(string strBatchCode)
        {
        }

        /// <summary>
        /// The user's credit ("credit") or SMS left ("hqs").
        /// </summary>
        public double GetCredit(string strType)
        {
            int index;
            string[] account = ReadAccounts(AccountFileName(), out index)[index];
            switch (strType)
            {
                case "credit":
                    return double.Parse(account[2], CultureInfo.InvariantCulture);
                case "hqs":
                    return double.Parse(account[3], CultureInfo.InvariantCulture);
                default:
                    throw new ArgumentException("Tipo di credito sconosciuto: " + strType);
            }
        }

        /// <summary>
        /// Sends the text to each recipient: one SMS per recipient and part, the credit taken in
        /// proportion to the SMS left. Returns the credit used. The last two arguments are not
        /// used by the stand-in.
        /// </summary>
        public string SendSms(string[] recipients, string strText, string strOperation, string strOptions, bool bOption)
        {
            int parts;
            if (strOperation == "TEXT" && strText.Length <= SINGLE_SMS_CHARS)
                parts = 1;
            else if (strOperation == "MULTITEXT")
                parts = Math.Max(1, (strText.Length + MULTITEXT_PART_CHARS - 1) / MULTITEXT_PART_CHARS);
            else
                throw new ArgumentException("Operazione non valida per un testo di " + strText.Length + " caratteri: " + strOperation);

            int index;
            string strAccountFile = AccountFileName();
            List<string[]> accounts = ReadAccounts(strAccountFile, out index);
            string[] account = accounts[index];
            double credit = double.Parse(account[2], CultureInfo.InvariantCulture);
            double smsLeft = double.Parse(account[3], CultureInfo.InvariantCulture);
            int smsNeeded = recipients.Length * parts;
            if (smsNeeded > smsLeft)
                throw new InvalidOperationException("SMS disponibili insufficienti: " + smsLeft + ", necessari " + smsNeeded + ".");

            double creditUsed = (smsNeeded == 0) ? 0 : Math.Round(credit * smsNeeded / smsLeft, 4);
            string strLine = strText.Replace("\r\n", "\n").Replace("\n", @"\n");
            File.AppendAllLines(Path.Combine(Path.GetDirectoryName(strAccountFile), "outbox.txt"),
                recipients.Select(recipient => string.Join(";", m_strFrom, recipient, strOperation, strLine)));

            account[2] = (credit - creditUsed).ToString(CultureInfo.InvariantCulture);
            account[3] = (smsLeft - smsNeeded).ToString(CultureInfo.InvariantCulture);
            File.WriteAllLines(strAccountFile, accounts.Select(fields => string.Join(";", fields)));
            return creditUsed.ToString(CultureInfo.CurrentCulture);
        }

        private string AccountFileName()
        {
            Uri domain = new Uri(m_strDomain);
            if (!domain.IsFile)
                throw new NotSupportedException("Il gateway sostitutivo legge solo un file di account (file:): " + m_strDomain);
            return domain.LocalPath;
        }

        /// <summary>
        /// The accounts of the file, with index at this login's; throws when the file, the user or
        /// the password doesn't match.
        /// </summary>
        private List<string[]> ReadAccounts(string strAccountFile, out int index)
        {
            List<string[]> accounts = File.ReadAllLines(strAccountFile)
                .Where(line => line.Trim().Length > 0)
                .Select(line => line.Split(';'))
                .ToList();
            index = accounts.FindIndex(fields => fields.Length == 4 && fields[0] == m_strUser);
            if (index < 0 || accounts[index][1] != m_strPassword)
                throw new UnauthorizedAccessException("Utente o password non validi.");
            return accounts;
        }
    }
}
