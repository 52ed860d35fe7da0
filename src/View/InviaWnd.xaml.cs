/*
 * Code-behind for the WPF SMS send window, wired to an Xceed DataGrid of recipients and to the
 * shared data held in App.ThisApp.HandleData. Grid selection changes and reloads both go through
 * the ListaDestinatariHasItemsSelected setter, which writes the destination number and raises
 * change notifications for the bound counters. Login, send, archiving and the predefined-text
 * popup read and write the same HandleData objects, and the password is copied into Login at each
 * step because the PasswordBox is not data-bound. CreaComando builds a command line for scheduled
 * runs and copies it to the clipboard.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Text;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Xceed.Wpf;
using Xceed.Wpf.DataGrid;
using Xceed.Wpf.DataGrid.Views;
using DRAROTEC.Windows;
using DRAROTEC.Windows.Controls.ExtendedControls;
using DRAROTEC.SMS.Data;
using Prop = DalvaNix.Properties;

namespace DRAROTEC.SMS.View
{
    /// <summary>
    /// Logica di interazione per InviaWnd.xaml
    /// </summary>
    public partial class InviaWnd : Window, System.ComponentModel.INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Toggle flags for the two popups; the Closed handlers reset them so the next button press
        /// opens the popup instead of closing one that is already closed.
        /// </summary>
        private bool m_bPopUpSmsTextIsOpen = false;
        private bool m_bPopUpInfoFiltriIsOpen = false;

        #endregion // Fields

        #region Events

        // Create the OnPropertyChanged method to raise the event
        protected void OnPropertyChanged(string strPropName)
        {
            // The null-conditional call skips raising when no binding has subscribed yet.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(strPropName));
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion // Events

        #region Ctors

        public InviaWnd()
        {
            InitializeComponent();

            // Puts the caret after any number already present, so typing continues it instead of
            // prepending.
            TBOX_DEST_CELL.CaretIndex = App.ThisApp.HandleData.Messaggio.CellulareDestinatario.Length;
            TBOX_PASSWORD.Password = App.ThisApp.HandleData.Login.Password;
            // With the service not yet ready and the connection panel shown, the user is expected
            // to log in first, so focus starts on the user name.
            if (!App.ThisApp.IsSMSServiceReady && App.ThisApp.IsUICollegamentoDrarotecOn)
                TBOX_USERNAME.Focus();

            // Items is cast to INotifyCollectionChanged so a reload of the rows, not only a user
            // selection, updates the destination and the counters.
            INotifyCollectionChanged INotCC = XCEED_DG_DESTINATARI.Items;
            if (INotCC != null)
                INotCC.CollectionChanged += new NotifyCollectionChangedEventHandler(XCEED_DG_DESTINATARI_ItemsCollectionChanged);
        }

        #endregion // Ctors
        
        #region Properties

        /// <summary>
        /// Restituisce True se la lista dei destinatari possiede un numero di elementi selezionati superiore a zero.
        /// </summary>
        public bool ListaDestinatariHasItemsSelected
        {
            // Computed live from the grid on each read, so the value is never stale.
            get
            {
                return XCEED_DG_DESTINATARI.SelectedItems.Count > 0;
            }
            // The assigned value is ignored; only the grid's current selection decides what
            // happens.
            set
            {
                /* Imposta una Property fake i cui bindings permettono di comunicare
                 * lo stato di una o più righe selezionate, nella Property:
                 * "App.ThisApp.HandleData.Messaggio.CellulareDestinatario" 
                 * ottienuta con la formattazione di uno dei campi della query selezionata.
                 */
                if (XCEED_DG_DESTINATARI.SelectedItems.Count == 1)
                {
                    // The loop body runs once, because this branch requires exactly one selected
                    // row.
                    foreach (DataRowView item in XCEED_DG_DESTINATARI.SelectedItems)
                    {
                        // IndexOf returns -1 when the query has no column with the configured
                        // mobile-number name, and the number is then left unchanged.
                        int idx = item.Row.Table.Columns.IndexOf(Prop.Resources.APPSTR_CELLULARE_COL_NAME);
                        // Both checks guard the ItemArray access against a missing column or a row
                        // shorter than the schema.
                        if (idx >= 0)
                            if (item.Row.ItemArray.Length > idx)
                                App.ThisApp.HandleData.Messaggio.CellulareDestinatario = item.Row.ItemArray[idx].ToString();
                    }
                }
                else if (XCEED_DG_DESTINATARI.SelectedItems.Count == 0)
                {
                    // With no selection the destination goes back to its initial resource value.
                    // With two or more rows selected neither branch runs, and the numbers are
                    // collected only at send time.
                    App.ThisApp.HandleData.Messaggio.CellulareDestinatario = Prop.Resources.APPSTR_CELL_DEST_INIT_VALUE;
                }
                // Both notifications are raised on every assignment, including the one for the
                // read-only count that has no setter of its own.
                OnPropertyChanged("ListaDestinatariHasItemsSelected");
                OnPropertyChanged("ListaDestinatariSelectedItemsCount");
            }
        }

        /// <summary>
        /// Restituisce una stringoa che rappresenta il numero di elementi selezionati della lista.
        /// </summary>
        public string ListaDestinatariSelectedItemsCount
        {
            // Returned as a string so it can be bound as text and concatenated into the multi-send
            // recipient name.
            get
            {
                return XCEED_DG_DESTINATARI.SelectedItems.Count.ToString();
            }
        }

        #endregion // Properties

        #region Methods

        /// <summary>
        /// Reruns the stored query with no error buffer, so load errors are not shown here.
        /// </summary>
        private void INVIA_WND_Loaded(object sender, RoutedEventArgs e)
        {
            // Then a simulated Select-all click selects every row, so a preloaded list is ready to
            // send.
            if (App.ThisApp.HandleData.QuerySelected != null)
                App.ThisApp.HandleData.ExecSelectedQuery(null, false);

            // Forzo l'hit del Btn Sel All
            if (XCEED_DG_DESTINATARI.Items.Count > 0)
                BTN_SEL_ALL.RaiseRoutedEvent(Button.ClickEvent);
        }

        /// <summary>
        /// A full logout: credentials and the remember flag are cleared and the service is marked
        /// not ready.
        /// </summary>
        private void BTN_CHANGE_LOGIN_Click(object sender, RoutedEventArgs e)
        {
            App.ThisApp.HandleData.Login.UserName = string.Empty;
            App.ThisApp.HandleData.Login.Password = string.Empty;
            App.ThisApp.HandleData.Login.RicordaLoginData = false;
            App.ThisApp.IsSMSServiceReady = false;
            TBOX_PASSWORD.Password = string.Empty;
            TBOX_USERNAME.Focus();
            // Clearing the selection fires the grid's SelectionChanged, which resets the
            // destination number to its initial value.
            if (this.ListaDestinatariHasItemsSelected)
                XCEED_DG_DESTINATARI.SelectedItems.Clear();
            this.CenterOnScreenAsync();
        }

        /// <summary>
        /// PasswordBox.Password is not a dependency property and cannot be bound, so every
        /// keystroke is mirrored into Login by hand.
        /// </summary>
        private void TBOX_PASSWORD_PasswordChanged(object sender, RoutedEventArgs e)
        {
            App.ThisApp.HandleData.Login.Password = TBOX_PASSWORD.Password;
        }

        /// <summary>
        /// The password is copied before DoLeggiCredito so the call uses what is typed now.
        /// Afterwards IsSMSServiceReady decides whether focus moves to the destination field or the
        /// remember-login choice is dropped.
        /// </summary>
        private void BTN_COLLEGAMENTO_Click(object sender, RoutedEventArgs e)
        {
            App.ThisApp.HandleData.Login.Password = TBOX_PASSWORD.Password;
            App.ThisApp.DoLeggiCredito(false);

            if (App.ThisApp.IsSMSServiceReady)
            {
                TBOX_DEST_CELL.Focus();
            }
            else
            {
                App.ThisApp.HandleData.Login.RicordaLoginData = false;
            }

            // Recentred because the layout can change size when the connection state changes.
            this.CenterOnScreenAsync();
        }

        /// <summary>
        /// A new predefined-text object is created before the popup opens, so the popup edits a
        /// fresh entry; the popup is toggled, not forced open.
        /// </summary>
        private void BTN_ADD_TO_SMSTEXT_PREDEF_Click(object sender, RoutedEventArgs e)
        {
            App.ThisApp.HandleData.CreateNewSMSTextPredef();
            m_bPopUpSmsTextIsOpen = !m_bPopUpSmsTextIsOpen;
            POPUP_SMSTEXT_PREDEF.IsOpen = m_bPopUpSmsTextIsOpen;
        }

        private void BTN_OK_ADD_SMSTXT_PREDEF_Click(object sender, RoutedEventArgs e)
        {
            // The popup closes before saving so the message box is not hidden behind it.
            POPUP_SMSTEXT_PREDEF.IsOpen = false;
            StringBuilder sbErr = new StringBuilder();
            // Success adds the OK text after anything the save wrote. A failure that wrote nothing
            // gets the generic failure text, so a failed save is never silent.
            if (App.ThisApp.HandleData.SaveTextPredef(App.ThisApp.HandleData.SMSTextPredefSelected, sbErr))
                sbErr.Append(Prop.Resources.USRMSGTXT_MEM_OK);
            else if (sbErr.Length == 0)
                sbErr.Append(Prop.Resources.USRMSGTXT_MEM_FAILED);

            if (sbErr.Length > 0)
                MessageBox.Show(sbErr.ToString(),
                    App.ThisApp.AssemblyProduct,
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
        }

        private void BTN_ANNULLA_ADD_SMSTXT_PREDEF_Click(object sender, RoutedEventArgs e)
        {
            POPUP_SMSTEXT_PREDEF.IsOpen = false;
        }

        /// <summary>
        /// Handles both a single manually typed number and a multi-row send from the grid, then
        /// archives the message.
        /// </summary>
        private void BTN_INVIA_Click(object sender, RoutedEventArgs e)
        {
            // Prerequisiti SMS
            if (!this.ListaDestinatariHasItemsSelected && !App.ThisApp.HandleData.Messaggio.IsCellDestImpostato)
            {
                // Sending needs either a grid selection or a typed number flagged as set.
                MessageBox.Show(Prop.Resources.USRMSGTXT_ALERT_NO_CELL_DEST, 
                                App.ThisApp.AssemblyProduct, 
                                MessageBoxButton.OK, 
                                MessageBoxImage.Asterisk);
                // Confirmation is asked only when more than one row is selected; a single
                // recipient is sent without asking.
                return;
            }
            // Conferma di invio
            if (XCEED_DG_DESTINATARI.SelectedItems.Count > 1 &&
                MessageBox.Show(Prop.Resources.USRMSGTXT_ASK_CONF_INVIO,
                    App.ThisApp.AssemblyProduct,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question) == MessageBoxResult.No)
                return;

            /* Copio il contenuto del PasswordBox nella proprietà
             * di LoginOltreWS per inviarlo nel caso l'utente scelga il login automatico */
            App.ThisApp.HandleData.Login.Password = TBOX_PASSWORD.Password;

            // The destination array is built from the selection when there is one, otherwise from
            // the typed number.
            string[] arrCellDest;
            if (this.ListaDestinatariHasItemsSelected)
            {
                // The selected rows go through ToArrayCellDestUnivoci before sending.
                arrCellDest = App.ThisApp.HandleData.ToArrayCellDestUnivoci(XCEED_DG_DESTINATARI.SelectedItems);
                // For example, 3 selected rows with a query named Clienti give the recipient name
                // "Multi (3 SMS): Clienti".
                App.ThisApp.HandleData.Messaggio.NomeDestinatario = "Multi (" + this.ListaDestinatariSelectedItemsCount + 
                                                                    " SMS): " + App.ThisApp.HandleData.QuerySelected.Nome;
                // The single-number field is emptied for a multi send, since the targets come from
                // arrCellDest.
                App.ThisApp.HandleData.Messaggio.SetCellulareDestinatario(String.Empty);
            }
            else
            {
                // Single-target path: a one-element array holding the number typed or picked in
                // the destination box.
                arrCellDest = new string[1] { App.ThisApp.HandleData.Messaggio.CellulareDestinatario };
            }

            // A failed send keeps the window and its text open, and archives nothing.
            if (!App.ThisApp.DoInvioSMS(arrCellDest))
            {
                // The window stays open with its text, and nothing is archived.
                return;
            }

            // Archiving runs only after a successful send. Its errors are shown only when it wrote
            // a message, so a failure with an empty buffer is silent.
            StringBuilder sbErr = new StringBuilder();
            if (!App.ThisApp.HandleData.SaveSMSToMessaggi(sbErr))
            {
                if (sbErr.Length > 0)
                    MessageBox.Show(sbErr.ToString(),
                    App.ThisApp.AssemblyProduct,
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }

            // Setting DialogResult closes the modal window. That happens only for a single-number
            // send whose number was not modified; a multi send, or one to an edited number, leaves
            // the window open for another send.
            if (!App.ThisApp.HandleData.Messaggio.IsCellDestModified && 
                !this.ListaDestinatariHasItemsSelected)
                DialogResult = true;
        }

        /// <summary>
        /// Unchecking the remember option wipes the stored password and the box at once. Emptying
        /// the box also fires PasswordChanged, which writes the same empty value.
        /// </summary>
        private void CHKBOX_MEM_LOGIN_Unchecked(object sender, RoutedEventArgs e)
        {
            App.ThisApp.HandleData.Login.Password = TBOX_PASSWORD.Password = String.Empty;
        }

        /// <summary>
        /// After the tooltip has closed once it is disabled, so it does not reappear on every
        /// hover.
        /// </summary>
        private void CHKBOX_MEM_LOGIN_ToolTipClosing(object sender, ToolTipEventArgs e)
        {
            ToolTipService.SetIsEnabled(CHKBOX_MEM_LOGIN, false);
        }

        /// <summary>
        /// Puts focus on the name field as soon as the popup is visible.
        /// </summary>
        private void POPUP_SMSTEXT_PREDEF_Opened(object sender, EventArgs e)
        {
            TXTBOX_NOME_MSGTEXT.Focus();
        }

        /// <summary>
        /// Runs however the popup closes, so the toggle flag stays in step with the popup.
        /// </summary>
        private void POPUP_SMSTEXT_PREDEF_Closed(object sender, EventArgs e)
        {
            m_bPopUpSmsTextIsOpen = false;
        }

        /// <summary>
        /// The first Escape only closes any open popup; an Escape with no popup open closes the
        /// window with DialogResult false.
        /// </summary>
        private void INVIA_WND_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                if (POPUP_SMSTEXT_PREDEF.IsOpen || POPUP_INFO_FILTER_ROW.IsOpen)
                {
                    POPUP_SMSTEXT_PREDEF.IsOpen = false;
                    POPUP_INFO_FILTER_ROW.IsOpen = false;
                    return;
                }
                DialogResult = false;
            }
        }

        /// <summary>
        /// Both objects are needed below; when either is null the handler does nothing.
        /// </summary>
        private void CBOX_SMSTXT_PREDEF_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (App.ThisApp.HandleData.AllegatoSMS == null || 
                App.ThisApp.HandleData.SMSTextPredefSelected == null)
                return;

            // Marks the message as multi-part when the chosen text is longer than one SMS. If
            // GetSingleSMSMaxChars returned 160, a 200-character text would set IsMultiText to
            // true.
            App.ThisApp.HandleData.AllegatoSMS.IsMultiText = 
                App.ThisApp.HandleData.SMSTextPredefSelected.Testo.Length > 
                App.ThisApp.HandleData.AllegatoSMS.GetSingleSMSMaxChars();

            // The null check covers the event firing while the XAML is still loading, before the
            // text box exists.
            if (TBOX_MSG_TEXT != null)
            {
                TBOX_MSG_TEXT.Text = App.ThisApp.HandleData.SMSTextPredefSelected.Testo;
                FocusManager.SetFocusedElement(this, TBOX_MSG_TEXT);
            }
        }
        
        /// <summary>
        /// Copies the picked number into the destination box, then clears the combo so the same
        /// number can be picked again.
        /// </summary>
        private void CB_CELL_PRATICA_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (App.ThisApp.HandleData.CellularePraticaSelected != null)
            {
                if (TBOX_DEST_CELL != null)
                {
                    TBOX_DEST_CELL.Text = App.ThisApp.HandleData.CellularePraticaSelected.Numero;
                    FocusManager.SetFocusedElement(this, TBOX_DEST_CELL);
                }
                CB_CELL_PRATICA.SelectedItem = null;
            }
        }

        /// <summary>
        /// The grid may not exist yet if the event fires during initialization.
        /// </summary>
        private void CBOX_LISTE_PREDEF_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (XCEED_DG_DESTINATARI == null)
                return;

            // RowHeight dimensionato a misura utile per il ToolTip
            XCEED_DG_DESTINATARI.BestHeightFitInGridRow(GRID_ROW_1);

            // Old columns are cleared so the grid rebuilds them for the new query's schema,
            // instead of keeping the previous list's columns.
            StringBuilder sbErr = new StringBuilder();
            XCEED_DG_DESTINATARI.Columns.Clear();
            App.ThisApp.HandleData.ExecSelectedQuery(sbErr, false);
            if (sbErr.Length > 0)
            {
                // The load errors are prefixed with a heading line before they are shown.
                sbErr.Insert(0, Prop.Resources.USRMSGTXT_NO_LOAD_LISTA_DEST + Environment.NewLine);
                MessageBox.Show(sbErr.ToString(), 
                    App.ThisApp.AssemblyProduct,
                    MessageBoxButton.OK, 
                    MessageBoxImage.Asterisk);                    
            }
            
            // Recentred because a different query can change the grid and window size.
            this.CenterOnScreenAsync();
        }

        /// <summary>
        /// The assignment's value is ignored; it triggers the setter, which updates the destination
        /// and both counters.
        /// </summary>
        private void XCEED_DG_DESTINATARI_SelectionChanged(object sender, DataGridSelectionChangedEventArgs e)
        {
            this.ListaDestinatariHasItemsSelected = 
                    (XCEED_DG_DESTINATARI.SelectedItems.Count > 0);
        }

        /// <summary>
        /// The null event args are harmless because the selection handler does not read them.
        /// </summary>
        private void XCEED_DG_DESTINATARI_ItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // When the rows reload, the destination and the counts follow as on a selection change.
            XCEED_DG_DESTINATARI_SelectionChanged(sender, null);
        }

        /// <summary>
        /// The selection is rebuilt from scratch and null items are skipped; focus goes to the grid
        /// so keyboard navigation continues there.
        /// </summary>
        private void BTN_SEL_ALL_Click(object sender, RoutedEventArgs e)
        {
            XCEED_DG_DESTINATARI.SelectedItems.Clear();
            foreach (var item in XCEED_DG_DESTINATARI.Items)
                if (item != null)
                    XCEED_DG_DESTINATARI.SelectedItems.Add(item);
            XCEED_DG_DESTINATARI.Focus();
        }

        private void BTN_DESEL_ALL_Click(object sender, RoutedEventArgs e)
        {
            XCEED_DG_DESTINATARI.SelectedItems.Clear();
        }

        /// <summary>
        /// The editor is modal; once it closes, the predefined texts are reloaded so the combo
        /// shows the changes. Load errors go into a discarded StringBuilder.
        /// </summary>
        private void BTN_TEXT_PREDEF_Click(object sender, RoutedEventArgs e)
        {
            ModifyPredefSMSTextWnd wnd = new ModifyPredefSMSTextWnd();
            wnd.Owner = this;
            wnd.ShowDialog();

            App.ThisApp.HandleData.LoadSMSTextsPredef(new StringBuilder());
        }

        /// <summary>
        /// Toggles the filter-help popup, with the same flag pattern as the SMS-text popup.
        /// </summary>
        private void BTN_INFO_FILTER_ROW_Click(object sender, RoutedEventArgs e)
        {
            m_bPopUpInfoFiltriIsOpen = !m_bPopUpInfoFiltriIsOpen;
            POPUP_INFO_FILTER_ROW.IsOpen = m_bPopUpInfoFiltriIsOpen;
        }

        private void POPUP_INFO_FILTER_ROW_Closed(object sender, EventArgs e)
        {
            m_bPopUpInfoFiltriIsOpen = false;
        }

        /// <summary>
        /// Moves focus into the popup via TBOX_FAKE when it opens.
        /// </summary>
        private void POPUP_INFO_FILTER_ROW_Opened(object sender, EventArgs e)
        {
            TBOX_FAKE.Focus();
        }

        /// <summary>
        /// Nothing is recalculated while minimized. On restore or maximize the grid is laid out
        /// first so BestHeightFitInGridRow measures current sizes.
        /// </summary>
        private void INVIA_WND_StateChanged(object sender, EventArgs e)
        {
            if (this.WindowState == WindowState.Minimized)
                return;

            XCEED_DG_DESTINATARI.UpdateLayout();
            XCEED_DG_DESTINATARI.BestHeightFitInGridRow(GRID_ROW_1);
            this.SetWindowStateAsync(this.WindowState);
            // Only the normal state is recentred; a maximized window fills the screen.
            if (this.WindowState == WindowState.Normal)
                this.CenterOnScreenAsync();
        }

        /// <summary>
        /// Shows or hides the connection panel, then returns the window to normal size and
        /// recentres it for the new layout.
        /// </summary>
        private void BTN_COLLEG_DRAROTEC_Click(object sender, RoutedEventArgs e)
        {
            App.ThisApp.IsUICollegamentoDrarotecOn = !App.ThisApp.IsUICollegamentoDrarotecOn;
            this.SetWindowStateAsync(System.Windows.WindowState.Normal);

            this.CenterOnScreenAsync();
        }

        /// <summary>
        /// Both menu entries share CreaComando and differ only in the UI mode name they pass.
        /// </summary>
        private void BTNMNU_PIANIFICA_SILENT_Click(object sender, RoutedEventArgs e)
        {
            CreaComando(App.UIMode.Pianificatosilent.ToString());
        }

        private void BTNMNU_PIANIFICA_PROMEM_Click(object sender, RoutedEventArgs e)
        {
            CreaComando(App.UIMode.Pianificatopromem.ToString());
        }

        /// <summary>
        /// Builds a command line that reruns this executable to send the selected query's SMS in
        /// the given UI mode. For example: "&lt;exe path&gt; Invia Uimode=Pianificatosilent
        /// Connstr="&lt;conn&gt;" Testosms="Promo" Queryid=7".
        /// </summary>
        private void CreaComando(string sUiMode)
        {
            string sTestoSMS = String.Empty;
            // A chosen predefined text is passed by its Nome. Otherwise the attachment description
            // is used, and if that is empty the user is told to pick a text.
            var testoPredef = CBOX_SMSTXT_PREDEF.SelectedItem as SMSTextPredef;
            if (testoPredef == null)
            {
                sTestoSMS = App.ThisApp.HandleData.AllegatoSMS.DescrizioneAllegato;
                if (sTestoSMS.Length == 0)
                {
                    MessageBox.Show(DalvaNix.Properties.Resources.USRMSGTXT_SEL_TESTO_PREDEF_HINT,
                        "Info", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
            }
            else
            {
                sTestoSMS = testoPredef.Nome;
            }

            // A query is required because its ID becomes the Queryid argument.
            if (App.ThisApp.HandleData.QuerySelected == null)
            {
                MessageBox.Show(DalvaNix.Properties.Resources.USRMSGTXT_SEL_QUERY_HINT,
                    "Info", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            StringBuilder sb = new StringBuilder();
            // Argument names come from the ValidCmdLnArgs enum member names. The connection string
            // and text are wrapped in double quotes so spaces inside them stay one argument.
            sb.Append(Assembly.GetExecutingAssembly().Location).Append(" ")
            .Append(App.ValidCmdLnArgs.Invia.ToString()).Append(" ")
            .Append(App.ValidCmdLnArgs.Uimode.ToString()).Append("=").Append(sUiMode).Append(" ")
            .Append(App.ValidCmdLnArgs.Connstr.ToString()).Append("=").Append("\"")
                .Append(App.HANDLEDB.OltreConnString.ConnectionString).Append("\" ")
            .Append(App.ValidCmdLnArgs.Testosms.ToString()).Append("=").Append("\"").Append(sTestoSMS).Append("\" ")
            .Append(App.ValidCmdLnArgs.Queryid.ToString()).Append("=").Append(App.ThisApp.HandleData.QuerySelected.ID.ToString());

            // Copio in Clipboard la stringa di comando
            StringBuilder sbErr = new StringBuilder();
            // On success the OK text is added only when ToClipboard reported nothing. The box is
            // shown either way, with an information icon on success and a warning icon on failure.
            bool bOk = sb.ToString().ToClipboard(sbErr);
            if (bOk && sbErr.Length == 0)
                sbErr.Append(DalvaNix.Properties.Resources.USRMSGTXT_COPY_TO_CLIPBOARD_OK);

            MessageBox.Show(sbErr.ToString(),
                "Info", MessageBoxButton.OK, bOk ? MessageBoxImage.Information : MessageBoxImage.Warning);
        }

        #endregion // Methods    
    }
}
