/*
 * Supplies a change-data-capture source over a server's binary log. GetBinlogState checks the log
 * settings, then reads the binlog file list and the current master position for each table, and
 * caches the result per table under BuildKey's name. BuildCommandText, BuildSelectText and
 * ExecuteScalar all draw on that state. ExecuteReader opens a CdcNameParser from a starting name
 * and position taken from the first query parameter. ExecuteNonQuery removes a table's entry, so
 * the next lookup queries the server again.
 */
using DataAccess;
using System;
using EvdeFen.Sql;
using System.Collections.Generic;

namespace DataAccess
{
	internal class BinlogCdcSource : IDbCommandRunner
	{
		private RealDbDataAccess dataAccess;
		private IDataConnection connection;
		/// <summary>
		/// Set only after both variable checks pass, so a failed check runs again on the next
		/// lookup that is not cached.
		/// </summary>
		private bool variablesChecked;

		/// <summary>
		/// Holds per-table BinlogState entries, keyed by the lowercase name from BuildKey.
		/// </summary>
		private ColumnIndex binlogStates = new ColumnIndex();

		public BinlogCdcSource(RealDbDataAccess a, IDataConnection b)
		{
			dataAccess = a;
			connection = b;
		}

		/// <summary>
		/// Closes the reader and then the statement, and swallows any exception from either, so a
		/// failed close inside a finally block cannot replace the error already being thrown.
		/// Either argument may be null.
		/// </summary>
		private void CloseQuietly(TableReader a, IDataStatement b)
		{
			if (a != null)
			{
				try
				{
					a.Close();
				}
				catch (Exception c)
				{
				}
			}
			if (b != null)
			{
				try
				{
					b.Close();
				}
				catch (Exception c)
				{
				}
			}
		}

		/// <summary>
		/// Joins the non-empty catalog and schema with the table, lowercased and dot-separated. For
		/// example, ("Shop", "", "Orders") gives "shop.orders". The table name must not be null
		/// because it is lowercased without a check.
		/// </summary>
		private string BuildKey(string a, string b, string d)
		{
			TextBuffer e = new TextBuffer();
			if (!StringUtil.IsNullOrEmpty(a))
			{
				e.Append(a.ToLower()).Append(".");
			}
			if (!StringUtil.IsNullOrEmpty(b))
			{
				e.Append(b.ToLower()).Append(".");
			}
			e.Append(d.ToLower());
			return e.ToString();
		}

		/// <summary>
		/// On a cache miss it runs the variable checks (first time only), then "show binary logs",
		/// then "show master status". Any failure is rethrown as a "[MySQL CDC]" ProviderException
		/// and nothing is stored, so the next call starts over.
		/// </summary>
		public BinlogState GetBinlogState(string a, string b, string d)
		{
			string e = BuildKey(a, b, d);
			if (!binlogStates.ContainsKey(e))
			{
				BinlogState f = new BinlogState();
				f.Schema = b;
				f.Table = d;
				TableReader g = null;
				if (!variablesChecked)
				{
					try
					{
						string h = "show variables like '%log_bin%'";
						g = dataAccess.ExecuteSimpleQuery(h, null);
						while (g.Advance())
						{
							string i = g.GetStringAt(1);
							string j = g.GetStringAt(2);
							// Rows other than log_bin are ignored. The plain Exception thrown here
							// is caught just below and rethrown inside the ProviderException.
							if (StringUtil.Iq(i, "log_bin"))
							{
								if (!StringUtil.Iq(j, "ON"))
								{
									throw new Exception("The variable 'log_bin' is not enabled.");
								}
							}
						}
					}
					catch (Exception k)
					{
						throw new ProviderException("[MySQL CDC]", "Binlog variables check failed, error: " + StringUtil.sw(k), k);
					}
					finally
					{
						CloseQuietly(g, null);
					}
					try
					{
						string l = "show variables like '%binlog%'";
						g = dataAccess.ExecuteSimpleQuery(l, null);
						while (g.Advance())
						{
							string m = g.GetStringAt(1);
							string j = g.GetStringAt(2);
							// Only binlog_format is checked, and any value other than ROW aborts
							// the lookup.
							if (StringUtil.Iq(m, "binlog_format"))
							{
								if (!StringUtil.Iq(j, "ROW"))
								{
									throw new Exception("Only support 'binlog_format=ROW', current value is: " + g.GetStringAt(2));
								}
							}
						}
					}
					catch (Exception n)
					{
						throw new ProviderException("[MySQL CDC]", "Binlog variables check failed, error: " + StringUtil.sw(n), n);
					}
					finally
					{
						CloseQuietly(g, null);
					}
					variablesChecked = true;
				}
				try
				{
					string o = "show binary logs";
					g = dataAccess.ExecuteSimpleQuery(o, null);
					while (g.Advance())
					{
						// File names and sizes go into two lists in row order, so entry k of each
						// comes from the same row.
						f.BinlogFiles.Add(g.GetStringAt(1));
						f.FileSizes.Add(g.GetStringAt(2));
					}
					// An empty file list aborts the lookup, because BuildCommandText reads the
					// first file.
					if (f.BinlogFiles.tG() == 0)
					{
						throw new Exception("Binlog file list is empty.");
					}
				}
				catch (Exception p)
				{
					throw new ProviderException("[MySQL CDC]", "Failed to get binlog file list, error: " + StringUtil.sw(p), p);
				}
				finally
				{
					CloseQuietly(g, null);
				}
				try
				{
					string q = "show master status";
					g = dataAccess.ExecuteSimpleQuery(q, null);
					// If several rows come back, the last one wins. With no rows, File and
					// Position stay null.
					while (g.Advance())
					{
						f.File = g.GetStringAt(1);
						f.Position = g.GetStringAt(2);
					}
				}
				catch (Exception r)
				{
					throw new ProviderException("[MySQL CDC]", "Failed to get Master Status, error: " + StringUtil.sw(r), r);
				}
				finally
				{
					CloseQuietly(g, null);
				}
				binlogStates.Y(e, f);
			}
			return (BinlogState) binlogStates.T(e);
		}

		public void AddParameterValue(ItemList2<object> a, object b)
		{
		}

		/// <summary>
		/// Passes the first listed binlog file and position "0" to CdcNameParser.Y.
		/// </summary>
		public string BuildCommandText(string a, string b, string d)
		{
			BinlogState c = GetBinlogState(a, b, d);
			return CdcNameParser.Y(c.BinlogFiles.yG(0), "0");
		}

		/// <summary>
		/// Passes the current master file and position to CdcNameParser.Y. ExecuteScalar compares
		/// values against this text.
		/// </summary>
		public string BuildSelectText(string a, string b, string d)
		{
			BinlogState c = GetBinlogState(a, b, d);
			return CdcNameParser.Y(c.File, c.Position);
		}

		public string BuildInsertText(string a, string b, string d)
		{
			return "log_pos";
		}

		/// <summary>
		/// Null gives paramOutput. An exact match of BuildSelectText's text gives paramInOut. A
		/// value whose element 1 after CdcNameParser.V equals a listed binlog file gives
		/// paramInput. Anything else gives paramOutput. A non-null value must be a string, or the
		/// cast throws.
		/// </summary>
		public int ExecuteScalar(string a, string b, string d, object e)
		{
			if (e == null)
			{
				return RealDbDataAccess.paramOutput;
			}
			if (BuildSelectText(a, b, d).Equals(e))
			{
				return RealDbDataAccess.paramInOut;
			}
			bool f = false;
			string z = (string) e;
			string[] g = CdcNameParser.V(z);
			string h = g[1];
			using (ItemEnumerator<string> i = GetBinlogState(a, b, d).BinlogFiles.i())
			{
				while (i.MoveNext())
				{
					string j = i.Current;
					if (h.Equals(j))
					{
						f = true;
						break;
					}
				}
			}
			if (f)
			{
				return RealDbDataAccess.paramInput;
			}
			return RealDbDataAccess.paramOutput;
		}

		public virtual IResultSet ExecuteReader(IDataStatement a, QueryParameterCollection b)
		{
			SqlTable c = a.GetQuery().GetQuery().GetSelect().GetTable();
			TableInfo[] d = dataAccess.GetTables(c.GetCatalog(), c.GetSchema(), c.GetName(), new string[]
			{
				"TABLE"
			});
			// The lookup must return exactly one non-null table. The resolved names then replace
			// the ones in the query.
			if (d == null || d.Length != 1 || d[0] == null)
			{
				throw new ProviderException("[MySQL CDC]", "Cannot find the target table in CDC Source, table: " + c.GetFullName());
			}
			c = new SqlTable(d[0].GetCatalogName(), d[0].GetSchemaName(), d[0].GetTableName());
			ColumnInfo[] e = null;
			ColumnInfo[] f = dataAccess.GetColumns(c.GetCatalog(), c.GetSchema(), c.GetName(), null);
			SqlCollection<SqlColumn> g = a.GetQuery().GetQuery().GetSelect().GetColumns();
			// With no selected columns, e stays null and is passed on as null.
			if (g != null && g.Size() > 0)
			{
				// A lone wildcard takes every column. Named columns are matched with
				// StringUtil.Iq, and an unmatched name leaves a null slot in e.
				if (g.Size() == 1 && g.Get(0) is SqlWildcardColumn)
				{
					e = f;
				}
				else
				{
					e = new ColumnInfo[g.Size()];
					for (int h = 0; h < e.Length; h++)
					{
						SqlColumn i = g.Get(h);
						if (i is SqlWildcardColumn)
						{
							throw new ProviderException("[MySQL CDC]", "Cannot support replicating both wildcard column and general columns, table: " + c.GetFullName());
						}
						string ba = i.GetColumnName();
						foreach (ColumnInfo k in f)
						{
							if (StringUtil.Iq(k.GetColumnName(), ba))
							{
								e[h] = k;
								break;
							}
						}
					}
				}
			}
			string bb = null;
			// The first parameter must hold a non-empty string. Elements 1 and 2 of its
			// CdcNameParser.V split give the binlog name and position passed to J.
			if (b != null && b.Size() != 0 && b.Get(0) != null && !StringUtil.IsNullOrEmpty((string) b.Get(0).GetOriginalValue()))
			{
				bb = (string) b.Get(0).GetOriginalValue();
				string[] be = CdcNameParser.V(bb);
				string l = be[1];
				string m = be[2];
				CdcNameParser n = new CdcNameParser(dataAccess, c, e, f);
				n.J(0, l, StringUtil.Kh(m, 4));
				return n;
			}
			throw new ProviderException("[MySQL CDC]", "The starting binlog name and position cannot be empty.");
		}

		/// <summary>
		/// Removes the table's cached state, so the next GetBinlogState re-reads the file list and
		/// master status. The variable checks are not run again.
		/// </summary>
		public void ExecuteNonQuery(string a, string b, string d, object e)
		{
			string f = BuildKey(a, b, d);
			if (binlogStates.ContainsKey(f))
			{
				binlogStates.Remove(f);
			}
		}

		/// <summary>
		/// Answers true without any check. IsInTransaction and CanRetry below do the same.
		/// </summary>
		public bool IsConnected()
		{
			return true;
		}

		public bool IsInTransaction()
		{
			return true;
		}

		public bool CanRetry()
		{
			return true;
		}

		public void ResetState()
		{
		}
	}
}
