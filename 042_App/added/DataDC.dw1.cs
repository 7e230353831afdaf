using MyData.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;

namespace MyData.RUI.VueModele
{
    public sealed partial class DataDC
    {
        private sealed partial class DelegateCache
        {
            /// <summary>The project's items that hold unsaved changes.</summary>
            internal bool hkf(ItemProjetBase item) => item.IsModified;

            /// <summary>A released project gives up each item's lock.</summary>
            internal void hkf(IItemProjetVM item) => item.DeverrouillerItem();
        }
    }
}
