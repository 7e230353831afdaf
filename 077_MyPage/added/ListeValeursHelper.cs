using System.Collections.Generic;
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.VueModele;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Execution.Classe;
using MyKernel.Engine.Moteur.Classe;
using MyTranslation.FW;

namespace MyPage.RUI.VueModele
{
    /// <summary>
    /// Les valeurs d'un champ d'un report de tableau de bord dans les données de son modèle, un enregistrement par valeur.
    /// </summary>
    internal static class ListeValeursHelper
    {
        /// <summary>
        /// Sous le filtre where du report quand isFiltreReport.
        /// </summary>
        internal static RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> GetListeValeurs(ReportVM reportVM, Champ champ, bool isFiltreReport)
        {
            var report = reportVM.ObjetBinded;
            var source = report.Source;
            var gestionUtilisateurs = source.GetGestionUtilisateurs();
            var utilisateur = source.GetUtilisateurLogged();
            var filtre = new FiltreGroupe(Traduction.rs_Filtre, null);
            if (isFiltreReport)
            {
                report.RemplirFiltreWherePourExecution(filtre, true, gestionUtilisateurs, utilisateur);
            }
            var sourceProjet = (source as SourceReportProjetBuilder)?.SourceProjet;
            return MyBuilder.Engine.Moteur.GenerateurRafraichirValeurChampBuilder.RafraichirValeursChamp(new RecuperateurValeurs(), report, champ, filtre, false,
                sourceProjet?.PersistanceProjet != null ? sourceProjet.Configuration : null, gestionUtilisateurs, utilisateur, reportVM.BuilderDC.Preference.MaxAllowedMemory);
        }
    }
}
