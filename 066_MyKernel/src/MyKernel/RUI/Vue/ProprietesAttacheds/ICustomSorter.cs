/*
 * Non-generic IComparer that can also be given a nullable ListSortDirection.
 */
using System.Collections;
using System.ComponentModel;

namespace MyKernel.RUI.Vue.ProprietesAttacheds;

public interface ICustomSorter : IComparer
{
    void SetSortDirection(ListSortDirection? sortDirection);
}
