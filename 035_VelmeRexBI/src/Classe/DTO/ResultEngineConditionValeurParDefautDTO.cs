/*
 * Holds a condition that sets a default value on a field, and moves it to and from a
 * GroupePersistantDico key/value group. Charger resets every property, then reads the request
 * reference, the field, the dynamic flag and finally, through ChargerP, the default value,
 * removing each key as it reads it. Enregistrer writes the same keys, with ChargerF passing the
 * default value along with its type key. Copy leaves the default value out and copies only the
 * reference, the field and the flag.
 */
using System.Runtime.Serialization;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace VelmeRex.BI.Classe.DTO
{
    /// <summary>
    /// Définition d'une condition portant sur la valeur par défaut d'un champ
    /// </summary>
    [DataContract]
    [ClasseAutomatized(Cle = "ResultEngineConditionValeurParDefaut", HasPostCharger = true, HasPostEnregistrer = true)]
    public sealed class ResultEngineConditionValeurParDefautDTO : ICopyable, IEnregistrable
    {
        #region Constructeurs

        /// <summary>
        /// PArams par défaut
        /// </summary>
        public ResultEngineConditionValeurParDefautDTO()
        {
            // Gives a usable empty object: Champ is a fresh ResultEngineChampDTO, because Copy
            // fills Champ in place instead of replacing it.
            InitParamParDefaut();
        }

        /// <summary>
        /// Créer Condition Valeur Par Défaut
        /// </summary>
        public ResultEngineConditionValeurParDefautDTO(ResultEngineChampDTO champ, string requestId, object valeurParDefaut, bool isDynamic)
        {
            // This constructor skips InitParamParDefaut, so Champ is exactly the argument, and
            // Copy calls Champ.Copy on it.
            Champ = champ;
            RequestId = requestId;
            ValeurParDefaut = valeurParDefaut;
            IsDynamic = isDynamic;
        }

        #endregion

        #region Proprietes

        /// <summary>
        /// Référence unique de la requête
        /// </summary>
        [DataMember(Name = "requestId")]
        [ProprieteAutomatized(Cle = "requestId", ValeurParDefaut = "")]
        public string RequestId { get; set; }

        /// <summary>
        /// Champ sur lequel doit porter la condition
        /// </summary>
        [DataMember(Name = "field")]
        [ProprieteAutomatized(Cle = "field", ValeurParDefaut = "$new ResultEngineChampDTO()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public ResultEngineChampDTO Champ { get; set; }

        /// <summary>
        /// Valeur par défaut
        /// </summary>
        [DataMember(Name = "defaultValue")]
        [ProprieteAutomatized(Cle = "defaultValue", ValeurParDefaut = null, IsPersistant = false, IsCopyable = false)]
        public object ValeurParDefaut { get; set; }

        /// <summary>
        /// Identifie si c'est une valeur dynamique (dans ce cas, ValeurParDefaut représente la clé du paramètre dynamique à appliquer)
        /// </summary>
        [DataMember(Name = "isDynamic")]
        [ProprieteAutomatized(Cle = "isDynamic", ValeurParDefaut = false)]
        public bool IsDynamic { get; set; }

        #endregion

        #region Methodes

        /// <summary>
        /// Save-side step despite its name: Enregistrer calls it last to pass ValeurParDefaut to
        /// MyToolBox.ChargerObject with the value key and the type key; ChargerP looks for that
        /// same value key on load.
        /// </summary>
        private void ChargerF(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            MyToolBox.ChargerObject(groupe,
                ValeurParDefaut,
                Constante.CHAMP_VALEURPARDEFAUT_VALEUR,
                Constante.CHAMP_VALEURPARDEFAUT_TYPE);
        }

        private RetourAvecListErreur ChargerP(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // ValeurParDefaut is rebuilt only when the value key is present; otherwise it keeps
            // the null that InitParamParDefaut set at the start of Charger.
            if (groupe.Contains(Constante.CHAMP_VALEURPARDEFAUT_VALEUR))
            {
                object valeurParDefaut;
                // The persisted entry is taken out of the group and turned back into a plain
                // object through the out parameter.
                MyToolBox.ChargerObject(groupe.GetProprieteAndRemove<ObjetPersistant>(Constante.CHAMP_VALEURPARDEFAUT_VALEUR),
                    groupe,
                    out valeurParDefaut);
                ValeurParDefaut = valeurParDefaut;
            }
            // ChargerP adds no errors of its own and always returns a fresh RetourAvecListErreur.
            var retour = new RetourAvecListErreur();
            return retour;
        }
        #endregion

        #region ICopyable / IEnregistrable membres

        /// <summary>
        /// Creer Instance
        /// </summary>
        public ICopyable CreerInstance()
        {
            return new ResultEngineConditionValeurParDefautDTO();
        }

        /// <summary>
        /// Charger
        /// </summary>
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Resets every property first, so keys missing from the group leave defaults instead
            // of values from an earlier load or copy.
            InitParamParDefaut();
            var retour = new RetourAvecListErreur();

            RequestId = groupe.GetProprieteAndRemove(Constante.CHAMP_VALEURPARDEFAUT_REFERENCEUNIQUEREQUETE, null, string.Empty);
            // Loads into the Champ that InitParamParDefaut has just created, so the reset must
            // come first.
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, Champ, Constante.CHAMP_VALEURPARDEFAUT_CHAMP);
            // The key is the literal "IsDynamic", not a constant. Enregistrer writes the same
            // literal, and both must match for the flag to survive a save and reload.
            IsDynamic = groupe.GetProprieteAndRemove<bool>("IsDynamic");
            var ret = ChargerP(groupe, args, isChargerDepuisGray);
            if (!ret.IsOperationReussie)
            {
                retour.AddRange(ret);
            }

            return retour;
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // Keys written here are the ones Charger reads back; renaming a key on one side only
            // would break the round trip.
            groupe.AjouterValeur(RequestId, Constante.CHAMP_VALEURPARDEFAUT_REFERENCEUNIQUEREQUETE);
            groupe.AjouterIEnregistrable(args, Champ, false, Constante.CHAMP_VALEURPARDEFAUT_CHAMP);
            groupe.AjouterValeur(IsDynamic, "IsDynamic");
            ChargerF(groupe, args);
        }

        /// <summary>
        /// Copier depuis un autre
        /// </summary>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // Only another ResultEngineConditionValeurParDefautDTO can be copied; any other type
            // raises an InterneException naming both types.
            var rCDPD = elementACopier as ResultEngineConditionValeurParDefautDTO;
            if (rCDPD == null)
                throw new InterneException("Impossible de copier un object de type " + elementACopier.GetType() + " dans un object " + GetType());
            RequestId = rCDPD.RequestId;
            // Champ keeps its own object and is filled from the source's. ValeurParDefaut is not
            // copied and keeps this instance's value, in line with IsCopyable = false on its
            // attribute.
            Champ.Copy(rCDPD.Champ, copyArgs);
            IsDynamic = rCDPD.IsDynamic;
        }

        /// <summary>
        /// Defines the empty state in one place; both the default constructor and every Charger
        /// call start from it.
        /// </summary>
        private void InitParamParDefaut()
        {
            RequestId = string.Empty;
            Champ = new ResultEngineChampDTO();
            ValeurParDefaut = null;
            IsDynamic = false;
        }

        #endregion ICopyable / IEnregistrable membres

        public string Cle => Constante.RESULTENGINE_CONDITIONVALEURPARDEFAUT_CLE;
    }
}
