/*
 * Holds two sources of date patterns for DateValue: a fixed list built lazily on first request,
 * and a linked list of patterns that parsed successfully, newest first. GetFormats uses a
 * double-checked lock so the list is built once. AddFormat prepends under a lock, while readers
 * walk from GetHeadNode without one over nodes whose fields are readonly.
 */
using System;

namespace DataAccess
{

internal sealed class DateFormats {


    private System.String[] formats;
    private FormatNode head;

    public DateFormats()
    {
    }

    public FormatNode GetHeadNode()
    {
        return head;
    }

    public System.String[] GetFormats()
    {
        if (formats != null) {
            return formats;
        }

        lock (this)
        {
            if (formats != null) {
                return formats;
            }


            formats = new System.String[] {
                "yyyy-MM-dd", "yyyyMMdd", "MM/dd/yy", "MM/dd/yyyy",
                "MMM dd, yyyy", "MMM dd yyyy", "yyyy-MM-dd z", "yyyy/MM/dd",
                "yyyy/MM/dd z", "MM-dd-yy", "MM-dd-yyyy", "d-MMM-yy",
                "EEE, dd MMM yyyy", "EEE, dd MMM yy", "EEE, d MMM yyyy",
                "EEE, d MMM yy", "EEE dd MMM yyyy", "EEE, dd MMM yy",
                "EEE, dd MMM yyyy", "dd MMM yy", "dd MMM yyyy", "EEE MMM d",
                "dd.MM.yyyy"
            };
        }

        return formats;
    }

    public void AddFormat(System.String format)
    {
        lock (this)
        {
            if (head == null) {
                // Each added node becomes the new head, so recent successes are tried first;
                // repeats are not checked, so one pattern can appear many times.
                System.Threading.Interlocked.Exchange(ref this.head,
                    new FormatNode(format, null));
            }else {
                System.Threading.Interlocked.Exchange(ref this.head,
                    new FormatNode(format, head));
            }
        }
    }

    public sealed class FormatNode
    {
        public readonly FormatNode Next;
        public readonly System.String Format;

        public FormatNode(System.String format, FormatNode next)
        {
            this.Format = format;
            this.Next = next;
        }
    }
}

}
