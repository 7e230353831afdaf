/*
 * Abstract base for data access: subclasses supply the catalog, schema, table, procedure and query
 * operations, while this class adds optional schema-file generation and empty transaction members.
 * Depending on the GenerateSchemaFiles connection property, Connect ("OnStart") writes schema
 * files for the tables and views it can list, and GetColumns ("OnUse") writes one for the
 * requested table. Both paths go through GenerateSchemaFile, which skips files that already exist
 * and runs the CreateSchema script through RunScript with the table details as parameters.
 * SetConnection must have supplied an IConnection first, and the shared generating flag stops a
 * new generation from starting while one is in progress.
 */
using System;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Security.Cryptography;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	internal abstract partial class DataAccessBase3 : EvdeFen.Sql.IDataAccess
	{
		private static readonly string createSchemaScript = "CreateSchema";
		/// <summary>
		/// Set while schema files are being generated, so a nested Connect or GetColumns call, such
		/// as one made from a subclass's GetTables, skips generation.
		/// </summary>
		private bool generating;
		/// <summary>
		/// Created on the first GenerateSchemaFile call and reused; RunScript needs it set.
		/// </summary>
		private MetadataSource metadataSource;
		private IConnection connection;
		public abstract CatalogInfo[] GetCatalogs();
		public abstract SchemaInfo[] GetSchemas(string p0);
		public abstract TableInfo[] GetTables(string p0, string p1, string p2, string[] p3);
		public abstract SpInfo[] GetProcedures(string p0, string p1, string p2);
		public abstract SpParameterInfo[] GetProcedureParameters(string p0, string p1, string p2);
		public abstract SpInfo[] GetFunctions(string p0, string p1, string p2);
		public abstract SpParameterInfo[] GetFunctionParameters(string p0, string p1, string p2);
		public abstract IDataStatement CreateStatement(SQLQuery p0);
		public abstract PreparedResult PrepareQuery(IDataStatement p0);
		public abstract IResultSet ExecuteQuery(IDataStatement p0, QueryParameterCollection p1, int p2);
		public abstract void TestConnection();
		public abstract void Disconnect();
		public abstract IDataAccess GetNext();
		public virtual void SetConnection(IDataConnection a)
		{
			// A connection that is not an IConnection is ignored, and any earlier connection is
			// kept.
			if (a is IConnection)
			{
				connection = (IConnection) a;
			}
		}
		public virtual ColumnInfo[] GetColumns(string a, string b, string c, string d)
		{
			if (! generating)
			{
				bool e = false;
				try
				{
					generating = true;
					var g = connection.GetConnectionProperty("GenerateSchemaFiles");
					var i = connection.GetBoolOption("_ignore_generateschemafiles", false);
					// Only the mode OnUse (case-insensitive) triggers generation here, and the
					// _ignore_generateschemafiles option can suppress it.
					if (StringUtil2.EqualsIgnoreCase("OnUse", g) && !i)
					{
						// The default locator is suspended only if it has a current entry, and the
						// finally block resumes it only in that case, so each Suspend is paired
						// with one Resume even when an exception is thrown.
						if (DataAccessBase2.defaultSchemaFileLocator.GetCurrent() != null)
						{
							DataAccessBase2.defaultSchemaFileLocator.Suspend();
							e = true;
						}
						GenerateSchemaFile(a, b, c, "UNKNOWN");
					}
				}
				finally
				{
					if (e)
					{
						DataAccessBase2.defaultSchemaFileLocator.Resume();
					}
					generating = false;
				}
			}
			// No column metadata is produced at this level; an empty array is returned either way.
			return new ColumnInfo[0];
		}
		/// <summary>
		/// Key lookups return null while GetIndexes returns an empty array, so callers must handle
		/// both.
		/// </summary>
		public virtual PrimaryKeyInfo[] GetPrimaryKeys(string a, string b, string c)
		{
			return null;
		}
		public virtual ForeignKeyInfo[] GetForeignKeys(string a, string b, string c, int d)
		{
			return null;
		}
		public virtual IndexInfo[] GetIndexes(string a, string b, string c)
		{
			return new IndexInfo[0];
		}
		public virtual void Connect()
		{
			if (! generating)
			{
				bool a = false;
				try
				{
					generating = true;
					var b = connection.GetConnectionProperty("GenerateSchemaFiles");
					var c = StringUtil2.ParseBool(connection.GetConnectionProperty("_ignore_generateschemafiles"), false);
					if (StringUtil2.EqualsIgnoreCase("OnStart", b) && !c)
					{
						if (DataAccessBase2.defaultSchemaFileLocator.GetCurrent() != null)
						{
							DataAccessBase2.defaultSchemaFileLocator.Suspend();
							a = true;
						}
						// With multiple-schema support, every schema of the current catalog gets
						// its files; otherwise only the connection's own catalog and schema are
						// used.
						if (connection.GetDbOptionFlag(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false))
						{
							foreach (SchemaInfo g in GetSchemas(connection.GetCatalogName()))
							{
								this.GenerateSchemaFiles(g.GetCatalogName(), g.GetSchemaName());
							}
						}
						else
						{
							this.GenerateSchemaFiles(connection.GetCatalogName(), connection.GetSchemaName());
						}
					}
				}
				finally
				{
					if (a)
					{
						DataAccessBase2.defaultSchemaFileLocator.Resume();
					}
					generating = false;
				}
			}
		}
		/// <summary>
		/// Transactions are not supported here: auto-commit reads as false, the isolation level as
		/// 0, and the remaining members do nothing.
		/// </summary>
		public bool GetAutoCommit()
		{
			return false;
		}
		public void SetAutoCommit(bool a)
		{
		}
		public void BeginTransaction()
		{
		}
		public void CommitTransaction()
		{
		}
		public void RollbackTransaction()
		{
		}
		public int GetIsolationLevel()
		{
			return 0;
		}
		public void SetIsolationLevel(int a)
		{
		}
		public void Reset()
		{
		}
		public void CancelQuery(IDataStatement a)
		{
		}
		private void GenerateSchemaFile(string a, string b, string c, string d)
		{
			if (metadataSource == null)
			{
				metadataSource = new MetadataSource(connection, this);
			}
			// The file name is the table name plus ".rsd", placed under the connection location.
			string e = c + ".rsd";
			HeaderCollection g;
			{
				string i;
				try
				{
					// An existing file is left as is; a failed check is logged at level 0 and
					// generation goes ahead.
					if (TimeConstants.CheckSchemaFile(connection.GetLocation(), metadataSource.GetSchemaResolver(), c) == FileCheckResult.Exists)
					{
						return;
					}
				}
				catch (Exception j)
				{
					connection.ExecuteWithArgs(0, LogCategory.MetaCache, StringUtil2.GetErrorMessage(j), System.Array.Empty<object>());
				}
				g = new HeaderCollection();
				i = "FileName";
				g.Set(i, StringUtil2.CombinePath(connection.GetLocation(), e));
			}
			// Only non-null details become headers, which RunScript turns into script parameters.
			if (a != null)
			{
				g.Set("CatalogName", a);
			}
			if (b != null)
			{
				g.Set("SchemaName", b);
			}
			if (c != null)
			{
				g.Set("TableName", c);
			}
			if (d != null)
			{
				g.Set("TableType", d);
			}
			try
			{
				// Script failures are logged, not thrown, so one failing table does not stop the
				// others.
				RunScript(createSchemaScript + ".mirorel", g);
			}
			catch (Exception l)
			{
				connection.ExecuteWithArgs(0, LogCategory.MetaCache, StringUtil2.GetErrorMessage(l), System.Array.Empty<object>());
			}
		}
		private void GenerateSchemaFiles(string a, string b)
		{
			EvdeFen.Sql.TableInfo[] c = null;
			EvdeFen.Sql.TableInfo[] d = null;
			try
			{
				// Tables and views are fetched separately, so a failure in one list is logged and
				// the other is still processed.
				c = GetTables(a, b, null, new[]{
					"TABLE"
				});
			}
			catch (Exception e)
			{
				connection.ExecuteWithArgs(0, LogCategory.MetaCache, StringUtil2.GetErrorMessage(e), System.Array.Empty<object>());
			}
			try
			{
				d = GetTables(a, b, null, new[]{
					"VIEW"
				});
			}
			catch (Exception g)
			{
				connection.ExecuteWithArgs(0, LogCategory.MetaCache, StringUtil2.GetErrorMessage(g), System.Array.Empty<object>());
			}
			for (int i = 0; c != null && i < c.Length; i++)
			{
				EvdeFen.Sql.TableInfo j = c[i];
				// Entries whose type does not match the requested kind are skipped.
				if (StringUtil2.EqualsIgnoreCase("TABLE", j.GetTableType()))
				{
					GenerateSchemaFile(j.GetCatalogName(), j.GetSchemaName(), j.GetTableName(), "TABLE");
				}
			}
			for (int l = 0; d != null && l < d.Length; l++)
			{
				EvdeFen.Sql.TableInfo n = d[l];
				if (StringUtil2.EqualsIgnoreCase("VIEW", n.GetTableType()))
				{
					GenerateSchemaFile(n.GetCatalogName(), n.GetSchemaName(), n.GetTableName(), "VIEW");
				}
			}
		}
		private ItemList<MIRORELItem> RunScript(string a, HeaderCollection b)
		{
			// Each header becomes a query parameter of the same name, with its value cast to
			// string.
			QueryParameterCollection c = new QueryParameterCollection();
			AttributeEnumerator d = b.GetKeys();
			while (d.MoveNext())
			{
				string e = (string) d.GetCurrent();
				string g = (string) b.Get(e);
				c.Add(new EvdeFen.Sql.QueryParameter(e, g));
			}
			MirorelCallBinder binder = new MirorelCallBinder(null, null, c, 0, a, 1, default(AccessKind), b);
			ResultCollector n = new ResultCollector();
			MIRORELContext i = metadataSource.CreateContext(binder, n);
			try
			{
				string j = StringUtil2.GetBaseDirectory(connection.GetLocation(), false);
				string q = StringUtil2.GetScriptPath(i, a);
				string r = StringUtil2.GetScriptName(i, a);
				string s = metadataSource.GetSchemaResolver().FindSchemaFile(q);
				// When the script file cannot be found, the object name, prefixed by the qualifier
				// if there is one, is logged at level 2 and an empty list is returned.
				if (StringUtil2.IsNullOrEmpty(s))
				{
					string x = r;
					string y = connection.GetQualifierPrefix();
					if (y != null && y.Length > 0)
					{
						x = y + "." + x;
					}
					connection.ExecuteWithArgs(2, LogCategory.MetaCache, MessageFormatter.Format("Invalid object name '{0}'", new object[]{
						x
					}), System.Array.Empty<object>());
					return new ItemList<MIRORELItem>();
				}
				ExecutionContext2 t = ((ScriptContext) i).GetExecution();
				MirorelScriptRunner aa = new MirorelScriptRunner(null);
				// The script runs marked as internal, on the inner connection of this data access.
				t.GetSettings().Internal = true;
				t.GetSettings().Connection = connection.GetInnerConnection();
				aa.ParseSource(j, q, s, null, null);
				aa.Execute(t);
			}
			catch (MIRORELException)
			{
			}
			// A MIRORELException from the script is swallowed, so the results collected up to that
			// point are returned; other exceptions propagate to GenerateSchemaFile, which logs
			// them.
			return n.GetResults();
		}
	}
}
