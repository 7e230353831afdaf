using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GalroVik.FW.Classe;
using MyBuilder.BI.BI.Classe;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Execution.Classe;
using MyKernel.Engine.Moteur.Classe;
using MyTranslation.FW;

/// <summary>
/// The distinct values of a report's field, read as in a preview of the report.
/// </summary>
public static class ValeursChampReport
{
    /// <summary>
    /// The field's values, under the report's where filter when asked; an error is shown and gives no value.
    /// </summary>
    internal static List<string> Lire(ReportExecutableBase report, Champ champ, bool isFiltreReport, int maxAllowedMemory)
    {
        var retour = LireEnregistrements(report, champ, isFiltreReport, maxAllowedMemory);
        var resultats = retour.IsOperationReussie ? retour.Retour.ToList() : null;
        var erreur = resultats == null ? (MyException.FW.Interface.IRetourAvecErreur)retour : resultats.FirstOrDefault(r => !r.IsOperationReussie);
        if (erreur != null)
        {
            Prompt.ShowRetourAvecErreur(erreur, string.Empty);
            return new List<string>();
        }
        return resultats!.Select(r => Convert.ToString(r.Retour[0], CultureInfo.InvariantCulture)).Distinct().ToList();
    }

    /// <summary>
    /// The field's values in its model's data, one record per value, under the report's where filter when asked.
    /// </summary>
    public static RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> LireEnregistrements(ReportExecutableBase report, Champ champ, bool isFiltreReport, int maxAllowedMemory)
    {
        var source = report.Source;
        var gestionUtilisateurs = source.GetGestionUtilisateurs();
        var utilisateur = source.GetUtilisateurLogged();
        var filtre = new FiltreGroupe(Traduction.rs_Filtre, null);
        if (isFiltreReport)
        {
            report.RemplirFiltreWherePourExecution(filtre, true, gestionUtilisateurs, utilisateur);
        }
        var sourceProjet = (source as SourceReportProjetBuilder)?.SourceProjet;
        var configuration = sourceProjet?.PersistanceProjet != null ? sourceProjet.Configuration : null;
        return MyBuilder.Engine.Moteur.GenerateurRafraichirValeurChampBuilder.RafraichirValeursChamp(new RecuperateurValeurs(), report, champ, filtre, false,
            configuration, gestionUtilisateurs, utilisateur, maxAllowedMemory);
    }
}
