using System.Linq;
using MyData.BI.Classe;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

namespace MyAdministrator.RUI.VueModele.Regles
{
   public sealed class RegleConflitImport : RegleBase
   {
      #region Constructeurs

      public RegleConflitImport(ProjetData projetDataDC, ItemProjetBase itemProjetAImporterAImporter)
      {
         _projetDataDC = projetDataDC;
         _itemProjetAImporterAImporter = itemProjetAImporterAImporter;
      }

      #endregion

      #region Méthodes

      protected override void InternalVerifier()
      {
         //Vérifier la conflit d'import
         RetourAvecErreur retourAvecErreur = VerifierConflitImport(_projetDataDC, _itemProjetAImporterAImporter);

         // Description takes the translated error, formatted with the imported item's name, when
         // the check fails.
         IsRespected = retourAvecErreur.IsOperationReussie;
         Description = retourAvecErreur.MessageErreur;
      }

      #endregion

      #region Méthodes privées

      /// <summary>
      /// Only the first conflicting item in the project tree is checked; later matches are ignored,
      /// so the tree enumeration order decides which existing item is compared.
      /// </summary>
      private static RetourAvecErreur VerifierConflitImport(Projet projet, ItemProjetBase itemProjetAImporterAImporter)
      {
         ItemProjetBase itemProjetTrouve = projet.EnumererArbreItemProjet().FirstOrDefault(itemProjet => itemProjetAImporterAImporter.EstDestinationConflictuelle(itemProjet));

         if (itemProjetTrouve != null)
         {
            // Only a locked model replacing an unlocked item is refused; an unlocked model, or a
            // locked model over a locked item, passes this check.
            if (itemProjetAImporterAImporter.ItemProjetType == EnumItemProjetType.Modele && itemProjetAImporterAImporter.IsVerrouilled && !itemProjetTrouve.IsVerrouilled)
            {
               return new RetourAvecErreur(false, string.Format(Traduction.rs_ImportErreurModeleVerouilleRemplaceNonVerrouille, itemProjetAImporterAImporter.Nom));
            }

            // A folder and a connection may not replace each other in either direction; other type
            // pairs at the same destination are allowed.
            if (itemProjetAImporterAImporter.ItemProjetType == EnumItemProjetType.Dossier && itemProjetTrouve.ItemProjetType == EnumItemProjetType.Connexion)
            {
               return new RetourAvecErreur(false, string.Format(Traduction.rs_ImportErreurDossierRemplaceConnexion, itemProjetAImporterAImporter.Nom));
            }

            if (itemProjetAImporterAImporter.ItemProjetType == EnumItemProjetType.Connexion && itemProjetTrouve.ItemProjetType == EnumItemProjetType.Dossier)
            {
               return new RetourAvecErreur(false, string.Format(Traduction.rs_ImportErreurConnexionRemplaceDossier, itemProjetAImporterAImporter.Nom));
            }
         }

         // Reached when nothing conflicts or the conflict is allowed, so the rule is respected
         // with no error message.
         return RetourAvecErreur.OperationReussie;
      }

      #endregion

      #region Attributs privées

      private readonly ProjetData _projetDataDC;
      private readonly ItemProjetBase _itemProjetAImporterAImporter;

      #endregion
   }
}
