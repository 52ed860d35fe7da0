using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Media.Imaging;

using DRAROTEC.Data;

namespace DRAROTEC.SMS.Data
{
    /// <summary>
    /// La classe consente di rappresentare la struttura di un recapito telefonico
    /// </summary>
    public class CellPratica
    {
        private string m_strNome;
        private string m_strNumero = string.Empty;

        /// <summary>
        /// Costruttore.
        /// Alla creazione vengono predefinite le informazioni indispensabili per il controllo di tipo applicativo
        /// </summary>
        public CellPratica()
        {
            Uri uriICON = new Uri(@"pack://application:,,,/Resources/IMAGES/CELLULARE.Png");
            ItemImageSource = BitmapFrame.Create(uriICON);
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
        /// Il n. di telefono
        /// </summary>
        public string Numero
        {
            get
            {
                return m_strNumero;
            }
            set
            {
                if (m_strNumero != value)
                {
                    m_strNumero = value;

                    // Devo assicurarmi della forma internazionale che ha come carattere iniziale "+"
                    if (!string.IsNullOrEmpty(value) && value[0] != '+')
                    {
                        // The prefix comes from the application resources and is added only when
                        // the number lacks a leading "+", so a number already in international
                        // form is never prefixed twice.
                        m_strNumero = value.Insert(0, DalvaNix.Properties.Resources.APPSTR_CELL_DEST_INIT_VALUE);
                    }
                    // Separators are stripped after the prefix is added, so "+12/34-56.78" becomes
                    // "+12345678".
                    m_strNumero = m_strNumero.Replace("/", "").Replace("-", "").Replace(".", "");

                    // Controllo di qualità del dato
                    Regex regex = new Regex(@"^\+\d*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    // Only "+" followed by digits passes, so spaces, letters or an empty value
                    // leave the number empty; a lone "+" still passes.
                    if (!regex.IsMatch(m_strNumero))
                    {
                        m_strNumero = string.Empty;
                    }
                }
            }
        }
        /// <summary>
        /// Nominativo associato al recapito
        /// </summary>
        public string Nome
        {
            get
            {
                return m_strNome;
            }
            set
            {
                if (m_strNome != value)
                {
                    m_strNome = value;
                }
            }
        }
        /// <summary>
        /// Proprietà di sintesi che assembla "Numero - Nome"
        /// </summary>
        public string Descrizione
        {
            get
            {
                // When the number was cleared, this yields " - " followed by the name.
                return Numero + " - " + Nome;
            }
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
                if (DATAREADER.IsValidColumn("nome", out j))
                {
                    // Fields are assigned directly, so a number read here is stored as is, without
                    // the prefix or the check done by Numero.
                    m_strNome = DATAREADER.GetString(j);
                }
                // A column not reported valid is skipped, and its field keeps its previous value.
                if (DATAREADER.IsValidColumn("cell", out j))
                {
                    m_strNumero = DATAREADER.GetString(j);
                }
                blnRet = true;
            }
            catch (InvalidCastException)
            {
            }
            // On InvalidCastException the result is false, nothing is written to sbRes, and a name
            // already read stays set.
            return blnRet;
        }
    }
}
