using System.Data.Common;

using EvdeFen.Sql;

namespace DataAccess
{
  /// <summary>
  /// The base factory of the data provider.
  /// </summary>
  public abstract class ProviderFactoryBase : DbProviderFactory
  {
    /// <summary>
    /// Initializes a new instance of the ProviderFactoryBase class.
    /// </summary>
    protected ProviderFactoryBase()
    {
    }
  }
}
