namespace MyBuilder.Engine.Moteur;

using System;
using System.Collections.Generic;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Moteur.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.Engine.Moteur;
using MyKernel.Engine.Moteur.Classe;

public static partial class GenerateurListeEnregistrementMultiReport
{
   /// <summary>
   /// Les enregistrements fusionnés des sous-reports : chacun lu comme un report (ses champs dans l'ordre de
   /// GetChampsReport, son filtre où), les lectures jointes à la suite sur les champs de leurs liaisons, puis chaque
   /// ligne ramenée aux champs demandés (un champ qu'aucun sous-report ne porte reste vide).
   /// </summary>
   public static RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> GenererListeEnregistrementMultiReport(
      ReportExecutableBase report, ModeleMultiReport modele, IReadOnlyList<IFormuleExecutionBI<Champ>> champs, bool isAutoriserTableur,
      RecuperateurValeurs recuperateur, Utilisateur utilisateur, GestionUtilisateurs gestionUtilisateurs, Func<bool> isDemandeAnnuler, int maxAllowedMemory, bool isZoneVideDonneAll, Audit audit, AuditParametres? parametresComplementairesAudit)
   {
      var lectures = new List<IEnumerable<Enregistrement>>();
      int[] indexChamps = Enumerable.Repeat(-1, champs.Count).ToArray();
      int decalage = 0;
      foreach (ReportExecutableBase sousReport in report.SousReportList)
      {
         FiltreGroupe filtre = utilisateur == null ? FiltreDelegates.GetFiltreWherePourExecution(sousReport) : FiltreDelegates.GetFiltreWherePourExecution(sousReport, gestionUtilisateurs, utilisateur);
         var lecture = RequeteHelper.EffectuerRequetes(sousReport, filtre, null, recuperateur, gestionUtilisateurs, utilisateur, null, isDemandeAnnuler, maxAllowedMemory, isZoneVideDonneAll, audit, parametresComplementairesAudit, isAutoriserTableur);
         if (!lecture.IsOperationReussie)
         {
            return lecture.ToRetour<IEnumerable<RetourAvecListErreur<Enregistrement>>>();
         }

         lectures.Add(lecture.Retour.SelectMany(groupe => groupe.EnregistrementsPourPresentation).ToList());
         List<ChampReport> champsReport = sousReport.GetChampsReport(true, true, true);
         for (int i = 0; i < champs.Count; i++)
         {
            int index = champsReport.FindIndex(champ => champ == champs[i].FormuleBI);
            if (index != -1 && indexChamps[i] == -1)
            {
               indexChamps[i] = decalage + index;
            }
         }

         decalage += champsReport.Count;
      }

      return RetourAvecErreurHelper.Create(GenerateurListeEnregistrementMultiRequete.Joindre(lectures, ToMultiReportExecutable(report))
         .Select(enregistrement => GetEnregistrement(enregistrement, indexChamps)).ToEnumerableRetourAvecListErreur());
   }
}
