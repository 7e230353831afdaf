/*
 * Opens or closes every node of a tree view, working on either TreeViewItem containers or group
 * view models. When opening with isLimiterPremierNiveau set, only top-level nodes are opened and
 * the walk stops there. Closing always descends through the whole tree.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;
using MyCore.FW.Helper;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Interface;
using GalroVik.RUI.VueModele.Interface;

namespace GalroVik.RUI.Helper;

public static class TreeViewOpenerHelper
{
    public static void ManipulerMultiSelTreeView(
        ItemsControl treeView,
        bool isOuvrir,
        bool isLimiterPremierNiveau)
    {
        // IMyCompositeVM items are skipped. Any other unknown item is logged and handled through
        // its container, which ContainerFromItem returns only once it has been generated.
        foreach (object item in EnumerableHelper.EnumererDesc<object>(treeView.Items, isOuvrir))
        {
            if (item is TreeViewItem e1)
                TreeViewOpenerHelper.ManipulerMultiSelTreeView(e1, isOuvrir, isLimiterPremierNiveau);
            else if (item is IMyGroupeVM e2)
                TreeViewOpenerHelper.ManipulerMultiSelTreeView(e2, isOuvrir, isLimiterPremierNiveau);
            else if (!(item is IMyCompositeVM))
            {
                ConsoleHelper.WriteLine(item.GetType() + " not managed");
                if (treeView.ItemContainerGenerator.ContainerFromItem(item) is TreeViewItem e3)
                    TreeViewOpenerHelper.ManipulerMultiSelTreeView(e3, isOuvrir, isLimiterPremierNiveau);
            }
        }
    }

    private static void ManipulerMultiSelTreeView(TreeViewItem e, bool isOuvrir, bool isLimiterPremierNiveau)
    {
        e.IsExpanded = isOuvrir;
        if (isOuvrir & isLimiterPremierNiveau || !e.HasItems)
            return;
        // This loop is reached only when closing or when the limit is off, so the flag passed to
        // the recursive calls no longer changes the outcome.
        foreach (object item in EnumerableHelper.EnumererDesc<object>(e.Items, isOuvrir))
        {
            if (item is TreeViewItem e1)
                TreeViewOpenerHelper.ManipulerMultiSelTreeView(e1, isOuvrir, false);
            else
            {
                // Updates layout so containers for child data items get generated; without this,
                // ContainerFromItem can return null and that child would be skipped.
                e.UpdateLayout();
                if (e.ItemContainerGenerator.ContainerFromItem(item) is TreeViewItem e2)
                    TreeViewOpenerHelper.ManipulerMultiSelTreeView(e2, isOuvrir, isLimiterPremierNiveau);
            }
        }
    }

    private static void ManipulerMultiSelTreeView(
        IMyGroupeVM e,
        bool isOuvrir,
        bool isLimiterPremierNiveau)
    {
        ((IOuvrable)e).IsOuvert = isOuvrir;
        if (isOuvrir & isLimiterPremierNiveau)
            return;
        // Each entry of the group's Liste is treated as an IMyGroupeVM and given the same open or
        // closed state.
        foreach (IMyGroupeVM e1 in EnumerableHelper.EnumererDesc<IMyGroupeVM>((ICollection)((IMyGroupe)e).Liste, isOuvrir))
            TreeViewOpenerHelper.ManipulerMultiSelTreeView(e1, isOuvrir, false);
    }
}
