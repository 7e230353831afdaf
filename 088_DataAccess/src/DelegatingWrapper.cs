using System;
using EvdeFen.Sql;

namespace DataAccess
{
	/**
	 * Base class wrapping an inner node.
	 */
	internal abstract class DelegatingWrapper<T> : IBindingResult<T>
	{
		private IBindingResult<T> inner;

		/**
		 * Wraps the given inner node.
		 */
		public DelegatingWrapper(IBindingResult<T> next)
		{
			this.inner = next;
		}

		/**
		 * Applies the given mapper, if any.
		 *
		 * @param provider the mapper
		 */
		public void Apply<TKey>(IMapper<TKey, T> provider)
		{
			try
			{
				// A null mapper leaves the node as it is.
				if (provider != null)
				{
					this.ApplyCore<TKey>(provider);
				}
			}
			catch (Exception)
			{

				throw;
			}
		}

		/** Applies the given mapper */
		protected abstract void ApplyCore<TKey>(IMapper<TKey, T> input);

		/**
		 * Returns the inner node.
		 */
		public IBindingResult<T> GetInner()
		{
			return this.inner;
		}
	}
}
