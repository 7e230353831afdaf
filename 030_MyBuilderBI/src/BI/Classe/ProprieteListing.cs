using MyBuilder.BI.BI.MyEnum;
using MyBuilder.BI.Exceler.Classe;
using MyBuilder.BI.Globale;
using MyBuilder.Engine.Interface.Exceler;
using MyCore.FW.Classe;
using MyCore.FW.Interface;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// Classe gérant les propriétés d'un listing.
    /// </summary>
    [ClasseAutomatized(Cle = NomBalise.ListingProperty)]
    public sealed class ProprieteListing : ICopyable, IEnregistrable
    {
        #region Members

        /// <summary>
        /// Obtient ou définit le fait de montrer le label du listing.
        /// </summary>
        [ProprieteAutomatized(Cle = NomBalise.IsShowListingLabel, ValeurParDefaut = true, CleGray = NomBalise.IsAfficheLibelleListing)]
        public bool IsAfficheLibelleListing { get; set; }

        /// <summary>
        /// Obtient ou définit le fait de faire un distinct sur le listing.
        /// </summary>
        [ProprieteAutomatized(Cle = NomBalise.IsDistinct, ValeurParDefaut = false, CleGray = NomBalise.IsDistinct)]
        public bool IsDistinct { get; set; }
        /// <summary>
        /// Obtient ou définit le fait de faire un filtre automatique sur le listing.
        /// </summary>
        [ProprieteAutomatized(Cle = NomBalise.IsAutoFilter, ValeurParDefaut = false, CleGray = NomBalise.IsFiltreAuto)]
        public bool IsFiltreAuto { get; set; }
        /// <summary>
        /// Obtient ou définit le fait que le listing possède une zone de declaration de son nom de champ.
        /// </summary>
        [ProprieteAutomatized(Cle = NomBalise.HasFieldNameInZone, ValeurParDefaut = false, CleGray = NomBalise.HasZoneNomChamp)]
        public bool HasZoneNomChamp { get; set; }

        /// <summary>
        /// Obtient la propriété des total du listing.
        /// </summary>
        [ProprieteAutomatized(Cle = "", ValeurParDefaut = "$new ProprieteTotal(EnumTypeTotal.Listing)$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public ProprieteTotal ProprieteTotalListing { get; private set; }
        #endregion

        /// <summary>
        /// Called after the members have loaded so the total settings can resolve their fields
        /// through the given field manager.
        /// </summary>
        internal void ApresChargementMembres(IGestionnaireChamp gestionnaireExterne)
        {
            this.ProprieteTotalListing.SetChampOwner(gestionnaireExterne);
        }

        #region Constructeurs

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="ProprieteListing"/>.
        /// </summary>
        internal ProprieteListing()
        {
            // Creates ProprieteTotalListing, so the property is set before any Charger, Copy or
            // Enregistrer dereferences it.
            this.Initialiser();
        }
        #endregion

        #region Copyable
        /// <see cref="ICopyable.CreerInstance()"/>
        public ICopyable CreerInstance()
        {
            var nouveau = new ProprieteListing();

            return nouveau;
        }
        #endregion

        #region Persistance
        /// <see cref="IEnregistrable.Charger(GroupePersistantDico, EnumEnregistrerArgs, bool)"/>
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Replaces ProprieteTotalListing with a fresh Listing total before loading, so the
            // totals from an earlier load do not carry over.
            this.Initialiser();
            var retour = new RetourAvecListErreur();

            // Each tag read passes a default that matches Initialiser and the value given for the
            // same tag in Enregistrer.
            this.IsAfficheLibelleListing = groupe.GetProprieteAndRemove<bool>(NomBalise.IsShowListingLabel, NomBalise.IsAfficheLibelleListing, true);
            this.IsDistinct = groupe.GetProprieteAndRemove<bool>(NomBalise.IsDistinct, NomBalise.IsDistinct, false);
            this.IsFiltreAuto = groupe.GetProprieteAndRemove<bool>(NomBalise.IsAutoFilter, NomBalise.IsFiltreAuto, false);
            this.HasZoneNomChamp = groupe.GetProprieteAndRemove<bool>(NomBalise.HasFieldNameInZone, NomBalise.HasZoneNomChamp, false);

            // The totals are loaded into the existing object with an empty key, which matches the
            // empty key used in Enregistrer.
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.ProprieteTotalListing, string.Empty);

            // No error is ever added, so this always returns an empty, successful result.
            return retour;
        }



        /// <see cref="IEnregistrable.Enregistrer(GroupePersistantDico, EnumEnregistrerArgs)"/>
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur(this.IsAfficheLibelleListing, NomBalise.IsShowListingLabel, true);
            groupe.AjouterValeur(this.IsDistinct, NomBalise.IsDistinct, false);
            groupe.AjouterValeur(this.IsFiltreAuto, NomBalise.IsAutoFilter, false);
            groupe.AjouterValeur(this.HasZoneNomChamp, NomBalise.HasFieldNameInZone, false);
            // The totals are written with an empty key, matching the load in Charger.
            groupe.AjouterIEnregistrable(args, this.ProprieteTotalListing, false, string.Empty);
        }

        #endregion


        #region Copyable
        /// <see cref="ICopyable.Copy(ICopyable, CopyArgs)"/>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            var source = elementACopier as ProprieteListing;

            // A source that is not a ProprieteListing throws InterneException. The message names
            // both types.
            if (source == null)
                throw new InterneException(string.Concat(UtileLibellePropriete.GetCopieNonValide(), elementACopier.GetType(), NomBalise.ListingProperty, this.GetType()));

            this.IsAfficheLibelleListing = source.IsAfficheLibelleListing;
            this.IsDistinct = source.IsDistinct;
            this.IsFiltreAuto = source.IsFiltreAuto;
            this.HasZoneNomChamp = source.HasZoneNomChamp;
            // The totals are copied into this instance's own ProprieteTotal rather than sharing
            // the source's object.
            this.ProprieteTotalListing.Copy(source.ProprieteTotalListing, copyArgs);
        }
        #endregion

        private void Initialiser()
        {
            this.IsAfficheLibelleListing = true;
            this.IsDistinct = false;
            this.IsFiltreAuto = false;
            this.HasZoneNomChamp = false;
            // The totals are always of the Listing kind, the same as the default declared on the
            // property attribute.
            this.ProprieteTotalListing = new ProprieteTotal(EnumTypeTotal.Listing);
        }

        /// <summary>
        /// Obtient la clé de l'obket gérant.
        /// </summary>
        public string Cle => NomBalise.ListingProperty;
    }
}
