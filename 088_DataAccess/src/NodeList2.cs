/*
 * Keeps a doubly linked list of Node objects with head and tail pointers, used as storage by
 * OrderedNodeList and ByteBuffer4. Callers hold Node references and pass them back to insert,
 * remove or trim, so every operation runs in constant time except RemoveUntil and ToList, which
 * walk the list.
 */
namespace DataAccess {
  internal sealed class NodeList2 {
    private NodeList2.Node head;
    private NodeList2.Node tail;
    public NodeList2.Node GetHead() {
      return head;
    }

    public NodeList2.Node GetTail() {
      return tail;
    }

    public bool IsEmpty() {
      return (head == null);
    }

    /// <summary>
    /// An empty list gets a single node as both head and tail. Otherwise InsertBefore on the tail
    /// links the value after it as the new tail.
    /// </summary>
    public NodeList2.Node AddLast(object value) {
      if (tail == null) {
        head = new NodeList2.Node(value);
        tail = head;
        return head;
      }

      return InsertBefore(tail, value);
    }

    /// <summary>
    /// Links the new node ahead of position. When position is the head, the node becomes the new
    /// head; otherwise it goes between position and its predecessor. Example: list A-B with
    /// position B gives A-node-B.
    /// </summary>
    public NodeList2.Node InsertAfter(NodeList2.Node position, object value) {
      NodeList2.Node node = new NodeList2.Node(value);
      if (position == head) {
        if (head == tail) {
          head = node;
          head.next = tail;
          tail.previous = head;
        }
        else {
          head.previous = node;
          node.next = head;
          head = node;
        }
      }
      else {
        NodeList2.Node before = position.previous;
        node.next = position;
        position.previous = node;
        before.next = node;
        node.previous = before;
      }
      return node;
    }

    /// <summary>
    /// Links the new node just after position. With the tail it becomes the new tail; otherwise it
    /// sits between position and its old successor. Example: A-B with position A gives A-node-B.
    /// </summary>
    public NodeList2.Node InsertBefore(NodeList2.Node position, object value) {
      NodeList2.Node node = new NodeList2.Node(value);
      if (position == tail) {
        if (head == tail) {
          tail = node;
          head.next = tail;
          tail.previous = head;
        }
        else {
          tail.next = node;
          node.previous = tail;
          tail = node;
        }
      }
      else {
        NodeList2.Node after = position.next;
        position.next = node;
        node.previous = position;
        node.next = after;
        after.previous = node;
      }
      return node;
    }

    /// <summary>
    /// Handles any node in this list, including a sole node, after which head and tail are both
    /// null. The removed node's links are cleared and its value is returned.
    /// </summary>
    public object RemoveNode(NodeList2.Node node) {
      if (node == head) {
        head = head.next;
        if (head == null) {
          tail = null;
        }
        else
          head.previous = null;
      }
      else if (node == tail) {
        tail = node.previous;
        if (tail == null) {
          head = null;
        }
        else
          tail.next = null;
      }
      else {
        NodeList2.Node before = node.previous;
        NodeList2.Node after = node.next;
        before.next = after;
        after.previous = before;
      }
      node.previous = node.next = null;
      return node.value;
    }

    /// <summary>
    /// Drops nodes from the front until node is the head. If node is not in the list, the whole
    /// list is emptied.
    /// </summary>
    public void RemoveUntil(NodeList2.Node node) {
      while(head != null && head != node) {
        RemoveNode(head);
      }
    }

    /// <summary>
    /// Unlinks the run from first through last by joining the nodes on either side of it and moving
    /// head or tail past it. The nodes inside the run keep their own links.
    /// </summary>
    public void ReplaceNode(NodeList2.Node first, NodeList2.Node last) {
      if (head == first) {
        head = last.next;
      }

      if (tail == last) {
        tail = first.previous;
      }

      if (first.previous != null) {
        first.previous.next = last.next;
      }

      if (last.next != null) {
        last.next.previous = first.previous;
      }
    }

    public void Clear() {
      head = null;
      tail = null;
    }

    public ObjectList3 ToList() {
      ObjectList3 result = new ObjectList3();
      for (NodeList2.Node node = head; node != null; node = node.next) {
        result.Add(node.value);
      }
      return result;
    }

    internal sealed class Node {
      public NodeList2.Node previous;
      public NodeList2.Node next;
      public object value;
      public object sortKey;
      public Node(object value) {
        this.value = value;
      }
    }
  }
}
