using MyKernel.BI.Persistance.Classe;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyTranslation.FW;

namespace MyData.RUI.VueModele.Regles
{
    public sealed partial class RegleQualite
    {
        /// <summary>
        /// The range of values must name a model of the project, loaded with its connection, and one of its fields.
        /// </summary>
        private static RetourAvecErreur GetRetourAvecErreur(string? plageModeleId, string? plageChampId, ProjetDataDC? projetDC, Projet? projet, Modele? modele, PersistanceMySystemClientLecture? persistance)
        {
            ItemModeleDataVM? itemPlage = string.IsNullOrEmpty(plageModeleId) ? null : projetDC?.GetItemModeleDataVM(plageModeleId);
            if (itemPlage == null)
                return new RetourAvecErreur(false, Traduction.rs_LeModeleUtilisDansPlageControleDonneesExistePlus);
            if (!projetDC.GetCurrentProjetClient().ChargerModeleEtConnexion(itemPlage.ObjetBinded, false).IsOperationReussie)
                return new RetourAvecErreur(false, Traduction.rs_QualiteModelePlageAvecErreur);
            if (string.IsNullOrEmpty(plageChampId) || itemPlage.ObjetBinded.GetChampDestByIdentifiant<Champ>(plageChampId) == null)
                return new RetourAvecErreur(false, Traduction.rs_LeChampUtilisDansPlageControleDonneesExistePlus);
            return RetourAvecErreur.OperationReussie;
        }
    }
}
