using System.Collections.Generic;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Execution;
using MyKernel.BI.Execution.Formule;

namespace MyMessenger.Engine.Processus
{
    /// <summary>
    /// The attribute formulas that a report uses (ScanneurClasseur's export scan reads them): those of its active WHERE and
    /// HAVING filters, its fields, its title and its sub-reports.
    /// </summary>
    internal static class AttributHelper
    {
        internal static IEnumerable<FormuleAttribut> GetFormuleAttributsUtilised(ReportExecutableBase report)
        {
            var generateur = new ContainerGenerateurIdentifiantChamp(report, report.Modele);
            var formules = new List<IRetourAvecErreur<FormuleBase>>();
            var filtresWhere = new FiltreGroupe();
            report.RemplirFiltreWherePourExecution(filtresWhere, true, null, null);
            foreach (Filtre filtre in ActivableHelper.GetActifs(filtresWhere.Enumerer().OfType<Filtre>()))
                formules.Add(Interpreteur.Interpreter(filtre.TexteFormuleTelbeZa, false, generateur, report, null, null, null, null));
            var filtresHaving = new FiltreGroupe();
            report.RemplirFiltreHavingPourExecution(filtresHaving, true);
            foreach (Filtre filtre in ActivableHelper.GetActifs(filtresHaving.Enumerer().OfType<Filtre>()))
                formules.Add(Interpreteur.Interpreter(filtre.TexteFormuleTelbeZa, false, generateur, report, null, null, null, filtre.Agregation));
            foreach (ChampReport champ in report.GetChampsReport(true, true, true))
                formules.Add(Interpreteur.Interpreter(champ.TexteFormule, false, generateur, report, null, null, null, null));
            if (report.HasTitre())
                formules.Add(Interpreteur.Interpreter(report.ProprieteGenerale.TitreReport, false, generateur, report, null, null, null, null));
            var attributs = formules.Where(f => f.IsOperationReussie).SelectMany(f => f.Retour.EnumererFormulesAttribut()).ToList();
            if (report.IsMultiReport)
                foreach (ReportExecutableBase sousReport in report.SousReportList)
                    attributs.AddRange(GetFormuleAttributsUtilised(sousReport));
            return attributs;
        }
    }
}
