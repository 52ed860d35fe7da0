/*
 * Represents one predefined SMS text, with a name and a body, read from and written to the
 * sms_texts table. The IsNew, IsModified and IsDeleted flags decide which SQL command
 * GetWriteRowSqlCmd returns, and the Nome and Testo setters set IsModified only on items that are
 * not new. GetData fills the fields straight from a data reader, and GetExistRowCmd builds a count
 * query to check whether a name is already used. Each instance also loads an icon from the
 * application resources for display.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Text;
using DRAROTEC.Data;
using DalvaNix.Properties;

namespace DRAROTEC.SMS.Data
{
    public class SMSTextPredef : INotifyPropertyChanged
    {
        private Int32 smstxt_cod;
        private string smstxt_nome;
        private string smstxt_testo;
        private bool m_bIsModified;
        private bool m_bDeleted;

        public SMSTextPredef()
        {
            // An item stays new until a caller clears IsNew; GetData does not clear it, so rows
            // read from the database need IsNew set to false for later edits to mark them
            // modified.
            IsNew = true;
            m_bIsModified = false;

            smstxt_nome = string.Empty;
            smstxt_testo = string.Empty;

            // The pack URI is resolved against the running application's resources each time an
            // instance is constructed.
            Uri ImageSourceUri = new Uri("pack://application:,,,/Resources/IMAGES/TESTO_PREDEF.Png", UriKind.Absolute);
            ItemImageSource = System.Windows.Media.Imaging.BitmapFrame.Create(ImageSourceUri);
        }

        public Int32 Cod
        {
            get { return smstxt_cod; }
            set
            {
                if (smstxt_cod != value)
                {
                    smstxt_cod = value;
                }
            }
        }

        public String Nome
        {
            get { return smstxt_nome; }
            set
            {
                if (smstxt_nome != value)
                {
                    smstxt_nome = value;

                    // Edits to a new item leave IsModified false, so the item is still written
                    // with an INSERT.
                    if (!IsNew)
                    {
                        IsModified = true;
                    }

                    // Testo raises no notification; only the name flag is announced.
                    OnPropertyChanged("IsNomeTestoSMSImpostato");
                }
            }
        }

        public String Testo
        {
            get { return smstxt_testo; }
            set
            {
                if (smstxt_testo != value)
                {
                    smstxt_testo = value;

                    if (!IsNew)
                    {
                        IsModified = true;
                    }
                }
            }
        }

        public Boolean IsNew { get; set; }

        public Boolean IsModified
        {
            get { return m_bIsModified; }
            set
            {
                if (m_bIsModified != value)
                {
                    m_bIsModified = value;
                }
            }
        }

        public Boolean IsDeleted
        {
            get { return m_bDeleted; }
            set
            {
                if (m_bDeleted != value)
                {
                    m_bDeleted = value;

                    // IsDeleted is the only flag announced to a bound view.
                    OnPropertyChanged("IsDeleted");
                }
            }
        }

        public Boolean IsNomeTestoSMSImpostato
        {
            get { return (Nome.Length > 0); }
        }

        public System.Windows.Media.Imaging.BitmapSource ItemImageSource { get; set; }
        /// <summary>
        /// Mirrors Nome for display and is not announced separately.
        /// </summary>
        public String Descrizione { get { return Nome; } }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(String strPropName)
        {
            if (PropertyChanged != null)
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(strPropName));
        }

        public String GetExistRowCmd()
        {
            StringBuilder sbCMD = new StringBuilder();

            // Single quotes are doubled by hand here, so a name like it's becomes it''s inside the
            // literal.
            sbCMD.Append("SELECT COUNT(*) FROM sms_texts WHERE smstxt_nome = '").Append(Nome.Replace("'", "''")).Append("'");

            return sbCMD.ToString();
        }

        public String GetWriteRowSqlCmd()
        {
            // Modified and not deleted gives UPDATE; otherwise a new item gives INSERT and a
            // deleted one DELETE. A loaded item that is neither modified nor deleted yields the
            // empty string, which callers must skip.
            String strRet = String.Empty;

            // Un testo cancellato va eliminato anche se era stato modificato
            if (IsModified && !IsDeleted)
                strRet = GetUpdateRowCmd();
            else if (IsNew)
                strRet = GetInsertRowCmd();
            else if (IsDeleted)
                strRet = GetDeleteRowCmd();

            return strRet;
        }

        public String GetInsertRowCmd()
        {
            StringBuilder sbCMD = new StringBuilder();

            sbCMD.Append("INSERT INTO sms_texts (smstxt_nome, smstxt_testo) VALUES (")
                    .Append(Nome.ToSqlString()).Append(", ")
                    .Append(Testo.ToSqlString())
                    .Append(")");

            return sbCMD.ToString();
        }

        public String GetUpdateRowCmd()
        {
            StringBuilder sbCMD = new StringBuilder();

            // UPDATE and DELETE locate the row by smstxt_cod, so Cod must hold the key read by
            // GetData.
            sbCMD.Append("UPDATE sms_texts SET ")
                    .Append("smstxt_nome = ").Append(Nome.ToSqlString()).Append(", ")
                    .Append("smstxt_testo = ").Append(Testo.ToSqlString()).Append(" ")
                    .Append("WHERE smstxt_cod = ").Append(Cod);

            return sbCMD.ToString();
        }

        public String GetDeleteRowCmd()
        {
            StringBuilder sbCMD = new StringBuilder();

            sbCMD.Append("DELETE sms_texts WHERE smstxt_cod = ").Append(Cod.ToString());

            return sbCMD.ToString();
        }

        public Boolean GetData(System.Data.Common.DbDataReader DATAREADER, StringBuilder sbRes)
        {
            // Reads each column only when IsValidColumn finds it and returns its index; when it
            // returns false the field keeps its value. Fields are assigned directly, so neither
            // IsModified nor PropertyChanged is touched. Only InvalidCastException is caught,
            // appending a resource message and the exception text to sbRes and returning false;
            // other exceptions propagate.
            Boolean bRet = false;
            Int32 iColIdx = 0;

            try
            {
                if (DATAREADER.IsValidColumn("smstxt_cod", out iColIdx, false))
                {
                    smstxt_cod = DATAREADER.GetInt32(iColIdx);
                }

                if (DATAREADER.IsValidColumn("smstxt_nome", out iColIdx, false))
                {
                    smstxt_nome = DATAREADER.GetString(iColIdx);
                }

                if (DATAREADER.IsValidColumn("smstxt_testo", out iColIdx, false))
                {
                    smstxt_testo = DATAREADER.GetString(iColIdx);
                }

                bRet = true;
            }
            catch (System.InvalidCastException ex)
            {
                sbRes.AppendLine(Resources.USRMSGTXT_NO_LOAD_SMSTEXT).Append(ex.Message);
            }

            return bRet;
        }
    }
}
