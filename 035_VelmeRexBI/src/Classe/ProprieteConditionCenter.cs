/*
 * Stores a single count, NbOccurencesVisibles, defaulting to 50, and persists, reloads and copies
 * it through a persistent dictionary group. Charger resets it to 50 before reading, so a missing
 * key yields 50, and Enregistrer writes under the same key name with the same default.
 */
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace VelmeRex.BI.Classe
{
    #region ProprieteConditionCenter
    [ClasseAutomatized(Cle = "CenterConditionProp")]
    public sealed class ProprieteConditionCenter : ICopyable, IEnregistrable
    {
        #region Interfaces
        public ICopyable CreerInstance()
        {
            return new ProprieteConditionCenter();
        }
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            Initialiser();
            RetourAvecListErreur retour = new RetourAvecListErreur();
            NbOccurencesVisibles = groupe.GetProprieteAndRemove(nameof(NbOccurencesVisibles), 50);
            return retour;
        }
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur(NbOccurencesVisibles, nameof(NbOccurencesVisibles), 50);
        }
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            ProprieteConditionCenter source = elementACopier as ProprieteConditionCenter;
            if (source == null)
            {
                // Copying from any other type throws InterneException naming both types.
                throw new MyCore.FW.Classe.InterneException("La copie est impossible entre le type " + elementACopier.GetType() + " et " + GetType());
            }
                 NbOccurencesVisibles = source.NbOccurencesVisibles;
        }

        public string Cle { get; } = "peldevioConditionProp";
        #endregion
        #region Constructeur
        /// <summary>
        /// Because the constructor is internal, code outside this assembly gets new instances from
        /// CreerInstance on an existing one.
        /// </summary>
        internal ProprieteConditionCenter()
        {
            Initialiser();
        }
        #endregion
        #region Proprietes Enregistrables
        [ProprieteAutomatized(Cle = "Limit", ValeurParDefaut = 50)]
        public int NbOccurencesVisibles { get; set; }
        #endregion
       
        #region Méthodes Privées
        /// <summary>
        /// Sets the same default of 50 used by the attribute, the load fallback and the save
        /// default; change all four together.
        /// </summary>
        private void Initialiser()
        {
            NbOccurencesVisibles = 50;
        }

        #endregion
    }
    #endregion
}
