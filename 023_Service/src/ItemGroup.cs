/*
 * Holds a label, a counter, start and end values, and a list of journal entries.
 */
using System.Collections.Generic;

internal sealed partial class ItemGroup
{
    private int counter;
    private string label;
    private readonly int start;
    private readonly int end;
    private readonly List<JournalEntry> entries;

    internal ItemGroup()
    {
        entries = new List<JournalEntry>();
    }
}
