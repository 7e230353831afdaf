/*
 * Refreshes the list of values of one report field, optionally with a per-value row count. It
 * first opens a spreadsheet session so that the report's formulas can be generated, then runs the
 * query. For an ordinary model the query goes to the kernel generator. For a multi-report model it
 * goes to one of two private overloads: the formula-based one queries the multi-report model, and
 * the one for linked fields queries every report behind the field and merges their rows. Every
 * path returns either an error or one result per row, each carrying its own error list.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.Moteur.Helper;
using MyBuilder.Engine.MyEnum;
using MyException.FW.Classe;
using MyKernel.Engine.Moteur;
using MyKernel.Engine.Moteur.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Securite.Classe;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace MyBuilder.Engine.Moteur
{
    public static class GenerateurRafraichirValeurChampBuilder
    {
        public static RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> RafraichirValeursChamp(RecuperateurValeurs recuperateur, ReportExecutableBase report, Champ champ, FiltreGroupe filtrewhere, bool isAjouterCount, ConfigurationServeur configuration, GestionUtilisateurs gestionUtilisateurs, Utilisateur utilisateur, int maxAllowedMemory)
        {
            #region ReadOnlyDataBase
            // Stays null unless the model is a MySystem model that has a report connection; in
            // that case the first database of that connection is used, and the kernel call
            // receives it.
            IReadOnlyBaseDeDonnee readOnlyBaseDeDonnees = null;
            if (report.Modele.IsModeleMySystem)
            {
                var connexion = ((Modele)report.Modele).GetConnexionBaseDeDonneeModele(EnumTypeExecution.Report);
                if (connexion != null)
                    readOnlyBaseDeDonnees = connexion.BaseDeDonnees.ElementAt(0);
            }
            #endregion
            // The spreadsheet session is needed only to generate formulas. The using block
            // disposes of it before any query runs, and a failed connection ends the refresh with
            // its message and detail and a null result.
            var t = MyTableur.FW.FW.Classe.FabriqueTableur.SeConnecter(MyTableur.FW.FW.Classe.TableurApplication.Tableur, MyTableur.FW.FW.MyEnum.EnumFiger.NeRienFaire, true, true);
            using (t)
            {
                if (!t.IsOperationReussie)
                    return RetourAvecErreurHelper.CreateAvecErreur(null as IEnumerable<RetourAvecListErreur<Enregistrement>>, t.MessageErreur, t.DetailErreur);
                // Field formulas of the models are generated first, then every report formula,
                // while the value retriever is filled under the given filter, so the retriever is
                // ready for the multi-report path.
                GenerateurFormuleReportHelper.GenererToutesLesFormulesChampsModeles(recuperateur, true, new[] { report });
                GenerateurFormuleReportHelper.GenererToutesLesFormules_AvecRemplirRecuperateur(report, recuperateur, gestionUtilisateurs, utilisateur, filtrewhere, null, true, t.Retour, t.Retour.GetCelluleActiveAvanced(), false);
            }

            // The caller's filter is passed on only for MySystem sources; every other source is
            // queried with no extra filter.
            var filtreGroupe = report.Source.IsMySystem ? filtrewhere : null;
            if (report.Modele is ModeleMultiReport modeleMulti)
            {
                var rep = modeleMulti.GetReport();
                // In a detail report, a field that has a source field is refreshed through that
                // source field.
                var ch = champ.ChampSource != null && report.IsReportDetail ? champ.ChampSource : champ;
                return RafraichirValeurChampMultiReport(rep, ch, filtreGroupe, isAjouterCount, recuperateur, maxAllowedMemory);
            }
            report.GenererGestionnaireFichier();
            // The count flag goes to the kernel twice, once negated and once as given, and the
            // third flag is false here, while the linked-field path passes true.
            return GenerateurRafraichirValeurChampKernel.RafraichirValeurChamp((Modele)report.Modele, readOnlyBaseDeDonnees, champ, filtreGroupe, !isAjouterCount, isAjouterCount, false, report.Gestionnaire, configuration, EnumTypeExecution.Report);
        }

        static RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> RafraichirValeurChampMultiReport(ReportExecutableBase report, Champ champ, IFiltreGroupeExecution filtreGroupe, bool isAjouterCount, RecuperateurValeurs recuperateurValeurs, int maxAllowedMemory)
        {
            // A linked field has no formula to run on the multi-report model, so each underlying
            // report is queried instead.
            if (champ.IsChampLiaison)
                return RafraichirValeurChampMultiReport(report, champ, isAjouterCount);
            var champExecution = new List<IFormuleExecutionBI<Champ>>() { new ChampFormuleExecutionBI<Champ>(champ, champ.FormuleTelbeZa, champ.Agregation, champ.Calcul) };
            if (isAjouterCount)
            {
                // Synthetic count column: the constant formula "1" summed over each value group
                // gives its number of rows, so a value found on 3 rows gets PodiumCountResult 3.
                var champ2 = FabriqueChampReport.Fabriquer<ChampReport>(report);
                champ2.NomSQL = "PodiumCountResult";
                champ2.Nom = "PodiumCountResult";
                champ2.Type = EnumChamp.Entier;
                champ2.ChampSource = null;
                champ2.TexteFormule = new TexteFormule("1");
                champ2.Agregation = EnumAgregation.Somme;
                champ2.Calcul = EnumCalcul.NonCalcule;
                var tableCorrespondances = report.Modele.GetProjet();
                var result = ExecutionHelper.GenererFormulesChampsCalculed(champ2, false, false, false, tableCorrespondances, report.Modele.IsTraductionSQLPossible(EnumTypeExecution.Report), EnumTypeExecution.Report);
                // If the count formula cannot be generated, a generic incident message is returned
                // with the generator's message as detail.
                if (!result.IsOperationReussie)
                    return RetourAvecErreurHelper.CreateAvecErreur(null as IEnumerable<RetourAvecListErreur<Enregistrement>>, MyTranslation.FW.Traduction.rs_IncidentSurvenu, result.MessageErreur);
                champExecution.Add(new ChampFormuleExecutionBI<Champ>(champ2, champ2.FormuleTelbeZa, champ2.Agregation, champ2.Calcul));
            }

            return GenerateurListeEnregistrementMultiReport.GenererListeEnregistrementMultiReport(report, (ModeleMultiReport)report.Modele, champExecution, filtreGroupe, null, !isAjouterCount, false, recuperateurValeurs, null, null, () => false, maxAllowedMemory, false, null, null);
        }
        static RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> RafraichirValeurChampMultiReport(ReportExecutableBase report, Champ champ, bool isAjouterCount)
        {
            var champMultiReports = new List<Champ>();
            // Collects into champMultiReports the fields the linked field uses; each of them is
            // owned by the report that will be queried for it.
            var result = champ.RemplirChampUtilise(champMultiReports, report, true);
            if (!result.IsOperationReussie)
                return RetourAvecErreurHelper.ToRetour<IEnumerable<RetourAvecListErreur<Enregistrement>>>(result);
            List<RetourAvecListErreur<Enregistrement>> retour = null;
            foreach (var item in champMultiReports)
            {
                var report2 = (ReportExecutableBase)item.Owner;
                IReadOnlyBaseDeDonnee readOnlyBaseDeDonnees = null;
                if (report2.Modele.IsModeleMySystem)
                {
                    var connexion = ((Modele)report2.Modele).GetConnexionBaseDeDonneeModele(EnumTypeExecution.Report);
                    if (connexion != null)
                        readOnlyBaseDeDonnees = connexion.BaseDeDonnees.First();
                }
                // Aggregation is switched off for the query, so raw values come back, and it is
                // restored right after the call, before the result is checked.
                var agregation = item.Agregation;
                item.Agregation = EnumAgregation.Aucune;
                report2.GenererGestionnaireFichier();
                var result2 = GenerateurRafraichirValeurChampKernel.RafraichirValeurChamp((Modele)report2.Modele, readOnlyBaseDeDonnees, item, report2.FiltreWhere, !isAjouterCount, isAjouterCount, true, report2.Gestionnaire, (report2.Source as SourceReportProjetBase)?.GetConfigurationServeur(), EnumTypeExecution.Report);
                item.Agregation = agregation;
                // The first failing report stops the loop, and rows merged from earlier reports
                // are dropped.
                if (!result2.IsOperationReussie)
                    return result2;
                // The first report's rows become the base list, and later reports are merged into
                // it.
                if (retour == null)
                    retour = result2.Retour.ToList();
                else
                {
                    foreach (var item2 in result2.Retour)
                    {
                        // Example with counts: base rows (A,3),(B,1) merged with (A,2),(C,4) give
                        // (A,5),(B,1),(C,4). Without counts, A is kept once and C is added. Failed
                        // rows are appended unmatched.
                        if (item2.IsOperationReussie)
                        {
                            // Rows are matched on index 0, the cell that holds the value.
                            var find = retour.FirstOrDefault(x => x.IsOperationReussie && x.Retour[0].Equals(item2.Retour[0]));
                            if (find == null)
                                retour.Add(item2);
                            else if (isAjouterCount)
                                find.Retour[1] = Convert.ToInt32(find.Retour[1]) + Convert.ToInt32(item2.Retour[1]);
                        }
                        else
                            retour.Add(item2);
                    }
                }
            }
            // With no used fields the loop never runs, and a successful result wrapping a null
            // list is returned.
            return RetourAvecErreurHelper.Create(retour as IEnumerable<RetourAvecListErreur<Enregistrement>>);
        }
    }
}
