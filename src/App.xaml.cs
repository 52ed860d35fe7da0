/*
 * Runs a command-line SMS sending tool built on WPF's Application. OnStartup loads the cached
 * login and parses the arguments into m_MainArg, m_UIMode and the shared HandleData. It then
 * checks internet and SMS-domain reachability and, if a connection string was given, points the
 * database at it. In send mode it reads the credit and then either sends straight away (silent
 * scheduled mode) or opens InviaWnd. Errors pile up in m_sbResMsg and are shown in one message box
 * at the end. The credit and connection properties raise PropertyChanged for binding, and OnExit
 * saves a modified login and closes the database connection.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using DRAROTEC.Common.Sys;
using DRAROTEC.SMS.Data;
using DRAROTEC.SMS.View;
using DRAROTEC.Windows;
using Xceed.Wpf.DataGrid;
using Mobyt.SMS;
using Microsoft.Win32;
using System.IO;
using DalvaNix.Properties;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.ComponentModel;
using System.Reflection;

namespace DRAROTEC.SMS
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application, INotifyPropertyChanged
    {
        /// <summary>
        /// event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached. The setters below call it with
        /// the names of the public bound properties, not always their own name.
        /// </summary>
        protected void OnPropertyChanged(string strPropName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(strPropName));
        }


        /// <summary>
        /// readonly propeties
        /// </summary>
        public static App ThisApp
        {
            // Yields null when the running Application is not this class.
            get { return Current as App; }
        }

        /// <summary>Gets the product name of this application</summary>
        public string AssemblyProduct
        {
            // Used as the caption of every message box, so a missing AssemblyProductAttribute
            // gives an empty caption rather than an error.
            get
            {
                //recupero l'attributo product dell'assembly corrente
                object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                if (attributes.Length == 0)
                    return "";

                return ((AssemblyProductAttribute)attributes[0]).Product;
            }
        }

        //@oggetto mem
        public readonly HandleData m_HandleData = new HandleData(HANDLEDB);
        /// <summary>
        /// Collects the error and status text of the whole startup run. OnStartup shows it once
        /// just before Shutdown, except in silent scheduled mode.
        /// </summary>
        StringBuilder m_sbResMsg = new StringBuilder();

        public HandleData HandleData
        {
            get { return m_HandleData; }
        }


        //busilogic
        public bool IsMainArgNonImpostato
        {
            // True until a Log or Invia argument has been read. ReadStartupArguments relies on it
            // to reject a second master argument.
            get { return (m_MainArg == ValidCmdLnArgs.NonImpostato); }
        }

        public bool IsViewLogMode
        {
            get { return (m_MainArg == ValidCmdLnArgs.Log); }
        }

        public bool IsInviaMode
        {
            get { return (m_MainArg == ValidCmdLnArgs.Invia); }
        }

        public bool IsInvioASingoloDestUIMode
        {
            get { return (m_UIMode == UIMode.Singolodest); }
            // Setting false goes through the other property's setter with true, so m_UIMode ends
            // up Multidest. The two setters call each other only with true, so they never loop.
            set
            {
                if (value)
                    m_UIMode = UIMode.Singolodest;
                else
                    IsInvioAMultipliDestUIMode=true;
            }
        }

        public bool IsInvioAMultipliDestUIMode
        {
            // Also true in promemoria scheduled mode, so callers that need plain list mode must
            // test m_UIMode directly.
            get { return (m_UIMode == UIMode.Multidest || IsInvioPianificatoPromemoriaUIMode); }
            set
            {
                if (value)
                    m_UIMode = UIMode.Multidest;
                else
                    IsInvioASingoloDestUIMode = true;
            }
        }

        public bool IsInvioPianificatoSilentUIMode
        {
            get { return (m_UIMode == UIMode.Pianificatosilent); }
        }

        public bool IsInvioPianificatoPromemoriaUIMode
        {
            get { return (m_UIMode == UIMode.Pianificatopromem); }
        }

        /// <summary>
        /// Set true only by a Connstr argument that the connection string setter accepted. It gates
        /// the database loading in OnStartup and the maximized window.
        /// </summary>
        public bool WorkWithOltre3D { get; set; }





        //credito residuo
        double CreditoDisponibile
        {
            get { return m_dCreditoDisponibile; }
            // Notifies CreditoDisponibileAsString, the name the UI binds to, because this property
            // is private.
            set 
            { 
                m_dCreditoDisponibile = value;
                OnPropertyChanged("CreditoDisponibileAsString");
            }
        }

        public string CreditoDisponibileAsString
        {
            get
            {
                // Any value that is not above zero shows as "??": credit 0 shows "??", credit 12.5
                // shows its current-culture text.
                StringBuilder sbCred = new StringBuilder("??");
                if (m_dCreditoDisponibile > 0)
                {
                    sbCred.Length = 0;
                    sbCred.Append(m_dCreditoDisponibile.ToString());
                }

                return sbCred.ToString();
            }

        }

        double SMSDisponibili
        {
            get { return m_dSMSDisponibili; }
            // Notifies SMSDisponibiliAsString, the public text form, instead of this private
            // property.
            set
            {
                m_dSMSDisponibili = value;
                OnPropertyChanged("SMSDisponibiliAsString");
            }
        }

        public string SMSDisponibiliAsString
        {
            get
            {
                // Same rule as the credit text: zero or less shows "??".
                StringBuilder sbCred = new StringBuilder("??");
                if (m_dSMSDisponibili > 0)
                {
                    sbCred.Length = 0;
                    sbCred.Append(m_dSMSDisponibili.ToString());
                }

                return sbCred.ToString();
            }

        }

        public Boolean NotIsUICollegamentoDrarotecOn
        {
            get { return !m_bIsUICollegamentoDrarotecOn; }
            // Stores the negation, then notifies both names so bindings to either form refresh
            // together.
            set
            {
                m_bIsUICollegamentoDrarotecOn = !value;
                OnPropertyChanged("IsUICollegamentoDrarotecOn");
                OnPropertyChanged("NotIsUICollegamentoDrarotecOn");
            }
        }

        public Boolean IsSMSServiceReady
        {
            get { return m_IsSMSServiceReady; }
            // A ready SMS service switches the connection UI off, and a failed one switches it on,
            // so DoLeggiCredito drives the connection panel through this setter.
            set
            {
                m_IsSMSServiceReady = value;
                m_bIsUICollegamentoDrarotecOn = !m_IsSMSServiceReady;
                OnPropertyChanged("IsSMSServiceReady");
                OnPropertyChanged("IsUICollegamentoDrarotecOn");
                OnPropertyChanged("NotIsUICollegamentoDrarotecOn");
            }
        }

        //flag
        public Boolean IsUICollegamentoDrarotecOn
        {
            get { return m_bIsUICollegamentoDrarotecOn; }
            set
            {
                m_bIsUICollegamentoDrarotecOn = value;
                OnPropertyChanged("IsUICollegamentoDrarotecOn");
                OnPropertyChanged("NotIsUICollegamentoDrarotecOn");
            }
        }



        /// <summary>
        /// Returns an empty string when the data folder path is empty or Path.Combine throws. The
        /// exception text is appended to sbResMsg instead of propagating.
        /// </summary>
        public static string GetLoginDataFileName(StringBuilder sbResMsg)
        {
            StringBuilder sbFName = new StringBuilder();
            try
            {
                string strFolderPath = DRAROTECFileNamesUtility.GetDRAROTECProgramDataPathName(sbResMsg);
                if (strFolderPath.Length > 0)
                    sbFName.Append(Path.Combine(strFolderPath, "DalvaNixLogin.Dat"));
            }
            catch (ArgumentNullException ex)
            {
                sbResMsg.Append(ex.Message);
            }
            catch (ArgumentException ex)
            {
                sbResMsg.Append(ex.Message);
            }
            return sbFName.ToString();
        }


        /// <summary>
        /// Order matters. The cached login is loaded before the arguments are parsed, so Username,
        /// Password and Mittente given on the command line overwrite it. Each later step runs only
        /// while bNoErr is still true.
        /// </summary>
        void OnStartup(object sender, StartupEventArgs e)
        {
            // Aggiunto TLS 1.2
            System.Net.ServicePointManager.SecurityProtocol = System.Net.ServicePointManager.SecurityProtocol | System.Net.SecurityProtocolType.Tls12;

            WindowsUtility.SetCurrentCulture(true);    // la culture è corrente per l'esecuzione di tutto il processo.NET (execution environment)
            m_iExitCode = 0;
            // A missing config key falls back to the resource default domain, which both the
            // reachability check and every SMSManager use.
            m_strSMSDomain = ConfigurationManager.AppSettings[global::DalvaNix.Properties.Resources.APPSTR_CONFIG_KEY_SMS_DOMAIN];
            if (m_strSMSDomain == null)
                m_strSMSDomain = global::DalvaNix.Properties.Resources.APPSTR_DEFAULT_SMS_DOMAIN;
            bool bNoErr = true;
            MessageBoxImage eMbImg = MessageBoxImage.Exclamation;


            //recuper da cache
            HandleData.Login = Login.LoadState(GetLoginDataFileName(m_sbResMsg), m_sbResMsg);

            //explicit arguments from command line
            bNoErr = ReadStartupArguments(e);
            // Log mode only shows the exception log and exits with code 0. The message box appears
            // only when viewing fails and produced text.
            if (bNoErr && IsViewLogMode)
            {
                if (!ExceptionsLogManager.ViewExceptionLog(m_sbResMsg))
                    if (m_sbResMsg.Length > 0)
                        MessageBox.Show(m_sbResMsg.ToString(), AssemblyProduct, MessageBoxButton.OK, MessageBoxImage.Exclamation);

                Shutdown(0);
            }
            else
            {
                // proxyServer stays null throughout this method and is passed as is to both
                // connection checks.
                WebProxy proxyServer = null;
                if (bNoErr)
                {
                    //internet connection
                    bNoErr = NetUtility.CheckConnection("http://www.google.com", proxyServer, m_sbResMsg);
                    if (!bNoErr)
                    {
                        // The two Inserts at position 0 run in reverse: the result reads failure
                        // line, newline, detail label, then the text the check appended.
                        m_sbResMsg.Insert(0, global::DalvaNix.Properties.Resources.USRMSGTXT_DETTAGLIO).Insert(0, global::DalvaNix.Properties.Resources.USRMSGTXT_NETWRKCONN_FAILED + Environment.NewLine);
                        eMbImg = MessageBoxImage.Asterisk;
                    }
                }

                if (bNoErr)
                {
                    //DalvaNixService connection
                    bNoErr = NetUtility.CheckConnection(m_strSMSDomain, proxyServer, m_sbResMsg);
                    if (!bNoErr)
                    {
                        m_sbResMsg.Insert(0, global::DalvaNix.Properties.Resources.USRMSGTXT_DETTAGLIO).Insert(0, global::DalvaNix.Properties.Resources.USRMSGTXT_DALVANIXSRVC_CONN_FAILED + Environment.NewLine);
                        eMbImg = MessageBoxImage.Asterisk;
                    }
                }

                // conn database
                if (bNoErr && WorkWithOltre3D)
                {
                    // The database login is chosen only when a Connstr argument was accepted and
                    // both connection checks passed.
                    HANDLEDB.SetOltreDbConnString(Data.DbLogIn.AsIsOrDefaultLogInOltreDbOrSystemAdministrator);
                }

                if (bNoErr && IsInviaMode)
                {

                    try
                    {
                        // The grid license is set only in send mode. A LicenseException becomes an
                        // error that stops the rest of startup.
                        Licenser.LicenseKey = "<XCEED_LICENSE_KEY>";
                    }
                    catch (System.ComponentModel.LicenseException le)
                    {
                        m_sbResMsg.Append(le.Message);
                        bNoErr = false;
                    }
                }


                // login e esecuzione parametri (nb deve essere l'id riferito al db delle pratiche
                if (bNoErr && IsInviaMode)
                {
                    if (WorkWithOltre3D)
                    {
                        // A non-empty PraCod loads the phone numbers of that record; otherwise the
                        // list of queries is loaded. Only the result of LoadSMSTextsPredef feeds
                        // bNoErr.
                        bNoErr = HandleData.LoadSMSTextsPredef(m_sbResMsg);
                        if (HandleData.AllegatoSMS.PraCod.Length > 0)
                            m_HandleData.LoadCellulariPratica(m_sbResMsg);
                        else
                            m_HandleData.LoadQueries(m_sbResMsg);
                    }

                    if (bNoErr)
                    {
                        // The connection UI opens when no login is set. DoLeggiCredito then
                        // overrides it through IsSMSServiceReady once credentials exist.
                        IsUICollegamentoDrarotecOn = (!HandleData.Login.IsLoginImpostato);
                        // The credit is read only when both username and password are non-empty. A
                        // failed read shows its message box and clears the login data.
                        if (HandleData.Login.UserName.Length > 0 && HandleData.Login.Password.Length > 0)
                        {
                            if (!DoLeggiCredito(false))
                                HandleData.Login.ResetLoginData();
                        }

                        if (IsInvioPianificatoSilentUIMode || IsInvioPianificatoPromemoriaUIMode)
                        {
                            // In both scheduled modes the Testosms value is used to pick a
                            // predefined text. When no text matches, a warning names that value in
                            // place of the placeholder.
                            if (!m_HandleData.SetSmsTextPredef(m_HandleData.AllegatoSMS.DescrizioneAllegato))
                            {
                                m_sbResMsg.Append(global::DalvaNix.Properties.Resources.USRMSGTXT_LOAD_TEXT_PREDEF_FAILED).Replace(global::DalvaNix.Properties.Resources.APPSTR_PLACEHOLDER_PARAM1, m_HandleData.AllegatoSMS.DescrizioneAllegato);
                                eMbImg = MessageBoxImage.Warning;
                            }
                            else if (m_HandleData.AllegatoSMS.DescrizioneAllegato.Length > 0)
                            {
                                // The query comes from the Queryid argument through HandleData.
                                // The query and the send step run only when it is found.
                                m_HandleData.QuerySelected = m_HandleData.GetQueryByID();
                                if (m_HandleData.QuerySelected != null)
                                {
                                    m_HandleData.ExecSelectedQuery(m_sbResMsg, true);

                                    // Silent mode sends at once to the distinct phone numbers of
                                    // the result rows, with no window. An empty result sends
                                    // nothing.
                                    if (IsInvioPianificatoSilentUIMode && m_HandleData.QueryResult != null && m_HandleData.QueryResult.Rows.Count > 0)
                                    {
                                        System.Collections.IList itemsLst = ((IListSource)m_HandleData.QueryResult).GetList();
                                        if (itemsLst != null)
                                            DoInvioSMS(HandleData.ToArrayCellDestUnivoci(itemsLst));
                                    }
                                }
                            }
                        }

                        // IsInvioAMultipliDestUIMode is also true in promemoria mode, so the list
                        // mode is read from m_UIMode: promemoria opens the window only on a list
                        // with rows. Only silent mode never opens it.
                        if (IsInvioASingoloDestUIMode || m_UIMode == UIMode.Multidest || 
                            (IsInvioPianificatoPromemoriaUIMode && m_HandleData.QueryResult != null && m_HandleData.QueryResult.Rows.Count > 0))
                        {
                            InviaWnd uiWindInvia = new InviaWnd();
                            if (WorkWithOltre3D)
                            {
                                // In list mode with a working SMS service, the window opens
                                // maximized. SizeToContent is set to Manual so the content size
                                // does not override the maximized size.
                                if (IsInvioAMultipliDestUIMode && IsSMSServiceReady)
                                {
                                    uiWindInvia.WindowState = WindowState.Maximized;
                                    uiWindInvia.SizeToContent = SizeToContent.Manual;
                                }
                            }
                            // ShowDialog blocks, so Shutdown below runs only after the window
                            // closes.
                            uiWindInvia.ShowDialog();
                        }
                    }
                }
                // Silent scheduled runs never show the collected text, so nothing blocks an
                // unattended run.
                if (m_sbResMsg.Length > 0 && !IsInvioPianificatoSilentUIMode)
                    MessageBox.Show(m_sbResMsg.ToString(), AssemblyProduct, MessageBoxButton.OK, eMbImg);

                Shutdown();
            }
        }

        // introdotto per coprire la gestione delle eccezioni nell'esecuzione della UI
        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled stops WPF from ending the process by its default path.
            // The exception is logged and shown, then the application shuts down normally so
            // OnExit still saves state.
            e.Handled = true;
            StringBuilder sbErr = new StringBuilder();
            ExceptionsLogManager.ManageUnhandledExceptionOutput(e.Exception, sbErr);
            if (sbErr.Length > 0)
                MessageBox.Show(sbErr.ToString(), AssemblyProduct, MessageBoxButton.OK, MessageBoxImage.Exclamation);

            if (Application.Current != null)
                this.Shutdown();
        }

        /// <summary>
        /// The exit code is set after base.OnExit. m_iExitCode is only ever set to 0 in this class.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
            e.ApplicationExitCode = m_iExitCode;

            /* salvataggio di stato User */
            if (HandleData != null)
            {
                if (HandleData.Login != null)
                {
                    // Login state is written only when the sender or the login changed, and any
                    // error text from the save is discarded.
                    if (HandleData.Login.IsMittenteModified || HandleData.Login.IsLoginModified)
                        HandleData.Login.SaveState(new StringBuilder());
                }

                if (HandleData.DbHandler != null)
                    HandleData.DbHandler.CloseOltreDbConn(true);
            }
        }


        /// <summary>
        /// Argument names are matched against these member names. Unknown names become NonValido,
        /// which no case handles, so they are ignored. NonImpostato is the default value of
        /// m_MainArg.
        /// </summary>
        public enum ValidCmdLnArgs
        {
            NonValido = -1,
            NonImpostato = 0,       //== ValidCmdLnArgs.NonImpostato
            Log = 1,                //== ValidCmdLnArgs.Log
            Invia = 2,              //== ValidCmdLnArgs.Invia   
            Username = 3,           //== ValidCmdLnArgs.Username
            Password = 4,           //== ValidCmdLnArgs.Password
            Mittente = 5,           //== ValidCmdLnArgs.Mittente
            Testosms = 6,           //== ValidCmdLnArgs.Testosms
            Connstr = 7,            //== ValidCmdLnArgs.Connstr
            Tipdest = 8,            //== ValidCmdLnArgs.Tipdest
            Coddest = 9,            //== ValidCmdLnArgs.Coddest
            Desdest = 10,           //== ValidCmdLnArgs.Desdest
            Celdest = 11,           //== ValidCmdLnArgs.Celdest
            Pracod = 12,            //== ValidCmdLnArgs.Pracod
            Uimode = 13,            //== ValidCmdLnArgs.Uimode
            Queryid = 14,           //== ValidCmdLnArgs.Queryid

        }

        // var tipo UIMode memorizzati nelle proprietà pubbliche
        public enum UIMode
        {
            /// <summary>
            /// Singolodest is the default, so an unparsable Uimode value leaves single-recipient
            /// mode.
            /// </summary>
            Singolodest = 0,        //== UIMode.Singolodest
            Multidest = 1,          //== UIMode.Multidest
            Pianificatosilent = 2,  //== UIMode.Pianificatosilent
            Pianificatopromem = 3,  //== UIMode.Pianificatopromem
        }

        private int m_iExitCode;
        private string m_strSMSDomain;
        private ValidCmdLnArgs m_MainArg;
        private UIMode m_UIMode;
        private double m_dCreditoDisponibile;
        private double m_dSMSDisponibili;
        private Boolean m_IsSMSServiceReady;
        private Boolean m_bIsUICollegamentoDrarotecOn;

        // busilogic
        public static readonly HandleDB HANDLEDB = new HandleDB();


        /// <summary>
        /// Returns false on any error, with the reason appended to m_sbResMsg. The run needs either
        /// Log, or both Invia and a non-empty Uimode. Any other argument is optional.
        /// </summary>
        bool ReadStartupArguments(StartupEventArgs e)
        {
            bool bRes = (e.Args.Length != 0);
            if (!bRes)
            {
                // Any colon in the resource text becomes a period, because here the message stands
                // alone. At the end of this method the same text keeps it and is followed by the
                // list of missing arguments.
                m_sbResMsg.Append(global::DalvaNix.Properties.Resources.USRMSGTXT_NO_PARAMETERS.Replace(":", "."));
                return bRes;
            }

            // Holds the master arguments still missing. Removing an item that is not in the list
            // does nothing, so optional cases can remove freely.
            List<ValidCmdLnArgs> m_listCmdLnAvailArgs = new List<ValidCmdLnArgs>() { ValidCmdLnArgs.Log, ValidCmdLnArgs.Invia, ValidCmdLnArgs.Uimode };  //master args

            foreach (string sArg in e.Args)
            {
                string sArgName = string.Empty;
                string sArgValue = string.Empty;

                // Splits at the first '=' only, so "Connstr=Data Source=x;..." gives name
                // "Connstr" and value "Data Source=x;...". An argument starting with '=' is
                // treated whole as a name and ends up NonValido.
                int iPos = sArg.IndexOf('=');
                if (iPos > 0)
                {
                    sArgName = sArg.Substring(0, iPos).ToFirstCapitolLetter();
                    iPos += 1;
                    sArgValue = sArg.Substring(iPos, sArg.Length - iPos);
                }
                else
                    sArgName = sArg.ToFirstCapitolLetter();

                ValidCmdLnArgs eCurrKey = ValidCmdLnArgs.NonValido;
                object objArgValue = DRAROTEC.Common.Sys.Convert.StringToEnum(typeof(ValidCmdLnArgs), sArgName);
                if (objArgValue != null)
                    eCurrKey = (ValidCmdLnArgs)objArgValue;

                switch (eCurrKey)
                {
                    case ValidCmdLnArgs.Log:
                        // Log after Invia, or a second Log, is rejected as inconsistent. Otherwise
                        // it clears all three master arguments, since Log needs nothing else.
                        if (IsMainArgNonImpostato)
                        {
                            m_MainArg = eCurrKey;
                            m_listCmdLnAvailArgs.Remove(eCurrKey);
                            m_listCmdLnAvailArgs.Remove(ValidCmdLnArgs.Invia);
                            m_listCmdLnAvailArgs.Remove(ValidCmdLnArgs.Uimode);
                        }
                        else
                        {
                            bRes = false;
                            m_sbResMsg.Append(global::DalvaNix.Properties.Resources.USRMSGTXT_ERR_CMDLN_ARGS_INCOERENTI);
                        }
                        break;
                    case ValidCmdLnArgs.Invia:
                        // Invia leaves Uimode in the list, so it must be given too.
                        if (IsMainArgNonImpostato)
                        {
                            m_MainArg = eCurrKey;
                            m_listCmdLnAvailArgs.Remove(eCurrKey);
                            m_listCmdLnAvailArgs.Remove(ValidCmdLnArgs.Log);
                        }
                        else
                        {
                            bRes = false;
                            m_sbResMsg.Append(global::DalvaNix.Properties.Resources.USRMSGTXT_ERR_CMDLN_ARGS_INCOERENTI);
                        }
                        break;
                    case ValidCmdLnArgs.Uimode:
                        // An empty Uimode value counts as missing. A value that matches no UIMode
                        // still satisfies the requirement but keeps the current mode.
                        if (sArgValue.Length > 0)
                        {
                            m_listCmdLnAvailArgs.Remove(eCurrKey);

                            objArgValue = DRAROTEC.Common.Sys.Convert.StringToEnum(typeof(UIMode), sArgValue.ToFirstCapitolLetter());
                            if (objArgValue != null)
                                m_UIMode = (UIMode)objArgValue;
                        }
                        break;
                    case ValidCmdLnArgs.Username:
                        if (sArgValue.Length > 0)
                        {
                            m_listCmdLnAvailArgs.Remove(eCurrKey);
                            // Both credentials also set RicordaLoginData to false when given.
                            HandleData.Login.UserName = sArgValue;
                            HandleData.Login.RicordaLoginData = false;
                        }
                        break;
                    case ValidCmdLnArgs.Password:
                        if (sArgValue.Length > 0)
                        {
                            m_listCmdLnAvailArgs.Remove(eCurrKey);
                            HandleData.Login.Password = sArgValue;
                            HandleData.Login.RicordaLoginData = false;
                        }
                        break;
                    case ValidCmdLnArgs.Mittente:
                        if (sArgValue.Length > 0)
                        {
                            m_listCmdLnAvailArgs.Remove(eCurrKey);
                            // A sender that is neither a valid number nor a valid description ends
                            // up empty. It is then recorded as the original value.
                            // The setter keeps a value it refuses, so the checks below cut or empty it.
                            try
                            {
                                HandleData.Login.Mittente = sArgValue.Replace(" ", "");
                            }
                            catch (ApplicationException)
                            {
                            }
                            // Remove(n) keeps the first n characters. For example, with a limit of
                            // 11, a 14-character description keeps its first 11.
                            if (HandleData.Login.IsMittenteCell && !HandleData.Login.IsMittenteCellLenghtValida)
                                HandleData.Login.Mittente = HandleData.Login.Mittente.Remove(HandleData.Login.MaxMittCellChars);
                            else if (HandleData.Login.IsMittenteDescr && !HandleData.Login.IsMittenteDescrLenghtValida)
                                HandleData.Login.Mittente = HandleData.Login.Mittente.Remove(HandleData.Login.MaxMittDescrChars);

                            if (!HandleData.Login.IsMittenteCell && !HandleData.Login.IsMittenteDescr)
                                HandleData.Login.Mittente = string.Empty;

                            HandleData.Login.SetMittenteOrig(HandleData.Login.Mittente);
                        }
                        break;
                    case ValidCmdLnArgs.Tipdest:
                        if (sArgValue.Length > 0)
                        {
                            Int16 sTypDest = 0;
                            // A value that is not numeric or is outside the Int16 range is
                            // ignored, and the recipient type keeps its value.
                            if (Int16.TryParse(sArgValue, out sTypDest))
                                HandleData.Messaggio.TipoDestinatario = sTypDest;
                        }
                        break;
                    case ValidCmdLnArgs.Coddest:
                        if (sArgValue.Length > 0)
                            HandleData.Messaggio.CodiceDestinatario = sArgValue;
                        break;
                    case ValidCmdLnArgs.Desdest:
                        if (sArgValue.Length > 0)
                            HandleData.Messaggio.NomeDestinatario = sArgValue;
                        break;
                    case ValidCmdLnArgs.Celdest:
                        // Spaces are removed before the empty check. For example, "333 123-4567"
                        // becomes "333123-4567", gets the configured prefix because it lacks '+',
                        // then loses '/', '-' and '.' to become the prefix followed by
                        // "3331234567".
                        sArgValue = sArgValue.Replace(" ", "");
                        if (sArgValue.Length > 0)
                        {
                            m_listCmdLnAvailArgs.Remove(eCurrKey);
                            HandleData.Messaggio.SetCellulareDestinatario(sArgValue);
                            if (sArgValue[0] != '+')
                                sArgValue = sArgValue.Insert(0, global::DalvaNix.Properties.Resources.APPSTR_CELL_DEST_INIT_VALUE);
                            sArgValue = sArgValue.Replace("/", "").Replace("-", "").Replace(".", "");
                            HandleData.Messaggio.SetCellulareDestinatario(sArgValue);


                            // Verifica formato destinatario
                            Regex r = new Regex(@"^\+\d*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

                            //Verify that the provided address matches the collection of valid addresses  
                            if (!r.IsMatch(HandleData.Messaggio.CellulareDestinatario))
                                HandleData.Messaggio.SetCellulareDestinatario(string.Empty);
                        }
                        break;
                    case ValidCmdLnArgs.Pracod:
                        if (sArgValue.Length > 0)
                            HandleData.AllegatoSMS.PraCod = sArgValue; //parametro esplicito da CommandLineArgument strPraCodOrQuryID
                        break;
                    case ValidCmdLnArgs.Testosms:
                        if (sArgValue.Length > 0)
                        {
                            m_listCmdLnAvailArgs.Remove(eCurrKey);
                            HandleData.AllegatoSMS.DescrizioneAllegato = sArgValue; //parametro testoSMS
                        }
                        break;
                    case ValidCmdLnArgs.Connstr:
                        if (sArgValue.Length > 0)
                        {
                            try
                            {
                                // The ConnectionString setter can raise ArgumentException on a
                                // malformed string. That is reported with the argument name, and
                                // WorkWithOltre3D stays false.
                                HANDLEDB.OltreConnString.ConnectionString = sArgValue;
                                WorkWithOltre3D = true;
                                m_listCmdLnAvailArgs.Remove(eCurrKey);
                            }
                            catch (ArgumentException ex)
                            {
                                bRes = false;
                                string sMsg = global::DalvaNix.Properties.Resources.USRMSGTXT_FORMATO_ARG_ERR.Replace(global::DalvaNix.Properties.Resources.APPSTR_PLACEHOLDER_PARAM1, eCurrKey.ToString());
                                m_sbResMsg.AppendLine(sMsg).Append(ex.Message);
                            }
                        }
                        break;
                    case ValidCmdLnArgs.Queryid:
                        if (sArgValue.Length > 0)
                        {
                            // The argument counts as given even when the value does not parse as
                            // Int16. In that case QueryID keeps its previous value.
                            m_listCmdLnAvailArgs.Remove(eCurrKey);
                            Int16 sQueryID = 0;
                            if (Int16.TryParse(sArgValue, out sQueryID))
                                HandleData.QueryID = sQueryID;
                        }
                        break;
                }
            }

            // Lists each master argument still missing, one per line after the heading text.
            // Example: "Invia" alone leaves "- Uimode".
            if (m_listCmdLnAvailArgs.Count > 0)
            {
                bRes = false;
                m_sbResMsg.Append(global::DalvaNix.Properties.Resources.USRMSGTXT_NO_PARAMETERS).AppendLine();
                foreach (ValidCmdLnArgs eArg in m_listCmdLnAvailArgs)
                    m_sbResMsg.Append("- ").Append(eArg.ToString()).AppendLine();
            }

            return bRes;
        }

        /// <summary>
        /// nuovo doConnsatz 
        /// </summary>
        public bool DoLeggiCredito(bool bSilent)
        {
            // A new SMSManager is built from the current login on each call, so credentials
            // changed in the UI take effect on the next read. Both "credit" and "hqs" must succeed
            // for the read to count.
            bool bNoErr = false;
            SMSManager sms = new SMSManager(HandleData.Login.UserName, HandleData.Login.Password);
            sms.SetDomain(m_strSMSDomain);
            try
            {
                CreditoDisponibile = sms.GetCredit("credit");
                SMSDisponibili = sms.GetCredit("hqs");
                bNoErr = true;
            }
            catch (Exception ex)
            {
                StringBuilder sbMsg = new StringBuilder();
                sbMsg.AppendLine(global::DalvaNix.Properties.Resources.USRMSGTXT_CONN_SMS_FAILED).Append(ex.Message);
                // bSilent only chooses where the failure text goes: a message box now, or
                // m_sbResMsg for the end of startup.
                if (!bSilent)
                    MessageBox.Show(sbMsg.ToString(), AssemblyProduct, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                else
                    m_sbResMsg.Append(sbMsg);
            }

            // Set on success and failure alike, which also toggles the connection UI through the
            // setter.
            IsSMSServiceReady = bNoErr;
            return bNoErr;
        }

        /// <summary>
        /// nuovo doInvia
        /// </summary>
        public bool DoInvioSMS(string[] saListaDestinatari)
        {
            bool bNoErr = false;
            StringBuilder sbMsg = new StringBuilder();

            SMSManager sms = new SMSManager(HandleData.Login.UserName, HandleData.Login.Password);
            sms.SetDomain(m_strSMSDomain);
            try
            {
                sms.SetFrom(HandleData.Login.Mittente);
                sms.SetQualityHighNotify();
                sms.SetBatchCode(string.Empty);
                // A non-empty return value is reported as the credit used. After the send the
                // credit and SMS counts are read again, so the bound text reflects the new
                // balance.
                string screditUsed = sms.SendSms(saListaDestinatari, HandleData.AllegatoSMS.DescrizioneAllegato, HandleData.AllegatoSMS.SendSMSOperation, string.Empty, false);
                sbMsg.Append(global::DalvaNix.Properties.Resources.USRMSGTXT_AVV_INVIO_SMS_OK);
                if (screditUsed.Length > 0)
                    sbMsg.AppendLine().Append(global::DalvaNix.Properties.Resources.USRMSGTXT_AVV_SCALATO_CREDITO.Replace(global::DalvaNix.Properties.Resources.APPSTR_PLACEHOLDER_PARAM1, screditUsed));

                CreditoDisponibile = sms.GetCredit("credit");
                SMSDisponibili = sms.GetCredit("hqs");
                bNoErr = true;
            }
            catch (Exception ex)
            {
                sbMsg.AppendLine(global::DalvaNix.Properties.Resources.USRMSGTXT_CONN_SMS_FAILED).Append(ex.Message);
            }

            // Outside silent mode any message, success or failure, is shown. In silent mode only
            // failures are shown.
            if ((!bNoErr && IsInvioPianificatoSilentUIMode && sbMsg.Length > 0) || (!IsInvioPianificatoSilentUIMode && sbMsg.Length > 0))
                MessageBox.Show(sbMsg.ToString(), AssemblyProduct, MessageBoxButton.OK, bNoErr ? MessageBoxImage.Information : MessageBoxImage.Exclamation);
            return bNoErr;
        }


    }
}
