namespace DataAccess
{
  /// <summary>RealDbDataAccess's log line under the short name that the back-ends call (message, level), one line.</summary>
  internal abstract partial class RealDbDataAccess
  {
    protected internal void n(string message, int level) => Log(message, level);
  }
}
