/*
 * Presents a list of result sets as one, forwarding cursor, value and metadata calls to the
 * current set and wrapping any exception in a ProviderException. NextResult moves through the list
 * and releases the slot of the set it leaves.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess
{
	internal partial class MultipleResultSet2 : IResultSet, IMultipleResultSet
	{
		/// <summary>
		/// Position of current in results; a negative value makes NextResult return false.
		/// </summary>
		private int index;

		private IResultSet current;

		private ItemList2<IResultSet> results;

		/// <summary>
		/// Nulls the slot being left before advancing, so the list no longer holds a consumed set;
		/// returns false once the index passes the end.
		/// </summary>
		public bool NextResult()
		{
			if (results == null || index < 0)
			{
				return false;
			}
			results.Set(index, null);
			index++;
			if (index >= results.Size())
			{
				return false;
			}
			current = results.Get(index);
			return true;
		}

		public bool IsSPResult()
		{
			if (current != null && current is ISPResultSet)
			{
				return true;
			}
			return false;
		}

		public bool Previous()
		{
			try
			{
				if (current != null)
				{
					return current.Previous();
				}
			}
			catch (Exception ex)
			{
				throw new ProviderException("MultipleResultSet", ExceptionMessages.GetMessage(ex), ex);
			}
			return false;
		}

		public bool Next()
		{
			try
			{
				if (current != null)
				{
					return current.Next();
				}
			}
			catch (Exception ex)
			{
				throw new ProviderException("MultipleResultSet", ExceptionMessages.GetMessage(ex), ex);
			}
			return false;
		}

		public bool Absolute(int row)
		{
			try
			{
				if (current != null)
				{
					return current.Absolute(row);
				}
			}
			catch (Exception ex)
			{
				throw new ProviderException("MultipleResultSet", ExceptionMessages.GetMessage(ex), ex);
			}
			return false;
		}

		public void Close()
		{
			try
			{
				if (current != null)
				{
					current.Close();
				}
			}
			catch (Exception ex)
			{
				throw new ProviderException("MultipleResultSet", ExceptionMessages.GetMessage(ex), ex);
			}
		}

		public ColumnInfo[] GetMetadata()
		{
			try
			{
				if (current != null)
				{
					return current.GetMetadata();
				}
			}
			catch (Exception ex)
			{
				throw new ProviderException("MultipleResultSet", ExceptionMessages.GetMessage(ex), ex);
			}
			return null;
		}

		/// <summary>
		/// There is no null check here: unlike the cursor methods, a missing current set surfaces
		/// as a wrapped exception.
		/// </summary>
		public object GetValue(int column)
		{
			try
			{
				return current.GetValue(column);
			}
			catch (Exception ex)
			{
				throw new ProviderException("MultipleResultSet", ExceptionMessages.GetMessage(ex), ex);
			}
		}

		public object GetValue(int column, int type)
		{
			try
			{
				return current.GetValue(column, type);
			}
			catch (Exception ex)
			{
				throw new ProviderException("MultipleResultSet", ExceptionMessages.GetMessage(ex), ex);
			}
		}

		public int GetColumnCount()
		{
			if (current != null)
			{
				return current.GetColumnCount();
			}
			return 0;
		}

		/// <summary>
		/// -1 means there is no current set, which keeps it distinct from 0 affected rows.
		/// </summary>
		public int GetRowsAffected()
		{
			if (current != null)
			{
				return current.GetRowsAffected();
			}
			return -1;
		}

		public void AddNextPageWatcher(INextPageWatcher watcher)
		{
			current.AddNextPageWatcher(watcher);
		}
	}
}
