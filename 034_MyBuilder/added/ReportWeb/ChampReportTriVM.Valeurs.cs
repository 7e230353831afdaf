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
    /// The sorted field's values in the report's data, one record a value, with no filter so that
    /// the order covers every value.
    /// </summary>
    private RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> LireValeursIndexees()
    {
        var report = _Parent!.ObjetBinded;
        var source = report.Source;
        var sourceProjet = (source as SourceReportProjetBuilder)?.SourceProjet;
        return GenerateurRafraichirValeurChampBuilder.RafraichirValeursChamp(new RecuperateurValeurs(), report, _Element.ObjetBinded, new FiltreGroupe(Traduction.rs_Filtre, null), false,
            sourceProjet?.PersistanceProjet != null ? sourceProjet.Configuration : null, source.GetGestionUtilisateurs(), source.GetUtilisateurLogged(), _Parent.GetPreferenceBuilder().MaxAllowedMemory);
    }
}
