/*
 * Carries the header of one outgoing SMS, with sender, recipient and protocol fields that start
 * from fixed defaults, and builds the INSERT command for the messaggi table from them. Most
 * setters just store a changed value; the recipient mobile number is the only property that raises
 * PropertyChanged and tracks whether the user replaced its resource-supplied starting value.
 * SetCellulareDestinatario writes that number without notifications or touching the modified flag.
 * GetWriteRowSqlCmd always produces an INSERT.
 */
using System;
using System.ComponentModel;
using System.Text;
using DRAROTEC.Common.Sys;
using DRAROTEC.Data;
using DalvaNix.Properties;

namespace DRAROTEC.SMS.Data
{
    public class Messaggio : INotifyPropertyChanged
    {
        private Byte msg_ric_ritorno;           /* Richiesta ricerca ritorno          	*/
        private Int16 msg_dest_tipo;            /* Tipo destinatario					*/
        private Int16 msg_tipo = 505;           /* Tipo di messaggi                   	*/
        private String msg_descr = "SMS";       // Descrizione Tipo messaggi inviati
        /// <summary>
        /// Taken when the object is constructed, so the send date is the creation time unless
        /// DataInvio is set later.
        /// </summary>
        private DateTime msg_data = DateTime.Now;    /* Data invio     	*/
        /*Campi Protocollo*/
        private String msg_mitt_descr = String.Empty; /* Descr del mittente				   */
        private String msg_mitt_cod = String.Empty;   /* Cod del mittente                   */
        private Int16 msg_mitt_tipo = 3;        /* Tipo del mittente: Default => (3) orione apps */
        private String msg_dest_descr = String.Empty; /* Descr del destinatario             */
        private String msg_dest_cod = String.Empty;   /* Cod del destinatario               */
        /// <summary>
        /// Starts at a resource value that IsCellDestImpostato and IsCellDestModified treat as not
        /// set.
        /// </summary>
        private String msg_dest_cell = Resources.APPSTR_CELL_DEST_INIT_VALUE; /* Cellulare destinatario			   */
        /*Campi Protocollo*/
        private Int16 msg_prot_tipo = 13;       /* Tipo protocollo d piano orioneweb => (13) */
        private String msg_prot_versione = "1.0";   /* Versione tipo di protocollo        */

        public Messaggio()
        {
        }

        public short TipoMessaggio
        {
            get { return msg_tipo; }
            set
            {
                if (msg_tipo != value)
                {
                    msg_tipo = value;
                }
            }
        }

        public String DescrizioneTipoMessaggio
        {
            get { return msg_descr; }
            set
            {
                if (msg_descr != value)
                {
                    msg_descr = value;
                }
            }
        }

        public DateTime DataInvio
        {
            get { return msg_data; }
            set
            {
                if (msg_data != value)
                {
                    msg_data = value;
                }
            }
        }

        public String NomeMittente
        {
            get { return msg_mitt_descr; }
            set
            {
                if (msg_mitt_descr != value)
                {
                    msg_mitt_descr = value;
                }
            }
        }

        public String CodiceMittente
        {
            get { return msg_mitt_cod; }
            set
            {
                if (msg_mitt_cod != value)
                {
                    msg_mitt_cod = value;
                }
            }
        }

        public Int16 TipoMittente
        {
            get { return msg_mitt_tipo; }
            set
            {
                if (msg_mitt_tipo != value)
                {
                    msg_mitt_tipo = value;
                }
            }
        }

        public String NomeDestinatario
        {
            get { return msg_dest_descr; }
            set
            {
                if (msg_dest_descr != value)
                {
                    // The stored name is cut by TruncateTo(255), while the change check above
                    // compares the untruncated value.
                    msg_dest_descr = value.TruncateTo(255);
                }
            }
        }

        public String CodiceDestinatario
        {
            get { return msg_dest_cod; }
            set
            {
                if (msg_dest_cod != value)
                {
                    msg_dest_cod = value;
                }
            }
        }

        public Int16 TipoDestinatario
        {
            get { return msg_dest_tipo; }
            set
            {
                if (msg_dest_tipo != value)
                {
                    msg_dest_tipo = value;
                }
            }
        }

        public String CellulareDestinatario
        {
            get { return msg_dest_cell; }
            set
            {
                if (msg_dest_cell != value)
                {
                    msg_dest_cell = value;

                    // True only for a number that is neither empty nor the initial resource value;
                    // setting that value back clears the flag.
                    IsCellDestModified = ((msg_dest_cell != String.Empty) && (msg_dest_cell != Resources.APPSTR_CELL_DEST_INIT_VALUE));

                    OnPropertyChanged("CellulareDestinatario");
                    OnPropertyChanged("IsCellDestImpostato");
                }
            }
        }

        /// <summary>
        /// Writable from outside as well; within this class only the CellulareDestinatario setter
        /// updates it.
        /// </summary>
        public bool IsCellDestModified { get; set; }

        public bool IsCellDestImpostato
        {
            get
            {
                // Same test as IsCellDestModified, but computed from the current value, so it also
                // reflects numbers written through SetCellulareDestinatario.
                return ((CellulareDestinatario.Length > 0) && (CellulareDestinatario != Resources.APPSTR_CELL_DEST_INIT_VALUE));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string strPropName)
        {
            if (PropertyChanged != null)
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(strPropName));
        }

        public void SetCellulareDestinatario(String strValue)
        {
            // Bypasses the setter: no PropertyChanged is raised and IsCellDestModified keeps its
            // previous value.
            msg_dest_cell = strValue;
        }

        public String GetWriteRowSqlCmd()
        {
            return GetInsertRowCmd();
        }

        public String GetInsertRowCmd()
        {
            StringBuilder sbCMD = new StringBuilder();
            // The 13 column names and the 13 values must stay in the same order. Strings go
            // through ToSqlString, the date through ToIso8601BasicFormatFullString, and the
            // numeric fields, msg_ric_ritorno included, are appended as plain numbers.
            sbCMD.Append("INSERT INTO messaggi ").Append("(msg_tipo, msg_descr, msg_data, msg_mitt_descr, msg_mitt_cod, msg_mitt_tipo, msg_dest_descr, msg_dest_cod, msg_dest_tipo, msg_ric_ritorno, msg_dest_cell, msg_prot_tipo, msg_prot_versione) ")
                  .Append("VALUES (").Append(msg_tipo)
                                     .Append(", ").Append(msg_descr.ToSqlString())
                                     .Append(", ").Append(msg_data.ToIso8601BasicFormatFullString())
                                     .Append(", ").Append(msg_mitt_descr.ToSqlString())
                                     .Append(", ").Append(msg_mitt_cod.ToSqlString())
                                     .Append(", ").Append(msg_mitt_tipo)
                                     .Append(", ").Append(msg_dest_descr.ToSqlString())
                                     .Append(", ").Append(msg_dest_cod.ToSqlString())
                                     .Append(", ").Append(msg_dest_tipo)
                                     .Append(", ").Append(msg_ric_ritorno)
                                     .Append(", ").Append(msg_dest_cell.ToSqlString())
                                     .Append(", ").Append(msg_prot_tipo)
                                     .Append(", ").Append(msg_prot_versione.ToSqlString())
                                     .Append(" ").Append(")");
            return sbCMD.ToString();
        }
    }
}
