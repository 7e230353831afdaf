namespace DataAccess
{
  partial class ProviderConnection
  {
    // @is: query passthrough, as 089's twin InsertCommand asks it at the same lines (its QR, IsQueryPassthroughEnabled):
    // the statements then neither bind their parameters nor refuse to run on a read-only connection.
    public bool @is() => IsQueryPassthrough();
  }
}
