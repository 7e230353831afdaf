/*
 * Node of the path tree that ColumnFlattener builds, holding a path name, a parent link, child
 * nodes, the node's own cell values and an array flag that Flatten uses to group children.
 */
using System;
using System.Data.Common;
using System.Data.CData.GoogleAnalytics;

namespace DataAccess {
  internal sealed class PathNode {
    private string name = "";
    private PathNode parent;
    private bool isArray;
    private ObjectList values = new ObjectList();
    private ItemList<PathNode> children = new ItemList<PathNode>();

    public PathNode() {
    }

    public string Name() {
      return name;
    }

    public void SetName(string value) {
      name = value;
    }

    public PathNode Parent() {
      return parent;
    }

    public void SetParent(PathNode node) {
      parent = node;
    }

    public ItemList<PathNode> Children() {
      return children;
    }

    /// <summary>
    /// A non-root node becomes an array once a child arrives whose name differs from the last
    /// child's; the root is never marked here.
    /// </summary>
    public void AddChild(PathNode child) {
      if (parent != null && !isArray) {
        int count = Children().Y();

        if (count > 0 && !Children().S(count - 1).Name().Equals(child.Name())) {
          SetArray(true);
        }
      }

      children.Add(child);
    }

    public ObjectList Values() {
      return values;
    }

    public void SetArray(bool value) {
      isArray = value;
    }

    public bool IsArray() {
      return isArray;
    }

    /// <summary>
    /// Values are kept, since a values list may already be in use as a flattened row.
    /// </summary>
    public void Clear() {
      parent = null;

      children.Clear();
    }
  }
}
