/*
 * Wraps a list of user groups as checkable export items. The constructor only sets up a lazy
 * mapping from the bound groups to item view models, and ChargerListe must then be called to build
 * and publish them. The checked items then drive the selection count and the set of dependent
 * project items.
 */
using System.Collections.Generic;
using System.Linq;
using GalroVik.RUI.VueModele;
using MyKernel.BI.Securite.Classe;
using MyTranslation.FW;

namespace MyAdministrator.RUI.VueModele
{
    public sealed class ExportExtensionUtilisateurGroupeVM : ExportExtensionBaseVM<ExportableUtilisateurGroupeVM, UtilisateurGroupe>
    {
        public ExportExtensionUtilisateurGroupeVM(List<UtilisateurGroupe> groupes, ExportExtensionDC exportDC) : base(groupes, exportDC, null, null)
        {
            Liste = new MappedCollection<ExportableUtilisateurGroupeVM, UtilisateurGroupe>(_ListeBindedItems, e => new ExportableUtilisateurGroupeVM(e, this));
        }

        public void ChargerListe()
        {
            Liste.PeuplerCollection();
            ListeItemVM.AddRange(Liste);
            OnPropertyChanged(_IsSelectionnerToutEnabledName);
        }

        public override string Titre1 => Traduction.rs_Administration + " /";

        public override string Titre2 => Traduction.rs_Groupes;

        /// <summary>
        /// Counts only items checked true; a null state is not counted.
        /// </summary>
        public override int NombreSelected => Liste.Count(e => e.IsChecked == true);

        public IEnumerable<ExportableItemProjetVM> GetModelesUtilised()
        {
            return Liste.Where(e => e.IsChecked == true).SelectMany(e => e.Interaction.ItemsDependents).OfType<ExportableItemProjetVM>().Distinct();
        }
    }
}
