/*
 * Presents a list of result sets as a single cursor. currentIndex selects the active inner set,
 * and rowIndex counts rows across all sets. Next advances the active set and, once it is
 * exhausted, moves forward through later sets until one yields a row. Previous does the same
 * backwards. Reads, metadata and counts delegate to the active set, and most failures are wrapped
 * in a ProviderException.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess
{
	internal class MultipleResultSet : IResultSet
	{
		private ItemList<IResultSet> resultSets = new ItemList<IResultSet>();

		/// <summary>
		/// Stays -1 until a move succeeds, and both GetValue overloads refuse to read at -1.
		/// </summary>
		private int rowIndex = -1;

		/// <summary>
		/// Index into resultSets of the active set, starting at the first.
		/// </summary>
		private int currentIndex;

		private IResultSet MoveToNextResultSet()
		{
			// At the last set the index is not advanced, so the active set stays the final one.
			if (this.currentIndex + 1 < this.resultSets.Y())
			{
				this.currentIndex++;
				return this.resultSets.S(this.currentIndex);
			}
			return null;
		}

		private IResultSet MoveToPreviousResultSet()
		{
			if (this.currentIndex - 1 >= 0)
			{
				this.currentIndex--;
				return this.resultSets.S(this.currentIndex);
			}
			return null;
		}

		public bool Previous()
		{
			try
			{
				IResultSet iResultSet = this.resultSets.S(this.currentIndex);
				bool moved = iResultSet.Previous();
				if (!moved)
				{
					// Steps back over sets that have no earlier row until one moves or the list
					// runs out.
					while (true)
					{
						iResultSet = this.MoveToPreviousResultSet();
						if (iResultSet == null)
						{
							break;
						}
						moved = iResultSet.Previous();
						if (moved)
						{
							break;
						}
					}
				}
				if (moved)
				{
					this.rowIndex--;
				}
				return moved;
			}
			catch (Exception ex)
			{
				throw new ProviderException("MultipleResultSet", ExceptionMessages.J(ex));
			}
		}

		public bool Next()
		{
			try
			{
				// An empty list returns false without indexing. For example, with sets of 0 and 2
				// rows, the first Next fails on set 0, switches to set 1, succeeds, and sets
				// rowIndex to 0.
				bool moved = this.resultSets.Y() > 0 && this.resultSets.S(this.currentIndex).Next();
				if (!moved)
				{
					while (true)
					{
						IResultSet iResultSet = this.MoveToNextResultSet();
						if (iResultSet == null)
						{
							break;
						}
						moved = iResultSet.Next();
						if (moved)
						{
							break;
						}
					}
				}
				if (moved)
				{
					this.rowIndex++;
				}
				return moved;
			}
			catch (Exception ex)
			{
				throw new ProviderException("MultipleResultSet", ExceptionMessages.J(ex));
			}
		}

		public bool Absolute(int row)
		{
			try
			{
				IResultSet iResultSet = this.resultSets.S(this.currentIndex);
				bool moved = iResultSet.Absolute(row);
				if (moved)
				{
					// The row number is passed to the active set only, and rowIndex takes it
					// directly.
					this.rowIndex = row;
				}
				return moved;
			}
			catch (Exception ex)
			{
				throw new ProviderException("WrapperResultSet", ExceptionMessages.J(ex));
			}
		}

		public void Close()
		{
			try
			{
				// Inner sets are closed in order. The first failure stops the loop and is wrapped.
				foreach (IResultSet resultSet in this.resultSets)
				{
					resultSet.Close();
				}
			}
			catch (Exception ex)
			{
				throw new ProviderException("WrapperResultSet", ExceptionMessages.J(ex));
			}
		}

		public ColumnInfo[] GetMetadata()
		{
			try
			{
				if (this.resultSets.Y() <= 0)
				{
					return new MetaInfo[0];
				}
				return this.resultSets.S(this.currentIndex).GetMetadata();
			}
			catch (Exception ex)
			{
				throw new ProviderException("WrapperResultSet", ExceptionMessages.J(ex));
			}
		}

		public object GetValue(int column)
		{
			if (this.rowIndex == -1)
			{
				throw new ProviderException("WrapperResultSet", ErrorFactory.a("You must iterate through the result set and check for the next row before reading from it.", new object[0]));
			}
			try
			{
				return this.resultSets.S(this.currentIndex).GetValue(column);
			}
			catch (Exception ex)
			{
				throw new ProviderException("WrapperResultSet", ExceptionMessages.J(ex));
			}
		}

		public object GetValue(int column, int dataType)
		{
			if (this.rowIndex == -1)
			{
				throw new ProviderException("WrapperResultSet", ErrorFactory.a("You must iterate through the result set and check for the next row before reading from it.", new object[0]));
			}
			try
			{
				return this.resultSets.S(this.currentIndex).GetValue(column, dataType);
			}
			catch (Exception ex)
			{
				throw new ProviderException("WrapperResultSet", ExceptionMessages.J(ex));
			}
		}

		public int GetColumnCount()
		{
			// Unlike the reads, these counts are not wrapped, so inner exceptions propagate as
			// thrown.
			return this.resultSets.S(this.currentIndex).GetColumnCount();
		}

		public int GetRowsAffected()
		{
			return this.resultSets.S(this.currentIndex).GetRowsAffected();
		}

		public void AddNextPageWatcher(INextPageWatcher nextPageWatcher)
		{
		}
	}
}
