/*
 * Tree node holding a value, a ColumnInfo, a state and a list of children, with accessors for the
 * children and a Clone built on CopyFrom.
 */
using EvdeFen.Sql;

namespace DataAccess
{
  internal partial class ResultNode
  {
    protected internal object value;
    private ColumnInfo column;
    private ResultNode.iH state;
    private ItemList2<ResultNode> children;

    internal ResultNode()
    {
    }

    public virtual int GetChildCount()
    {
      return this.children.GetCount();
    }

    public virtual ResultNode GetChild(int index)
    {
      return this.children.GetAt(index);
    }

    public virtual void AddChild(ResultNode child)
    {
      this.children.Add(child);
    }

    public virtual ResultNode Clone()
    {
      ResultNode node = new ResultNode();
      node.CopyFrom(this);
      return node;
    }

    protected internal void CopyFrom(ResultNode source)
    {
      this.value = source.value;
      this.column = source.column;
      this.state = source.state;
      this.value = source.value;
      // Only the list reference is copied, so a clone shares children with its source, and
      // AddChild on either node is seen by both.
      this.children = source.children;
    }
  }
}
