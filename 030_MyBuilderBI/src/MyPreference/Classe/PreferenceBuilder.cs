using System;
using System.Collections.Generic;
using System.Linq;

using MyException.FW.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyBuilder.Engine.MyEnum;
using MyBuilder.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyBuilder.BI.BI.Interface;
using MyBuilder.BI.BI.MyEnum;

namespace MyBuilder.BI.MyPreference.Classe
{
    [ClasseAutomatizedAttribute(Cle = "Preference", HasPostCharger = true, HasPostEnregistrer = true)]
    public sealed class PreferenceBuilder : MyKernel.BI.MyPreference.PreferenceBase, IFormatListingOwner, IFormatReportOwner, IFormatTableauCroiseOwner
    {
        private const string NomModeleFormatSurcharge = "FormatSurcharge";
        private const string CleAncienneMemoireMax = "MaxMemoireAutorisee";

        #region Constructeur

        public PreferenceBuilder()
        {
            this.Initialiser();
        }

        #endregion Constructeur

        #region Propriétés

        /// <summary>
        /// Propriéte indiquant si les réglages de préférence doivent-être systématiquement appliqué lors du chargement d'un formulaire.
        /// </summary>
        [ProprieteAutomatizedAttribute(Cle = "IsAlwaysApplyPreferences", ValeurParDefaut = false)]
        public bool IsToujoursAppliquerPreference { get; set; }

        /// <summary>
        /// Demamde de confirmation de la suppression d'un element de report
        /// </summary>
        [ProprieteAutomatizedAttribute(Cle = "IsConfirmDeleteItemReport", ValeurParDefaut = true)]
        public bool IsConfirmationSuppressionElementReport { get; set; }

        /// <summary>
        /// Demamde de proposition de recuperation d'un report
        /// </summary>
        [ProprieteAutomatizedAttribute(Cle = "IsShowReportRecovery", ValeurParDefaut = true)]
        public bool IsInviteRecuperationReport { get; set; }

        /// <summary>
        ///  Propositions à l'utilisateur d'ouvrir le fichier une fois exporté en zoom.
        /// </summary>
        [ProprieteAutomatizedAttribute(Cle = "IsProposerOuvrirExportZoom", ValeurParDefaut = true)]
        public bool IsProposerOuvrirExportZoom { get; set; }

        /// <summary>
        ///  Demande à l'utilisateur l'enregistrement des modifications effectué sur un classeur
        /// </summary>
        [ProprieteAutomatizedAttribute(Cle = "IsDemandSaveExcel", ValeurParDefaut = true)]
        public bool IsDemandeEnregistrerClasseur { get; set; }

        /// <summary>
        /// Si la propriété est sélectionnée, le processus de saisie de zoom ne l'actualise pas les valeurs acquises ainsi que les attributs de calcul
        /// des indicateurs à chaque saisie.
        /// </summary>
        [ProprieteAutomatizedAttribute(Cle = "IsManualRecalculationOfZoom", ValeurParDefaut = false)]
        public bool IsCalculManuelZoom { get; set; }

        /// <summary>
        /// Propriétés génériques du report
        /// </summary>
        [ProprieteAutomatizedAttribute(Cle = "MainProperties", ValeurParDefaut = "$new ProprieteGenerale(null)$",
            TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public ProprieteGenerale ProprieteGenerale { get; private set; }

        /// <summary>
        /// Propriétés Tableau croisé du report
        /// </summary>
        [ProprieteAutomatizedAttribute(Cle = "CrossedTableProperties", ValeurParDefaut = "$new ProprieteTableauCroise()$",
            TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public ProprieteTableauCroise ProprieteTableauCroise { get; private set; }

        /// <summary>
        /// Indique si un total en ligne doit être ajouté aux tableaux croisés
        /// (préférence analyse)</summary>
        [ProprieteAutomatizedAttribute(Cle = "IsAddRowTotal", ValeurParDefaut = true)]
        public bool IsAjouterTotauxEnLigne { get; set; }

        /// <summary>
        /// Indique si un total en colonne doit être ajouté aux tableaux croisés
        /// (préférence analyse)</summary>
        [ProprieteAutomatizedAttribute(Cle = "IsAddColumnTotal", ValeurParDefaut = true)]
        public bool IsAjouterTotauxEnColonne { get; set; }

        #region IFormatListingOwner

        EnumAffectationFormat IFormatReportOwner.AffectationFormat { get; set; }

        private static EnumDispositionEnteteTableau ConvertEnumDispositionEnteteTableauGrey(string dateString)
        {
            EnumDispositionEnteteTableau enumGrey;

            // When the full text is not a member name, retries without its first three characters;
            // if both parses fail, the result is the enum's default value. A string shorter than
            // three characters makes Substring throw.
            if (!Enum.TryParse(dateString, out enumGrey))
                Enum.TryParse(dateString.Substring(3), out enumGrey);

            return enumGrey;
        }

        /// <summary>
        /// Values stored under the older "DispositionEntete" key are read through
        /// ConvertEnumDispositionEnteteTableauGrey.
        /// </summary>
        [ProprieteAutomatizedAttribute(Cle = "HeaderDisposition", CleGray = "DispositionEntete", NomFonctionConvertionGrayPink = "ConvertEnumDispositionEnteteTableauGrey",
            ValeurParDefaut = EnumDispositionEnteteTableau.LibelleSurValeur)]
        public EnumDispositionEnteteTableau DispositionEntete { get; set; }

        /// <summary>
        /// Indique si le format tableau a été surchargé au niveau des préférences de report
        /// </summary>
        [ProprieteAutomatizedAttribute(Cle = "IsOverloadedTableFormat", ValeurParDefaut = false)]
        public bool IsFormatTableauSurcharge { get; set; }

        /// <summary>
        /// The empty key and ConditionCharger "false" keep the automated loader from reading this
        /// format; ChargerMasqueEtFormat loads it by hand and Enregistrer saves it with an empty
        /// key.
        /// </summary>
        [ProprieteAutomatizedAttribute(Cle = "", ValeurParDefaut = "$new FormatTableauCroise()$",
            TypeDeCopie = EnumCasDeCopie.TypeDObjet, ConditionCharger = "false")]
        public FormatTableauCroise FormatTableauCroise { get; private set; }

        /// <summary>
        /// Indique si le format listing a été surchargé au niveau des préférences de report
        /// </summary>
        [ProprieteAutomatizedAttribute(Cle = "IsOverloadedListingFormat", ValeurParDefaut = false)]
        public bool IsFormatListingSurcharge { get; set; }

        /// <summary>
        /// Same rule as FormatTableauCroise: loaded by hand in ChargerMasqueEtFormat and saved with
        /// an empty key.
        /// </summary>
        [ProprieteAutomatizedAttribute(Cle = "", ValeurParDefaut = "$new FormatListing()$",
            TypeDeCopie = EnumCasDeCopie.TypeDObjet, ConditionCharger = "false")]
        public FormatListing FormatListing { get; private set; }

        #endregion IFormatListingOwner
        /// <summary>
        /// Propriétés liste du report
        /// </summary>
        [ProprieteAutomatizedAttribute(Cle = "ListingProperties", ValeurParDefaut = "$new ProprieteListing()$",
            TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public ProprieteListing ProprieteListing { get; private set; }

        /// <summary>
        /// Indique si un total doit être ajouté aux listings
        /// (préférence analyse)</summary>
        [ProprieteAutomatizedAttribute(Cle = "IsAddListingTotal", ValeurParDefaut = false)]
        public bool IsAjouterTotauxListing { get; set; }

        #region Masques d'affichage
        /// <summary>
        /// Not persisted through the attribute; saved by AjouterMasqueEtFormat and loaded by
        /// ChargerMasqueEtFormat.
        /// </summary>
        [ProprieteAutomatizedAttribute(Cle = "DisplayMasks", ValeurParDefaut = "$d => new MasqueAffichage()$", IsPersistant = false,
            TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<MasqueAffichage> MasquesAffichage { get; private set; }
        #endregion Masques d'affichage

        #region Paramétrage indicateur
        /// <summary>
        /// nombre maximum de mo autorisés pour le chargement des données en memoire
        /// </summary>
        [ProprieteAutomatizedAttribute(Cle = "MaxAllowedMemory", ValeurParDefaut = 2, TypeDeCopie = EnumCasDeCopie.TypeDeBase)]
        public int MaxAllowedMemory { get; set; }
        #endregion Paramétrage indicateur

        #region Paramétrages des indicateurs
        /// <summary>
        /// Propriétés des éléments graphiques du report
        /// </summary>
        [ProprieteAutomatizedAttribute(Cle = "GraphicProperties", ValeurParDefaut = "$new ProprieteGraphique()$",
            TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public ProprieteGraphique ProprieteGraphique { get; private set; }

        /// <summary>
        /// Propriétés des éléments graphiques du report
        /// </summary>
        [ProprieteAutomatizedAttribute(Cle = "GaugeProperties", ValeurParDefaut = "$new ProprieteJauge()$",
            TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public ProprieteJauge ProprieteJauge { get; private set; }
        #endregion Paramétrages des indicateurs

        #region Liste des modèles récents

        [ProprieteAutomatizedAttribute(Cle = "LastUsedModels", ValeurParDefaut = "$d => new ModeleRecent()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<ModeleRecent> ModelesRecents { get; private set; }

        #endregion Liste des modèles récents
        #endregion Propriétés

        #region Méthode
        /// <summary>
        /// Applique les préférences de tableau croisé (actif ou non)
        /// </summary>
        /// <param name="report"></param>
        /// <param name="IsApresChargement"></param>
        public void AppliquerPreferenceTableauCroise(ReportExecutableBase report, bool IsApresChargement, bool isNewReport = false, bool canTotalsBeCleared = false)
        {
            report.ProprieteTableauCroise.IsAfficheLibelleLigne = this.ProprieteTableauCroise.IsAfficheLibelleLigne;
            report.ProprieteTableauCroise.IsAfficheLibelleColonne = this.ProprieteTableauCroise.IsAfficheLibelleColonne;
            report.ProprieteTableauCroise.IsAfficheLibelleIndicateur = this.ProprieteTableauCroise.IsAfficheLibelleIndicateur;
            report.ProprieteTableauCroise.IsFusion = this.ProprieteTableauCroise.IsFusion;
            report.ProprieteTableauCroise.IsPositionIndicateurAmont = this.ProprieteTableauCroise.IsPositionIndicateurAmont;
            report.ProprieteTableauCroise.ProprieteTotalEnLigne.PositionTotal = this.ProprieteTableauCroise.ProprieteTotalEnLigne.PositionTotal;
            report.ProprieteTableauCroise.ProprieteTotalEnColonne.PositionTotal = this.ProprieteTableauCroise.ProprieteTotalEnColonne.PositionTotal;

            // A simple listing being reapplied after load keeps its totals and the two total
            // blocks below are skipped. The general display settings and total positions above are
            // copied in every case.
#if AUTRE_VERSION_REPORT
            if (!IsApresChargement || (IsApresChargement && report.TypeReport != EnumTypeReport.ListingSimple))
#endif
            {
                // A new report always gets one sum total added, even if it already has totals. An
                // existing report gets one only when it has none, so reapplying never stacks
                // duplicates.
                if (this.IsAjouterTotauxEnLigne && isNewReport || (this.IsAjouterTotauxEnLigne && !isNewReport && report.ProprieteTableauCroise.ProprieteTotalEnLigne.Totaux.Count == 0))
                {
                    var totalLigne = new Total(ProprieteTotal.GetLibelle(MyKernel.BI.BI.MyEnum.EnumAgregation.Somme, false));
                    report.ProprieteTableauCroise.ProprieteTotalEnLigne.Totaux.Add(totalLigne);
                }
                else
                    if (canTotalsBeCleared)
                {
                    report.ProprieteTableauCroise.ProprieteTotalEnLigne.Totaux.Clear();
                }

                if (this.IsAjouterTotauxEnColonne && isNewReport || (this.IsAjouterTotauxEnColonne && !isNewReport && report.ProprieteTableauCroise.ProprieteTotalEnColonne.Totaux.Count == 0))
                {
                    var totalColonne = new Total(ProprieteTotal.GetLibelle(MyKernel.BI.BI.MyEnum.EnumAgregation.Somme, false));
                    report.ProprieteTableauCroise.ProprieteTotalEnColonne.Totaux.Add(totalColonne);
                }
                else
                    if (canTotalsBeCleared)
                {
                    report.ProprieteTableauCroise.ProprieteTotalEnColonne.Totaux.Clear();
                }
            }
        }

        /// <summary>
        /// Applique les préférences de listings
        /// </summary>
        /// <param name="report"></param>
        public void AppliquerPreferenceListing(ReportExecutableBase report, bool isNewReport = false, bool canTotalsBeCleared = false)
        {
            report.ProprieteListing.IsAfficheLibelleListing = this.ProprieteListing.IsAfficheLibelleListing;
            report.ProprieteListing.IsDistinct = this.ProprieteListing.IsDistinct;
            report.ProprieteListing.ProprieteTotalListing.PositionTotal = this.ProprieteListing.ProprieteTotalListing.PositionTotal;

            // Same rule as the crossed table totals: always added on a new report, added on an
            // existing one only when empty, cleared only when canTotalsBeCleared is set.
            if (this.IsAjouterTotauxListing && isNewReport || (this.IsAjouterTotauxListing && !isNewReport && report.ProprieteListing.ProprieteTotalListing.Totaux.Count == 0))
            {
                var totalColonne = new Total(ProprieteTotal.GetLibelle(MyKernel.BI.BI.MyEnum.EnumAgregation.Somme, false));
                report.ProprieteListing.ProprieteTotalListing.Totaux.Add(totalColonne);
            }
            else
                if (canTotalsBeCleared)
            {
                report.ProprieteListing.ProprieteTotalListing.Totaux.Clear();
            }
        }

        public void AppliquerPreferenceProprieteCellule(ReportExecutableBase report)
        {
            report.ProprieteGraphique.BackColor1 = this.ProprieteGraphique.BackColor1;
            report.ProprieteGraphique.BackColor2 = this.ProprieteGraphique.BackColor2;
            report.ProprieteGraphique.Border = this.ProprieteGraphique.Border;
            report.ProprieteGraphique.BorderColor = this.ProprieteGraphique.BorderColor;
            report.ProprieteGraphique.TotalColor = this.ProprieteGraphique.TotalColor;
            report.ProprieteGraphique.PositiveColor = this.ProprieteGraphique.PositiveColor;
            report.ProprieteGraphique.NegativeColor = this.ProprieteGraphique.NegativeColor;
            report.ProprieteGraphique.IsCoinsArrondi = this.ProprieteGraphique.IsCoinsArrondi;
            report.ProprieteGraphique.HauteurGraphe = this.ProprieteGraphique.HauteurGraphe;
            report.ProprieteGraphique.LargeurGraphe = this.ProprieteGraphique.LargeurGraphe;
            report.ProprieteGraphique.IsAbscisseColonneGraphe = this.ProprieteGraphique.IsAbscisseColonneGraphe;
            report.ProprieteGraphique.IsAjusterTaille = this.ProprieteGraphique.IsAjusterTaille;
            report.ProprieteGraphique.IsConserverProportion = this.ProprieteGraphique.IsConserverProportion;
            report.ProprieteGraphique.PositionGraphe = this.ProprieteGraphique.PositionGraphe;
            report.ProprieteGraphique.PositionLegendeGraphe = this.ProprieteGraphique.PositionLegendeGraphe;
            report.ProprieteGraphique.PositionTitreGraphe = this.ProprieteGraphique.PositionTitreGraphe;
            report.ProprieteGraphique.Proportion = this.ProprieteGraphique.Proportion;
            report.ProprieteGraphique.TypeGraphe = this.ProprieteGraphique.TypeGraphe;

            report.ProprieteJauge.BackColor1 = this.ProprieteJauge.BackColor1;
            report.ProprieteJauge.BackColor2 = this.ProprieteJauge.BackColor2;
            report.ProprieteJauge.Border = this.ProprieteJauge.Border;
            report.ProprieteJauge.BorderColor = this.ProprieteJauge.BorderColor;
            report.ProprieteJauge.IsCoinsArrondi = this.ProprieteJauge.IsCoinsArrondi;
            report.ProprieteJauge.HauteurGraphe = this.ProprieteJauge.HauteurGraphe;
            report.ProprieteJauge.LargeurGraphe = this.ProprieteJauge.LargeurGraphe;
            report.ProprieteJauge.PositionGraphe = this.ProprieteJauge.PositionGraphe;
            report.ProprieteJauge.PositionTitreGraphe = this.ProprieteJauge.PositionTitreGraphe;
            report.ProprieteJauge.TitreGraphe = this.ProprieteJauge.TitreGraphe;
            report.ProprieteJauge.IsConserverProportion = this.ProprieteJauge.IsConserverProportion;
            report.ProprieteJauge.IsAjusterTaille = this.ProprieteJauge.IsAjusterTaille;
            report.ProprieteJauge.TypeJauge = this.ProprieteJauge.TypeJauge;
            report.ProprieteJauge.AffichageValeur = this.ProprieteJauge.AffichageValeur;
            report.ProprieteJauge.Proportion = this.ProprieteJauge.Proportion;
        }

        /// <summary>
        /// Applique les préférences sur un report non actif passé en paramètre.
        /// Cette méthode ne doit pas être appelée sur le report center.
        /// </summary>
        /// <param name="report"></param>
        public void AppliquerPreferenceReportNonActif(ReportExecutableBase report)
        {
            // The report center is never changed by preferences.
            if (report.IsReportCenter)
                return;

            // Pour un listing, les paramétrages d'un tableau croisé n'ont pas grand sens
            if (report.TypeReport != EnumTypeReport.Listing)
            {
                this.AppliquerPreferenceTableauCroise(report, true);
                this.AppliquerPreferenceProprieteCellule(report);
            }

            // Pour un tableau croisé, les paramétrages listings n'ont pas grand sens
            if (report.TypeReport != EnumTypeReport.TableauCroise)
                this.AppliquerPreferenceListing(report);

            // This check is always true here, since the report center returned earlier.
            if (!report.IsReportCenter)
            {
                var reportBI = report as ReportBuilder;

                if (reportBI != null)
                {
                    switch (report.TypeReport)
                    {
                        case EnumTypeReport.TableauCroise:
                            // When the format is overloaded, the report gets the fixed overload
                            // model name instead of the preference's own name.
                            reportBI.FormatTableauCroise.NomModeleFormat = this.IsFormatTableauSurcharge ? NomModeleFormatSurcharge : this.FormatTableauCroise.NomModeleFormat;
                            reportBI.SetFormatTableauCroise(this.FormatTableauCroise);
                            break;
                        case EnumTypeReport.Listing:
                            reportBI.FormatListing.NomModeleFormat = this.IsFormatListingSurcharge ? NomModeleFormatSurcharge : this.FormatListing.NomModeleFormat;
                            // The listing header formats are refreshed from the crossed table
                            // format before the listing format is pushed to the report.
                            this.AppliquerPreferenceFormatsListingTableauCroise();
                            reportBI.SetFormatListing(this.FormatListing);
                            break;
                        default:
                            // Other report types receive both formats.
                            this.AppliquerPreferenceFormatsListingTableauCroise(reportBI);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Applies every preference to an active report: general properties, crossed table,
        /// listing, cell and chart settings, formats, and then the header layout. The totals flags
        /// are passed through to the crossed table and listing steps.
        /// </summary>
        public void AppliquerPreference(ReportExecutableBase report, bool isNewReport = false, bool canTotalsBeCleared = false)
        {
            if (report.IsReportCenter)
                return;

            //Propriétés générales
            report.ProprieteGenerale.IsHorodate = this.ProprieteGenerale.IsHorodate;
            report.ProprieteGenerale.IsSauvegarde = this.ProprieteGenerale.IsSauvegarde;
            report.ProprieteGenerale.IsAutoFit = this.ProprieteGenerale.IsAutoFit;
            report.ProprieteGenerale.DistanceLargeurRupture = this.ProprieteGenerale.DistanceLargeurRupture;
            report.ProprieteGenerale.DistanceHauteurRupture = this.ProprieteGenerale.DistanceHauteurRupture;
            report.ProprieteGenerale.AlignementIndicateur = this.ProprieteGenerale.AlignementIndicateur;

            // Appliquer les préférences sur les propriétés de tableau croisé
            this.AppliquerPreferenceTableauCroise(report, false, isNewReport, canTotalsBeCleared);

            // Appliquer les préférences sur les propriétés de la liste
            this.AppliquerPreferenceListing(report, isNewReport, canTotalsBeCleared);

            // Appliquer les préférences sur les propriétés de la cellule
            this.AppliquerPreferenceProprieteCellule(report);

            if (!report.IsReportCenter)
            {
                var reportBI = report as ReportBuilder;

                if (reportBI != null)
                {
                    this.AppliquerPreferenceFormatsListingTableauCroise(reportBI);
                }
            }

            // Appliquer les préférences sur la disposition à l'entête
            report.DispositionEntete = this.DispositionEntete;
        }

        /// <summary>
        /// Applique les préférences des formats de tableau liste et tableau croisé, 
        /// à partir d'un report BI actif.
        /// </summary>
        /// <param name="report"></param>
        private void AppliquerPreferenceFormatsListingTableauCroise(ReportBuilder report)
        {
            // The model names must be set before the SetFormat calls, which receive the
            // preference's format objects.
            report.FormatTableauCroise.NomModeleFormat = this.IsFormatTableauSurcharge ? NomModeleFormatSurcharge : this.FormatTableauCroise.NomModeleFormat;
            report.FormatListing.NomModeleFormat = this.IsFormatListingSurcharge ? NomModeleFormatSurcharge : this.FormatListing.NomModeleFormat;
            this.AppliquerPreferenceFormatsListingTableauCroise();
            report.SetFormatTableauCroise(this.FormatTableauCroise);
            report.SetFormatListing(this.FormatListing);
        }

        /// <summary>
        /// Applique les préférences des formats de tableau liste et tableau croisé.
        /// </summary>
        private void AppliquerPreferenceFormatsListingTableauCroise()
        {
            //Format des légendes dans le listing
            this.FormatListing.LibelleEntete.Copy(this.FormatTableauCroise.LibelleEntete, CopyArgs.Defaut);
            this.FormatListing.ValeurEntete.Copy(this.FormatTableauCroise.ValeurEntete, CopyArgs.Defaut);
        }
        #endregion Méthode

        #region implementation IPersistable
        /// <summary>
        /// Charge les masques d'affichage et les formats de tableau liste et tableau croisé.
        /// </summary>
        private RetourAvecListErreur ChargerMasqueEtFormat(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            var lisRet = new RetourAvecListErreur();

            lisRet.AddRange(groupe.GetListAndRemove(this.MasquesAffichage, isChargerDepuisGray, args, "DisplayMasks", null, d => new MasqueAffichage()));
            // Entries that failed to load come back as null and are dropped here, so later code
            // can assume every mask is non-null.
            this.MasquesAffichage.RemoveAll(masque => masque == null);

            this.FormatTableauCroise.Charger(groupe, args, isChargerDepuisGray);
            this.FormatListing.Charger(groupe, args, isChargerDepuisGray);
            // The formats must be loaded before the header label and value formats are copied from
            // the crossed table format into the listing format; otherwise the copy would read
            // defaults.
            this.AppliquerPreferenceFormatsListingTableauCroise();

            // Migrates the older memory key: its stored value is divided by 3 and rounded, so an
            // old value of 6 (the default used when it is unreadable) becomes 2, the current
            // default. The key is removed, so the conversion runs only once per stored group.
            if (groupe.Contains(CleAncienneMemoireMax))
                this.MaxAllowedMemory = (int)Math.Round(groupe.GetProprieteAndRemove<int>(CleAncienneMemoireMax, null, 6, null) / 3d);

            return lisRet;
        }

        /// <summary>
        /// Enregistre les masques d'affichage.
        /// </summary>
        private void AjouterMasqueEtFormat(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterFromList(args, this.MasquesAffichage, "DisplayMasks");
        }

        public override ICopyable CreerInstance()
        {
            return new PreferenceBuilder();
        }

        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Initialisation des informations de retour
            var lisRet = new RetourAvecListErreur();

            var lisErreurBase = base.Charger(groupe, args, isChargerDepuisGray);
            // A failed base load is returned at once, and nothing of this class is read from the
            // group.
            if (!lisErreurBase.IsOperationReussie)
                return lisErreurBase;

            #region Lecture de l'objet
            //Always apply preferences
            this.IsToujoursAppliquerPreference = groupe.GetProprieteAndRemove("IsAlwaysApplyPreferences", false);
            this.IsConfirmationSuppressionElementReport = groupe.GetProprieteAndRemove("IsConfirmDeleteItemReport", true);
            this.IsInviteRecuperationReport = groupe.GetProprieteAndRemove("IsShowReportRecovery", true);
            this.IsProposerOuvrirExportZoom = groupe.GetProprieteAndRemove("IsProposerOuvrirExportZoom", true);
            this.IsDemandeEnregistrerClasseur = groupe.GetProprieteAndRemove("IsDemandSaveExcel", true);
            this.IsCalculManuelZoom = groupe.GetProprieteAndRemove("IsManualRecalculationOfZoom", false);

            //Propriétés générales et croisées            
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.ProprieteGenerale,"MainProperties");
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.ProprieteTableauCroise, "CrossedTableProperties");
            this.IsAjouterTotauxEnLigne = groupe.GetProprieteAndRemove("IsAddRowTotal", true);
            this.IsAjouterTotauxEnColonne = groupe.GetProprieteAndRemove("IsAddColumnTotal", true);
            this.IsAjouterTotauxListing = groupe.GetProprieteAndRemove("IsAddListingTotal", false);
            //Propriétés formats, listes et mesures
            this.DispositionEntete = groupe.GetProprieteAndRemove("HeaderDisposition", "DispositionEntete", EnumDispositionEnteteTableau.LibelleSurValeur, ConvertEnumDispositionEnteteTableauGrey);
            this.IsFormatTableauSurcharge = groupe.GetProprieteAndRemove("IsOverloadedTableFormat", false);
            this.IsFormatListingSurcharge = groupe.GetProprieteAndRemove("IsOverloadedListingFormat", false);
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.ProprieteListing, "ListingProperties");
            this.MaxAllowedMemory = groupe.GetProprieteAndRemove("MaxAllowedMemory", 2);
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.ProprieteGraphique, "GraphicProperties");
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.ProprieteJauge, "GaugeProperties");

            //Liste des derniers modèles utilisés
            lisRet.AddRange(groupe.GetListAndRemove(this.ModelesRecents, isChargerDepuisGray, args, EnumCleProp.LastUsedModels.ToString(), null, d => new ModeleRecent()));

            // Runs after every keyed property has been read and removed from the group. Its errors
            // are added only when the load failed, so warnings from a successful format load are
            // not passed on.
            var retourFormat = this.ChargerMasqueEtFormat(groupe, args, isChargerDepuisGray);
            if (!retourFormat.IsOperationReussie)
                lisRet.AddRange(retourFormat);
            #endregion Lecture de l'objet

            return lisRet;
        }

        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            base.Enregistrer(groupe, args);

            #region Sauvegarde de l'industrialisation
            groupe.AjouterValeur(this.IsToujoursAppliquerPreference, "IsAlwaysApplyPreferences", false);
            groupe.AjouterValeur(this.IsConfirmationSuppressionElementReport, "IsConfirmDeleteItemReport", true);
            groupe.AjouterValeur(this.IsInviteRecuperationReport, "IsShowReportRecovery", true);
            groupe.AjouterValeur(this.IsProposerOuvrirExportZoom, "IsProposerOuvrirExportZoom", true);
            groupe.AjouterValeur(this.IsDemandeEnregistrerClasseur, "IsDemandSaveExcel", true);
            groupe.AjouterValeur(this.IsCalculManuelZoom, "IsManualRecalculationOfZoom", false);

            groupe.AjouterIEnregistrable(args, this.ProprieteGenerale, false, "MainProperties");
            groupe.AjouterIEnregistrable(args, this.ProprieteTableauCroise, false, "CrossedTableProperties");
            groupe.AjouterValeur(this.IsAjouterTotauxEnLigne, "IsAddRowTotal", true);
            groupe.AjouterValeur(this.IsAjouterTotauxEnColonne, "IsAddColumnTotal", true);
            groupe.AjouterValeur(this.IsAjouterTotauxListing, "IsAddListingTotal", false);

            // Always written under the new key; the older key is only read, never written.
            groupe.AjouterValeur(this.DispositionEntete, "HeaderDisposition", EnumDispositionEnteteTableau.LibelleSurValeur);
            groupe.AjouterValeur(this.IsFormatTableauSurcharge, "IsOverloadedTableFormat", false);
            // Saved with an empty key, to match the hand-written load in ChargerMasqueEtFormat.
            groupe.AjouterIEnregistrable(args, this.FormatTableauCroise, false, string.Empty);
            groupe.AjouterValeur(this.IsFormatListingSurcharge, "IsOverloadedListingFormat", false);
            groupe.AjouterIEnregistrable(args, this.FormatListing, false, string.Empty);
            groupe.AjouterIEnregistrable(args, this.ProprieteListing, false, "ListingProperties");
            groupe.AjouterValeur(this.MaxAllowedMemory, "MaxAllowedMemory", 2);
            groupe.AjouterIEnregistrable(args, this.ProprieteGraphique, false, "GraphicProperties");
            groupe.AjouterIEnregistrable(args, this.ProprieteJauge, false, "GaugeProperties");

            //Liste des derniers modèles utilisés
            groupe.AjouterFromList(args, this.ModelesRecents, EnumCleProp.LastUsedModels.ToString());

            // Display masks are saved last, mirroring the order in which Charger loads them.
            this.AjouterMasqueEtFormat(groupe, args);
            #endregion Sauvegarde de l'industrialisation
        }
        #endregion implementation IPersistable

        #region IDuplicable
        /// <summary>
        /// Copie les données fournies en paramètres dans l'objet
        /// </summary>
        /// <param name="elementACopier"></param>
        /// <param name="copyArgs"></param>
        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            base.Copy(elementACopier, copyArgs);
            var preferenceBI = elementACopier as PreferenceBuilder;
            // Only another PreferenceBuilder can be copied; any other type throws after the base
            // copy has already run.
            if (preferenceBI == null)
                throw new MyCore.FW.Classe.InterneException("Copie impossible de l'objet " + elementACopier.GetType() + " vers " + this.GetType());

            //Always apply preferences
            this.IsToujoursAppliquerPreference = preferenceBI.IsToujoursAppliquerPreference;
            this.IsConfirmationSuppressionElementReport = preferenceBI.IsConfirmationSuppressionElementReport;
            this.IsInviteRecuperationReport = preferenceBI.IsInviteRecuperationReport;
            this.IsProposerOuvrirExportZoom = preferenceBI.IsProposerOuvrirExportZoom;
            this.IsDemandeEnregistrerClasseur = preferenceBI.IsDemandeEnregistrerClasseur;
            this.IsCalculManuelZoom = preferenceBI.IsCalculManuelZoom;

            //Propriétés générales et croisées
            this.ProprieteGenerale.Copy(preferenceBI.ProprieteGenerale, copyArgs);
            this.ProprieteTableauCroise.Copy(preferenceBI.ProprieteTableauCroise, copyArgs);
            this.IsAjouterTotauxEnLigne = preferenceBI.IsAjouterTotauxEnLigne;
            this.IsAjouterTotauxEnColonne = preferenceBI.IsAjouterTotauxEnColonne;
            this.IsAjouterTotauxListing = preferenceBI.IsAjouterTotauxListing;

            //Propriétés formats, listes et mesures
            this.DispositionEntete = preferenceBI.DispositionEntete;
            this.IsFormatTableauSurcharge = preferenceBI.IsFormatTableauSurcharge;
            // Nested objects are copied into the existing instances rather than replacing them, so
            // references held elsewhere stay valid.
            this.FormatTableauCroise.Copy(preferenceBI.FormatTableauCroise, copyArgs); 
            this.IsFormatListingSurcharge = preferenceBI.IsFormatListingSurcharge;
            this.FormatListing.Copy(preferenceBI.FormatListing, copyArgs);
            this.ProprieteListing.Copy(preferenceBI.ProprieteListing, copyArgs);
            this.MasquesAffichage.CopyList(preferenceBI.MasquesAffichage, copyArgs, null);
            this.MaxAllowedMemory = preferenceBI.MaxAllowedMemory;
            this.ProprieteGraphique.Copy(preferenceBI.ProprieteGraphique, copyArgs);
            this.ProprieteJauge.Copy(preferenceBI.ProprieteJauge, copyArgs);

            //Liste des derniers modèles utilisés
            this.ModelesRecents.CopyList(preferenceBI.ModelesRecents, copyArgs, null);
        }
        #endregion IDuplicable

        #region Autres méthodes
        /// <summary>
        /// Classe permettant d'initialiser les classes mère.
        /// </summary>
        protected override void Initialiser()
        {
            base.Initialiser();

            // These defaults must match the default values given in Charger, Enregistrer and the
            // attributes. Otherwise a value equal to its default may be skipped on save and then
            // read back differently.
            this.IsToujoursAppliquerPreference = false;
            this.IsConfirmationSuppressionElementReport = true;
            this.IsInviteRecuperationReport = true;
            this.IsProposerOuvrirExportZoom = true;
            this.IsDemandeEnregistrerClasseur = true;
            this.IsCalculManuelZoom = false;
            this.ProprieteGenerale = new ProprieteGenerale(null);
            this.ProprieteTableauCroise = new ProprieteTableauCroise();
            this.IsAjouterTotauxEnLigne = true;
            this.IsAjouterTotauxEnColonne = true;
            this.IsAjouterTotauxListing = false;
            this.DispositionEntete = EnumDispositionEnteteTableau.LibelleSurValeur;
            this.IsFormatTableauSurcharge = false;
            this.FormatTableauCroise = new FormatTableauCroise();
            this.IsFormatListingSurcharge = false;
            this.FormatListing = new FormatListing();
            this.ProprieteListing = new ProprieteListing();
            this.MasquesAffichage = new List<MasqueAffichage>();

            // Params graphique
            this.MaxAllowedMemory = 2;
            this.ProprieteGraphique = new ProprieteGraphique();
            this.ProprieteJauge = new ProprieteJauge();

            // Modèles
            this.ModelesRecents = new List<ModeleRecent>();
        }
        #endregion

        #region Autres propriétés
        public override string Cle
        {
            // The persistence key of this object is the Preference format key.
            get { return EnumCleFormat.Preference.ToString(); }
        }

        #endregion Autres propriétés
    }
}
