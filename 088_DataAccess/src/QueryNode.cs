/*
 * Node of the tree built by JsonTokenizer. Each node keeps its parent, a doubly linked list of
 * children with first, last and count, text positions, a value kind and collected text. Two
 * recursive selectors walk the tree one step per call: SelectByPath uses 1-based indexes and
 * SelectByCursor uses 0-based ones. Both support name[n], name[last()] and name[last()-k], and
 * record the chosen index in the result's ordinal.
 */
namespace DataAccess
{
    using System;

    internal sealed class QueryNode:NodeBase
    {
        public QueryNode()
        {
        }

        public QueryNode(QueryNode parent, int start):this(parent, "", start)
        {
        }

        /// <summary>
        /// Start and end positions begin equal; the tokenizer moves them as parsing proceeds.
        /// </summary>
        public QueryNode(QueryNode parent, string name, int start)
        {
            this.name=name;
            this.parent=parent;
            this.StartPosition=start;
            this.EndPosition=start;
        }

        public void SetKind(int value)
        {
            this.kind=value;
        }

        public string GetName()
        {
            return this.name;
        }

        public void SetName(string value)
        {
            this.name=value;
        }

        public QueryNode GetParent()
        {
            return this.parent;
        }

        public int GetChildCount()
        {
            return this.childCount;
        }

        /// <summary>
        /// The step comes from path.M(); "." keeps this node and ".." gives its parent. When
        /// absolute is set, the node itself is tested against the step, so the first step of an
        /// absolute path names the start node; later steps recurse with absolute false. A failed
        /// step returns null.
        /// </summary>
        public QueryNode SelectByPath(PathSplitter path, bool absolute, bool inclusive)
        {
            QueryNode result=null;
            string step=path.M();
            if (step.Equals(".")) result=this;
            else if (step.Equals(".."))
                result=this.parent;
            else
            {
                int index=0;
                int offset=0;
                string predicate="";
                // Splits "name[pred]" into the name and the trimmed predicate.
                if ((index=step.IndexOf('['))>-1)
                {
                    offset=step.IndexOf(']', index);
                    predicate=StringSlicer.T(step, index+1, offset).Trim();
                    step=StringSlicer.T(step, 0, index).Trim();
                }
                if (predicate.Length > 0 && this.firstChild!=null)
                {
                    // Example: with children a, b, a and step "a[2]", index 2 passes the check
                    // against childCount 3. The walk counts down at the first and third child and
                    // stops at the third. With inclusive set, "a[1]" reaches the same child.
                    if (IsNumeric(predicate))
                    {
                        index=ParseNumber(predicate);
                        if (inclusive)
                            index++;
                        // The range check counts all children, not only those whose name matches.
                        if (index < 1 || index > this.childCount)
                            return null;
                        // On an absolute step only [1] is allowed, and the node itself is then
                        // matched further below.
                        if (!absolute)
                        {
                            result=this.firstChild;
                            for (; result!=null; result=result.next)
                            {
                                if (result.MatchesName(step))
                                    index--;
                                if (index==0)
                                    break;
                            }
                            if (result!=null)
                                result.ordinal=ParseNumber(predicate);
                        }
                        else if (index!=1)
                            return null;
                    }
                    else if (predicate.StartsWith("last()"))
                    {
                        offset=0;
                        if ((index=predicate.IndexOf('-'))> - 1)
                        {
                            String offsetText=StringSlicer.T(predicate, index + 1).Trim();
                            if (IsNumeric(offsetText))
                                offset=ParseNumber(offsetText);
                            else
                                return null;
                        }
                        // lastChild is non-null here because firstChild was checked above.
                        result=this.lastChild;
                        int position=result.parent.childCount-offset;
                        for (; result!=null; result=result.previous)
                            if (result.MatchesName(step))
                            {
                                if (offset==0)
                                    break;
                                offset--;
                            }
                        if (result!=null)
                            result.ordinal=position;
                    }
                    else
                        return null;
                }
                else if (!absolute)
                    for (result=this.firstChild; result!=null; result=result.next)
                        if (result.MatchesName(step))
                            break;
            }
            if (absolute && this.MatchesName(step))
                result=this;
            // path.h() decides whether another step is applied to the result.
            if (path.h() && result!=null)
                return result.SelectByPath(path, false, inclusive);
            else
                return result;
        }

        public string GetText()
        {
            return this.Text.ToString();
        }

        /// <summary>
        /// Cursor form: "@" or "$" keeps this node and ".." returns null. Numeric predicates count
        /// from 0: for children a, b, a, "a[1]" walks a to 0, passes b, and a to -1, so it returns
        /// the third child. Every other step searches the children.
        /// </summary>
        public QueryNode SelectByCursor(PathCursor cursor)
        {
            QueryNode result=null;
            String step=cursor.Y();
            if (step.Equals("@")||step.Equals("$"))
                result=this;
            else if (step.Equals(".."))
                return null;
            else
            {
                int index=0;
                int offset=0;
                string predicate="";
                if ((index=step.IndexOf("["))> - 1)
                {
                    offset=step.IndexOf("]", index);
                    predicate=StringSlicer.T(step, index + 1, offset).Trim();
                    step=StringSlicer.T(step, 0, index).Trim();
                }
                if (predicate.Length > 0 && this.firstChild!=null)
                {
                    if (IsNumeric(predicate))
                    {
                        index=ParseNumber(predicate);
                        if (index < 0 || index >= this.childCount)
                            return null;
                        result=this.firstChild;
                        for (; result!=null; result=result.next)
                        {
                            if (result.MatchesName(step))
                                index--;
                            if (index < 0)
                                break;
                        }
                        if (result!=null)
                            result.ordinal=ParseNumber(predicate);
                    }
                    else if (predicate.StartsWith("last()"))
                    {
                        offset=0;
                        if ((index=predicate.IndexOf("-"))> - 1)
                        {
                            string offsetText=StringSlicer.T(predicate, index + 1).Trim();
                            if (IsNumeric(offsetText))
                                offset=ParseNumber(offsetText);
                            else
                                return null;
                        }
                        result=this.lastChild;
                        int position=result.parent.childCount-offset;
                        for (; result!=null; result=result.previous)
                            if (result.MatchesName(step))
                            {
                                if (offset==0)
                                    break;
                                offset--;
                            }
                        if (result!=null)
                            result.ordinal=position;
                    }
                    else
                        return null;
                }
                else
                    for (result=this.firstChild; result!=null; result=result.next)
                        if (result.MatchesName(step))
                            break;
            }
            if (cursor.i() && result!=null)
                return result.SelectByCursor(cursor);
            else
                return result;
        }

        /// <summary>
        /// An empty name or "*" matches any node; otherwise StringSlicer.o on this node's name
        /// decides.
        /// </summary>
        public bool MatchesName(string value)
        {
            if (value.Length==0 || value.Equals("*"))
                return true;
            else
                return StringSlicer.o(this.name, value);
        }

        /// <summary>
        /// Returns true for the empty string, which ParseNumber turns into 0.
        /// </summary>
        private static bool IsNumeric(string value)
        {
            for (int index=0; index < value.Length; index++)
                if (!Char.IsDigit(value[index])) return false;
            return true;
        }

        /// <summary>
        /// Digits are collected in base 10: "12" gives 1*10 + 2 = 12.
        /// </summary>
        private static int ParseNumber(string value)
        {
            int result=0;
            for (int index=0; index < value.Length; index++)
                result=result * 10 + (value[index] - 48);
            return result;
        }

        /// <summary>
        /// Appends after the current last child and makes this node the parent.
        /// </summary>
        public void AddChild(QueryNode child)
        {
            child.parent=this;
            this.InsertAfter(this.lastChild, child);
        }

        /// <summary>
        /// childCount rises before linking. With no children or no anchor, the node goes to the
        /// front; otherwise it goes after the anchor and becomes lastChild when nothing follows it.
        /// </summary>
        private void InsertAfter(QueryNode after, QueryNode node)
        {
            this.childCount++;
            if (this.firstChild==null || this.lastChild==null || after==null)
            {
                this.InsertFirst(node);
                return;
            }
            QueryNode following=after.next;
            after.next=node;
            node.previous=after;
            node.next=following;
            if (following==null)
                this.lastChild=node;
        }

        /// <summary>
        /// The first child of an empty list is also its last.
        /// </summary>
        private void InsertFirst(QueryNode node)
        {
            if (this.firstChild==null)
            {
                this.firstChild=this.lastChild=node;
                node.previous=node.next=null;
            }
            else
            {
                node.next=this.firstChild;
                this.firstChild.previous=node;
                this.firstChild=node;
            }
        }

        private QueryNode parent=null;

        private QueryNode previous=null;

        private QueryNode next=null;

        private QueryNode firstChild=null;

        private QueryNode lastChild=null;

        /// <summary>
        /// Offset into the tokenizer's text where the node was opened; EndPosition moves to the
        /// value's first character and ValueEnd to where the value closed.
        /// </summary>
        internal int StartPosition;

        internal int ValueEnd;

        internal int EndPosition;

        private int childCount=0;

        /// <summary>
        /// Index from the predicate that last selected this node; for last() forms, it is
        /// childCount minus k.
        /// </summary>
        private int ordinal=0;

        /// <summary>
        /// Value type code set by the tokenizer on close: 0 object, 1 array, 2 string, 3 number, 4
        /// true/false, 5 null.
        /// </summary>
        private int kind=0;

        /// <summary>
        /// Scalar token text appended by the tokenizer; GetText returns it.
        /// </summary>
        internal TextBuffer Text=new TextBuffer();

        private string name="";

        /// <summary>
        /// MemberwiseClone is shallow, so the copy shares parent and child links and the Text
        /// buffer.
        /// </summary>
        public override object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
