/*
 * Checks whether a field's formula can be used and returns the first failed check, or success if
 * all pass. The checks run in order: the formula must interpret, it must contain no Excel-only
 * formula, its used fields must be collected without error, none of them may be hidden, zone
 * formulas are refused when the owning file model reads local files with IsConsoFichiers set, and
 * no used field may be an aggregated computed field. The constructor passes the default
 * EnumTypeExecution to the base validator.
 */
using System.Collections.Generic;
using System.Linq;
using MyData.RUI.VueModele;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Execution;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.RUI.Commun.Regle;
using MyTranslation.FW;

   internal sealed partial class ChampFormuleValidator : FormuleValide<Champ>
   {
      public ChampFormuleValidator(ChampDestinationVM champ, ContainerGenerateurIdentifiantChamp generateurIdentifiant, IReadOnlyTableCorrespondanceOwner tableCorrespondanceOwner, bool option)
         : base(champ, generateurIdentifiant, tableCorrespondanceOwner, option, default(EnumTypeExecution))
      {
      }

      /// <summary>
      /// Vérifie que la formule du champ est utilisable
      /// </summary>
      protected override IRetourAvecErreur VerifierFormuleChamp(Champ champ)
      {
         // Whether a previous-record reference is allowed depends on the inherited execution type,
         // and field names resolve through the inherited field provider.
         IRetourAvecErreur<FormuleBase> interpretation = Interpreteur.Interpreter(champ.TexteFormule, TypeExecutionHelper.IsAutorisePreviousRecord(_TypeExecution), _FournisseurChamp, null, null, null, null, null);
         // A failed interpretation is returned as is, keeping the interpreter's own error.
         if (!interpretation.IsOperationReussie)
            return interpretation;

         if (interpretation.Retour.EnumererFormuleUniquementExcel().Any())
            return new RetourAvecErreur(false, string.Format(Traduction.rs_Champ0IncompatibleExcelFormuleExcelX, champ.Nom), null, false, null);

         List<Champ> champsUtilises = new List<Champ>();
         // Fills champsUtilises with the fields the formula refers to, which both visibility and
         // aggregation checks below depend on.
         RetourAvecErreur retourChamps = champ.RemplirChampUtilise(champsUtilises, champ.Owner, true);
         if (!retourChamps.IsOperationReussie)
            return retourChamps;

         if (champsUtilises.Any(c => !c.IsVisible))
            return new RetourAvecErreur(false, string.Format(Traduction.rs_Champ0UtiliseChampSourceMasqued, champ.Nom), null, false, null);

         // The zone-formula check runs only for fields owned by a ModeleFichier whose file access
         // is an AccesLocal; other owners skip it.
         ModeleFichier modeleFichier = champ.Owner as ModeleFichier;
         if (modeleFichier != null)
         {
            AccesLocal accesLocal = modeleFichier.Configuration.AccesFichier as AccesLocal;
            if (accesLocal != null && accesLocal.IsConsoFichiers && interpretation.Retour.EnumererFormulesZone().Any())
               return new RetourAvecErreur(false, string.Format(Traduction.rs_FormuleZoneIncompatibleConsoFichier, champ.Nom), null, false, null);
         }

         // IsChampAgregeCalcule is passed as a predicate, so one aggregated computed source field
         // is enough to refuse the formula.
         if (champsUtilises.Any(IsChampAgregeCalcule))
            return new RetourAvecErreur(false, string.Format(Traduction.rs_LeChampXPeutPasUtiliserChampAgregeCalculeTelbeZa, champ.Nom), null, false, null);

         return RetourAvecErreur.OperationReussie;
      }
   }
