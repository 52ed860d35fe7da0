#region Using
using System;
using System.Diagnostics.Contracts;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using DRAROTEC.SMS.Data;
using DRAROTEC.Windows;
using Xceed.Wpf.DataGrid;
using Xceed.Wpf.DataGrid.Views;
#endregion

namespace DRAROTEC.SMS.View {
    /// <summary>
    ///   Logica di interazione per ModifyPredefSMSTextWnd.xaml
    /// </summary>
    public partial class ModifyPredefSMSTextWnd : Window {
        #region Instance variables
        /// <summary>
        ///   Initializes a new instance of the
        ///   <see cref="ModifyPredefSMSTextWnd"/> class.
        /// </summary>
        public ModifyPredefSMSTextWnd() {
            this.InitializeComponent();
            this.XCEED_DG_SMSTEXTS.ClearSelectedItemsAsync(this);
        }
        #endregion // Instance variables

        #region Instance properties
        /// <summary>
        ///   Gets a value indicating whether has modified.
        /// </summary>
        /// <value>
        ///   <c>true</c> if has modified; otherwise, <c>false</c>.
        /// </value>
        public bool HasModified { get; set; } 
        /// <summary>
        ///   Gets a value indicating whether has deleted.
        /// </summary>
        /// <value>
        ///   <c>true</c> if has deleted; otherwise, <c>false</c>.
        /// </value>
        public bool HasDeleted { get; set; }
        #endregion // Instance properties

        #region Private Event Handlers
        /// <summary>
        /// Handles the PreviewKeyDown event of the MODIFY_PREDEF_SMSTEXT_WND control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the 
        ///   event data.</param>
        private void MODIFY_PREDEF_SMSTEXT_WND_PreviewKeyDown(
            object sender, System.Windows.Input.KeyEventArgs e) {

            // Handling Escape in the preview phase stops the grid from receiving it. The dialog
            // closes without saving, and any pending edit is dropped.
            if (e.Key == Key.Escape) {
                e.Handled = true;
                this.DialogResult = false;
            }
        }

        /// <summary>
        /// Handles the Click event of the BTN_OK control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the
        ///   event data.</param>
        private void BTN_OK_Click(
            object sender, RoutedEventArgs e) {

            try {
                // A pending cell edit is committed first so its row gets IsModified. If committing
                // throws, the dialog stays open and nothing is saved.
                if (this.XCEED_DG_SMSTEXTS.IsBeingEdited && !this.XCEED_DG_SMSTEXTS.HasValidationError) {
                    this.XCEED_DG_SMSTEXTS.CurrentContext.EndEdit();
                }
            } catch (System.InvalidOperationException) {
                // Ignore exception
                return;
            } catch (Xceed.Wpf.DataGrid.DataGridException) {
                // Ignore exception
                return;
            }

            if (this.HasDeleted || this.HasModified) {
                StringBuilder sbErr = new StringBuilder();
                Boolean Ok = true;
                foreach (SMSTextPredef testoPredef in App.ThisApp.HandleData.SMSTextsPredef) {
                    if ((testoPredef != null)) {
                        if (testoPredef.IsModified || testoPredef.IsDeleted) {
                            testoPredef.IsNew = false;
                            // Saving stops at the first failure. Entries before it are already
                            // saved and later ones are not.
                            if (!App.ThisApp.HandleData.SaveTextPredef(testoPredef, sbErr)) {
                                Ok = false;
                                break;
                            }
                        }
                    }
                } // foreach

                if (Ok) {
                    sbErr.Append(DalvaNix.Properties.Resources.USRMSGTXT_MEM_OK);
                } else {
                    // A generic failure message is used only when SaveTextPredef wrote no text of
                    // its own.
                    if (sbErr.Length == 0) {
                        sbErr.Append(DalvaNix.Properties.Resources.USRMSGTXT_MEM_FAILED);
                    }
                }

                if (sbErr.Length > 0) {
                    // The message box uses the warning icon on success as well.
                    System.Windows.MessageBox.Show(sbErr.ToString(), App.ThisApp.AssemblyProduct,
                      MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }

            // The dialog closes with true even when a save failed.
            this.DialogResult = true;
        }

        /// <summary>
        /// Handles the EditCommitted event of the DataGridCollectionViewSource control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DataGridItemEventArgs"/> instance containing the
        ///   event data.</param>
        private void DataGridCollectionViewSource_EditCommitted(
            object sender, DataGridItemEventArgs e) {
            
            // The cast throws if the item is not an SMSTextPredef. Only a null item is skipped.
            SMSTextPredef testoPredef = (SMSTextPredef)e.Item;
            if ((testoPredef != null)) {
                testoPredef.IsModified = true;
                HasModified = true;
                // The selection change is queued on the dispatcher, so it runs after this handler
                // returns rather than during the commit.
                System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke((ThreadStart)delegate {
                    this.XCEED_DG_SMSTEXTS.SelectedItems.Remove(e.Item);
                }, new object[0]);
            }
        }

        /// <summary>
        /// Handles the Click event of the BTN_CANCELLA control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the 
        ///   event data.</param>
        private void BTN_CANCELLA_Click(object sender, RoutedEventArgs e) {

            // A simulated Delete key makes the grid raise DeletingSelectedItems, so the button and
            // the key share the same confirmation path.
            this.XCEED_DG_SMSTEXTS.RaiseKeyboardRoutedEvent(Key.Delete);
        }

        /// <summary>
        /// Handles the DeletingSelectedItems event of the XCEED_DG_SMSTEXTS control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="CancelRoutedEventArgs"/> instance containing 
        ///   the event data.</param>
        private void XCEED_DG_SMSTEXTS_DeletingSelectedItems(
            object sender, CancelRoutedEventArgs e) {

            e.Cancel = (System.Windows.MessageBoxResult.No == System.Windows.MessageBox.Show(
              DalvaNix.Properties.Resources.USRMSGTXT_CONF_CANC_SMSTEXT, App.ThisApp.AssemblyProduct,
              MessageBoxButton.YesNo, MessageBoxImage.Question));

            // Every selected item is flagged, so one confirmation covers a multi-row delete.
            if (!e.Cancel) {
                foreach (SMSTextPredef testoPredef in this.XCEED_DG_SMSTEXTS.SelectedItems) {
                    if (testoPredef != null) {
                        testoPredef.IsDeleted = true;
                        HasDeleted = true;
                    }
                }
                // Cancelling keeps the row in SMSTextsPredef with only its IsDeleted flag set, so
                // the save loop in BTN_OK_Click still sees it. Nothing is written until OK.
                e.Cancel = true; // Do not delete real row
            }

            // The selection is cleared whether or not the user confirmed.
            this.XCEED_DG_SMSTEXTS.SelectedItems.Clear();
        }

        /// <summary>
        /// Handles the ToolTipClosing event of the XCEED_DG_ROW control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ToolTipEventArgs"/> instance containing 
        ///   the event data.</param>
        private void XCEED_DG_ROW_ToolTipClosing(
            object sender, ToolTipEventArgs e) {

            this.XCEED_DG_SMSTEXTS.DisableAllRowsToolTip(this);
        }
        #endregion // Private Event Handlers
    } // class ModifyPredefSMSTextWnd
}
