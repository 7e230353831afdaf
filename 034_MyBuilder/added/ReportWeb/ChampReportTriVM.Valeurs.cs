using System.Collections.Generic;
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.Moteur;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Execution.Classe;
using MyKernel.Engine.Moteur.Classe;
using MyTranslation.FW;

internal sealed partial class ChampReportTriVM
{
    /// <summary>
    /// The sorted field's values in the report's data, one record a value, under the report's
    /// where filter when the dialog asks for it.
    /// </summary>
    private RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> LireValeursIndexees()
    {
        var report = _Parent!.ObjetBinded;
        var source = report.Source;
        var gestionUtilisateurs = source.GetGestionUtilisateurs();
        var utilisateur = source.GetUtilisateurLogged();
        var filtre = new FiltreGroupe(Traduction.rs_Filtre, null);
        if (IsPrendreEnCompteFiltrePourActualiser)
        {
            report.RemplirFiltreWherePourExecution(filtre, true, gestionUtilisateurs, utilisateur);
        }
        var sourceProjet = (source as SourceReportProjetBuilder)?.SourceProjet;
        return GenerateurRafraichirValeurChampBuilder.RafraichirValeursChamp(new RecuperateurValeurs(), report, _Element.ObjetBinded, filtre, false,
            sourceProjet?.PersistanceProjet != null ? sourceProjet.Configuration : null, gestionUtilisateurs, utilisateur, _Parent.GetPreferenceBuilder().MaxAllowedMemory);
    }
}
