/*
 * TextSession subclass used as the writer object that XmlHandles stores and flushes on close.
 */
namespace OAuthClient
{
    internal class XmlWriterHandle : TextSession {
      public XmlWriterHandle() {
      }
    }
}
