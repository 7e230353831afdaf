/*
 * Adapts a live IResultSet and its statement to RowReaderBase, forwarding cursor movement and
 * value reads. Column names are read once from metadata at construction, while GetOrdinal re-reads
 * metadata on each call and matches names ignoring case. Metadata and cursor failures are
 * swallowed, and CloseReader closes the result set and then the statement, ignoring errors from
 * either. Value reads turn ValueUnavailableException into false or null and rewrap other
 * exceptions as ProviderException. Row counts and byte reads throw.
 */
using System;
using System.IO;
using EvdeFen.Sql;
namespace SqlFunctions
{
	internal sealed class ResultSetRowReader : RowReaderBase
	{
		private EvdeFen.Sql.IResultSet resultSet;

		private EvdeFen.Sql.IDataStatement statement;

		private string[] columnNames;

		public ResultSetRowReader(EvdeFen.Sql.IDataStatement statement, EvdeFen.Sql.IResultSet resultSet)
		{
			this.statement = statement;
			this.resultSet = resultSet;
			EvdeFen.Sql.ColumnInfo[] array = null;
			int num = 0;
			// If the metadata call fails, or its result is null and .Length throws, num stays 0
			// and columnNames is an empty array rather than null.
			try
			{
				array = this.resultSet.GetMetadata();
				num = array.Length;
			}
			catch (Exception)
			{
			}
			this.columnNames = new string[num];
			for (int i = 0; i < num; i++)
			{
				this.columnNames[i] = array[i].GetColumnName();
			}
		}

		public override int GetOrdinal(string name)
		{
			bool flag = this.resultSet == null;
			int result;
			if (flag)
			{
				result = -1;
			}
			else
			{
				try
				{
					EvdeFen.Sql.ColumnInfo[] metadata = this.resultSet.GetMetadata();
					int num = (metadata == null) ? 0 : metadata.Length;
					// Returns the first case-insensitive match; metadata errors fall through to
					// -1.
					for (int i = 0; i < num; i++)
					{
						EvdeFen.Sql.ColumnInfo columnInfo = metadata[i];
						bool flag2 = StringHelper.EqualsIgnoreCase(name, columnInfo.GetColumnName());
						if (flag2)
						{
							return i;
						}
					}
				}
				catch (Exception)
				{
				}
				result = -1;
			}
			return result;
		}

		public override bool MoveNext()
		{
			bool flag = this.resultSet != null;
			if (flag)
			{
				try
				{
					// An exception from Next ends iteration with false.
					return this.resultSet.Next();
				}
				catch (Exception)
				{
				}
			}
			return false;
		}

		public override string[] GetColumnNames()
		{
			return this.columnNames;
		}

		public override string[] GetKeyColumns()
		{
			return null;
		}

		public override int GetRowCount()
		{
			throw ErrorFactory2.Create("NotImplemented", "This feature is not yet implemented.", Array.Empty<object>());
		}

		public override bool IsValueAvailable(int index)
		{
			bool result;
			bool flag = this.resultSet != null;
			if (flag)
			{
				try
				{
					// Availability is probed by reading the value and discarding it.
					this.resultSet.GetValue(index);
					result = true;
					return result;
				}
				catch (ValueUnavailableException)
				{
					result = false;
					return result;
				}
				catch (Exception ex)
				{
					throw new ProviderException("", StringUtil2.GetMessage(ex), ex);
				}
			}
			result = false;
			return result;
		}

		public override string GetStringValue(int index)
		{
			bool flag = this.resultSet != null;
			if (flag)
			{
				try
				{
					// The result is cast to string, so a non-string value raises
					// InvalidCastException, which the general catch rewraps as ProviderException.
					return (string)this.resultSet.GetValue(index, 16);
				}
				catch (ValueUnavailableException)
				{
				}
				catch (Exception ex)
				{
					throw new ProviderException("", StringUtil2.GetMessage(ex), ex);
				}
			}
			return null;
		}

		public override int ReadBytes(int index, byte[] buffer, int offset, int count)
		{
			throw ErrorFactory2.Create("", "Not Implemented.", Array.Empty<object>());
		}

		public override void CloseReader()
		{
			try
			{
				this.resultSet.Close();
			}
			catch (Exception)
			{
			}
			try
			{
				this.statement.Close();
			}
			catch (Exception)
			{
			}
		}
	}
}
