/*
 * Holds a name and a list of item groups; its constructor creates the list empty.
 */
using System.Collections.Generic;

internal sealed partial class DashboardUsageItem
{
    private readonly string name;
    private readonly List<ItemGroup> groups;

    internal DashboardUsageItem()
    {
        groups = new List<ItemGroup>();
    }
}
