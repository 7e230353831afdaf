/*
 * Holds a colour as two integers, IndexCouleur ("colorIndex") and Nuance ("shade"), both
 * defaulting to 0, and saves, loads and copies them through the same interfaces as the report
 * DTOs. It has no base class: Initialiser is private and non-virtual, and there are no base calls
 * to order.
 */
using VelmeRex.BI.Classe.DTO.Identite.Interface;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyPersistanceCenter.Helpers;
using System.Runtime.Serialization;

namespace VelmeRex.BI.Classe.DTO
{
    [DataContract]
    [ClasseAutomatized(Cle = "CouleurCenter")]
    public sealed class CouleurCenterDTO : ICopyable, IEnregistrable
    {
        #region Fields

        private int _indexCouleur;
        private int _nuance;

        #endregion

        #region Constructeurs

        public CouleurCenterDTO()
        {
            Initialiser();
        }

        #endregion

        #region Proprietes

        [DataMember(Name = "colorIndex")]
        [ProprieteAutomatized(Cle = "colorIndex", ValeurParDefaut = 0)]
        public int IndexCouleur
        {
            get => _indexCouleur;
            set { _indexCouleur = value; }
        }

        [DataMember(Name = "shade")]
        [ProprieteAutomatized(Cle = "shade", ValeurParDefaut = 0)]
        public int Nuance
        {
            get => _nuance;
            set { _nuance = value; }
        }

        public ICopyable CreerInstance()
        {
            return new CouleurCenterDTO();
        }

        /// <summary>
        /// Resets both values before reading, so a load never keeps values from an earlier state.
        /// It returns an empty result on every path, since nothing is added to ret.
        /// </summary>
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            Initialiser();
            RetourAvecListErreur ret = new RetourAvecListErreur();

            IndexCouleur    = groupe.GetProprieteAndRemove(CouleurCenterProps.indexCouleur, 0);
            Nuance          = groupe.GetProprieteAndRemove(CouleurCenterProps.nuance,       0);
            return ret;
        }

        /// <summary>
        /// Writes both integers, each with the same default of 0 that Charger uses for its key.
        /// </summary>
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur(IndexCouleur,  CouleurCenterProps.indexCouleur,    0);
            groupe.AjouterValeur(Nuance,        CouleurCenterProps.nuance,          0);
        }

        /// <summary>
        /// Assigns both integers directly from the source. A source of any other type raises
        /// InterneException, with both type names in the message.
        /// </summary>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            if (!(elementACopier is CouleurCenterDTO srcCouleurCenter))
                throw new InterneException($@"{Libelle.IrrecevableCast} '{elementACopier.GetType()}' {Libelle.Vers} '{GetType()}'");
            IndexCouleur    = srcCouleurCenter.IndexCouleur;
            Nuance          = srcCouleurCenter.Nuance;
        }

        private void Initialiser()
        {
            IndexCouleur    = 0;
            Nuance          = 0;
        }

        #endregion

        #region Implementation d'interface

        #region ICle

        /// <summary>
        /// The type key comes from CenterClassesAutomatized.couleur, not from the literal in the
        /// ClasseAutomatized attribute.
        /// </summary>
        public string Cle => CenterClassesAutomatized.couleur;

        #endregion

        #endregion
    }
}
