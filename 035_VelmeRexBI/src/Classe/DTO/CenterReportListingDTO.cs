/*
 * Describes a listing block of a center report: the list of its fields plus flags for the search
 * panel, the grand-total row and the header labels. Charger reads the field list and then the
 * flags after base.Charger, and Enregistrer writes them under the same keys and defaults. Copy
 * takes the same values from another listing. Initialiser runs in the constructor and sets an
 * empty list and false or null values.
 */
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyException.FW.Classe;
using MyKernel.BI.BI.Helper;
using MyCore.FW.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VelmeRex.BI.Classe.DTO
{
    /// <summary>
    /// Alias de Liste
    /// </summary>
    [DataContract]
    [ClasseAutomatized(Cle = "CenterReportListing")]
    public sealed partial class CenterReportListingDTO : CenterReportBaseDTO, ICopyable, IEnregistrable
    {
        #region Constructeur

        public CenterReportListingDTO()
        {
            Initialiser();
        }

        #endregion

        #region Proprietes

        /// <summary>
        /// Liste des champs de la liste
        /// </summary>
        [DataMember(Name = "fields")]
        [ProprieteAutomatized(Cle = "fields", TypeDeCopie = EnumCasDeCopie.ListeDObjet, ValeurParDefaut = "$_ => new CenterChampListingDTO()$")]
        public List<CenterChampListingDTO> ChampsListing { get; set; }

        /// <summary>
        /// Whether the search panel is shown; it is false by default, and also when the entry is
        /// absent on load.
        /// </summary>
        [DataMember(Name = "displaySearchPanel")]
        [ProprieteAutomatized(Cle = "displaySearchPanel", ValeurParDefaut = false)]
        public bool IsAfficherRecherche { get; set; }

        /// <summary>
        /// Titre de la ligne du total général de la liste
        /// </summary>
        [DataMember(Name = "labelRowGrandTotal")]
        [ProprieteAutomatized(Cle = "labelRowGrandTotal", ValeurParDefaut = null)]
        public string? LibelleTotalGeneralLigne { get; set; }

        /// <summary>
        /// Si on doit afficher le total général de la liste
        /// </summary>
        [DataMember(Name = "hasRowGrandTotal")]
        [ProprieteAutomatized(Cle = "hasRowGrandTotal", ValeurParDefaut = false)]
        public bool HasTotalGeneralLigne { get; set; }

        /// <summary>
        /// Si on doit afficher les libéllés des cellules de la ligne d'entete de la listes
        /// </summary>
        [DataMember(Name = "displayFieldsLabel")]
        [ProprieteAutomatized(Cle = "displayFieldsLabel", ValeurParDefaut = false)]
        public bool IsAfficherLibelleChamps { get; set; }


        #endregion

        #region Interface

        public override ICopyable CreerInstance()
        {
            return new CenterReportListingDTO();
        }

        /// <summary>
        /// A failure of base.Charger is returned at once. The field list is read into the existing
        /// ChampsListing under FieldList, with each stored entry loaded as a CenterChampListingDTO.
        /// Its errors are added to the result without stopping the reads that follow.
        /// </summary>
        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur retour = new();
            RetourAvecListErreur retourTmp = base.Charger(groupe, args, isChargerDepuisGray);
            if (!retourTmp.IsOperationReussie)
            {
                return retourTmp;
            }

            retour.AddRange(groupe.GetListAndRemove(ChampsListing, isChargerDepuisGray, args, FieldList, null, stock => stock.ChargerProprietesUnitaire<CenterChampListingDTO>()));

            // Absent flags read as false and an absent label as null, matching the defaults
            // Enregistrer passes.
            IsAfficherRecherche = groupe.GetProprieteAndRemove(DisplaySearchPanel, null, false);
            LibelleTotalGeneralLigne = groupe.GetProprieteAndRemove(LabelRowGrandTotal);
            HasTotalGeneralLigne = groupe.GetProprieteAndRemove(HasRowGrandTotal, null, false);
            IsAfficherLibelleChamps = groupe.GetProprieteAndRemove(DisplayFieldsLabel, null, false);
            return retour;
        }

        /// <summary>
        /// Sauvegarde de la liste
        /// </summary>
        /// <param name="groupe"></param>
        /// <param name="args"></param>
        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // Uses the same keys and defaults as Charger, written after the base data.
            base.Enregistrer(groupe, args);
            groupe.AjouterFromList(args, ChampsListing, FieldList);
            groupe.AjouterValeur(IsAfficherRecherche, DisplaySearchPanel, false);
            groupe.AjouterValeur(LibelleTotalGeneralLigne, LabelRowGrandTotal, null);
            groupe.AjouterValeur(HasTotalGeneralLigne, HasRowGrandTotal, false);
            groupe.AjouterValeur(IsAfficherLibelleChamps, DisplayFieldsLabel, false);
        }

        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            base.Copy(elementACopier, copyArgs);
            var copyListing = elementACopier as CenterReportListingDTO;
            // A source of any type other than CenterReportListingDTO throws InterneException
            // naming both types.
            if (copyListing == null) throw new InterneException(LRMessagesErreur.CopieType + elementACopier.GetType() + " dans un " + GetType());

            // The list is filled in place, so ChampsListing must already exist, as Initialiser
            // ensures.
            Cloneur.CopyList(ChampsListing, copyListing.ChampsListing, copyArgs);
            IsAfficherRecherche = copyListing.IsAfficherRecherche;
            LibelleTotalGeneralLigne = copyListing.LibelleTotalGeneralLigne;
            HasTotalGeneralLigne = copyListing.HasTotalGeneralLigne;
            IsAfficherLibelleChamps = copyListing.IsAfficherLibelleChamps;
        }


        /// <summary>
        /// Gives every new instance an empty field list that Charger and Copy can fill in place. It
        /// also sets the same defaults that Charger and Enregistrer use.
        /// </summary>
        protected override void Initialiser()
        {
            base.Initialiser();
            ChampsListing = new List<CenterChampListingDTO>();
            IsAfficherRecherche = false;
            LibelleTotalGeneralLigne = null;
            HasTotalGeneralLigne = false;
            IsAfficherLibelleChamps = false;
        }

        #endregion
        public override string Cle => Debut_Listing;
    }
}
