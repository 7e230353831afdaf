/*
 * Holds a counter, a name and a list of journal entries as private fields.
 */
using System.Collections.Generic;

internal sealed class DashboardLinkedItem
{
    private int counter;
    private readonly string name;
    private readonly List<JournalEntry> entries;

    public DashboardLinkedItem()
    {
    }
}
