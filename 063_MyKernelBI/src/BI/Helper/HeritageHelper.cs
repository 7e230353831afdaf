/*
 * Loads an inheritable object from a chain of persisted levels. ChargerAvecHeritage asks the
 * supplied function for level 0, reads from it how many further levels exist and fetches each of
 * them. Only when every fetch has succeeded does it reset the object and feed it the levels in
 * ascending order, collecting load errors instead of stopping at the first one. A separate helper
 * tells which save/load modes depend on the inheritance level.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Helper;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;
using MyException.FW.Classe;
using MyException.FW.Interface;



namespace MyKernel.BI.BI.Helper
{


    public static class HeritageHelper
    {

        public static RetourAvecErreur ChargerAvecHeritage<T>(this T chargerHeritable, Func<int, RetourAvecErreur<GroupePersistantBinaire>> chargerAvecHeritageFunc, Action<T, GroupePersistantDico>? postChargerAction = null, bool isChargerBI = true) where T : IInfoExtension, IChargerHeritable
        {

            var retourRecursive = chargerAvecHeritageFunc(0);
            if (!retourRecursive.IsOperationReussie)
            {
                return retourRecursive.ToRetourAvecErreur();
            }

            var retourRecursiveTab = new List<GroupePersistantDico>();
            var gp = retourRecursive.Retour.ToGroupePersistantDico();
            retourRecursiveTab.Add(gp);


            // Level 0 records how many further levels follow; with the default 0 the loop is
            // skipped and only level 0 is loaded. Example: a stored value of 2 triggers calls for
            // levels 1 and 2.
            var nbNiveaux = gp.GetPropriete<int>(ConstantePersistance.IS_NIVEAU_HERITAGE, defaut: 0);
            for (var i = 1; i <= nbNiveaux; i++)
            {
                retourRecursive = chargerAvecHeritageFunc(i);
                if (!retourRecursive.IsOperationReussie)
                {
                    return retourRecursive.ToRetourAvecErreur();
                }

                // An empty level is left out, so with level 1 empty the object is loaded from
                // levels 0 and 2 only; level 0 is kept even when empty.
                if (!retourRecursive.Retour.IsEmpty())
                {
                    retourRecursiveTab.Add(retourRecursive.Retour.ToGroupePersistantDico());
                }
            }

            // The reset comes after all fetches, so a failed fetch returns with the object
            // untouched.
            if (isChargerBI)
            {
                chargerHeritable.InitialiserHeritable();
            }

            var retourAvecListeErreur = new RetourAvecListErreur();
            foreach (var item in retourRecursiveTab)
            {

                // A failed level is recorded and loading goes on with the next one;
                // postChargerAction still runs for that level.
                var retourCharger = chargerHeritable.Charger(item, EnumEnregistrerArgs.ChargerAvecTraitementAvant, false);
                if (!retourCharger.IsOperationReussie)
                {
                    retourAvecListeErreur.Add(retourCharger.ToRetourAvecErreur());
                }

                postChargerAction?.Invoke(chargerHeritable, item);
            }

            return retourAvecListeErreur.Erreurs.Count > 0 ? retourAvecListeErreur.ToRetourAvecErreur() : RetourAvecErreur.OperationReussie;
        }


        /// <summary>
        /// True for every mode except OEM.
        /// </summary>
        public static bool IsEnregistrerChargerSelonNiveauHeritage(this EnumEnregistrerArgs arg) => arg != EnumEnregistrerArgs.OEM;


    }
}
