/*
 * Produces the records of a multi-report. The public method prepares the non-SQL engine from the
 * destination fields and the WHERE and HAVING filters. An overload of the same name then gathers
 * raw records for the fields the preparation uses, and CalculerFiltrerAgreger computes, filters
 * and aggregates them into the final list. Cancellation is checked once after preparation, and a
 * failed gathering step is returned as an error without the final step. ToMultiReportExecutable
 * maps each sub-report's link fields to their positions, and GetEnregistrement projects a record
 * onto a destination column order.
 */
namespace MyBuilder.Engine.Moteur;

using System;
using System.Collections.Generic;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.MyEnum;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Moteur;
using MyKernel.BI.Moteur.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.Engine.Moteur;
using MyKernel.Engine.Moteur.Classe;

public static partial class GenerateurListeEnregistrementMultiReport
{
   public static RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> GenererListeEnregistrementMultiReport(
      ReportExecutableBase report, ModeleMultiReport modele, IReadOnlyList<IFormuleExecutionBI<Champ>> champsDestination, IFiltreGroupeExecution filtreWhere, IFiltreGroupeExecution filtreHaving, bool isDistinct, bool isAutoriserTableur,
      RecuperateurValeurs recuperateur, Utilisateur utilisateur, GestionUtilisateurs gestionUtilisateurs, Func<bool> isDemandeAnnuler, int maxAllowedMemory, bool isZoneVideDonneAll, Audit audit, AuditParametres? parametresComplementairesAudit)
   {
      // For pivot-table reports, every destination field has its aggregation set to Aucune before
      // preparation. This changes the caller's field objects in place.
      if (report.TypeReport == EnumTypeReport.TableauCroiseTcd)
      {
         foreach (IFormuleExecutionBI<Champ> item in champsDestination)
         {
            item.SetAgregation(EnumAgregation.Aucune);
         }
      }

      // The HAVING filter fields are extracted once and passed both to the preparation and to the
      // final aggregation step.
      List<IFormuleExecutionBI<Champ>> lstFiltreHaving = FabriqueFormuleExecution.GetChampsFiltre(filtreHaving).ToList();
      IReadOnlyPreparationMoteurNonSQL preparation = MoteurGenerationEnregistementNonSQL.CreerPreparationMoteurSQL(champsDestination, filtreWhere, lstFiltreHaving);
      // Cancellation is tested only here, after preparation; a cancelled request returns an
      // annulled result with no records.
      if (isDemandeAnnuler())
      {
         return RetourAvecErreurHelper.CreateAnnuled<IEnumerable<RetourAvecListErreur<Enregistrement>>>();
      }

      RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> retourAvecErreur = GenererListeEnregistrementMultiReport(report, modele, preparation.ChampUtilises, isAutoriserTableur, recuperateur,
         utilisateur, gestionUtilisateurs, isDemandeAnnuler, maxAllowedMemory, isZoneVideDonneAll, audit, parametresComplementairesAudit);
      // On failure, the error is rewrapped in a new result of the same type and the compute,
      // filter and aggregate step is skipped.
      if (!retourAvecErreur.IsOperationReussie)
      {
         return new(retourAvecErreur);
      }

      return MoteurGenerationEnregistementNonSQL.CalculerFiltrerAgreger(retourAvecErreur.Retour, preparation, champsDestination, filtreWhere, filtreHaving, lstFiltreHaving, isDistinct, true, false, isDemandeAnnuler);
   }

   /// <summary>
   /// Builds one RequeteFusion per sub-report, sized by the sub-report's full field count and by
   /// the number of links. A tag is added for each link detail that names a field and belongs to
   /// that sub-report, carrying the link's index i and the field's position.
   /// </summary>
   private static IReadOnlyList<RequeteFusion> ToMultiReportExecutable(ReportExecutableBase report)
   {
      List<RequeteFusion> retour = [];

      List<Liaison> liaison = report.ProprieteMultiReport.Liaisons;
      foreach (ReportExecutableBase item in report.SousReportList)
      {
         List<ChampReport> allChampsReport = item.GetChampsReport(true, true, true);
         RequeteFusion mEnXmlReportExecutable = new(allChampsReport.Count, liaison.Count);
         for (int i = 0; i < liaison.Count; i++)
         {
            foreach (LiaisonDetail liaisonDetail in liaison[i].LiaisonDetails)
            {
               if (liaisonDetail.Champ != null && liaisonDetail.Report == item)
               {
                  // The identifier list is rebuilt for each detail. An index of -1 means the field
                  // is not among this sub-report's fields, and that detail adds no tag.
                  int index = allChampsReport.Select(a => a.Identifiant).ToList().MyIndexOf(liaisonDetail.Champ.Identifiant);
                  if (index != -1)
                  {
                     mEnXmlReportExecutable.AddTag(new TagChamp(i, liaisonDetail.Champ.TypeAvecAgregation, index, liaisonDetail.Champ));
                  }
               }
            }
         }

         retour.Add(mEnXmlReportExecutable);
      }

      return retour;
   }

   /// <summary>
   /// Projects source onto the destination order: position i takes the value at index
   /// indexChampsDestination[i]. Example: with the map 2, -1, 0, the result holds source[2], null
   /// and source[0], and the middle position gets false and 0 for its duplication data.
   /// </summary>
   private static Enregistrement GetEnregistrement(Enregistrement source, IReadOnlyList<int> indexChampsDestination)
   {
      object[] retour = new object[indexChampsDestination.Count];
      bool[] dupliqueds = new bool[indexChampsDestination.Count];
      int[] dupliquedDetailsAgregation = new int[indexChampsDestination.Count];

      List<Enregistrement>? detailsAgregation = null;
      // Aggregation details are projected recursively with the same map; when the source has none,
      // the copy gets null rather than an empty list.
      if (source.GetDetailsAgregationPourCopy() != null)
      {
         detailsAgregation = [];
         foreach (Enregistrement item in source.GetDetailsAgregationPourCopy()!)
         {
            detailsAgregation.Add(GetEnregistrement(item, indexChampsDestination));
         }
      }

      for (int i = 0; i < indexChampsDestination.Count; i++)
      {
         if (indexChampsDestination[i] != -1)
         {
            retour[i] = source[indexChampsDestination[i]];
            (dupliqueds[i], dupliquedDetailsAgregation[i]) = source.GetIsDupliqued(indexChampsDestination[i]);
         }
      }

      return new(retour, dupliqueds, dupliquedDetailsAgregation, detailsAgregation);
   }
}
