// Stand-in for the shared DRAROTEC.* libraries (not to be had here): the general utilities this
// program calls. No type here has a WPF member.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;

namespace DRAROTEC.Common.Sys
{
    public static class Convert
    {
        /// <summary>
        /// The value of enumType named exactly by name, or null when it names none.
        /// </summary>
        public static object StringToEnum(Type enumType, string name)
        {
            return Enum.IsDefined(enumType, name) ? Enum.Parse(enumType, name) : null;
        }
    }

    public static class StringExtensions
    {
        /// <summary>
        /// The first letter in upper case, the rest in lower case: "UIMODE" gives "Uimode".
        /// </summary>
        public static string ToFirstCapitolLetter(this string text)
        {
            if (text.Length == 0)
                return text;
            return text.Substring(0, 1).ToUpperInvariant() + text.Substring(1).ToLowerInvariant();
        }

        public static string TruncateTo(this string text, int maxLength)
        {
            return (text.Length > maxLength) ? text.Substring(0, maxLength) : text;
        }
    }

    public static class DRAROTECFileNamesUtility
    {
        /// <summary>
        /// The folder of these programs' data under the common application data, created when
        /// missing; empty, with the reason in sbResMsg, when it can't be had.
        /// </summary>
        public static string GetDRAROTECProgramDataPathName(StringBuilder sbResMsg)
        {
            try
            {
                string strPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "DRAROTEC");
                Directory.CreateDirectory(strPath);
                return strPath;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
            {
                sbResMsg.Append(ex.Message);
                return string.Empty;
            }
        }
    }

    public static class ExceptionsLogManager
    {
        private const string LOG_FILE_NAME = "ExceptionsLog.txt";

        private static string GetLogFileName(StringBuilder sbResMsg)
        {
            string strFolder = DRAROTECFileNamesUtility.GetDRAROTECProgramDataPathName(sbResMsg);
            return (strFolder.Length > 0) ? Path.Combine(strFolder, LOG_FILE_NAME) : string.Empty;
        }

        /// <summary>
        /// Appends the exception, with its time, to the log and puts the text for the user in
        /// sbErr.
        /// </summary>
        public static void ManageUnhandledExceptionOutput(Exception exception, StringBuilder sbErr)
        {
            sbErr.AppendLine("Si è verificato un errore imprevisto:").Append(exception.Message);
            StringBuilder sbLogErr = new StringBuilder();
            string strLog = GetLogFileName(sbLogErr);
            try
            {
                if (strLog.Length > 0)
                {
                    File.AppendAllText(strLog, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + exception + Environment.NewLine);
                    sbErr.AppendLine().Append("Dettagli in: ").Append(strLog);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                sbLogErr.Append(ex.Message);
            }

            if (sbLogErr.Length > 0)
                sbErr.AppendLine().Append("Impossibile scrivere il log: ").Append(sbLogErr);
        }

        /// <summary>
        /// Opens the log with the system's viewer; false, with the reason, when there is none.
        /// </summary>
        public static bool ViewExceptionLog(StringBuilder sbResMsg)
        {
            string strLog = GetLogFileName(sbResMsg);
            if (strLog.Length == 0)
                return false;
            if (!File.Exists(strLog))
            {
                sbResMsg.Append("Nessun errore registrato: ").Append(strLog).Append(" non esiste.");
                return false;
            }

            try
            {
                Process.Start(strLog);
                return true;
            }
            catch (Exception ex) when (ex is System.ComponentModel.Win32Exception || ex is InvalidOperationException)
            {
                sbResMsg.Append(ex.Message);
                return false;
            }
        }
    }

    public static class NetUtility
    {
        /// <summary>
        /// True when a request to strUrl, through proxy when there is one, is answered; false
        /// with the reason.
        /// </summary>
        public static bool CheckConnection(string strUrl, WebProxy proxy, StringBuilder sbResMsg)
        {
            try
            {
                WebRequest request = WebRequest.Create(strUrl);
                if (proxy != null)
                    request.Proxy = proxy;
                request.Timeout = 15000;
                using (request.GetResponse())
                {
                }
                return true;
            }
            catch (Exception ex) when (ex is WebException || ex is UriFormatException || ex is NotSupportedException || ex is ArgumentException || ex is System.Security.SecurityException)
            {
                sbResMsg.Append(ex.Message);
                return false;
            }
        }
    }
}
