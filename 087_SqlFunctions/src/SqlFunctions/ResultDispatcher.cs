/*
 * Visitor base that routes each visited link to ResolveChild or ResolveRoot; subclasses expose
 * their result through GetContext.
 */
using System;
using System.Runtime.CompilerServices;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal abstract class ResultDispatcher<TResult, TContext> : ResultVisitor<TResult, TContext>
	{
		/// <summary>
		/// Initialize runs inside this base constructor, before any subclass constructor body, so
		/// it can rely only on its argument.
		/// </summary>
		protected ResultDispatcher(TContext context)
		{
			this.Init(context);
		}

		protected abstract void Initialize(TContext context);

		protected abstract TResult ResolveChild(IChainLink<TContext> link, TContext context);

		protected abstract TResult ResolveRoot(JoinSource<TContext> source, TContext context);

		private TResult InvokeResolveChild(IChainLink<TContext> link, TContext context)
		{
			TResult result;
			// Exceptions from the subclass propagate unchanged.
			try
			{
				result = this.ResolveChild(link, context);
			}
			catch (Exception)
			{
				throw;
			}
			return result;
		}

		private TResult InvokeResolveRoot(JoinSource<TContext> source, TContext context)
		{
			TResult result;
			try
			{
				result = this.ResolveRoot(source, context);
			}
			catch (Exception)
			{
				throw;
			}
			return result;
		}

		public TResult Resolve(IChainLink<TContext> link, TContext context)
		{
			// A link with an inner link is resolved as a child. A link without one is the root and
			// must be a JoinSource, or the cast throws.
			if (link.GetInner() != null)
			{
				if (link != null)
				{
					return this.InvokeResolveChild(link, context);
				}
				return default(TResult);
			}
			return this.InvokeResolveRoot((JoinSource<TContext>)link, context);
		}

		private void Init(TContext context)
		{
			this.Initialize(context);
		}

		public abstract TResult GetContext();
	}
}
