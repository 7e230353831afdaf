/*
 * Static helpers for operations. They keep per-connection values in the connection's StateStore,
 * emit a column schema row, copy items and turn a SQL query result into items. They also build an
 * object from a parameterless constructor and check for an exact type.
 */
using System;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	partial class PipelineHelpers
	{
		/// <summary>
		/// Mutable holder kept in the StateStore; Reset clears the value so one wrapper can be
		/// reused.
		/// </summary>
		public sealed class StoredValue : IStorage
		{
			public object Value;

			public StoredValue()
			{
			}

			public void Reset()
			{
				this.Value = null;
			}
		}

		public static object GetStoredValue(MelmeTro.MIRORELContext b, string c)
		{
			return GetStoredValue(GetStore(b), c);
		}

		/// <summary>
		/// Returns null both when nothing is stored under c and when the stored value is null.
		/// Anything stored under c that is not a StoredValue makes the cast throw
		/// InvalidCastException.
		/// </summary>
		public static object GetStoredValue(StateStore b, string c)
		{
			PipelineHelpers.StoredValue storedValue = (PipelineHelpers.StoredValue)b.nmz(c);
			if (storedValue != null)
			{
				return storedValue.Value;
			}
			return null;
		}

		public static void SetStoredValue(MelmeTro.MIRORELContext b, string c, object d)
		{
			SetStoredValue(GetStore(b), c, d);
		}

		/// <summary>
		/// An existing wrapper is updated in place and stored again under c with fd; a new one is
		/// created only for a key with no entry.
		/// </summary>
		public static void SetStoredValue(StateStore b, string c, object d)
		{
			PipelineHelpers.StoredValue storedValue = (PipelineHelpers.StoredValue)b.nmz(c);
			if (storedValue == null)
			{
				storedValue = new PipelineHelpers.StoredValue();
			}
			storedValue.Value = d;
			b.fd(c, storedValue);
		}

		/// <summary>
		/// Casts the "connection" object to IConnection and takes its store from gH.
		/// </summary>
		public static StateStore GetStore(MelmeTro.MIRORELContext b)
		{
			return ((IConnection)b.GetObject("connection")).gH();
		}

		public static void WriteColumnSchema(MelmeTro.MIRORELContext b, ColumnInfo c)
		{
			MelmeTro.MIRORELItem outputItem = b.GetOutputItem();
			outputItem.SetAttr("@isschema", "true");
			bool flag = !StringUtil2.Tk(c.GetCatalogName());
			if (flag)
			{
				outputItem.SetAttr("CatalogName", c.GetCatalogName());
			}
			bool flag2 = !StringUtil2.Tk(c.GetSchemaName());
			if (flag2)
			{
				outputItem.SetAttr("SchemaName", c.GetSchemaName());
			}
			outputItem.SetAttr("TableName", c.GetTableName());
			outputItem.SetAttr("ColumnName", c.GetColumnName());
			outputItem.SetAttr("DataTypeName", c.GetDataTypeName());
			outputItem.SetAttr("Description", c.GetDescription());
			outputItem.SetAttr("IsKey", c.GetIsKey() ? "true" : "false");
			outputItem.SetAttr("IsNullable", c.GetIsNullable() ? "true" : "false");
			outputItem.SetAttr("Ordinal", "" + c.GetOrdinal());
			b.PushItem();
		}

		/// <summary>
		/// Attributes are cleared first, so c ends with only b's attributes. Each value is copied
		/// at its own index, keeping multi-valued attributes in order.
		/// </summary>
		public static void CopyItem(MelmeTro.MIRORELItem b, MelmeTro.MIRORELItem c)
		{
			c.ClearAttrs(null);
			c.UseVectorItem(b.IsVectorItem());
			foreach (string text in b.ListAttrs())
			{
				for (int i = 0; i < b.GetAttrCount(text); i++)
				{
					c.SetAttr(text, b.GetAttr(text, i), i);
				}
			}
		}

		/// <summary>
		/// Each row becomes one item with one attribute per column, named by the column and holding
		/// the value's ToString text, or "" for null. Metadata is read again for every row. The
		/// result set is closed in finally, and any exception, MIRORELException included, is
		/// wrapped in TimeParseException.
		/// </summary>
		public static MelmeTro.MIRORELItem[] QueryItems(string b, IConnection c)
		{
			MelmeTro.MIRORELItem[] result;
			try
			{
				EvdeFen.Sql.IResultSet resultSet = c.Uf().ExecuteQuery(new DataStatement(c, new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(b), 1)), new QueryParameterCollection(), 0);
				try
				{
					ItemList<MelmeTro.MIRORELItem> items = new ItemList<MelmeTro.MIRORELItem>();
					while (resultSet.Next())
					{
						MelmeTro.MIRORELItem melmeTroItem = ItemFactory.CreateEmptyItem();
						ColumnInfo[] metadata = resultSet.GetMetadata();
						foreach (ColumnInfo columnInfo in metadata)
						{
							object value = resultSet.GetValue(columnInfo.GetOrdinal());
							melmeTroItem.SetAttr(columnInfo.GetColumnName(), (value == null) ? "" : value.ToString());
						}
						items.Add(melmeTroItem);
					}
					result = items.S();
				}
				finally
				{
					resultSet.Close();
				}
			}
			catch (Exception ex)
			{
				throw new TimeParseException(ex);
			}
			return result;
		}

		/// <summary>
		/// Needs a public parameterless constructor. Without one, the failure is wrapped in an
		/// MIRORELException with code 500.
		/// </summary>
		public static object CreateInstance(Type b)
		{
			try
			{
				return b.GetConstructor(new Type[0]).Invoke(new object[0]);
			}
			catch (Exception ex)
			{
				throw new MelmeTro.MIRORELException("500", StringUtil2.wZ(ex));
			}
		}

		/// <summary>
		/// Compares exact runtime types, so an instance of a subclass of c does not count.
		/// </summary>
		public static bool ContainsType(object[] b, Type c)
		{
			for (int i = 0; i < b.Length; i++)
			{
				if (b[i].GetType().Equals(c))
				{
					return true;
				}
			}
			return false;
		}
	}
}
