using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using DRAROTEC.Common;
using DRAROTEC.Data;
using System.Windows;
using System.Text.RegularExpressions;
using System.Windows.Threading;
using Properties = DalvaNix.Properties;

namespace DRAROTEC.SMS.Data
{
	/// <summary>
	///  classe gestione dati 
	/// </summary>
	public class HandleData : INotifyPropertyChanged
	{
		// -------------------- INotifyPropertyChanged interface implementation ------------
		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string strPropName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(strPropName));
			}
		}

		#region membri privati
		/// <summary>
		/// Istanza di utilizzo della classe gestione database
		/// </summary>
		private HandleDB m_DbHandler;

		/// <summary>
		/// dati login
		/// </summary>
		private Login m_Login;

		/// <summary>
		/// oggetto messaggio dati aggiuntivi
		/// </summary>
		private Messaggio m_Messaggio;

		/// <summary>
		/// utilizzato per i dati dell' allegato
		/// </summary>
		private AllegatoSMS m_AllegatoSMS;

		/// <summary>
		/// utilizzato per i testi predefiniti
		/// </summary>
		private SMSTextPredef m_SMSTextPredef;

		/// <summary>
		/// stringa  lista testi  predif
		/// </summary>
		private ObservableCollection<SMSTextPredef> m_SMSTextsPredef = new ObservableCollection<SMSTextPredef>();

		/// <summary>
		/// stringa  lista comandi predif
		/// </summary>
		private ObservableCollection<Query> m_Queries = new ObservableCollection<Query>();
		/// <summary>
		/// id comando
		/// </summary>
		private short m_wQueryID = 0;

		/// <summary>
		/// object guest result query
		/// </summary>
		private DataTable m_QueryResult;

		/// <summary>
		/// flag caricamento lista dest. (per poter evitare ricalcoli riferimento incrociati cella pratica)
		/// </summary>
		private bool m_bListaDestLoadedNow;

		/// <summary>
		/// cellulare_pratica attualmente attiva nella grid
		/// </summary>
		private CellPratica m_CellularePraticaCancellableSelected;
		#endregion  membri privati

		#region membri pubblici

		/// <summary>
		/// lista cellulari pratica
		/// </summary>
		private Collection<CellPratica> m_CellulariPratica = new Collection<CellPratica>();
		#endregion membri pubblici

		public HandleData(HandleDB DbHandler)
		{
			m_DbHandler = DbHandler;
			m_Messaggio = new Messaggio();
			m_AllegatoSMS = new AllegatoSMS();
		}

		#region proprieta

		/// <summary>
		/// gestione database
		/// </summary>
		public HandleDB DbHandler { get { return m_DbHandler; } }

		/// <summary>
		/// dati login
		/// </summary>
		public Login Login { get { return m_Login; } set { m_Login = value; } }

		/// <summary>
		/// oggetto messaggio dati aggiuntivi
		/// </summary>
		public Messaggio Messaggio { get { return m_Messaggio; } set { m_Messaggio = value; } }

		/// <summary>
		/// utilizzato per i dati dell' allegato
		/// </summary>
		public AllegatoSMS AllegatoSMS { get { return m_AllegatoSMS; } set { m_AllegatoSMS = value; } }

		/// <summary>
		/// utilizzato per i testi predefiniti
		/// </summary>
		public SMSTextPredef SMSTextPredefSelected { get { return m_SMSTextPredef; } set { m_SMSTextPredef = value; OnPropertyChanged("SMSTextPredefSelected"); } }

		/// <summary>
		/// id query attiva da eseguire
		/// </summary>
		public short QueryID { get { return m_wQueryID; } set { m_wQueryID = value; } }

		/// <summary>
		/// lista testi  predif
		/// </summary>
		public ObservableCollection<SMSTextPredef> SMSTextsPredef { get { return m_SMSTextsPredef; } }

		/// <summary>
		/// lista comandi predif
		/// </summary>
		public ObservableCollection<Query> Queries { get { return m_Queries; } }

		public Query QuerySelected { get; set; }

		/// <summary>
		/// risultato query
		/// </summary>
		public DataTable QueryResult { get { m_bListaDestLoadedNow = true; return m_QueryResult; } set { m_QueryResult = value; OnPropertyChanged("QueryResult"); } }

		/// <summary>
		/// flag caricamento lista dest. (per poter evitare ricalcoli riferimento incrociati cella pratica)
		/// </summary>
		public bool IsListaDestLoadedNow { get { return m_bListaDestLoadedNow; } set { m_bListaDestLoadedNow = value; } }

		/// <summary>
		/// lista cellulari pratica
		/// </summary>
		public Collection<CellPratica> CellulariPratica { get { return m_CellulariPratica; } }

		public bool CellulariPraticaHasItems { get { return m_CellulariPratica.Count > 0; } }

		// binded in view
		public CellPratica CellularePraticaSelected { get; set; }
		/// <summary>
		/// cellulare_pratica selezionato nella grid, viene solevato l'evento di propertychanged in quanto utilizzato in
		/// comandi protetti.
		/// il valore viene usato come un pathetic hack per riferirsi alla riga  attiva partendo dal parametro dei comandi
		/// la riga viene poi deselazionata in modo che la condizione di valori cambiati scatti. In pratica traccia il cambiamento
		/// che poi immediatamente non sussiste piu'
		/// </summary>
		public CellPratica CellularePraticaCancellableSelected
		{
			get { return m_CellularePraticaCancellableSelected; }
			set
			{
				// Compared by reference: assigning the same object again queues nothing and raises
				// no notification.
				if (!ReferenceEquals(m_CellularePraticaCancellableSelected, value))
				{
					// non si puo' usare direttamente lo stesso oggetto
					CellularePraticaSelected = m_CellularePraticaCancellableSelected = value;
					// The reset is queued at ContextIdle, so bindings and commands read the new
					// value first; the field then returns to null and the notification fires,
					// while CellularePraticaSelected keeps the row.
					Application.Current.Dispatcher.BeginInvoke(new Action(() =>
					{
						m_CellularePraticaCancellableSelected = null;
						OnPropertyChanged("CellularePraticaCancellableSelected");
					}), DispatcherPriority.ContextIdle);
				}
			}
		}

		#endregion proprieta




		/// <summary>
		/// A new template starts from the attachment text currently being written.
		/// </summary>
		public void CreateNewSMSTextPredef()
		{
			SMSTextPredefSelected = new SMSTextPredef();
			SMSTextPredefSelected.Testo = AllegatoSMS.DescrizioneAllegato;
		}

		/// <summary>
		/// load
		/// </summary>
		/// <param name="sbResMsg">eventuale messaggio di errore</param>
		/// <returns>tutto ok ?</returns>
		public bool LoadCellulariPratica(StringBuilder sbResMsg)
		{
			bool bResult = false;

			if (m_CellulariPratica == null)
			{
				m_CellulariPratica = new Collection<CellPratica>();
			}

			// The list is emptied before the query, so after a failure it holds only the rows read
			// before it.
			m_CellulariPratica.Clear();

			SqlCommand SqlCmnd = new SqlCommand();
			SqlCmnd.Connection = m_DbHandler.GetOltreDbConn();
			SqlCmnd.CommandType = CommandType.StoredProcedure;
			SqlCmnd.CommandText = "p_cellulari_pratica";
			// PraCod comes from the current attachment and is sent as a string of at most 36
			// characters.
			SqlCmnd.Parameters.AddSqlParameter("@PRA_COD_KNOWN", System.Data.DbType.String, 36, AllegatoSMS.PraCod);

			try
			{
				using (SqlDataReader reader = SqlCmnd.ExecuteReader())
				{
					while (reader.Read())
					{
						CellPratica cellpratica = new CellPratica();
						// A row that fails to load stops the read; rows already added are kept and the
						// method still returns true.
						if (!cellpratica.GetData(reader, sbResMsg))
						{
							break;
						}

						// ASSUNZIONE: colonna singola del reader!!
						string[] cells = cellpratica.Numero.Split(' ');
						foreach (string number in cells)
						{
							CellPratica cp = new CellPratica { Numero = number, Nome = cellpratica.Nome };
							if (cp.Numero.Length > 0)
							{
								m_CellulariPratica.Add(cp);
							}
						}
					}
					reader.Close();
				}
				bResult = true;
			}
			catch (InvalidOperationException ex1)
			{
				sbResMsg.AppendLine(Properties.Resources.USRMSGTXT_NO_LOAD_LISTA_DEST)
					.Append(ex1.Message);
			}
			catch (SqlException ex2)
			{
				sbResMsg.AppendLine(Properties.Resources.USRMSGTXT_NO_LOAD_LISTA_DEST)
					.Append(ex2.Message);
			}

			return bResult;
		}

		#region queries

		/// <summary>
		/// load textpredef
		/// </summary>
		/// <param name="sbResMsg">eventuale messaggio di errore</param>
		/// <returns>tutto ok ?</returns>
		public bool LoadSMSTextsPredef(StringBuilder sbResMsg)
		{
			bool bResult = false;

			if (m_SMSTextsPredef == null)
			{
				return false;
			}

			m_SMSTextsPredef.Clear();
			StringBuilder sbSql = new StringBuilder();
			sbSql.Append("SELECT * FROM sms_texts ");

			try
			{
				using (DbDataReader reader = m_DbHandler.ReadSingleResultsetData(m_DbHandler.GetOltreDbConn(), sbSql.ToString()))
				{
					while (reader.Read())
					{
						SMSTextPredef smstextpredef = new SMSTextPredef();
						if (!smstextpredef.GetData(reader, sbResMsg))
						{
							break;
						}

						m_SMSTextsPredef.Add(smstextpredef);
					}
					reader.Close();
				}
				bResult = true;
			}
			catch (InvalidOperationException ex1)
			{
				sbResMsg.AppendLine(Properties.Resources.USRMSGTXT_NO_LOAD_SMSTEXT)
					.Append(ex1.Message);
			}
			catch (SqlException ex2)
			{
				sbResMsg.AppendLine(Properties.Resources.USRMSGTXT_NO_LOAD_SMSTEXT)
					.Append(ex2.Message);
			}

			return bResult;
		}

		public bool SetSmsTextPredef(string sNome)
		{
			// Matches Nome exactly and case-sensitively; with no match the selection becomes null
			// and the attachment text is left unchanged.
			SMSTextPredefSelected = m_SMSTextsPredef.FirstOrDefault(smstext => smstext.Nome.Equals(sNome));
			bool bResult = SMSTextPredefSelected != null;
			if (bResult)
			{
				// As on a choice in the window: a text longer than one SMS goes as a multiple one
				this.AllegatoSMS.IsMultiText = SMSTextPredefSelected.Testo.Length > this.AllegatoSMS.GetSingleSMSMaxChars();
				this.AllegatoSMS.DescrizioneAllegato = SMSTextPredefSelected.Testo;
			}
			return bResult;
		}

		/// <summary>
		/// loadqueries
		/// </summary>
		/// <param name="sbResMsg">eventuale messaggio di errore</param>
		/// <returns>tutto ok ?</returns>
		public bool LoadQueries(StringBuilder sbResMsg)
		{
			bool bResult = false;

			if (m_Queries == null)
			{
				return false;
			}

			m_Queries.Clear();
			StringBuilder sbSql = new StringBuilder();
			sbSql.Append("SELECT qry_id, qry_nome FROM queries ");

			try
			{
				using (DbDataReader reader = m_DbHandler.ReadSingleResultsetData(m_DbHandler.GetOltreDbConn(), sbSql.ToString()))
				{
					while (reader.Read())
					{
						Query query = new Query();
						if (!query.GetData(reader, sbResMsg))
						{
							break;
						}

						m_Queries.Add(query);
					}
					reader.Close();
				}
				bResult = true;
			}
			catch (InvalidOperationException ex1)
			{
				sbResMsg.AppendLine(Properties.Resources.USRMSGTXT_NO_LOAD_COMANDI_PER_LISTE_PREDEF)
					.Append(ex1.Message);
			}
			catch (SqlException ex2)
			{
				sbResMsg.AppendLine(Properties.Resources.USRMSGTXT_NO_LOAD_COMANDI_PER_LISTE_PREDEF)
					.Append(ex2.Message);
			}

			return bResult;
		}

		/// <summary>
		/// return the query selected
		/// </summary>
		/// <returns></returns>
		public Query GetQueryByID()
		{
			// Looks up by QueryID, not QuerySelected; returns null when no loaded query has that
			// ID.
			return m_Queries.FirstOrDefault(query => query.ID.Equals(QueryID));
		}

		#endregion queries

		#region save data

		/// <summary>
		/// Save TextPredef
		/// </summary>
		/// <param name="TheTextPredefToSave">textpredef</param>
		/// <param name="sbResMsg">eventuale messaggio di errore</param>
		/// <returns>tutto ok ?</returns>
		public bool SaveTextPredef(SMSTextPredef TheTextPredefToSave, StringBuilder sbResMsg)
		{
			if (TheTextPredefToSave == null)
			{
				return false;
			}

			bool bResult = false;

			try
			{
				if (TheTextPredefToSave.IsNew)
				{
					// A new template is inserted only if no row with the same key exists;
					// otherwise the user gets a warning with its name and nothing is written.
					if (m_DbHandler.GetCount(m_DbHandler.GetOltreDbConn(),
													TheTextPredefToSave.GetExistRowCmd()) == 0)
					{
						int nNewCod = m_DbHandler.InsertData(m_DbHandler.GetOltreDbConn(), TheTextPredefToSave.GetWriteRowSqlCmd(), null, sbResMsg);
						// InsertData returns -1 on failure, otherwise the new code.
						bResult = (nNewCod != -1);
						if (bResult)
						{
							TheTextPredefToSave.Cod = nNewCod;
							// The template joins the in-memory list only after the insert
							// succeeds, carrying its new code.
							SMSTextsPredef.Add(TheTextPredefToSave);
						}
					}
					else
					{
						sbResMsg.Append(Properties.Resources.USRMSGTXT_AVV_SMSTEXTPREDEF_EXIST
							.Replace(Properties.Resources.APPSTR_PLACEHOLDER_PARAM1, TheTextPredefToSave.Nome));
					}
				}
				else if (TheTextPredefToSave.IsModified)
				{
					// Success means exactly one row affected; zero or more rows count as failure.
					bResult = m_DbHandler.UpdateOltreDbData(TheTextPredefToSave.GetWriteRowSqlCmd(), ExecSqlCmndTypes.ExecuteNonQuery) == 1;
					if (!bResult)
					{
						sbResMsg.Append(Properties.Resources.USRMSGTXT_UPD_FAIL_DETT);
					}
				}
				else if (TheTextPredefToSave.IsDeleted)
				{
					bResult = m_DbHandler.UpdateOltreDbData(TheTextPredefToSave.GetWriteRowSqlCmd(), ExecSqlCmndTypes.ExecuteNonQuery) == 1;
					if (!bResult)
					{
						sbResMsg.Append(Properties.Resources.USRMSGTXT_UPD_FAIL_DETT);
					}
				}
			}
			catch (InvalidOperationException ex1)
			{
				sbResMsg.Append(ex1.Message);
			}
			catch (InvalidCastException ex2)
			{
				sbResMsg.Append(ex2.Message);
			}
			catch (SqlException ex3)
			{
				sbResMsg.Append(ex3.Message);
			}

			if (!bResult)
			{
				// The general failure text goes in front of any detail already appended.
				sbResMsg.Insert(0, Properties.Resources.USRMSGTXT_UPD_SMSTEXTS_FAILED + Environment.NewLine);
			}

			return bResult;
		}

		/// <summary>
		/// save sms to messaggi
		/// inserisco come messaggio quanto spedisco per SMS
		/// </summary>
		/// <param name="sbResMsg">eventuale messaggio di errore</param>
		/// <returns>tutto ok ?</returns>
		public bool SaveSMSToMessaggi(StringBuilder sbResMsg)
		{
			// Returns false with no message when the archive is not in use.
			if (!App.ThisApp.WorkWithOltre3D)
				return false;

			bool bResult = false;

			// Login must be set before calling; the sender name is copied into the message before
			// its insert command is built.
			this.Messaggio.NomeMittente = this.Login.Mittente;
			this.Messaggio.DataInvio = DateTime.Now;

			try
			{
				int nNewCod = m_DbHandler.InsertData(m_DbHandler.GetOltreDbConn(), this.Messaggio.GetWriteRowSqlCmd(), null, sbResMsg);
				bResult = (nNewCod != -1);
				if (bResult)
				{
					// The attachment row needs the code of the message just inserted, so the
					// message is saved first; if the attachment insert fails, the message row is
					// not removed.
					this.AllegatoSMS.CodiceMessaggio = nNewCod;
					nNewCod = m_DbHandler.InsertData(m_DbHandler.GetOltreDbConn(), this.AllegatoSMS.GetWriteRowSqlCmd(), null, sbResMsg);	// on error -1 == nNewCod
					bResult = (nNewCod != -1);
				}
			}
			catch (InvalidOperationException ex1)
			{
				sbResMsg.Append(ex1.Message);
			}
			catch (InvalidCastException ex2)
			{
				sbResMsg.Append(ex2.Message);
			}
			catch (SqlException ex3)
			{
				sbResMsg.Append(ex3.Message);
			}

			if (!bResult)
			{
				sbResMsg.Insert(0, Properties.Resources.USRMSGTXT_SAVE_MESSAGGI_FAILED + Environment.NewLine);
			}

			return bResult;
		}

		#endregion  save data


		/// <summary>
		/// esegue la query prelevata per mezzo dell'ID
		/// </summary>
		/// <param name="sbResMsg">error msg</param>
		/// <param name="bSilent">silent</param>
		/// <returns></returns>
		public DataTable ExecSelectedQuery(StringBuilder sbResMsg = null, bool bSilent = false)
		{
			// A local builder stands in so later appends never need a null check; its messages are
			// then dropped.
			if (sbResMsg == null)
			{
				sbResMsg = new StringBuilder();
			}

			DataTable rowsresult = new DataTable();

			bool bRetVal = false;
			string sError = string.Empty;

			SqlCommand SqlCmnd = new SqlCommand();
			SqlCmnd.Connection = m_DbHandler.GetOltreDbConn();
			SqlCmnd.CommandType = CommandType.StoredProcedure;
			SqlCmnd.CommandText = "p_exec_drarotec_command";

			SqlCmnd.Parameters.AddSqlParameter("@bOk", DbType.Boolean, 1, bRetVal, ParameterDirection.Output);
			SqlCmnd.Parameters.AddSqlParameter("@ErrorMessage", DbType.String, 4000, sError, ParameterDirection.Output);
			// The query executed is the one in QuerySelected, which must be set.
			SqlCmnd.Parameters.AddSqlParameter("@id", DbType.Int16, 2, QuerySelected.ID);

			using (SqlDataReader reader = SqlCmnd.ExecuteReader())
			{
				// An empty result is reported unless bSilent; rows with an invalid number are left
				// out silently.
				if (reader.HasRows)
				{
					while (reader.Read())
					{
						bool bOk = false;
						string sDest = string.Empty;
						int nLocalColIndex = 0;
						try
						{
							if (reader.IsValidColumn(Properties.Resources.APPSTR_CELLULARE_COL_NAME, out nLocalColIndex, true))
							{
								sDest = reader.GetString(nLocalColIndex);
								if (sDest.Length > 0)
								{
									// validazione colonna: si usa un solo destinatario; se la cella contiene piu' numeri separati da spazi
									foreach (string number in sDest.Split(' '))
									{ // si prende il primo numero non vuoto
										if (number.Length > 0)
										{
											sDest = number;
											break;
										}
									}
									if (sDest.Length > 0)
									{
										// Example: "+12/34-5.6 789" keeps the first token
										// "+12/34-5.6", becomes "+123456" and matches; a number
										// without '+' first gets the configured prefix.
										if (sDest[0] != '+')
										{
											sDest = sDest.Insert(0, Properties.Resources.APPSTR_CELL_DEST_INIT_VALUE);
										}
										sDest = sDest.Replace("/", "").Replace("-", "").Replace(".", ""); // elimina eventuali caratteri superflui
										const string lk_smsColExpression = @"^\+\d*$";
										Regex CheckCellulare = new Regex(lk_smsColExpression, RegexOptions.IgnoreCase | RegexOptions.Singleline);
										// The pattern accepts a plus followed only by digits; rows
										// that fail are skipped, not reported.
										bOk = CheckCellulare.IsMatch(sDest);
									}
								}
							}
						}
						catch (InvalidCastException)
						{
							// non fa nulla! basta l'assenza del risultato per scartare la riga
						}
						catch (IndexOutOfRangeException)
						{
							// IndexOutOfRangeException - il campo nLocalColIndex e' fuori limite:
							// prevediamo il caso di un rowset vuoto
						}

						// The table's columns come from the reader schema only at the first valid
						// row, so an empty result keeps a table with no columns.
						if (bOk && rowsresult.Rows.Count == 0)
						{
							// prelevo struttura dallo schema del reader
							rowsresult = new DataTable();
							// DataType holds a System.Type; its full name resolves through
							// Type.GetType for the framework types the reader returns.
							foreach (DataRow drow in reader.GetSchemaTable().Rows)
							{
								rowsresult.Columns.Add(drow["ColumnName"].ToString(), Type.GetType(drow["DataType"].ToString()));
							}
						}

						if (bOk)
						{
							DataRow rowFetched = rowsresult.NewRow();
							object[] rowvalues = new object[rowsresult.Columns.Count];
							reader.GetValues(rowvalues);
							rowFetched.ItemArray = rowvalues;
							// Columns are built in reader order, so the reader ordinal also
							// indexes the table; the cell is overwritten with the normalised
							// number.
							rowFetched.SetField(nLocalColIndex, sDest);
							rowsresult.Rows.Add(rowFetched);
						}
					}
				}
				else if (!bSilent)
				{
					sbResMsg.Append(Properties.Resources.USRMSGTXT_QUERY_RESULT_EMPTY);
				}
			}

			// Output parameters are read only after the reader is disposed, because SQL Server
			// delivers them after the result set is consumed.
			if (SqlCmnd.Parameters["@bOk"].Value != null)
			{
				bRetVal = (Boolean)SqlCmnd.Parameters["@bOk"].Value;
			}

			SqlParameter sqlparam = SqlCmnd.Parameters["@ErrorMessage"];
			if (sqlparam.Value != null && sqlparam.Value is string)
			{
				sError = (string)sqlparam.Value;
			}

			// The table is returned either way, but QueryResult is replaced only when the
			// procedure reports success.
			if (!bRetVal)
			{
				if (sbResMsg != null && sError.Length > 0 && !bSilent)
				{
					sbResMsg.Append(sError);
				}
			}
			else
			{
				QueryResult = rowsresult;
			}
			return rowsresult;
		}

		#region testUnivocitaListaDest

		/// <summary>
		/// numeri cellulare univoci degli elementi
		/// </summary>
		/// <param name="Items">items</param>
		/// <returns>numeri cellulare senza duplicati</returns>
		public string[] ToArrayCellDestUnivoci(System.Collections.IList Items)
		{
			// Duplicates are dropped by exact string comparison; rows without the mobile column
			// are skipped.
			HashSet<string> setValues = new HashSet<string>();
			// Every item must be a DataRowView, or the cast in the loop throws
			// InvalidCastException.
			foreach (System.Data.DataRowView item in Items)
			{
				int nLocalColIndex = item.Row.Table.Columns.IndexOf(Properties.Resources.APPSTR_CELLULARE_COL_NAME);
				if (nLocalColIndex >= 0 && item.Row.ItemArray.Length > nLocalColIndex)
				{
					setValues.Add(item.Row.ItemArray[nLocalColIndex].ToString());
				}
			}
			return setValues.ToArray();
		}

		#endregion testUnivocitaListaDest
	}
}
