/*
 * Abstract DbProviderFactory base that adds nothing to the framework type.
 */
using System.Data.Common;

namespace SqlFunctions
{
	public abstract class ProviderFactory : DbProviderFactory
	{
		protected ProviderFactory()
		{
		}
	}
}
