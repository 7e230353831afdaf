/*
 * Backs the schedules tab of an extension export as a flat list. Liste maps each Programmation to
 * an ExportableProgrammationVM, and PopulateProgrammations fills Liste and copies it into
 * ListeItemVM.
 */
using MyAdministrator.RUI.RPC;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyTranslation.FW;
using System.Collections.Generic;
using System.Linq;

namespace MyAdministrator.RUI.VueModele
{
    public sealed class ExportExtensionProgrammationsVM : ExportExtensionBaseVM<ExportableProgrammationVM, Programmation>
    {
        /// <summary>
        /// The base receives null for both the user manager and the project source.
        /// </summary>
        internal ExportExtensionProgrammationsVM(List<Programmation> listeItem, ExportExtensionDC exportExtensionDC)
            : base(listeItem, exportExtensionDC, null, null)
        {
            Liste = new MappedCollection<ExportableProgrammationVM, Programmation>(_ListeBindedItems, exportable => new ExportableProgrammationVM(exportable, this));
        }

        internal void PopulateProgrammations()
        {
            // Must precede AddRange, which copies whatever Liste holds at that point. The
            // notification then refreshes the select-all state.
            Liste.PeuplerCollection();

            ListeItemVM.AddRange(Liste);
            OnPropertyChanged(_IsSelectionnerToutEnabledName);
        }

        public override string Titre1 => Traduction.rs_Administration + "\u00A0";

        public override string Titre2 => Traduction.rs_Programmations;

        /// <summary>
        /// Counted over Liste each time the property is read.
        /// </summary>
        public override int NombreSelected => Liste.Count(i => i.IsSelected);
    }
}
