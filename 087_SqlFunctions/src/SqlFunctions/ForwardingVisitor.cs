/*
 * Holds the next link of a chain and routes each Visit with a non-null action to the subclass's
 * VisitCore; a null action makes Visit a no-op, and GetInner returns the stored link for the
 * subclass to forward to.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Carries out calls toward subsequent connector element
    /// </summary>
    internal abstract partial class ForwardingVisitor<TContext> : IChainLink<TContext>
    {
        protected abstract void VisitCore<TResult>(ResultVisitor<TResult, TContext> action);

        private IChainLink<TContext> inner;

        public ForwardingVisitor(IChainLink<TContext> ne) 
        { 
           inner = ne;
        }

        public void Visit<TResult>(ResultVisitor<TResult, TContext> action)
        {
            try
            {
                if (action != null) 
                    this.VisitCore<TResult>(action);
            }
            catch (Exception) {
                throw;
			}
		}

        public IChainLink<TContext> GetInner()
        {
            return inner;
        }
    }
}
