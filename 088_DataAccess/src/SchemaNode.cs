/*
 * Base node of the schema tree holding occurrence bounds, a kind code, an omitted flag, a sequence
 * number, a name, text and an ordered child list with back links to the parent. Subclasses set the
 * kind through Reset and supply tags and document rendering, while SegmentCursor walks the
 * children by index and uses kind, sequence and the omitted flag to choose positions.
 * ReportMissing and ReportCount format occurrence errors for the node.
 */
using System.Collections.Generic;

namespace DataAccess
{
    internal class SchemaNode : BaseCommand
    {
        private SchemaNode parent;
        private int minOccurs;
        private int maxOccurs;
        /// <summary>
        /// Kind code read throughout: 2 is treated as a loop, IsSegmentAt tests for 3, and
        /// ReportMissing uses a separate error code for 1.
        /// </summary>
        private int kind;
        /// <summary>
        /// Omitted children are skipped by SegmentCursor when moving forward or searching siblings.
        /// </summary>
        private bool omitted;
        /// <summary>
        /// -1 means no sequence; otherwise SegmentCursor treats children with equal sequence as
        /// interchangeable and moves forward only to a higher one.
        /// </summary>
        private int sequence;
        private System.Collections.Generic.IList<SchemaNode> children = new System.Collections.Generic.List<SchemaNode>();
        private string name = "";
        private string text = "";

        public SchemaNode()
        {
            kind = 1;
            parent = null;
            minOccurs = 1;
            maxOccurs = 1;
            omitted = false;
            sequence = -1;
        }

        /// <summary>
        /// Returns the node to its constructed defaults with the given kind, clearing its children
        /// and detaching it from any parent.
        /// </summary>
        public void Reset(int kind)
        {
            children.Clear();
            name = "";
            text = "";
            parent = null;
            minOccurs = 1;
            maxOccurs = 1;
            omitted = false;
            sequence = -1;
            this.kind = kind;
        }

        public int GetKind()
        {
            return kind;
        }

        public virtual string GetTag()
        {
            return "";
        }

        public string GetName()
        {
            return name;
        }

        public void SetName(string name)
        {
            this.name = name;
        }

        public int GetMinOccurs()
        {
            return minOccurs;
        }

        public void SetMinOccurs(int value)
        {
            minOccurs = value;
        }

        public int GetMaxOccurs()
        {
            return maxOccurs;
        }

        public void SetMaxOccurs(int value)
        {
            maxOccurs = value;
        }

        /// <summary>
        /// Zero or negative min occurrences make the node optional.
        /// </summary>
        public bool HasNoMinOccurs()
        {
            return GetMinOccurs() <= 0;
        }

        public bool IsOmitted()
        {
            return omitted;
        }

        public void SetOmitted(bool value)
        {
            omitted = value;
        }

        public int GetSequence()
        {
            return sequence;
        }

        public void SetSequence(int value)
        {
            sequence = value;
        }

        public string GetText()
        {
            return text;
        }

        public void SetText(string value)
        {
            text = value;
        }

        public SchemaNode GetParent()
        {
            return parent;
        }

        protected internal void SetParent(SchemaNode parent)
        {
            this.parent = parent;
        }

        public int ChildCount()
        {
            return children.Count;
        }

        /// <summary>
        /// Sets the back link before appending, so every child added here reports this node as its
        /// parent.
        /// </summary>
        public void AddChild(SchemaNode child)
        {
            child.SetParent(this);
            children.Add(child);
        }

        /// <summary>
        /// Uses List indexing, so an index outside 0 to ChildCount() - 1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public SchemaNode GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// These accessors cast the child to the expected subclass without checking its kind.
        /// </summary>
        public EdiSegmentDefinition GetSegment(int index)
        {
            return (EdiSegmentDefinition)GetChild(index);
        }

        public LoopNode GetLoop(int index)
        {
            return (LoopNode)GetChild(index);
        }

        public EdiLoopNode GetSegmentNode(int index)
        {
            return (EdiLoopNode)GetChild(index);
        }

        public bool IsLoopAt(int index)
        {
            SchemaNode child = GetChild(index);
            // The null check covers null entries only; out-of-range indexes already fail in
            // GetChild.
            return child != null && child.GetKind() == 2;
        }

        public bool IsSegmentAt(int index)
        {
            SchemaNode child = GetChild(index);
            return child != null && child.GetKind() == 3;
        }

        public void ReportMissing(ErrorReporter reporter, int segmentIndex, string segmentText, int line, int column)
        {
            if (reporter == null) return;
            // The message calls the node a loop for kind 2 and a segment otherwise, and appends
            // the segment text when one is given.
            string message = "The " + (GetKind() == 2 ? "loop" : "segment") + " " + GetName() + " with tag " + GetTag() + " is required, but was not found.";
            if (!EdiHelper.IsNullOrEmpty(segmentText))
                message = message + "(Error processing segment: " + segmentText + ")";
            // Kind 1 reports code 30, any other kind code 31.
            if (GetKind() == 1)
                reporter.Report(30, message, segmentIndex, segmentText, "000", "3", "", 0, line, column);
            else
                reporter.Report(31, message, segmentIndex, segmentText, "000", "I7", "", 0, line, column);
        }

        public void ReportCount(ErrorReporter reporter, int count, int segmentIndex, string segmentText, int line, int column)
        {
            if (reporter == null) return;
            string message = (GetKind() == 2 ? "Loop" : "Segment") + " " + GetName();
            // A max of zero or less means unbounded. The excess report (code 32) fires only when
            // count equals max + 1, e.g. with max 2 a count of 3 reports and a count of 4 does
            // not; otherwise a count below min reports code 33.
            if (GetMaxOccurs() > 0 && count == GetMaxOccurs() + 1)
            {
                message = message + " has more occurences that allowed by schema (" + GetMaxOccurs() + ")";
                reporter.Report(32, message, segmentIndex, segmentText, "000", GetKind() == 2 ? "4" : "5", "", 0, line, column);
            }
            else if (count < GetMinOccurs())
            {
                message = message + " has fewer occurences that allowed by schema (" + GetMinOccurs() + ")";
                reporter.Report(33, message, segmentIndex, segmentText, "000", GetKind() == 2 ? "I7" : "I8", "", 0, line, column);
            }
        }

        public override string ToString()
        {
            // E.g. tag N1 with min 0 and max 1 gives "N1[0,1]".
            return GetTag() + "[" + GetMinOccurs() + "," + GetMaxOccurs() + "]";
        }

        /// <summary>
        /// Base nodes render to null; subclasses such as LoopNode return their own element.
        /// </summary>
        public virtual EdiDocumentNode ToDocument()
        {
            return null;
        }

        protected internal void AppendDocument(EdiDocumentNode document)
        {
            // Children are rendered in list order.
            for (int index = 0; index < ChildCount(); index++)
            {
                document.AppendChild(GetChild(index).ToDocument());
            }
        }
    }
}
