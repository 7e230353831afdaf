namespace DataAccess {
  // Moved unchanged out of RealDbDataAccess.cs (ga10d): the level of the verbose log lines, which built files read through api.
  internal abstract partial class RealDbDataAccess {
    public static readonly int verboseLogLevel = 5;
  }
}
