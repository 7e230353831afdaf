/*
 * Query settings with defaults set by the constructor, protected virtual setters for subclasses
 * and public getters; one shared DefaultQueryOptions instance is exposed as Default.
 */
namespace DataAccess
{
	using EvdeFen.Sql;

	internal abstract partial class QueryOptionsBase
	{
		private bool readOnly;
		private bool updatable;
		private int maxDepth;
		private string joinHint;

		private bool forwardOnly;

		private bool locked;

		private bool compiled;

		private bool lazy;

		private int timeout;

		private int pageSize;

		private int maxRows;

		private ItemList2<JoinType> joinTypes;

		private bool cacheable;

		/// <summary>
		/// A single instance shared by every caller, created when the type is first used.
		/// </summary>
		public static QueryOptionsBase Default = new DefaultQueryOptions();

		/// <summary>
		/// Defaults are a timeout of 150000, a page size of 10, maxRows of -1, cacheable set to
		/// true, and join types INNER then RIGHT.
		/// </summary>
		public QueryOptionsBase()
		{
			this.timeout = 150000;
			this.joinTypes = new ItemList2<JoinType>();
			this.cacheable = true;
			this.pageSize = 10;
			this.maxRows = -1;
			this.joinTypes.Add(JoinType.INNER);
			this.joinTypes.Add(JoinType.RIGHT);
		}

		/// <summary>
		/// The base returns null; subclasses supply the copy.
		/// </summary>
		public virtual QueryOptionsBase Clone()
		{
			return null;
		}

		protected virtual void SetReadOnly(bool value)
		{
			this.readOnly = value;
		}

		protected virtual void ConfigureJoins(bool updatable, int maxDepth, ItemList2<JoinType> joinTypes)
		{
			this.ConfigureJoins(updatable, maxDepth, joinTypes, null);
		}

		protected virtual void ConfigureJoins(bool updatable, int maxDepth, ItemList2<JoinType> joinTypes, string joinHint)
		{
			this.updatable = updatable;
			// A depth of zero or less is stored as 0. A null joinTypes keeps the current list.
			// joinHint is always overwritten, and the three-argument overload clears it to null.
			this.maxDepth = maxDepth > 0 ? maxDepth : 0;
			if (joinTypes != null)
			{
				this.joinTypes = joinTypes;
			}
			this.joinHint = joinHint;
		}

		protected virtual void SetCacheable(bool value)
		{
			this.cacheable = value;
		}

		public bool IsReadOnly()
		{
			return this.readOnly;
		}

		public bool IsUpdatable()
		{
			return this.updatable;
		}

		public int GetMaxDepth()
		{
			return this.maxDepth;
		}

		public string GetJoinHint()
		{
			return this.joinHint;
		}

		public ItemList2<JoinType> GetJoinTypes()
		{
			return this.joinTypes;
		}

		public void SetTimeout(int timeout)
		{
			// Only values from 1 through 149999 are accepted; any other value is ignored and the
			// previous timeout stays. For example, both SetTimeout(0) and SetTimeout(150000) keep
			// the current timeout.
			if (timeout > 0 && timeout < 150000)
			{
				this.timeout = timeout;
			}
		}

		public int GetTimeout()
		{
			return this.timeout;
		}

		public bool IsCacheable()
		{
			return this.cacheable;
		}

		public bool IsForwardOnly()
		{
			return this.forwardOnly;
		}

		public int GetPageSize()
		{
			return this.pageSize;
		}

		public int GetMaxRows()
		{
			return this.maxRows;
		}

		public bool IsLocked()
		{
			return this.locked;
		}

		public bool IsCompiled()
		{
			return this.compiled;
		}

		public bool IsLazy()
		{
			return this.lazy;
		}
	}
}
