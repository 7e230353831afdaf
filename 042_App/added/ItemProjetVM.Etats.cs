using System.Linq;
using GalroVik.RUI.VueModele.Interface;

using MyData.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;

namespace MyData.RUI.VueModele;

/// <summary>
/// States of the project tree's items that a save or a move reads: an item that another user edits (locked) can
/// neither be moved nor carry a folder's move; the item being worked on stays open after a save.
/// </summary>
internal static class ItemProjetEtats
{
    extension(IItemProjetVM item)
    {
        /// <summary>The item takes part in moves while it is enabled.</summary>
        public bool? IsAutoSyncActif => item.IsEnabled;

        /// <summary>The item the user is working on: it stays open after a save.</summary>
        public bool IsFavoris => item.IsSelected;

        /// <summary>The item's changes are saved: it counts as unmodified.</summary>
        public void AccepterModifications() => item.IsModified = false;

        /// <summary>The item is folded in the tree.</summary>
        public void Fermer()
        {
            if (item is IOuvrable ouvrable)
                ouvrable.IsOuvert = false;
        }
    }

    extension(ItemProjetBase item)
    {
        /// <summary>A model in the folder's tree is locked by another user.</summary>
        public bool HasProcessusUnpined() => item is Dossier dossier && dossier.EnumererArbreItemProjet().OfType<Modele>().Any(m => m.IsVerrouilled);

        /// <summary>The folder, or a folder or connection in its tree, is locked by another user.</summary>
        public bool HasOneRepertoireUnpined() => item.IsVerrouilled || item is Dossier dossier && dossier.EnumererArbreItemProjet().OfType<Dossier>().Any(d => d.IsVerrouilled);

        /// <summary>The item itself is locked by another user.</summary>
        public bool HasIsDefilable() => item.IsVerrouilled;
    }
}
