using MyData.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;

namespace MyData.RUI.VueModele
{
    public sealed partial class DataDC
    {
        /// <summary>Tells the user, in the scrolling banner, what another session did to the project.</summary>
        internal void NotifierSessionAutreUtilisateur(string message) => ManagerConfigurationDataVM.BandeauOscillant.AjouterElement(message, 3);

        private sealed partial class DelegateCache
        {
            /// <summary>The project's items that hold unsaved changes.</summary>
            internal bool IsItemModifie(ItemProjetBase item) => item.IsModified;

            /// <summary>A released project gives up each item's lock.</summary>
            internal void DeverrouillerItem(IItemProjetVM item) => item.DeverrouillerItem();
        }
    }
}
