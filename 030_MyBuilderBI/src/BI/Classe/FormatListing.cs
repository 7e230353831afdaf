/*
 * Holds the cell formats for laying out a listing report: a format name, a zebra flag, and one
 * Format each for the label, two row styles, subtotal, total, header label, header value and
 * report title. The constructor gives every property a tagged default. Charger then reads values
 * from a GroupePersistantDico, Enregistrer writes them back under the same keys, and Copy or
 * ConvertFromCodeCsharp take them from another instance. GetFormat lets layout code pick one of
 * these formats by EnumDisposition. The keys and defaults in the attributes, in InitProprietes and
 * in Charger/Enregistrer repeat each other and must change together.
 */
namespace MyBuilder.BI.BI.Classe
{
    using System;
    using MyTableur.FW.FW.Classe;
    using MyTableur.FW.FW.MyEnum;
    using MyBuilder.BI.BI.Classe.PaveParametre;
    using MyFile.Data.Classe;
    using MyKernel.BI.Attribut;
    using MyKernel.BI.BI.Interface;
    using MyPersistance.FW.Persistance.Classe;
    using MyPersistance.FW.Persistance.Interface;
    using MyCore.FW.Global;
    using MyException.FW.Classe;
    using MyCore.FW.Classe;
    using MyKernel.BI.BI.Classe;
    
    [ClasseAutomatized(Cle ="FormatListing", InitialiserAuCharger=false, HasPreCharger= true)]
    public sealed class FormatListing : ICopyable, IEnregistrable
    {
        /// <summary>
        /// Runs InitProprietes so every Format property holds an instance before any other member
        /// is called; Copy and Charger work on these existing instances and never create them.
        /// </summary>
        public FormatListing()
        {
            InitProprietes();
        }

        /// <summary>
        /// Enregistrer always writes this; the loaders in FormatReports replace it with the
        /// resource key after Charger runs.
        /// </summary>
        [ProprieteAutomatized(Cle = "FormatName", ValeurParDefaut = "fTelbeZaViolet", IsToujoursEnregistrer = true)]
        public string NomModeleFormat { get; set; }

        /// <summary>
        /// Only InitProprietes and ConvertFromCodeCsharp assign this property, because the setter
        /// is private; other code changes its content through Copy or Charger. CleGray matches the
        /// alternate key Charger passes for this format.
        /// </summary>
        [ProprieteAutomatized(Cle = "ListingLabel", ValeurParDefaut = "$new Format() {Tag = \"rnpLibelleListing\"}$", TypeDeCopie = EnumCasDeCopie.TypeDObjet, CleGray="rnpLibelleListing")]
        public Format LibelleListing { get; private set; }

        [ProprieteAutomatized(Cle = "Row1Listing", ValeurParDefaut = "$new Format() {Tag = \"rnpLigne1Listing\"}$", TypeDeCopie = EnumCasDeCopie.TypeDObjet, CleGray = "rnpLigne1Listing")]
        public Format Ligne1Listing { get; private set; }
        
        [ProprieteAutomatized(Cle = "Row2Listing", ValeurParDefaut = "$new Format() {Tag = \"rnpLigne2Listing\"}$", TypeDeCopie = EnumCasDeCopie.TypeDObjet, CleGray="rnpLigne2Listing")]
        public Format Ligne2Listing { get; private set; }

        [ProprieteAutomatized(Cle = "SubTotalListing", ValeurParDefaut = "$new Format() {Tag = \"rnpSousTotalListing\"}$", TypeDeCopie = EnumCasDeCopie.TypeDObjet, CleGray="rnpSousTotalListing")]
        public Format SousTotalListing { get; private set; }
        
        [ProprieteAutomatized(Cle = "TotalListing", ValeurParDefaut = "$new Format() {Tag = \"rnpTotalListing\"}$", TypeDeCopie = EnumCasDeCopie.TypeDObjet, CleGray="rnpTotalListing")]
        public Format TotalListing { get; private set; }
        
        /// <summary>
        /// False on a new instance, but a loaded group without an IsZebraFormat key gives true,
        /// because QueToujoursEnregistrer inserts that value before Charger reads it.
        /// </summary>
        [ProprieteAutomatized(Cle = "IsZebraFormat", CleGray="IsFormatZebre", ValeurParDefaut = false, IsToujoursEnregistrer = true)]
        public bool IsFormatZebre { get; set; }

        [ProprieteAutomatized(Cle = "HeaderLabel", ValeurParDefaut = "$new Format() {Tag = \"rnpLibelleFiltreRupture\"}$", TypeDeCopie = EnumCasDeCopie.TypeDObjet, CleGray="rnpLibelleFiltreRupture")]
        public Format LibelleEntete { get; private set; }

        /// <summary>
        /// Unlike the other formats, its tag and its alternate load key come from
        /// ConstantePersistance.RNP_VALEUR_FILTRE_RUPTURE in InitProprietes and Charger, while
        /// CleGray here is a literal.
        /// </summary>
        [ProprieteAutomatized(Cle = "HeaderValue", ValeurParDefaut = "$new Format() {Tag = ConstantePersistance.RNP_VALEUR_FILTRE_RUPTURE}$", TypeDeCopie = EnumCasDeCopie.TypeDObjet, CleGray="rnpValeurFiltreRupture")]
        public Format ValeurEntete { get; private set; }
        
        /// <summary>
        /// Has no CleGray, which is why Charger passes null as its alternate key.
        /// </summary>
        [ProprieteAutomatized(Cle = "ListingTitle", ValeurParDefaut = "$new Format() {Tag = \"TitreReport\"}$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public Format TitreReport { get; private set; }

        #region On renvoi le format suivant l'enum EnumDisposition
        /// <summary>
        /// Maps a layout position to the format that styles it, e.g. EnumDisposition.SousTotal
        /// gives SousTotalListing; the live property is returned, so changing it changes this
        /// FormatListing.
        /// </summary>
        public Format GetFormat(EnumDisposition disposition)
        {
            switch (disposition)
            {
                case EnumDisposition.EnteteFiltreRupture: return LibelleEntete;
                case EnumDisposition.ValeurFiltreRupture: return ValeurEntete;
                case EnumDisposition.ListingLibelle: return LibelleListing;
                case EnumDisposition.Ligne1: return Ligne1Listing;
                case EnumDisposition.Ligne2: return Ligne2Listing;
                case EnumDisposition.SousTotal: return SousTotalListing;
                case EnumDisposition.Total: return TotalListing;
                case EnumDisposition.TitreRapport: return TitreReport;
                // Any disposition not listed above reaches return null, so callers must check the
                // result.
                default:
                    break;
            }
            return null;
        }
        #endregion
        #region Conversion vers du code
        /// <summary>
        /// Builds a new instance from the two arguments: the format name comes from the first, the
        /// zebra flag from the second, and each Format from Format.SetConvertFromCodeCsharp given
        /// the matching pair. The initializer runs after the constructor, so the InitProprietes
        /// defaults are replaced. Both arguments are dereferenced and must be non-null.
        /// </summary>
        internal static FormatListing ConvertFromCodeCsharp(FormatListing formatListingFormatListing, FormatListing elementCopieFormatListing)
        {
            return new FormatListing()
            {
                NomModeleFormat = formatListingFormatListing.NomModeleFormat,
                LibelleListing = Format.SetConvertFromCodeCsharp(formatListingFormatListing.LibelleListing, elementCopieFormatListing.LibelleListing),
                Ligne1Listing = Format.SetConvertFromCodeCsharp(formatListingFormatListing.Ligne1Listing, elementCopieFormatListing.Ligne1Listing),
                Ligne2Listing = Format.SetConvertFromCodeCsharp(formatListingFormatListing.Ligne2Listing, elementCopieFormatListing.Ligne2Listing),
                SousTotalListing = Format.SetConvertFromCodeCsharp(formatListingFormatListing.SousTotalListing, elementCopieFormatListing.SousTotalListing),
                TotalListing = Format.SetConvertFromCodeCsharp(formatListingFormatListing.TotalListing, elementCopieFormatListing.TotalListing),
                LibelleEntete = Format.SetConvertFromCodeCsharp(formatListingFormatListing.LibelleEntete, elementCopieFormatListing.LibelleEntete),
                ValeurEntete = Format.SetConvertFromCodeCsharp(formatListingFormatListing.ValeurEntete, elementCopieFormatListing.ValeurEntete),
                TitreReport = Format.SetConvertFromCodeCsharp(formatListingFormatListing.TitreReport, elementCopieFormatListing.TitreReport),
                IsFormatZebre = elementCopieFormatListing.IsFormatZebre
            };
        }
        #endregion
        #region QueToujoursEnregistrer
        /// <summary>
        /// Puts true under IsZebraFormat when the group lacks that key and leaves an existing
        /// value, true or false, unchanged; it returns success in every case.
        /// </summary>
        private RetourAvecErreur QueToujoursEnregistrer(GroupePersistantDico groupe)
        {
            if (!groupe.Contains("IsZebraFormat"))
            {
                groupe.AjouterValeur(true, "IsZebraFormat");
            }

            return RetourAvecErreur.OperationReussie;
        }
        #endregion
        #region CreerInstance
        public ICopyable CreerInstance()
        {
            return new FormatListing();
        }
        #endregion
        #region Charger
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur retourAvecListErreur = new RetourAvecListErreur();
            // Runs first so that the zebra flag read further down finds a value under
            // IsZebraFormat.
            RetourAvecErreur retourAvecErreur = QueToujoursEnregistrer(groupe);
            if (!retourAvecErreur.IsOperationReussie)
            {
                retourAvecListErreur.Add(retourAvecErreur);
                return retourAvecListErreur;
            }

            // Falls back to the same default name as InitProprietes when FormatName is absent.
            this.NomModeleFormat = groupe.GetProprieteAndRemove("FormatName", null, "fTelbeZaViolet");

            // The properties are not reassigned here; each existing Format goes to
            // ChargerIEnregistrable with its current key and the alternate key matching its
            // CleGray.
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, LibelleListing, "ListingLabel", "rnpLibelleListing");
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, Ligne1Listing, "Row1Listing", "rnpLigne1Listing");
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, Ligne2Listing, "Row2Listing", "rnpLigne2Listing");
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, SousTotalListing, "SubTotalListing", "rnpSousTotalListing");
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, TotalListing, "TotalListing", "rnpTotalListing");
            
            // IsFormatZebre is the alternate key; by this point a group that had no IsZebraFormat
            // key already holds true under it.
            this.IsFormatZebre = groupe.GetProprieteAndRemove<bool>("IsZebraFormat", "IsFormatZebre", false);
            
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, LibelleEntete, "HeaderLabel", "rnpLibelleFiltreRupture");
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, ValeurEntete, "HeaderValue", ConstantePersistance.RNP_VALEUR_FILTRE_RUPTURE);
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, TitreReport, "ListingTitle", null);

            return retourAvecListErreur;
        }
        #endregion
        #region Enregistrer
        /// <summary>
        /// Writes the keys Charger reads, in the same order; renaming a key on one side only makes
        /// Charger miss that value.
        /// </summary>
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur(this.NomModeleFormat, "FormatName");
            groupe.AjouterIEnregistrable(args, LibelleListing, false, "ListingLabel");
            groupe.AjouterIEnregistrable(args, Ligne1Listing, false, "Row1Listing");
            groupe.AjouterIEnregistrable(args, Ligne2Listing, false, "Row2Listing");
            groupe.AjouterIEnregistrable(args, SousTotalListing, false, "SubTotalListing");
            groupe.AjouterIEnregistrable(args, TotalListing, false, "TotalListing");
            groupe.AjouterValeur(IsFormatZebre, "IsZebraFormat");
            groupe.AjouterIEnregistrable(args, LibelleEntete, false, "HeaderLabel");
            groupe.AjouterIEnregistrable(args, ValeurEntete, false, "HeaderValue");
            groupe.AjouterIEnregistrable(args, TitreReport, false, "ListingTitle");
        }
        #endregion
        #region Copy
        /// <summary>
        /// Plain values are assigned, while each Format copies into the instance this object
        /// already holds, so the Format references themselves never change.
        /// </summary>
        public void Copy(ICopyable  elementACopier, CopyArgs copyArgs)
        {
            // Any other type throws InterneException naming both types; a null argument also fails
            // this test, and the GetType call in the message then throws NullReferenceException.
            if (elementACopier is not FormatListing elementCopieFormatListing)
            {
                throw new InterneException("Le type " + elementACopier.GetType() + " n'est pas de type " + this.GetType());
            }

            NomModeleFormat = elementCopieFormatListing.NomModeleFormat;
            LibelleListing.Copy(elementCopieFormatListing.LibelleListing, copyArgs);
            Ligne1Listing.Copy(elementCopieFormatListing.Ligne1Listing, copyArgs);
            Ligne2Listing.Copy(elementCopieFormatListing.Ligne2Listing, copyArgs);
            SousTotalListing.Copy(elementCopieFormatListing.SousTotalListing, copyArgs);
            TotalListing.Copy(elementCopieFormatListing.TotalListing, copyArgs);
            IsFormatZebre = elementCopieFormatListing.IsFormatZebre;
            LibelleEntete.Copy(elementCopieFormatListing.LibelleEntete, copyArgs);
            ValeurEntete.Copy(elementCopieFormatListing.ValeurEntete, copyArgs);
            TitreReport.Copy(elementCopieFormatListing.TitreReport, copyArgs);
        }
        #endregion
        #region Initialisation des Proprietes
        /// <summary>
        /// Each Format gets the same tag as its attribute's ValeurParDefaut.
        /// </summary>
        private void InitProprietes()
        {
            NomModeleFormat = "fTelbeZaViolet";
            LibelleListing =new Format() {Tag = "rnpLibelleListing"};
            Ligne1Listing =new Format() {Tag = "rnpLigne1Listing"};
            Ligne2Listing =new Format() {Tag = "rnpLigne2Listing"};
            SousTotalListing =new Format() {Tag = "rnpSousTotalListing"};
            TotalListing =new Format() {Tag = "rnpTotalListing"};
            IsFormatZebre = false;
            LibelleEntete = new Format() {Tag="rnpLibelleFiltreRupture" };
            ValeurEntete = new Format() { Tag = ConstantePersistance.RNP_VALEUR_FILTRE_RUPTURE };

            TitreReport = new Format() {Tag = "TitreReport"};
        }
        #endregion
        #region Cle
        public string Cle => ChaineConstanteBuilder.CLE_CLASSE_FORMAT_LISTING;
        #endregion
    }
}
