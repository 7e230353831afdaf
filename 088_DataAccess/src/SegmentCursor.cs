/*
 * Tracks a position among a schema node's children while incoming segments are matched against the
 * schema. index points at the current child and repeatCount counts matches there; Descend opens a
 * cursor on a nested node, linked back through parent, so a chain of cursors mirrors the nesting.
 * Match decides whether a segment fits the current position, possibly moving among siblings that
 * share a sequence number, and gives way when an ancestor has a clean fit; MoveNext steps forward
 * by sequence. Candidates are tested by validating the segment against a definition and counting
 * errors with ErrorCounter.
 */
using System;

namespace DataAccess
{
    internal sealed class SegmentCursor : BaseCommand
    {
        private SchemaNode node;
        private SegmentCursor parent;
        /// <summary>
        /// Index into node's children; most accessors return a neutral value when it is out of
        /// range.
        /// </summary>
        private int index;
        /// <summary>
        /// Matches at the current position; reset whenever the position moves.
        /// </summary>
        private int repeatCount;

        public SegmentCursor()
        {
            parent = null;
            node = null;
            index = 0;
            repeatCount = 0;
        }

        public SegmentCursor(SegmentCursor parent, SchemaNode node, int index)
        {
            this.parent = parent;
            this.node = node;
            this.index = index;
            repeatCount = 0;
        }

        /// <summary>
        /// Moves one child forward without regard to omitted flags or sequences, and reports
        /// whether the new index is still within the children.
        /// </summary>
        public bool Advance()
        {
            index++;
            repeatCount = 0;
            return this.index < node.ChildCount();
        }

        public bool IsLoop()
        {
            return node.GetKind() == 2;
        }

        public bool IsSegment()
        {
            return node.GetKind() == 3;
        }

        public string GetTag()
        {
            if (this.index >= 0 && this.index < node.ChildCount())
            {
                return node.GetChild(this.index).GetTag();
            }
            return "";
        }

        public int GetMaxOccurs()
        {
            if (this.index >= 0 && this.index < node.ChildCount())
            {
                return node.GetChild(this.index).GetMaxOccurs();
            }
            return 0;
        }

        public int GetSequence()
        {
            if (this.index >= 0 && this.index < node.ChildCount())
            {
                return node.GetChild(this.index).GetSequence();
            }
            return -1;
        }

        public bool IsTag(string tag)
        {
            return this.GetTag().Equals(tag);
        }

        public string GetLoopName()
        {
            if (this.index >= 0 && this.index < node.ChildCount())
            {
                return node.GetLoop(this.index).GetName();
            }
            return "";
        }

        public string GetSegmentName()
        {
            if (this.index >= 0 && this.index < node.ChildCount())
            {
                return node.GetSegmentNode(this.index).GetName();
            }
            return "";
        }

        public bool IsAtLoop()
        {
            return this.index >= 0 && this.index < node.ChildCount() && node.IsLoopAt(this.index);
        }

        public bool IsAtSegment()
        {
            return this.index >= 0 && this.index < node.ChildCount() && node.IsSegmentAt(this.index);
        }

        /// <summary>
        /// Casts the current child to a segment definition; null when the index is out of range.
        /// </summary>
        public EdiSegmentDefinition GetSegmentNode()
        {
            if (this.index >= 0 && this.index < node.ChildCount())
            {
                return node.GetSegment(this.index);
            }
            return null;
        }

        public void IncrementRepeat()
        {
            repeatCount++;
        }

        public int GetRepeatCount()
        {
            return repeatCount;
        }

        /// <summary>
        /// Passes the current repeat count to the child's ReportCount, which reports too many or
        /// too few occurrences.
        /// </summary>
        public void ReportMissing(ErrorReporter reporter, int segmentIndex, string segmentText, int line, int column)
        {
            if (this.index >= 0 && this.index < node.ChildCount())
            {
                node.GetChild(this.index).ReportCount(reporter, repeatCount, segmentIndex, segmentText, line, column);
            }
        }

        /// <summary>
        /// Reports a required child that has not matched at all; segment text, line and column are
        /// used when a segment is given, otherwise null text and line and column 0.
        /// </summary>
        public void ReportAt(ErrorReporter reporter, int segmentIndex, EdiSegment segment)
        {
            if (this.index >= 0 && this.index < node.ChildCount())
            {
                SchemaNode child = node.GetChild(this.index);
                if (!child.HasNoMinOccurs() && repeatCount <= 0)
                {
                    child.ReportMissing(reporter, segmentIndex, (segment != null ? segment.GetRawText() : null), (segment != null ? segment.GetLine(0) : 0), (segment != null ? segment.GetColumn(0) : 0));
                }
            }
        }

        /// <summary>
        /// The new cursor starts at index 0 of the current child, with this cursor as its parent.
        /// </summary>
        public SegmentCursor Descend()
        {
            if (this.index >= 0 && this.index < node.ChildCount())
            {
                return new SegmentCursor(this, node.GetChild(this.index), 0);
            }
            return null;
        }

        public SegmentCursor GetParent()
        {
            return parent;
        }

        /// <summary>
        /// A kind 3 node that has already matched refuses to move. Otherwise the cursor moves to
        /// the next non-omitted child, or, when the current child has a sequence, to the next
        /// non-omitted child with a higher sequence, e.g. sequences 1, 1, 2 at index 0 move to
        /// index 2. Returns false and leaves the index unchanged when no such child exists.
        /// </summary>
        public bool MoveNext()
        {
            if (repeatCount > 0 && node.GetKind() == 3)
            {
                return false;
            }
            // The reset happens before the range check, so it applies even when no move follows.
            repeatCount = 0;
            if (this.index < 0 || this.index >= node.ChildCount())
            {
                return false;
            }
            SchemaNode child = node.GetChild(this.index);
            int sequence = child.GetSequence();
            for (int next = this.index + 1; next < node.ChildCount(); next++)
            {
                child = node.GetChild(next);
                if (!child.IsOmitted())
                {
                    if (sequence == -1)
                    {
                        this.index = next;
                        return true;
                    }
                    if (child.GetSequence() > sequence)
                    {
                        this.index = next;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Rejects when out of range, when a kind 3 node has already matched, or when the tag
        /// differs.
        /// </summary>
        public bool Match(EdiSegment segment)
        {
            if (this.index < 0 || this.index >= node.ChildCount())
            {
                return false;
            }
            if (repeatCount > 0 && node.GetKind() == 3)
            {
                return false;
            }
            if (!this.IsTag(segment.GetTag()))
            {
                return false;
            }
            // && binds tighter than ||, so the occurrence limit applies at the first child of a
            // loop node or at any segment position; e.g. with max 2 and a repeat count of 2 a
            // further segment is rejected.
            if (node.GetKind() == 2 && this.index == 0 || this.IsAtSegment())
            {
                if (GetMaxOccurs() > 0 && GetRepeatCount() >= GetMaxOccurs())
                {
                    return false;
                }
            }
            int sequence = GetSequence();
            // Without a sequence a tag match is enough. With one, the cursor looks among
            // same-sequence siblings for a definition that validates cleanly and moves there;
            // failing that, a clean match at any ancestor makes this return false so the segment
            // can be taken higher up, and otherwise the current position is accepted by tag.
            if (sequence != -1)
            {
                int found = FindMatch(this, sequence, segment);
                if (found >= 0)
                {
                    this.index = found;
                    return true;
                }
                for (SegmentCursor cursor = parent; cursor != null; cursor = cursor.parent)
                {
                    if (FindMatch(cursor, sequence, segment) >= 0)
                    {
                        return false;
                    }
                }
                return this.IsTag(segment.GetTag());
            }
            return true;
        }

        /// <summary>
        /// Returns the index of a position whose definition validates the segment with no errors:
        /// first the current one, then forward, then backward through siblings sharing the current
        /// sequence, skipping omitted ones and stopping at the first different sequence; -1 when
        /// none fits, when out of range or when the current tag differs.
        /// </summary>
        private static int FindMatch(SegmentCursor cursor, int sequence, EdiSegment segment)
        {
            if (cursor.index < 0 || cursor.index >= cursor.node.ChildCount())
            {
                return -1;
            }
            if (!cursor.IsTag(segment.GetTag()))
            {
                return -1;
            }
            if (cursor.CountErrors(cursor.index, segment) == 0)
            {
                return cursor.index;
            }
            int current = cursor.GetSequence();
            int position;
            SchemaNode child;
            for (position = cursor.index + 1; position < cursor.node.ChildCount(); position++)
            {
                child = cursor.node.GetChild(position);
                if (!child.IsOmitted())
                {
                    if (child.GetSequence() != current)
                    {
                        break;
                    }
                    if (child.GetTag().Equals(segment.GetTag()) && cursor.CountErrors(position, segment) == 0)
                    {
                        return position;
                    }
                }
            }

            for (position = cursor.index - 1; position >= 0; position--)
            {
                child = cursor.node.GetChild(position);
                if (!child.IsOmitted())
                {
                    if (child.GetSequence() != current)
                    {
                        break;
                    }
                    if (child.GetTag().Equals(segment.GetTag()) && cursor.CountErrors(position, segment) == 0)
                    {
                        return position;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Counts validation errors of the segment against the child's definition: a kind 2 child
        /// uses its first child, a kind 1 child is used itself. Other kinds get 10000, which never
        /// equals zero, so FindMatch never picks them.
        /// </summary>
        private int CountErrors(int position, EdiSegment segment)
        {
            SchemaNode child = node.GetChild(position);
            ErrorCounter counter = new ErrorCounter();
            EdiSegmentDefinition definition = null;
            if (child.GetKind() == 2)
            {
                definition = ((LoopNode)child).GetSegment(0);
            }
            else if (child.GetKind() == 1)
            {
                definition = (EdiSegmentDefinition)child;
            }
            if (definition != null)
            {
                segment.Validate(definition, (ErrorReporter)counter);
                return counter.GetCount();
            }
            return 10000;
        }
    }
}
