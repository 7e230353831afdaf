using System;
using System.Collections.Generic;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.VueModele.MyEnum;
using MyKernel.BI.BI.Classe;

namespace MyBuilder.RUI.VueModele
{
    public sealed partial class SourceProjetBuilderVM
    {
        /// <summary>
        /// The project's folders and models follow the server: a folder it no longer publishes is dropped, and so is a
        /// model that its folder no longer lists.
        /// </summary>
        private void AppliquerNettoyageModelesDepublies(ManagerConfigurationBuilderVM managerConfigurationBuilderVM, List<DossierPublied> dossiersActuels)
        {
            foreach (DossierPubliedVM dossierVM in Dossiers.ToList())
            {
                DossierPublied dossierActuel = dossiersActuels.FirstOrDefault(d => string.Equals(d.Nom, dossierVM.Nom, StringComparison.OrdinalIgnoreCase));
                if (dossierActuel == null)
                {
                    Dossiers.Remove(dossierVM);
                    continue;
                }
                foreach (ModelePubliedVM modeleVM in dossierVM.ModelesAutorised.Where(m => !dossierActuel.Modeles.Any(a => string.Equals(a.Identifiant, m.ObjetBinded.Identifiant, StringComparison.OrdinalIgnoreCase))).ToList())
                {
                    dossierVM.ModelesAutorised.Remove(modeleVM);
                }
            }
        }

        /// <summary>
        /// The builder goes back to its home view.
        /// </summary>
        private static void AfficherVueAccueil(ManagerConfigurationBuilderVM managerConfigurationBuilderVM)
        {
            managerConfigurationBuilderVM.BuilderBaseDC.ReportVM.EtatVisualisationBuilder = EnumEtatVisualisationBuilder.VueAccueil;
        }

        /// <summary>
        /// The multi-report or sub-report on screen gives way to a new empty report.
        /// </summary>
        private static void ReinitialiserMultiReport(ManagerConfigurationBuilderVM managerConfigurationBuilderVM)
        {
            BuilderBaseDC builder = managerConfigurationBuilderVM.BuilderBaseDC;
            ReportExecutableBase report = FabriqueReportAndCo.Fabriquer<ReportExecutableBase>(builder.ManagerReport, builder.ReportVM.ObjetBinded.IdentifiantLangueProjetEnCours);
            builder.Preference.AppliquerPreference(report);
            builder.AfficherReport(report);
            builder.ReportVM.EtatVisualisationBuilder = EnumEtatVisualisationBuilder.VueAccueil;
        }
    }
}
