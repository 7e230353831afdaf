using System.Data.Common;

namespace DataAccess
{
  /// <summary>
  /// Represents a group of parameters.
  /// </summary>
  public abstract class ParameterCollectionBase : DbParameterCollection
  {
    /// <summary>
    /// Initializes a new instance of the ParameterCollectionBase class.
    /// </summary>
    protected ParameterCollectionBase()
    {
    }
  }
}
