/*
 * Keeps the account credentials and the sender field of the SMS client, validates the sender, and
 * saves the whole object to a file with BinaryFormatter through its own ISerializable members.
 * LoadState deserializes from a path, accepting only the Login type through LoginBinder, and falls
 * back to a new instance on any failure; it records the path so SaveState later overwrites the
 * same file. GetObjectData writes user name and password only when RicordaLoginData is set,
 * passing the password through CryptoUtility.XorEncDec, and the deserialization constructor reads
 * them back through the same call and key. Setters flag IsLoginModified and raise PropertyChanged
 * for the derived flags a view binds to.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Text.RegularExpressions;
using DRAROTEC.Common.Sys;
using DRAROTEC.Cryptography;
using DalvaNix.Properties;

namespace DRAROTEC.SMS.Data
{
    [Serializable()]
    public class Login : ISerializable, INotifyPropertyChanged
    {
        /// <summary>
        /// Used both on the save path and on the load path of the password, so the two calls share
        /// one key.
        /// </summary>
        private const String CRYPTO_KEY = "CRYPTO_KEY_PLACEHOLDER";
        /// <summary>
        /// Sender limits: at most 11 letters or digits for a name, at most 16 characters for a
        /// number starting with +.
        /// </summary>
        private const Int32 MAX_MITT_DESCR_CHARS = 11;
        private const Int32 MAX_MITT_CELL_CHARS = 16;

        /// <summary>
        /// Path set by LoadState and used by SaveState; it is not among the values written by
        /// GetObjectData.
        /// </summary>
        [NonSerialized]
        private String m_strObjectFileName;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string strPropName)
        {
            if (PropertyChanged != null)
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(strPropName));
        }

        #region Proprieta' utente/password

        private String m_strUserName = String.Empty;
        public String UserName
        {
            get { return m_strUserName; }
            set
            {
                if (m_strUserName != value)
                {
                    // Any change to user name, password or RicordaLoginData sets IsLoginModified;
                    // nothing in this class sets it back to false.
                    IsLoginModified = true;
                    m_strUserName = value;

                    OnPropertyChanged("UserName");
                    OnPropertyChanged("IsLoginImpostato");
                }
            }
        }

        private String m_strPassword = String.Empty;
        public String Password
        {
            get { return m_strPassword; }
            set
            {
                if (m_strPassword != value)
                {
                    IsLoginModified = true;
                    m_strPassword = value;
                    // For the password only IsLoginImpostato is announced, not Password itself.
                    OnPropertyChanged("IsLoginImpostato");
                }
            }
        }

        #endregion

        private String m_strMittente = String.Empty;
        public String Mittente
        {
            get { return m_strMittente; }
            set
            {
                // The value is stored and announced before validation, so after a throw the
                // property still holds the rejected text, and GetObjectData then saves the
                // original sender instead. An empty string skips the checks. Examples: 'Studio1'
                // passes as a name, '+39333' as a number, a 12-letter name throws the size message
                // with 11 in place of the placeholder, and 'ab-c' throws the invalid-string
                // message.
                m_strMittente = value;
                OnPropertyChanged("IsMittenteImpostato");

                if (m_strMittente.Length > 0)
                {
                    if (IsMittenteDescr && !IsMittenteDescrLenghtValida)
                    {
                        throw new ApplicationException(Resources.APPSTR_TIP_SIZE_MITT.Replace(Resources.APPSTR_PLACEHOLDER_PARAM1, MaxMittDescrChars.ToString()));
                    }
                    else if (!IsMittenteDescr && (!IsMittenteCell || !IsMittenteCellLenghtValida))
                    {
                        throw new ApplicationException(Resources.APPSTR_TIP_INVALID_STRING_MITT);
                    }
                }
            }
        }

        /// <summary>
        /// Baseline for IsMittenteModified and the fallback saved by GetObjectData; set from the
        /// loaded value, by SetMittenteOrig, and cleared by Init.
        /// </summary>
        [NonSerialized]
        private String m_strMittenteOrig = String.Empty;
        public Boolean IsMittenteModified { get { return (Mittente != m_strMittenteOrig); } }

        public Int32 MaxMittDescrChars { get { return MAX_MITT_DESCR_CHARS; } }
        public Int32 MaxMittCellChars { get { return MAX_MITT_CELL_CHARS; } }

        public Boolean IsMittenteDescr
        {
            get
            {
                // Regola:
                // 1) puo' contenere solo lettere e/o numeri; la lunghezza massima
                //    (MAX_MITT_DESCR_CHARS) e' verificata a parte.
                Regex reMittDescr = new Regex("^([" + @"\p{L}\p{N}" + "]*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

                // The pattern also matches the empty string, so emptiness is left to the length
                // checks.
                return reMittDescr.Match(Mittente).Success;
            }
        }

        public Boolean IsMittenteDescrLenghtValida
        {
            get { return ((Mittente.Length > 0) && (Mittente.Length <= MaxMittDescrChars)); }
        }

        public Boolean IsMittenteCell
        {
            get
            {
                // Regola:
                // 1) deve cominciare con + seguito solo da numeri; la lunghezza
                //    massima (MAX_MITT_CELL_CHARS) e' verificata a parte.
                Regex reMittCell = new Regex(@"^([+][\p{N}]*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

                // A bare '+' matches the pattern and, with length 1, also passes the length check.
                return reMittCell.Match(Mittente).Success;
            }
        }

        public Boolean IsMittenteCellLenghtValida
        {
            get { return ((Mittente.Length > 0) && (Mittente.Length <= MaxMittCellChars)); }
        }

        public Boolean IsMittenteImpostato
        {
            get
            {
                // True when the sender meets one rule in full; empty text fails both, since each
                // length check needs at least one character.
                return ((IsMittenteDescr && IsMittenteDescrLenghtValida) ||
                        (IsMittenteCell && IsMittenteCellLenghtValida));
            }
        }

        private Boolean m_bRicordaLoginData = false;
        public Boolean RicordaLoginData
        {
            get { return m_bRicordaLoginData; }
            set
            {
                if (m_bRicordaLoginData != value)
                {
                    IsLoginModified = true;

                    m_bRicordaLoginData = value;

                    OnPropertyChanged("RicordaLoginData");
                }
            }
        }

        public Boolean IsLoginModified { get; set; }

        public Boolean IsLoginImpostato
        {
            get { return ((UserName.Length > 0) && (Password.Length > 0)); }
        }

        public String ObjectFileName
        {
            get { return m_strObjectFileName; }
            set { m_strObjectFileName = value; }
        }

        public Login()
        {
            Init();
        }
        /// <summary>
        /// Deserialization constructor used by BinaryFormatter. The flag is read first because
        /// credentials are only present when it was true at save time. A missing entry or a wrong
        /// type ends in Init, which also drops any credentials already read, so a partly readable
        /// file loads as an empty login.
        /// </summary>
        public Login(SerializationInfo info, StreamingContext ctxt)
        {
            if (info == null)
            {
                Init();
                return;
            }

            try
            {
                m_bRicordaLoginData = (Boolean)info.GetValue("RicordaLoginData", typeof(Boolean));

                if (RicordaLoginData)
                {
                    m_strUserName = (String)info.GetValue("UserName", typeof(String));
                    m_strPassword = (String)info.GetValue("Password", typeof(String));

                    m_strPassword = CryptoUtility.XorEncDec(m_strPassword, CRYPTO_KEY);
                }

                m_strMittente = (String)info.GetValue("Mittente", typeof(String));
                // Taking the loaded value as baseline makes IsMittenteModified false right after
                // loading.
                m_strMittenteOrig = m_strMittente;
            }
            catch (SerializationException)
            {
                Init();
            }
            catch (InvalidCastException)
            {
                Init();
            }
        }

        /// <summary>
        /// Reimposta la login
        /// </summary>
        public void Init()
        {
            // Fields are written directly, so Init raises no PropertyChanged and leaves
            // IsLoginModified and ObjectFileName as they are.
            ResetLoginData();

            m_strMittente = String.Empty;
            m_strMittenteOrig = String.Empty;

            m_bRicordaLoginData = false;
        }

        public void ResetLoginData()
        {
            m_strUserName = String.Empty;
            m_strPassword = String.Empty;
        }


        /// <summary>
        /// Aggiorna il campo Mittente senza che sia trattato come una modifica
        /// </summary>
        /// <param name="strValue"></param>
        public void SetMittenteOrig(String strValue)
        {
            // Only the baseline used by IsMittenteModified and by the fallback in GetObjectData
            // changes; Mittente keeps its value.
            m_strMittenteOrig = strValue;
        }

        /// <summary>
        /// Returns a Login read from strInputFileName, or a new one when reading fails. A missing
        /// file, or content that cannot be deserialized, including any type other than Login
        /// refused by LoginBinder, counts as no saved state and leaves sbResMsg untouched; the
        /// other listed errors append their message, and unlisted exceptions propagate.
        /// </summary>
        public static Login LoadState(String strInputFileName, StringBuilder sbResMsg)
        {
            Login loObj = null;

            Boolean bExecuted = false;
            try
            {
                using (Stream openFileStream = File.Open(strInputFileName, FileMode.Open))
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    // The binder limits deserialization to the Login type.
                    formatter.Binder = new LoginBinder();

                    loObj = (Login)formatter.Deserialize(openFileStream);
                }

                bExecuted = true;
            }
            catch (ArgumentNullException ex)
            {
                // Derived exception types are caught before ArgumentException and IOException,
                // since C# requires a catch for a base type to come after its derived types.
                sbResMsg.Append(ex.Message);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                sbResMsg.Append(ex.Message);
            }
            catch (ArgumentException ex)
            {
                sbResMsg.Append(ex.Message);
            }
            catch (PathTooLongException ex)
            {
                sbResMsg.Append(ex.Message);
            }
            catch (DirectoryNotFoundException ex)
            {
                sbResMsg.Append(ex.Message);
            }
            catch (FileNotFoundException)
            {
                // Non e' un errore
            }
            catch (SerializationException)
            {
                // Non e' un errore
            }
            catch (IOException ex)
            {
                sbResMsg.Append(ex.Message);
            }
            catch (NotSupportedException ex)
            {
                sbResMsg.Append(ex.Message);
            }
            catch (UnauthorizedAccessException ex)
            {
                sbResMsg.Append(ex.Message);
            }

            // On failure a new instance replaces whatever was read.
            if (!bExecuted) loObj = new Login();

            // The path is recorded for a new instance too, so a first SaveState creates the file
            // there.
            if (loObj != null) loObj.ObjectFileName = strInputFileName;

            return loObj;
        }

        /// <summary>
        /// Esegue la SaveState
        /// </summary>
        /// <param name="sbResMsg"></param>
        public Boolean SaveState(StringBuilder sbResMsg)
        {
            Boolean bExecuted = false;
            try
            {
                // FileMode.Create replaces any existing file, and a null ObjectFileName ends in
                // the ArgumentNullException branch. Saving changes neither IsLoginModified nor the
                // sender baseline; the result is true only when serialization finished.
                using (Stream openFileStream = File.Open(ObjectFileName, FileMode.Create))
                {
                    BinaryFormatter formatter = new BinaryFormatter();

                    // Serialize calls GetObjectData, so only the values added there reach the
                    // file.
                    formatter.Serialize(openFileStream, this);
                }

                bExecuted = true;
            }
            catch (ArgumentNullException ex)
            {
                sbResMsg.Append(ex.Message);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                sbResMsg.Append(ex.Message);
            }
            catch (ArgumentException ex)
            {
                sbResMsg.Append(ex.Message);
            }
            catch (PathTooLongException ex)
            {
                sbResMsg.Append(ex.Message);
            }
            catch (DirectoryNotFoundException ex)
            {
                sbResMsg.Append(ex.Message);
            }
            catch (FileNotFoundException ex)
            {
                sbResMsg.Append(ex.Message);
            }
            catch (SerializationException ex)
            {
                sbResMsg.Append(ex.Message);
            }
            catch (IOException ex)
            {
                sbResMsg.Append(ex.Message);
            }
            catch (NotSupportedException ex)
            {
                sbResMsg.Append(ex.Message);
            }
            catch (UnauthorizedAccessException ex)
            {
                sbResMsg.Append(ex.Message);
            }

            return bExecuted;
        }

        /// <summary>
        /// Restituisce i dati salvati
        /// </summary>
        /// <param name="info"></param>
        /// <param name="ctxt"></param>
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            if (info == null)
            {
                // With no SerializationInfo the object is reset instead of written.
                Init();
                return;
            }

            try
            {
                // La password viene "criptata" prima di essere salvata, 
                // per sicurezza
                String strPwdToSave = CryptoUtility.XorEncDec(m_strPassword, CRYPTO_KEY);

                // Utente e password solo se l'utente ha scelto di ricordarli
                if (RicordaLoginData)
                {
                    info.AddValue("UserName", UserName);
                    info.AddValue("Password", strPwdToSave);
                }

                // The current sender is saved only if it meets a rule by pattern and length, or is
                // empty; otherwise the last accepted value is written. Example: '+' followed by 16
                // digits is 17 characters, over 16, so the original sender is saved.
                String strMittToSave = m_strMittenteOrig;

                if (((IsMittenteDescr && (Mittente.Length <= MaxMittDescrChars)) ||
                    (IsMittenteCell && (Mittente.Length <= MaxMittCellChars))) ||
                     (Mittente.Length == 0))
                {
                    strMittToSave = Mittente;
                }

                info.AddValue("Mittente", strMittToSave);

                // Always written, which the deserialization constructor relies on, since it reads
                // this value first.
                info.AddValue("RicordaLoginData", RicordaLoginData);
            }
            catch (SerializationException)
            {
                // A failure while adding values resets this object through Init.
                Init();
            }
            catch (ArgumentNullException)
            {
                Init();
            }
        }

        private sealed class LoginBinder : SerializationBinder
        {
            public override Type BindToType(String assemblyName, String typeName)
            {
                // Binds only the exact full name of Login, whatever the assembly name; any other
                // type throws SerializationException, which LoadState treats as no saved state.
                if (typeName == typeof(Login).FullName)
                {
                    return typeof(Login);
                }

                throw new SerializationException(typeName);
            }
        }
    }
}
