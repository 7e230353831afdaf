namespace DataAccess {
  // The level of the verbose log lines, which other files read through api.
  internal abstract partial class RealDbDataAccess {
    public static readonly int verboseLogLevel = 5;
  }
}
