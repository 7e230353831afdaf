/*
 * Presents a list of result sets as one forward and backward cursor. current indexes the set being
 * read, and row counts successful moves across all sets, starting at -1. Next reads the current
 * set; when that set runs out, it advances to the following set and tries again until a row is
 * found or the list ends. Previous walks back the same way. Reads, metadata and counts go to the
 * set at current, and exceptions from inner sets are rewrapped as ProviderException.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	class MultipleResultSet2 : IResultSet
	{
		private TypedList<IResultSet> resultSets = new TypedList<IResultSet> ();

		private int row = - 1;

		private int current;

		public MultipleResultSet2() 
		{
		}

		/// <summary>
		/// Returns the set after current and moves current onto it. With current 0 and three sets,
		/// it returns item 1 and current becomes 1. At the last set it returns null and current
		/// stays put.
		/// </summary>
		private IResultSet NextResultSet()
		{
			if (current + 1 < resultSets.GetCount())
				return resultSets.ItemAt(current++ + 1);
			return null;
		}

		/// <summary>
		/// Steps current back one and returns that set, or returns null when current is already 0.
		/// </summary>
		private IResultSet PreviousResultSet()
		{
			if (current - 1 >= 0)
				return resultSets.ItemAt(current-- - 1);
			return null;
		}

		public bool Previous()
		{
			try 
			{
				bool found = resultSets.ItemAt(current).Previous();
				while (!found)
				{
					IResultSet resultSet = PreviousResultSet();
					if (resultSet == null)
						break;
					found = resultSet.Previous();
				}

				if (found)
					row--;
				return found;
			} 
			catch (Exception ex) 
			{
				throw new ProviderException("MultipleResultSet", ProviderException2.GetExceptionMessage (ex));
			}
		}

		public bool Next() {
			try 
			{
				// An empty list gives false without calling ItemAt. Empty sets in the middle are
				// passed over because the loop keeps advancing.
				bool found = (resultSets.GetCount() > 0 && resultSets.ItemAt(current).Next());
				while (!found)
				{
					IResultSet resultSet = NextResultSet();
					if (resultSet == null)
						break;
					found = resultSet.Next();
				}
				if (found) 
					row++;
				return found;
			} 
			catch (Exception ex) 
			{
				throw new ProviderException("MultipleResultSet", ProviderException2.GetExceptionMessage (ex));
			}
		}

		public bool Absolute(int position) 
		{
			try 
			{
				// Only the current set receives the position, yet row is set to the same number.
				bool moved = resultSets.ItemAt(current).Absolute(position);
				if (moved) 
					row = position;
				return moved;
			} 
			catch (Exception ex) 
			{
				throw new ProviderException("WrapperResultSet", ProviderException2.GetExceptionMessage (ex));
			}
		}

		public void Close()
		{
			try 
			{
				foreach (Object resultSet in resultSets)
				{
					((IResultSet) resultSet).Close ();
				}
			} 
			catch (Exception ex) 
			{
				throw new ProviderException("WrapperResultSet", ProviderException2.GetExceptionMessage (ex));
			}
		}

		public ColumnInfo[] GetMetadata() 
		{
			try 
			{
				// With no result sets, an empty MetaInfo array is returned instead of indexing the
				// list.
				if (resultSets.GetCount() <= 0)
					return new MetaInfo[0];
				return resultSets.ItemAt(current).GetMetadata();
			} 
			catch (Exception ex) 
			{
				throw new ProviderException("WrapperResultSet", ProviderException2.GetExceptionMessage (ex));
			}
		}

		public Object GetValue(int column) 
		{
			// row stays -1 until a Next or Previous succeeds, so reading before the first move
			// throws.
			if (row == -1)
				throw new ProviderException("WrapperResultSet", ErrorFactory2.b("You must iterate through the result set and check for the next row before reading from it."));
			try 
			{
				return resultSets.ItemAt(current).GetValue(column);
			} 
			catch (Exception ex) 
			{
				throw new ProviderException("WrapperResultSet", ProviderException2.GetExceptionMessage (ex));
			}
		}

		public Object GetValue(int column, int dataType) 
		{
			if (row == -1)
				throw new ProviderException("WrapperResultSet", ErrorFactory2.b("You must iterate through the result set and check for the next row before reading from it."));
			try 
			{
				return resultSets.ItemAt(current).GetValue(column, dataType);
			} 
			catch (Exception ex) 
			{
				throw new ProviderException("WrapperResultSet", ProviderException2.GetExceptionMessage (ex));
			}
		}

		public int GetColumnCount()
		{
			// Needs at least one result set, since ItemAt(current) is read directly.
			return resultSets.ItemAt(current).GetColumnCount();
		}

		public int GetRowsAffected() 
		{
			return resultSets.ItemAt(current).GetRowsAffected();
		}

		public void AddNextPageWatcher (INextPageWatcher watcher) 
		{
		}
	}
}
