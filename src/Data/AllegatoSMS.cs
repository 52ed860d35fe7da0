/*
 * Holds the text of an SMS attachment row together with the length limits that text must keep, and
 * turns it into an INSERT command for msg_allegati. IsMultiText picks the cap: 160 characters for
 * a single SMS, or 918 in multi-text mode, where the text is counted in 153-character parts. The
 * DescrizioneAllegato and IsMultiText setters cut the text to the current cap, recompute the
 * free-character counter and raise PropertyChanged for the derived properties a bound view shows.
 * SendSMSOperation and NumSMSMultipliPrevisti tell the sender which operation to use and how many
 * parts to expect.
 */
using System;
using System.ComponentModel;
using System.Text;
using DRAROTEC.Data;

namespace DRAROTEC.SMS.Data
{
    public class AllegatoSMS : INotifyPropertyChanged
    {
        private String msg_all_descr = String.Empty;
        private Int32 msg_cod;
        private String pra_cod = String.Empty;
        private const Int32 MAX_SINGLE_SMS_CHARS = 160;
        private const Int32 MAX_MULTITEXT_SMS_CHARS = 153;
        /// <summary>
        /// 918 is six parts of 153, so a full multi-text message gives NumSMSMultipliPrevisti of
        /// exactly 6.
        /// </summary>
        private const Int32 MAX_MULTITEXT_TOT_SMS_CHARS = 918;
        /// <summary>
        /// Only written by the MaxSMSChars getter, which recomputes it from IsMultiText on each
        /// read.
        /// </summary>
        private Int32 m_iMaxSMSChars = MAX_SINGLE_SMS_CHARS;
        private bool m_bMultiText = false;
        private const String SENDSMS_TEXT_OPERATION = "TEXT";
        private const String SENDSMS_MULTITEXT_OPERATION = "MULTITEXT";
        /// <summary>
        /// Characters still free under the current cap. It is stored rather than computed on read,
        /// so the DescrizioneAllegato and IsMultiText setters must keep it in step; it starts at
        /// 160 for the empty text.
        /// </summary>
        private Int32 m_iNumCharTextDisponibili = MAX_SINGLE_SMS_CHARS;

        public AllegatoSMS()
        {
        }

        public String DescrizioneAllegato
        {
            get { return msg_all_descr; }
            set
            {
                // Text longer than the current cap is cut with Remove: a 200-character value in
                // single mode is stored as its first 160 characters and leaves 0 free. This setter
                // raises no notification for DescrizioneAllegato itself. A null value throws when
                // its Length is read.
                if (msg_all_descr != value)
                {
                    if ((value.Length > MAX_SINGLE_SMS_CHARS) && (!IsMultiText))
                    {
                        msg_all_descr = value.Remove(MAX_SINGLE_SMS_CHARS);
                    }
                    else if ((value.Length > MAX_MULTITEXT_TOT_SMS_CHARS) && IsMultiText)
                    {
                        msg_all_descr = value.Remove(MAX_MULTITEXT_TOT_SMS_CHARS);
                    }
                    else
                    {
                        msg_all_descr = value;
                    }

                    // Example: in multi-text mode a 300-character text leaves 918 - 300 = 618
                    // free.
                    m_iNumCharTextDisponibili = (IsMultiText ? MAX_MULTITEXT_TOT_SMS_CHARS : MAX_SINGLE_SMS_CHARS)
                                                - msg_all_descr.Length;

                    OnPropertyChanged("NumCharTextDisponibili");

                    OnPropertyChanged("IsTestoSMSImpostato");

                    // The part count only matters in multi-text mode, since NumSMSMultipliPrevisti
                    // is 0 otherwise.
                    if (IsMultiText)
                    {
                        OnPropertyChanged("NumSMSMultipliPrevisti");
                    }
                }
            }
        }

        /// <summary>
        /// CodiceMessaggio and PraCod store their values without raising PropertyChanged, so a
        /// bound view is not told when IsPraCodImpostato or IsPraCodNonImpostato change.
        /// </summary>
        public Int32 CodiceMessaggio
        {
            get { return msg_cod; }
            set
            {
                if (msg_cod != value)
                {
                    msg_cod = value;
                }
            }
        }

        public String PraCod
        {
            get { return pra_cod; }
            set
            {
                if (pra_cod != value)
                {
                    pra_cod = value;
                }
            }
        }

        /// <summary>
        /// Returns 918 in multi-text mode and 160 otherwise.
        /// </summary>
        public Int32 MaxSMSChars
        {
            get
            {
                m_iMaxSMSChars = MAX_SINGLE_SMS_CHARS;
                if (IsMultiText)
                {
                    m_iMaxSMSChars = MAX_MULTITEXT_TOT_SMS_CHARS;
                }

                return m_iMaxSMSChars;
            }
        }

        public bool IsMultiText
        {
            get { return m_bMultiText; }
            set
            {
                if (m_bMultiText != value)
                {
                    m_bMultiText = value;

                    // Leaving multi-text mode shortens a text over 160 characters through the
                    // DescrizioneAllegato setter, which now applies the single cap, and then
                    // announces DescrizioneAllegato because that setter does not.
                    if (!m_bMultiText)
                    {
                        if (DescrizioneAllegato.Length > MAX_SINGLE_SMS_CHARS)
                        {
                            DescrizioneAllegato = DescrizioneAllegato.Substring(0, MAX_SINGLE_SMS_CHARS);
                            OnPropertyChanged("DescrizioneAllegato");
                        }

                        m_iNumCharTextDisponibili = MAX_SINGLE_SMS_CHARS
                                                    - msg_all_descr.Length;
                    }
                    else
                    {
                        m_iNumCharTextDisponibili = MAX_MULTITEXT_TOT_SMS_CHARS - msg_all_descr.Length;
                    }

                    // All four notifications are raised on each switch, because the cap, the free
                    // count and the part count all depend on the mode.
                    OnPropertyChanged("MaxSMSChars");
                    OnPropertyChanged("NumCharTextDisponibili");
                    OnPropertyChanged("NumSMSMultipliPrevisti");
                    OnPropertyChanged("IsMultiText");
                }
            }
        }

        public String SendSMSOperation
        {
            get
            {
                if (IsMultiText)
                {
                    return SENDSMS_MULTITEXT_OPERATION;
                }

                return SENDSMS_TEXT_OPERATION;
            }
        }

        public Int32 NumSMSMultipliPrevisti
        {
            get
            {
                if (IsMultiText && (DescrizioneAllegato.Length > 0))
                {
                    // Rounds the length over 153 upward: 153 characters give 1 part, 154 give
                    // ceil(1.006) = 2, 300 give 2.
                    return Convert.ToInt32(Math.Ceiling(Convert.ToDecimal(DescrizioneAllegato.Length) / (Convert.ToDecimal(MAX_MULTITEXT_SMS_CHARS))));
                }

                // Outside multi-text mode, or with empty text, no parts are counted.
                return 0;
            }
        }

        public Boolean IsPraCodImpostato
        {
            get { return PraCod.Length > 0; }
        }

        public Boolean IsPraCodNonImpostato
        {
            get { return PraCod.Length == 0; }
        }

        public Boolean IsTestoSMSImpostato
        {
            get { return DescrizioneAllegato.Length > 0; }
        }

        public String NumCharTextDisponibili
        {
            // Exposes the stored counter as a string.
            get { return m_iNumCharTextDisponibili.ToString(); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(String strPropName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(strPropName));
            }
        }

        public Int32 GetSingleSMSMaxChars()
        {
            // Returns the single-SMS cap whatever the current mode.
            return MAX_SINGLE_SMS_CHARS;
        }

        public String GetWriteRowSqlCmd()
        {
            // Attachments are only ever inserted, so the write command is the INSERT.
            return GetInsertRowCmd();
        }

        public String GetInsertRowCmd()
        {
            StringBuilder sbCMD = new StringBuilder();

            // Text and practice code go through ToSqlString while msg_cod is appended as a plain
            // number; the column list and the values must stay in the same order.
            sbCMD.Append("INSERT INTO msg_allegati ").Append("(msg_all_descr, msg_cod, pra_cod)").Append("VALUES (")
                 .Append(msg_all_descr.ToSqlString()).Append(", ")
                 .Append(msg_cod).Append(", ").Append(pra_cod.ToSqlString())
                 .Append(")");

            return sbCMD.ToString();
        }
    }
}
