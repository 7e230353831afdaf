/*
 * Builds one QueryPlanner context from the settings. During a visit it registers each child
 * JoinSource's tables in that context, then applies the root source and returns the same context.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class ContextBinder : ResultDispatcher<IQueryContext, IQuerySettings>
	{
		private IQueryContext context;

		internal ContextBinder(IQuerySettings settings) : base(settings)
		{
		}

		/// <summary>
		/// Runs from the base constructor before this class's constructor body. The flag starts
		/// false here, and JoinSource.ApplyTo on the root sets it to true.
		/// </summary>
		protected override void Initialize(IQuerySettings settings)
		{
			this.context = new QueryPlanner(settings);
			this.SetFlag(false);
		}

		public override IQueryContext GetContext()
		{
			return this.context;
		}

		private void SetFlag(bool flag)
		{
			this.GetContext().SetFlag(flag);
		}

		protected override IQueryContext ResolveChild(IChainLink<IQuerySettings> link, IQuerySettings settings)
		{
			if (link is JoinSource<IQuerySettings>)
			{
				((JoinSource<IQuerySettings>)link).Prepare(this.GetContext());
			}
			return this.GetContext();
		}

		protected override IQueryContext ResolveRoot(JoinSource<IQuerySettings> source, IQuerySettings settings)
		{
			source.ApplyTo(this.GetContext());
			return this.GetContext();
		}
	}
}
