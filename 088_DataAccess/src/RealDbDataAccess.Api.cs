namespace DataAccess
{
  // The level of the back-ends' "Invoking getCatalogs()" lines under their short name api (beside the short names in
  // src/RealDbDataAccess.Names.cs): 087's twins log the same lines at the same places at level 5, verboseLogLevel.
  internal abstract partial class RealDbDataAccess
  {
    public static int api => verboseLogLevel;
  }
}
