/*
 * Counts characters written through it and, once a 4096-character budget is used up, asks its
 * XmlDocumentLoader to finish the load; FlushText restores the full budget.
 */
namespace OAuthClient
{
  internal sealed class CharCountLimiter : ITextWriter {
    private XmlDocumentLoader loader;
    private bool suspended;
    private int remaining = 4096;
    internal CharCountLimiter(XmlDocumentLoader a) {
      loader = a;
    }
    
    public void WriteCharBuffer(char[] a) {
      if (suspended) {
        return;
      }
      // Example: writes of 3000 then 1200 characters leave -104, so the second write calls
      // FinishLoad; later writes call it again, and the loader returns at once because it is
      // already closed.
      remaining -= a.Length;
      if (remaining <= 0) {
        loader.FinishLoad();
      }
    }
    
    public void WriteCharRange(char[] a, int b, int c) {
      if (suspended) {
        return;
      }
      remaining -= c;
      if (remaining <= 0) {
        loader.FinishLoad();
      }
    }
    public void FlushText() {
      suspended = false;
      remaining = 4096;
    }
    public void CloseText() {
    }
  }
}
