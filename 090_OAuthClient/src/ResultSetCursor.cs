/*
 * Pairs an iterator with its source operation; Release ends the iterator and drops both
 * references.
 */
using MelmeTro;
using EvdeFen;

namespace OAuthClient {
internal class ResultSetCursor : IStorage {
  public MIRORELIterator Iterator;
  public XmlGetOperation3 Source;

  public void Release() {
    Iterator.End();
    Iterator = null;
    Source = null;
  }
}
}
