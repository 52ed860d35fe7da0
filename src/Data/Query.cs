using System;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;

using DRAROTEC.Windows;
using DRAROTEC.Data;

namespace DRAROTEC.SMS.Data
{
    public class Query
    {
        private short qry_id;
        private string qry_nome;

        /// <summary>
        /// Costruttore.
        /// Alla creazione vengono predefinite le informazioni indispensabili per il controllo di tipo applicativo
        /// </summary>
        public Query()
        {
            qry_id = 0;
            qry_nome = string.Empty;
            // The icon is loaded from an application resource at construction, so every instance
            // carries it before any data is read.
            Uri uriICON = new Uri(@"pack://application:,,,/Resources/IMAGES/TESTO_PREDEF.Png");
            ItemImageSource = BitmapFrame.Create(uriICON);
        }
        /// <summary>
        /// N. progressivo identificativo
        /// </summary>
        public short ID
        {
            get
            {
                return qry_id;
            }
            set
            {
                if (qry_id != value)
                {
                    qry_id = value;
                }
            }
        }
        /// <summary>
        /// La descrizione della Query
        /// </summary>
        public string Nome
        {
            get
            {
                return qry_nome;
            }
            set
            {
                if (qry_nome != value)
                {
                    qry_nome = value;
                }
            }
        }
        /// <summary>
        /// Proprietà di sintesi che restituisce il Nome
        /// </summary>
        public string Descrizione
        {
            get
            {
                return Nome;
            }
        }
        /// <summary>
        /// L'immagine associata al controllo
        /// </summary>
        public BitmapSource ItemImageSource
        {
            get;
            set;
        }
        /// <summary>
        /// Caricamento dati
        /// </summary>
        /// <param name="DATAREADER">Struttura dati</param>
        /// <param name="sbRes">Da restituire ai chiamanti</param>
        /// <returns>true=OK</returns>
        public bool GetData(DbDataReader DATAREADER, StringBuilder sbRes)
        {
            bool blnRet = false;
            int j = 0;
            try
            {
                // Indice della tavella
                if (DATAREADER.IsValidColumn("qry_id", out j))
                {
                    // GetInt16 needs a 16-bit integer column; another column type raises
                    // InvalidCastException.
                    qry_id = DATAREADER.GetInt16(j);
                }
                // Nome
                if (DATAREADER.IsValidColumn("qry_nome", out j))
                {
                    qry_nome = DATAREADER.GetString(j);
                }
                // Reached only when both reads succeed; columns not reported valid keep the
                // constructor defaults of 0 and empty.
                blnRet = true;
            }
            catch (InvalidCastException ex)
            {
                // sbRes must not be null here; the resource message is followed by the exception
                // text, and an ID already read stays set.
                sbRes.AppendLine(DalvaNix.Properties.Resources.USRMSGTXT_NO_LOAD_COMANDI_PER_LISTE_PREDEF);
                sbRes.Append(ex.Message);
            }
            return blnRet;
        }
    }
}
