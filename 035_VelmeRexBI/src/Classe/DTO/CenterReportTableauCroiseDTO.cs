/*
 * Holds a report block made of three lists of CenterChampTableauCroiseDTO, serialized as "rows",
 * "columns" and "indicators", plus two total counts, two grand-total labels and two label-display
 * flags, on top of what CenterReportBaseDTO holds. The same state moves through four paths:
 * DataContract serialization, persistence through Enregistrer and Charger, copying through
 * CreerInstance and Copy, and reset through Initialiser. Charger, Enregistrer, Copy and
 * Initialiser each call the base version first and only then handle this class's members, always
 * in the same order.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using VelmeRex.BI.Classe.DTO.Identite.Interface;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyPersistanceCenter.Helpers;

namespace VelmeRex.BI.Classe.DTO
{
    [DataContract]
    [ClasseAutomatized(Cle = "CenterReportTableauCroise")]
    public sealed class CenterReportTableauCroiseDTO : CenterReportBaseDTO, ICopyable, IEnregistrable
    {
        #region Fields

        /// <summary>
        /// Initialiser gives each of these lists a new empty instance. Charger does not assign
        /// them; it passes the instance already held here to GetListAndRemove.
        /// </summary>
        private List<CenterChampTableauCroiseDTO> _champsLigne;
        private List<CenterChampTableauCroiseDTO> _champsColonne;
        private List<CenterChampTableauCroiseDTO> _champsIndicateur;
        /// <summary>
        /// The defaults for these six values (0, null, false) are repeated in the ValeurParDefaut
        /// attributes, Initialiser, Charger and Enregistrer. All four places must change together,
        /// or a reset, a load and a save will disagree.
        /// </summary>
        private int        _countTotalLigne;
        private int        _countTotalColonne;
        private string     _libelleTotalGeneralLigne;
        private string     _libelleTotalGeneralColonne;
        private bool       _isAfficherLibelleChampsLigne;
        private bool       _isAfficherLibelleChampsColonne;

        #endregion

        #region Constructeurs

        /// <summary>
        /// Runs the overridden Initialiser, so a new instance starts with three empty lists and
        /// every scalar at its default.
        /// </summary>
        public CenterReportTableauCroiseDTO()
        {
            Initialiser();
        }

        #endregion

        #region Proprietes

        /// <summary>
        /// The DataMember name sets the serialized name. Charger and Enregistrer use the separate
        /// CenterReportTableauCroiseProps keys, so renaming one does not rename the other.
        /// </summary>
        [DataMember(Name = "rows")]
        [ProprieteAutomatized(Cle = "rows", ValeurParDefaut = "$_ => new CenterChampTableauCroiseDTO()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<CenterChampTableauCroiseDTO> ChampsLigne
        {
            get => _champsLigne;
            set { _champsLigne = value; }
        }

        [DataMember(Name = "columns")]
        [ProprieteAutomatized(Cle = "columns", ValeurParDefaut = "$_ => new CenterChampTableauCroiseDTO()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<CenterChampTableauCroiseDTO> ChampsColonne
        {
            get => _champsColonne;
            set { _champsColonne = value; }
        }

        [DataMember(Name = "indicators")]
        [ProprieteAutomatized(Cle = "indicators", ValeurParDefaut = "$_ => new CenterChampTableauCroiseDTO()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<CenterChampTableauCroiseDTO> ChampsIndicateur
        {
            get => _champsIndicateur;
            set { _champsIndicateur = value; }
        }

        [DataMember(Name = "countRowTotal")]
        [ProprieteAutomatized(Cle = "countRowTotal", ValeurParDefaut = 0)]
        public int CountTotalLigne
        {
            get => _countTotalLigne;
            set { _countTotalLigne = value; }
        }

        [DataMember(Name = "countColumnTotal")]
        [ProprieteAutomatized(Cle = "countColumnTotal", ValeurParDefaut = 0)]
        public int CountTotalColonne
        {
            get => _countTotalColonne;
            set { _countTotalColonne = value; }
        }

        [DataMember(Name = "labelRowGrandTotal")]
        [ProprieteAutomatized(Cle = "labelRowGrandTotal", ValeurParDefaut = null)]
        public string LibelleTotalGeneralLigne
        {
            get => _libelleTotalGeneralLigne;
            set { _libelleTotalGeneralLigne = value; }
        }

        [DataMember(Name = "labelColumnGrandTotal")]
        [ProprieteAutomatized(Cle = "labelColumnGrandTotal", ValeurParDefaut = null)]
        public string LibelleTotalGeneralColonne
        {
            get => _libelleTotalGeneralColonne;
            set { _libelleTotalGeneralColonne = value; }
        }

        [DataMember(Name = "displayRowFieldsLabel")]
        [ProprieteAutomatized(Cle = "displayRowFieldsLabel", ValeurParDefaut = false)]
        public bool IsAfficherLibelleChampsLigne
        {
            get => _isAfficherLibelleChampsLigne;
            set { _isAfficherLibelleChampsLigne = value; }
        }

        [DataMember(Name = "displayColumnFieldsLabel")]
        [ProprieteAutomatized(Cle = "displayColumnFieldsLabel", ValeurParDefaut = false)]
        public bool IsAfficherLibelleChampsColonne
        {
            get => _isAfficherLibelleChampsColonne;
            set { _isAfficherLibelleChampsColonne = value; }
        }

        /// <summary>
        /// Builds a new instance through the constructor, so it starts from the same defaults as
        /// Initialiser.
        /// </summary>
        public override ICopyable CreerInstance()
        {
            return new CenterReportTableauCroiseDTO();
        }

        /// <summary>
        /// When the base load fails, its result is returned at once and this class's members keep
        /// their previous values. On success the base result is not merged: ret gathers only what
        /// the three list loads report, and the six scalar reads add nothing to it. Unlike
        /// CouleurCenterDTO, nothing here resets the members before reading.
        /// </summary>
        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur ret = new RetourAvecListErreur();
            RetourAvecListErreur retBase = base.Charger(groupe,args, isChargerDepuisGray);
            if (!retBase.IsOperationReussie)
            {
                return retBase;
            }

            // args and isChargerDepuisGray reach the list loads. valeurDefaut supplies a factory
            // that builds a new CenterChampTableauCroiseDTO.
            ret.AddRange(groupe.GetListAndRemove(_champsLigne, isChargerDepuisGray, args, CenterReportTableauCroiseProps.champsLigne
                , valeurDefaut: gp => new CenterChampTableauCroiseDTO()));
            ret.AddRange(groupe.GetListAndRemove(_champsColonne, isChargerDepuisGray, args, CenterReportTableauCroiseProps.champsColonne
                , valeurDefaut: gp => new CenterChampTableauCroiseDTO()));
            ret.AddRange(groupe.GetListAndRemove(_champsIndicateur, isChargerDepuisGray, args, CenterReportTableauCroiseProps.champsIndicateur
                , valeurDefaut: gp => new CenterChampTableauCroiseDTO()));
            // The scalar reads receive neither args nor isChargerDepuisGray. A null literal has no
            // type, so the (string)null casts below fix the generic type argument to string.
            CountTotalLigne                 = groupe.GetProprieteAndRemove(CenterReportTableauCroiseProps.countTotalLigne,                  0);
            CountTotalColonne               = groupe.GetProprieteAndRemove(CenterReportTableauCroiseProps.countTotalColonne,                0);
            LibelleTotalGeneralLigne        = groupe.GetProprieteAndRemove(CenterReportTableauCroiseProps.libelleTotalGeneralLigne,         (string)null);
            LibelleTotalGeneralColonne      = groupe.GetProprieteAndRemove(CenterReportTableauCroiseProps.libelleTotalGeneralColonne,       (string)null);
            IsAfficherLibelleChampsLigne    = groupe.GetProprieteAndRemove(CenterReportTableauCroiseProps.isAfficherLibelleChampsLigne,     false);
            IsAfficherLibelleChampsColonne  = groupe.GetProprieteAndRemove(CenterReportTableauCroiseProps.isAfficherLibelleChampsColonne,   false);
            return ret;
        }

        /// <summary>
        /// Writes the base members first, then the three lists and the six scalars in the same
        /// order in which Charger reads them. Each AjouterValeur call passes the same default that
        /// Charger uses for that key.
        /// </summary>
        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            base.Enregistrer(groupe, args);

            groupe.AjouterFromList(args, _champsLigne, CenterReportTableauCroiseProps.champsLigne);
            groupe.AjouterFromList(args, _champsColonne, CenterReportTableauCroiseProps.champsColonne);
            groupe.AjouterFromList(args, _champsIndicateur, CenterReportTableauCroiseProps.champsIndicateur);
            groupe.AjouterValeur(CountTotalLigne,                   CenterReportTableauCroiseProps.countTotalLigne,                  0);
            groupe.AjouterValeur(CountTotalColonne,                 CenterReportTableauCroiseProps.countTotalColonne,                0);
            groupe.AjouterValeur(LibelleTotalGeneralLigne,          CenterReportTableauCroiseProps.libelleTotalGeneralLigne,         (string)null);
            groupe.AjouterValeur(LibelleTotalGeneralColonne,        CenterReportTableauCroiseProps.libelleTotalGeneralColonne,       (string)null);
            groupe.AjouterValeur(IsAfficherLibelleChampsLigne,      CenterReportTableauCroiseProps.isAfficherLibelleChampsLigne,     false);
            groupe.AjouterValeur(IsAfficherLibelleChampsColonne,    CenterReportTableauCroiseProps.isAfficherLibelleChampsColonne,   false);
        }

        /// <summary>
        /// base.Copy runs before the type check, so when the source is of another type the base
        /// members are already copied when InterneException is thrown.
        /// </summary>
        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            base.Copy(elementACopier, copyArgs);
            if (!(elementACopier is CenterReportTableauCroiseDTO srcTableauCroise))
                throw new InterneException($@"{Libelle.IrrecevableCast} '{elementACopier.GetType()}' {Libelle.Vers} '{GetType()}'");
            // The lists go through Cloneur.CopyList with copyArgs, whereas counts, labels and
            // flags are assigned directly from the source.
            Cloneur.CopyList(ChampsLigne, srcTableauCroise.ChampsLigne, copyArgs);
            Cloneur.CopyList(ChampsColonne, srcTableauCroise.ChampsColonne, copyArgs);
            Cloneur.CopyList(ChampsIndicateur, srcTableauCroise.ChampsIndicateur, copyArgs);
            CountTotalLigne                 = srcTableauCroise.CountTotalLigne;
            CountTotalColonne               = srcTableauCroise.CountTotalColonne;
            LibelleTotalGeneralLigne        = srcTableauCroise.LibelleTotalGeneralLigne;
            LibelleTotalGeneralColonne      = srcTableauCroise.LibelleTotalGeneralColonne;
            IsAfficherLibelleChampsLigne    = srcTableauCroise.IsAfficherLibelleChampsLigne;
            IsAfficherLibelleChampsColonne  = srcTableauCroise.IsAfficherLibelleChampsColonne;
        }

        /// <summary>
        /// Resets the base state first. Each list then gets a new empty instance, so after a reset
        /// no list is shared with a previous holder.
        /// </summary>
        protected override void Initialiser()
        {
            base.Initialiser();
            ChampsLigne                     = new List<CenterChampTableauCroiseDTO>();
            ChampsColonne                   = new List<CenterChampTableauCroiseDTO>();
            ChampsIndicateur                = new List<CenterChampTableauCroiseDTO>();
            CountTotalLigne                 = 0;
            CountTotalColonne               = 0;
            LibelleTotalGeneralLigne        = null;
            LibelleTotalGeneralColonne      = null;
            IsAfficherLibelleChampsLigne    = false;
            IsAfficherLibelleChampsColonne  = false;
        }

        #endregion

        #region Implementation d'interface

        #region ICle

        /// <summary>
        /// The type key comes from CenterClassesAutomatized.tableauCroise, not from the literal in
        /// the ClasseAutomatized attribute.
        /// </summary>
        public override string Cle => CenterClassesAutomatized.tableauCroise;

        #endregion

        #endregion
    }
}
