/*
 * Holds one alert rule attached to a report field (ChampReport): its kind, a format, two detail
 * values, up to four icon-threshold entries and the area it applies to. Instances come from the
 * factory registered in InitialiseFabrique or from CreerInstance, and are then filled by Charger
 * or Copy. Initialiser sets the defaults and is run both by the constructor and at the start of
 * Charger, so a reload never keeps values from an earlier state. Enregistrer and Charger write and
 * read the same keys. Charger also accepts legacy "gray" key names, and both handle the icon
 * entries only when the alert kind is in the icon category. The read-only layout properties query
 * the owning report through Champ.Owner and fall back to false or 0 when that owner is not a
 * ReportExecutableBase.
 */
using MyBuilder.BI.BI.Interface;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.MyEnum;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.FW.Controleur.Fabrique.Base;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTableur.FW.FW;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;
using MyTranslation.FW;
using System;
using System.Linq;

namespace MyBuilder.BI.BI.Classe
{
    [ClasseAutomatized(Cle = "Alert")]
    public class Alerte : IAlerte, ICopyable, IEnregistrable
    {
        #region ClassBase
        /// <summary>
        /// Free-form value that is neither persisted nor copied.
        /// </summary>
        public string Tag { get; set; }
        /// <summary>
        /// Initialiser runs before the identifier is set, so every new instance gets its own GUID.
        /// Charger and Copy may then overwrite that GUID.
        /// </summary>
        protected Alerte()
        {
            Initialiser();
            IdentifiantPourExecution = Guid.NewGuid().ToString();
        }
        protected Alerte(ChampReport champ)
            : this()
        {
            Champ = champ;
        }

        /// <summary>
        /// Registers both a parameterless and a field-taking constructor under the same alert
        /// category. Callers can create an alert with or without an owning field.
        /// </summary>
        public static void InitialiseFabrique()
        {
            FabriqueAlerte.Initialiser(EnumCategorieTypeAlerte.AlerteReport, () => new Alerte());
            FabriqueAlerte.Initialiser(EnumCategorieTypeAlerte.AlerteReport, champ1 => new Alerte(champ1));
        }

        /// <summary>
        /// Written only for TCP/IP execution saves. On load it is read only when the key is
        /// present; otherwise the GUID from construction is kept.
        /// </summary>
        [ProprieteAutomatized(Cle = "ID", ValeurParDefaut = null, ConditionEnregistrer = "args == EnumEnregistrerArgs.ExecutionTCPIP", IsChargerSiPropExiste = true, IsInitialiser = false)]
        public string IdentifiantPourExecution
        {
            get;
            set;
        }

        /// <summary>
        /// Owning field; it is never persisted and is set only by the constructor, ChangeOwner or
        /// Copy.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, IsInitialiser = false)]
        public ChampReport Champ { get; private set; }

        /// <summary>
        /// Starts true and is reset to true by Initialiser. Copy and persistence never change it,
        /// so it stays true unless code elsewhere sets it.
        /// </summary>
        [ProprieteAutomatized(IsCopyable = false, IsPersistant = false, ValeurParDefaut = true)]
        public bool IsActif
        {
            get;
            private set;
        }

        /// <summary>
        /// Charger reads this from "Alert2007" or the legacy "Alerte2007" key and converts the
        /// stored text with ConvertIEnregistrable.
        /// </summary>
        [ProprieteAutomatized(Cle = "Alert2007", CleGray = "Alerte2007", NomFonctionConvertionGrayPink = "ConvertEnumAlerteAvancedGrey", ValeurParDefaut = EnumAlerteAvanced.BarresDeDonnees)]
        public EnumAlerteAvanced TypeAlerteAvancee
        {
            get;
            set;
        }

        /// <summary>
        /// First tries the stored text after passing it through ConvertisseurGrayHelper, then the
        /// raw text. If both parses fail, Enum.TryParse leaves the result at the enum's default
        /// value.
        /// </summary>
        private static EnumAlerteAvanced ConvertIEnregistrable(string arg)
        {
            EnumAlerteAvanced res;
            if (!Enum.TryParse(ConvertisseurGrayHelper.ConvertStringEnum(arg), out res))
                Enum.TryParse(arg, out res);
            return res;
        }

        [ProprieteAutomatized(Cle = "Alert2007F", CleGray = "Alerte2007F", ValeurParDefaut = 0)]
        public int FormatAvanced
        {
            get;
            set;
        }

        [ProprieteAutomatized(Cle = "Alert2007D1", CleGray = "Alerte2007D1", ValeurParDefaut = "")]
        public string Detail1
        {
            get;
            set;
        }

        [ProprieteAutomatized(Cle = "Alert2007D2", CleGray = "Alerte2007D2", ValeurParDefaut = "")]
        public string Detail2
        {
            get;
            set;
        }

        [ProprieteAutomatized(Cle = "IsShowHeader", CleGray = "IsAfficherEntete", ValeurParDefaut = false)]
        public bool IsAfficherEntete
        {
            get;
            set;
        }

        [ProprieteAutomatized(Cle = "ApplyA", CleGray = "AppliqueA", ValeurParDefaut = EnumAlerteAppliqueA.Zone)]
        public EnumAlerteAppliqueA AppliqueA
        {
            get;
            set;
        }

        [ProprieteAutomatized(Cle = "IsFormatAuto", ValeurParDefaut = true)]
        public bool IsFormatAutomatique
        {
            get;
            set;
        }

        [ProprieteAutomatized(Cle = "IsIconInverted", ValeurParDefaut = false)]
        public bool IsInverseIcone
        {
            get;
            set;
        }

        /// <summary>
        /// Created by Initialiser and copied in place by Copy, so the instance is replaced only
        /// when Initialiser runs again.
        /// </summary>
        [ProprieteAutomatized(Cle = "Format", ValeurParDefaut = "$new Format()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public Format FormatAlerte
        {
            get;
            private set;
        }

        /// <summary>
        /// True only for the single FormatAvanced code 6.
        /// </summary>
        public bool IsFormatPersonnalise => FormatAvanced == 6;

        public IReadOnlyFormat Format => FormatAlerte;

        /// <summary>
        /// Reads from Champ and throws if the alert has no owning field.
        /// </summary>
        public bool IsAfficherValeur => Champ.IsAfficherValeurAlertes;

        /// <summary>
        /// The four icon entries are loaded, saved and copied only while TypeAlerteAvancee is in
        /// the icon category. Otherwise they keep their Initialiser defaults.
        /// </summary>
        [ProprieteAutomatized(Cle = "Property1", CleGray = "Propriete1", ValeurParDefaut = "$new ProprieteJeuIcone()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet, Condition = "TypeAlerteAvancee.GetCategorie() == EnumCategorieAlerteAvancee.Icone")]
        public ProprieteJeuIcone Propriete1
        {
            get;
            private set;
        }

        [ProprieteAutomatized(Cle = "Property2", CleGray = "Propriete2", ValeurParDefaut = "$new ProprieteJeuIcone()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet, Condition = "TypeAlerteAvancee.GetCategorie() == EnumCategorieAlerteAvancee.Icone")]
        public ProprieteJeuIcone Propriete2
        {
            get;
            private set;
        }

        [ProprieteAutomatized(Cle = "Property3", CleGray = "Propriete3", ValeurParDefaut = "$new ProprieteJeuIcone()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet, Condition = "TypeAlerteAvancee.GetCategorie() == EnumCategorieAlerteAvancee.Icone")]
        public ProprieteJeuIcone Propriete3
        {
            get;
            private set;
        }

        [ProprieteAutomatized(Cle = "Property4", CleGray = "Propriete4", ValeurParDefaut = "$new ProprieteJeuIcone()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet, Condition = "TypeAlerteAvancee.GetCategorie() == EnumCategorieAlerteAvancee.Icone")]
        public ProprieteJeuIcone Propriete4
        {
            get;
            private set;
        }
        /// <summary>
        /// Accepts indexes 1 to 4, matching Propriete1..Propriete4; any other value throws
        /// InterneException.
        /// </summary>
        public EnumOperateurTableur GetOperateurIcone(int indexIcone)
        {
            switch (indexIcone)
            {
                case 1: return Propriete1.Operateur;
                case 2: return Propriete2.Operateur;
                case 3: return Propriete3.Operateur;
                case 4: return Propriete4.Operateur;
            }
            throw new InterneException("Index d'icone doit etre entre 1 et 3 : " + indexIcone);
        }
        /// <summary>
        /// Same 1 to 4 mapping as GetOperateurIcone, returning the threshold value text.
        /// </summary>
        public string GetValeurIcone(int indexIcone)
        {
            switch (indexIcone)
            {
                case 1: return Propriete1.Valeur;
                case 2: return Propriete2.Valeur;
                case 3: return Propriete3.Valeur;
                case 4: return Propriete4.Valeur;
            }
            throw new InterneException("Index d'icone doit etre entre 1 et 3 : " + indexIcone);
        }
        /// <summary>
        /// True when the entry at the given index (1 to 4) is typed as a percentage; any other
        /// index throws.
        /// </summary>
        public bool GetTypeIconeIsPourcentage(int indexIcone)
        {
            switch (indexIcone)
            {
                case 1: return Propriete1.Type == EnumTypeProprieteJeuIcone.Pourcentage;
                case 2: return Propriete2.Type == EnumTypeProprieteJeuIcone.Pourcentage;
                case 3: return Propriete3.Type == EnumTypeProprieteJeuIcone.Pourcentage;
                case 4: return Propriete4.Type == EnumTypeProprieteJeuIcone.Pourcentage;
            }
            throw new InterneException("Index d'icone doit etre entre 1 et 3 : " + indexIcone);
        }
        public string GetValeurDetail1()
        {
            return GetValeurDetail(Detail1);
        }

        public string GetValeurDetail2()
        {
            return GetValeurDetail(Detail2);
        }

        /// <summary>
        /// Normalises a detail for output. A value starting with "=" is returned as is. Each type
        /// branch then runs only when the field's aggregated type matches, or when there is no
        /// field. With no field, the branches are tried in order and the first successful parse
        /// wins. Unparsed text falls through unchanged. The detail must not be null.
        /// </summary>
        private string GetValeurDetail(string detail)
        {
            if (detail.StartsWith("=", StringComparison.OrdinalIgnoreCase))
                return detail;

            if (Champ == null || Champ.TypeAvecAgregation.IsNumerique())
            {
                // Parsed with the current culture and re-emitted by decimal.ToString, so a value
                // such as "1.50" comes back as "1.50" in a culture that uses '.' as the decimal
                // separator.
                var valueToDecimal = ConverterHelper.ToDecimal(detail, System.Globalization.NumberFormatInfo.CurrentInfo);
                if (valueToDecimal.IsOperationReussie)
                    return valueToDecimal.Retour.Value.ToString();
            }
            if (Champ == null || Champ.TypeAvecAgregation.IsIn(EnumChamp.Date, EnumChamp.DateHeure))
            {
                // Dates become their OLE Automation serial number, written with the current
                // culture.
                if (DateTime.TryParse(detail, out var myDT))
                    return myDT.ToOADate().ToString(System.Globalization.CultureInfo.CurrentCulture);
            }
            if (Champ == null || Champ.TypeAvecAgregation == EnumChamp.Heure)
            {
                // Times become fractions of a day: "06:00" gives TotalDays 0.25, written as "0.25"
                // under a '.' decimal culture.
                if (TimeSpan.TryParse(detail, out var ts))
                    return ts.TotalDays.ToString(System.Globalization.CultureInfo.CurrentCulture);
            }
            if (Champ == null || Champ.TypeAvecAgregation == EnumChamp.Texte)
            {
                // Quote handling applies only to text-zone-change alerts on text fields (or when
                // there is no field). Other text alerts return the detail unchanged.
                if (TypeAlerteAvancee == EnumAlerteAvanced.ChangeZoneTexte)
                {
                    // For column or row header targets, the detail is passed to
                    // StringHelper.FormaterAvecDelimiteurs with double quotes as both delimiters.
                    if (AppliqueA.IsIn(EnumAlerteAppliqueA.ColonneEnTete, EnumAlerteAppliqueA.LigneEnTete))
                        return StringHelper.FormaterAvecDelimiteurs(detail, "\"", "\"", false);
                    // For other targets, every leading and trailing double quote is removed, e.g.
                    // "\"abc\"" becomes "abc".
                    return detail.Trim('"');
                }
            }
            return detail;
        }

        /// <summary>
        /// Persisted only for TCP/IP execution saves, with -1 as the default. Charger reads it only
        /// when the key exists, so otherwise the current value is kept.
        /// </summary>
        [ProprieteAutomatized(Cle = "IndexRowColumn", ValeurParDefaut = -1, ConditionEnregistrer = "args == EnumEnregistrerArgs.ExecutionTCPIP", IsChargerSiPropExiste = true, IsInitialiser = false)]
        public int IndexLigneColonne
        {
            get;
            set;
        }


        /// <summary>
        /// Carries no persistence attribute and is not touched by Initialiser, Copy, Charger or
        /// Enregistrer.
        /// </summary>
        public int IndexColonneCelluleHautGauche
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// False without an executable report owner; otherwise true when the listing, column and
        /// row total counts sum to anything other than 0.
        /// </summary>
        public bool HasTotal => Champ is { Owner: ReportExecutableBase report } && report.CountTotauxListing() + report.CountTotauxColonne() + report.CountTotauxLigne() != 0;

        /// <summary>
        /// Returns 0 without an executable report owner. Listing reports use the listing total
        /// position; all other report types use the crosstab row total position, cast to int.
        /// </summary>
        public int GetPositionTotal
        {
            get
            {
                if (Champ is not { Owner: ReportExecutableBase report })
                {
                    return 0;
                }

                if (IsListing)
                {
                    return (int)report.ProprieteListing.ProprieteTotalListing.PositionTotal;
                }
                return (int)report.ProprieteTableauCroise.ProprieteTotalEnLigne.PositionTotal;
            }
        }

        /// <summary>
        /// This and the following label and title flags all return false when the owner is not a
        /// ReportExecutableBase.
        /// </summary>
        public bool HasLibelleVisible
        {
            get
            {
                if (Champ is { Owner: ReportExecutableBase report })
                {
                    return report.ProprieteListing.IsAfficheLibelleListing;
                }
                return false;
            }
        }

        public bool HasLibelleColonneVisible
        {
            get
            {
                if (Champ is { Owner: ReportExecutableBase report })
                {
                    return report.ProprieteTableauCroise.IsAfficheLibelleColonne;
                }
                return false;
            }
        }

        public bool HasLibelleLigneVisible
        {
            get
            {
                if (Champ is { Owner: ReportExecutableBase report })
                {
                    return report.ProprieteTableauCroise.IsAfficheLibelleLigne;
                }
                return false;
            }
        }

        public bool HasLibelleIndicateurVisible
        {
            get
            {
                if (Champ is { Owner: ReportExecutableBase report })
                {
                    return report.ProprieteTableauCroise.IsAfficheLibelleIndicateur;
                }
                return false;
            }
        }

        /// <summary>
        /// A title counts as visible only if its original text contains a non-whitespace character.
        /// </summary>
        public bool HasTitreVisible
        {
            get
            {
                if (Champ is { Owner: ReportExecutableBase report })
                {
                    return !string.IsNullOrWhiteSpace(report.ProprieteGenerale.TitreReport.TexteOrigine);
                }
                return false;
            }
        }

        public int NombreChampsColonne
        {
            get
            {
                if (Champ is { Owner: ReportExecutableBase report })
                {
                    // Only column fields that are both visible and active are counted, so hidden
                    // fields do not shift positions.
                    return report.ChampColonnes.Count(x => x.IsVisible && x.IsActif);
                }
                return 0;
            }
        }

        public int NombreColonnes
        {
            get
            {
                if (Champ is { Owner: ReportExecutableBase report })
                {
                    // Counts listing fields that are both visible and active.
                    return report.ChampListings.Count(x => x.IsVisible && x.IsActif);
                }
                return 0;
            }
        }

        /// <summary>
        /// IsListing and IsTableau can both be false, either for other report types or when there
        /// is no executable report owner.
        /// </summary>
        public bool IsListing
        {
            get
            {
                if (Champ is { Owner: ReportExecutableBase report })
                {
                    return report.TypeReport.IsIn(EnumTypeReport.Listing);
                }
                return false;
            }
        }

        public bool IsTableau
        {
            get
            {
                if (Champ is { Owner: ReportExecutableBase report })
                {
                    return report.TypeReport.IsIn(EnumTypeReport.TableauCroise);
                }
                return false;
            }
        }
        /// <summary>
        /// Joins the translated alert word, the field name and the alert kind label with "_". Trim
        /// affects only the outer ends. This requires Champ to be set.
        /// </summary>
        public string GetLibelle()
        {
            return (Traduction.rs_Alerte + "_" + Champ.Nom + "_" + TypeAlerteAvancee.GetLibelle()).Trim();
        }

        /// <summary>
        /// Requires Champ and its Masque to be set.
        /// </summary>
        public string GetMasque() => Champ.Masque.MasqueNatif;

        /// <summary>
        /// Rebinds the alert to another field, which changes every report-derived property above.
        /// </summary>
        public void ChangeOwner(ChampReport champ)
        {
            Champ = champ;
        }

        /// <summary>
        /// An inactive alert never matches. Otherwise it matches when either detail equals "=" plus
        /// the zone name, ignoring case: zone "Total" matches a detail of "=total".
        /// </summary>
        public bool IsAlertSurZone(string nomZone)
        {
            return IsActif && (Detail1.Equals("=" + nomZone, StringComparison.OrdinalIgnoreCase) || Detail2.Equals("=" + nomZone, StringComparison.OrdinalIgnoreCase));
        }

        #region nouvelles methodes
        /// <summary>
        /// Returns a fresh instance with Initialiser defaults and a new GUID; Copy then fills it.
        /// </summary>
        public virtual ICopyable CreerInstance()
        {
            return new Alerte();
        }

        /// <summary>
        /// Each value is removed from the group as it is read, and the code falls back to the
        /// default when neither key is present. TypeAlerteAvancee must be loaded before the icon
        /// blocks, because it decides whether they are read. FormatAlerte and the icon entries are
        /// loaded into the new instances that Initialiser just created. The returned result
        /// receives no errors in this method.
        /// </summary>
        public virtual RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            //Initialiser : sinon la suite de flags sur IsActif etc le contructeur peremet pas
            Initialiser();

            var retour = new RetourAvecListErreur();

            if (groupe.Contains("ID"))
                IdentifiantPourExecution = groupe.GetProprieteAndRemove<string>("ID");

            TypeAlerteAvancee = groupe.GetProprieteAndRemove("Alert2007", "Alerte2007", EnumAlerteAvanced.BarresDeDonnees, ConvertIEnregistrable);
            FormatAvanced = groupe.GetProprieteAndRemove("Alert2007F", "Alerte2007F", 0);
            Detail1 = groupe.GetProprieteAndRemove("Alert2007D1", "Alerte2007D1", string.Empty);
            Detail2 = groupe.GetProprieteAndRemove("Alert2007D2", "Alerte2007D2", string.Empty);
            IsAfficherEntete = groupe.GetProprieteAndRemove("IsShowHeader", "IsAfficherEntete", false);
            AppliqueA = groupe.GetProprieteAndRemove("ApplyA", "AppliqueA", EnumAlerteAppliqueA.Zone);
            IsFormatAutomatique = groupe.GetProprieteAndRemove("IsFormatAuto", null, true);
            IsInverseIcone = groupe.GetProprieteAndRemove("IsIconInverted", null, false);
            // Format has no legacy key name, unlike the icon entries below.
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, FormatAlerte, "Format");
            if (TypeAlerteAvancee.GetCategorie() == EnumCategorieAlerteAvancee.Icone)
            {
                groupe.ChargerIEnregistrable(isChargerDepuisGray, args, Propriete1, "Property1", "Propriete1");
            }
            if (TypeAlerteAvancee.GetCategorie() == EnumCategorieAlerteAvancee.Icone)
            {
                groupe.ChargerIEnregistrable(isChargerDepuisGray, args, Propriete2, "Property2", "Propriete2");
            }
            if (TypeAlerteAvancee.GetCategorie() == EnumCategorieAlerteAvancee.Icone)
            {
                groupe.ChargerIEnregistrable(isChargerDepuisGray, args, Propriete3, "Property3", "Propriete3");
            }
            if (TypeAlerteAvancee.GetCategorie() == EnumCategorieAlerteAvancee.Icone)
            {
                groupe.ChargerIEnregistrable(isChargerDepuisGray, args, Propriete4, "Property4", "Propriete4");
            }
            // Mirrors Enregistrer, which writes this key only for TCP/IP execution saves.
            if (groupe.Contains("IndexRowColumn"))
                IndexLigneColonne = groupe.GetProprieteAndRemove<int>("IndexRowColumn");
            return retour;
        }



        /// <summary>
        /// Writes only the English key names; the legacy names exist only on the load side. The
        /// identifier and row/column index are written only for TCP/IP execution, so other saves
        /// drop them.
        /// </summary>
        public virtual void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
                groupe.AjouterValeur(IdentifiantPourExecution, "ID", null);

            groupe.AjouterValeur(TypeAlerteAvancee, "Alert2007", EnumAlerteAvanced.BarresDeDonnees);
            groupe.AjouterValeur(FormatAvanced, "Alert2007F", 0);
            groupe.AjouterValeur(Detail1, "Alert2007D1", string.Empty);
            groupe.AjouterValeur(Detail2, "Alert2007D2", string.Empty);
            groupe.AjouterValeur(IsAfficherEntete, "IsShowHeader", false);
            groupe.AjouterValeur(AppliqueA, "ApplyA", EnumAlerteAppliqueA.Zone);
            groupe.AjouterValeur(IsFormatAutomatique, "IsFormatAuto", true);
            groupe.AjouterValeur(IsInverseIcone, "IsIconInverted", false);
            groupe.AjouterIEnregistrable(args, FormatAlerte, false, "Format");
            // Icon entries are written only for icon-category kinds. This matches Charger, which
            // reads them under the same condition.
            if (TypeAlerteAvancee.GetCategorie() == EnumCategorieAlerteAvancee.Icone)
            {
                groupe.AjouterIEnregistrable(args, Propriete1, false, "Property1");
            }
            if (TypeAlerteAvancee.GetCategorie() == EnumCategorieAlerteAvancee.Icone)
            {
                groupe.AjouterIEnregistrable(args, Propriete2, false, "Property2");
            }
            if (TypeAlerteAvancee.GetCategorie() == EnumCategorieAlerteAvancee.Icone)
            {
                groupe.AjouterIEnregistrable(args, Propriete3, false, "Property3");
            }
            if (TypeAlerteAvancee.GetCategorie() == EnumCategorieAlerteAvancee.Icone)
            {
                groupe.AjouterIEnregistrable(args, Propriete4, false, "Property4");
            }
            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
                groupe.AjouterValeur(IndexLigneColonne, "IndexRowColumn", -1);
        }

        /// <summary>
        /// Throws InterneException for anything that is not an Alerte. The copy takes the source's
        /// identifier and shares the same Champ reference. IsActif, Tag and
        /// IndexColonneCelluleHautGauche are not copied.
        /// </summary>
        public virtual void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            if (elementACopier is not Alerte Alerte)
                throw new InterneException("Type " + elementACopier.GetType() + " pas du bon type attendu " + GetType());

            IdentifiantPourExecution = Alerte.IdentifiantPourExecution;
            Champ = Alerte.Champ;
            TypeAlerteAvancee = Alerte.TypeAlerteAvancee;
            FormatAvanced = Alerte.FormatAvanced;
            Detail1 = Alerte.Detail1;
            Detail2 = Alerte.Detail2;
            IsAfficherEntete = Alerte.IsAfficherEntete;
            AppliqueA = Alerte.AppliqueA;
            IsFormatAutomatique = Alerte.IsFormatAutomatique;
            IsInverseIcone = Alerte.IsInverseIcone;
            // Copies into the existing Format instance instead of sharing the source's object.
            FormatAlerte.Copy(Alerte.FormatAlerte, copyArgs);

            // The condition tests the kind just copied from the source, so icon entries follow the
            // source's category.
            if (TypeAlerteAvancee.GetCategorie() == EnumCategorieAlerteAvancee.Icone)
            {
                Propriete1.Copy(Alerte.Propriete1, copyArgs);
            }
            if (TypeAlerteAvancee.GetCategorie() == EnumCategorieAlerteAvancee.Icone)
            {
                Propriete2.Copy(Alerte.Propriete2, copyArgs);
            }
            if (TypeAlerteAvancee.GetCategorie() == EnumCategorieAlerteAvancee.Icone)
            {
                Propriete3.Copy(Alerte.Propriete3, copyArgs);
            }
            if (TypeAlerteAvancee.GetCategorie() == EnumCategorieAlerteAvancee.Icone)
            {
                Propriete4.Copy(Alerte.Propriete4, copyArgs);
            }
            IndexLigneColonne = Alerte.IndexLigneColonne;
        }
        /// <summary>
        /// Called from the constructor and from Charger. It leaves the identifier, Champ, Tag and
        /// both index properties unchanged, and it replaces FormatAlerte and the four icon entries
        /// with new instances.
        /// </summary>
        protected virtual void Initialiser()
        {
            IsActif = true;
            TypeAlerteAvancee = EnumAlerteAvanced.BarresDeDonnees;
            FormatAvanced = 0;
            Detail1 = string.Empty;
            Detail2 = string.Empty;
            IsAfficherEntete = false;
            AppliqueA = EnumAlerteAppliqueA.Zone;
            IsFormatAutomatique = true;
            IsInverseIcone = false;
            FormatAlerte = new Format();
            Propriete1 = new ProprieteJeuIcone();
            Propriete2 = new ProprieteJeuIcone();
            Propriete3 = new ProprieteJeuIcone();
            Propriete4 = new ProprieteJeuIcone();
        }
        /// <summary>
        /// Same key as the class's ClasseAutomatized attribute.
        /// </summary>
        public virtual string Cle => "Alert";
        #endregion
    }
}
