/*
 * Supplies the document context used elsewhere; as written, CurrentContext always returns null.
 */
namespace DataAccess {
  internal sealed class ContextProvider {
    public static IDocumentContext CurrentContext() {
      return null;
    }
  }
}
