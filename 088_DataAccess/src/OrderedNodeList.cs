/*
 * Wraps NodeList2 so values stay in ascending order of a long key kept in each node's sortKey.
 * OffsetReassembler uses it for its pending chunks.
 */
namespace DataAccess {
  internal sealed class OrderedNodeList {
    private NodeList2 list = new NodeList2();
    public NodeList2.Node GetHead() {
      return list.GetHead();
    }

    public bool IsEmpty() {
      return list.IsEmpty();
    }

    /// <summary>
    /// Scans back from the tail to the last node whose key is smaller and links the value after it,
    /// so a new node lands ahead of existing nodes with an equal key. When no key is smaller, the
    /// value becomes the new head.
    /// </summary>
    public NodeList2.Node InsertSorted(long key, object value) {
      NodeList2.Node node = list.GetTail();
      for (; node != null; node = node.previous) {
        if ((long) node.sortKey < key) {
          break;
        }
      }
      NodeList2.Node inserted = null;
      if (node == null) {
        inserted = list.IsEmpty() ? list.AddLast(value) : list.InsertAfter(list.GetHead(), value);
      }
      else
        inserted = list.InsertBefore(node, value);
      inserted.sortKey = key;
      return inserted;
    }

    public object RemoveNode(NodeList2.Node node) {
      return list.RemoveNode(node);
    }

    public void RemoveUntilNode(NodeList2.Node node) {
      list.RemoveUntil(node);
    }

    public void ReplaceNode(NodeList2.Node first, NodeList2.Node last) {
      list.ReplaceNode(first, last);
    }

    public void Clear() {
      list.Clear();
    }

    public ObjectList3 ToList() {
      return list.ToList();
    }
  }
}
