/*
 * Describes the layout of one report table: its size in columns and rows, header offsets, report
 * kind, chart and pivot identifiers, break flags and values, an optional title and listing zone
 * names. Charger rebuilds an instance from a persisted group in a fixed order. _init resets every
 * field, and _charger reads the title and listing zone names. The plain values are then taken out
 * under their current key and gray key. Last, _postCharger adjusts the row counts and the graphic
 * flag using the loaded report type. Enregistrer writes back only the dimensions, first-report
 * flag, break values and title, while Copy duplicates every property of another instance.
 */
using MyBuilder.Engine.MyEnum;
using MyException.FW.Classe;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTableur.FW.FW.Interface;

namespace MyBuilder.BI.BI.Classe
{
    [ClasseAutomatized(Cle = "Structure", HasPostCharger = true, HasPreCharger = true)]
    public sealed partial class StructureTableau : IReportDeTableur, ICopyable, IEnregistrable
    {
        /// <summary>
        /// Persistence keys shared between the property attributes and Charger or Enregistrer;
        /// ETAT_TYPE and the _GRAY constants name keys of the gray format.
        /// </summary>
        public const string TYPE_REPORT = "TypeReport";
        public const string HAS_TITRE_REPORT = "HasTitreReport";
        public const string ETAT_TYPE = "EtatType";
        public const string VALEUR_RUPTURE_GRAY = "ValeurRupture";
        public const string VALEUR_RUPTURE = "RuptureValue";

        public StructureTableau()
        {
            _init();
        }

        /// <summary>
        /// Each dimension is read with its current key and its gray key (CleGray) and defaults to
        /// 0; _postCharger may later add 2 or 3 to NombreLigne and DecalageLigne.
        /// </summary>
        [ProprieteAutomatized(Cle = "NbColumn", CleGray = "Largeur", ValeurParDefaut = 0)]
        public int NombreColonne { get; set; }

        [ProprieteAutomatized(Cle = "NbRow", CleGray = "Hauteur", ValeurParDefaut = 0)]
        public int NombreLigne { get; set; }

        [ProprieteAutomatized(Cle = "ColumnHeight", CleGray = "HauteurColonne", ValeurParDefaut = 0)]
        public int DecalageLigne { get; set; }

        [ProprieteAutomatized(Cle = "RowWidth", CleGray = "LargeurLigne", ValeurParDefaut = 0)]
        public int DecalageColonne { get; set; }
        public const string CLE_IS_PREMIER_REPORT = "IsFirstReport";
        public const string CLE_IS_PREMIER_REPORT_GRAY = "IsPremierReport";

        /// <summary>
        /// Public field rather than property; it defaults to true, and Enregistrer writes it under
        /// IsFirstReport with true as the third argument.
        /// </summary>
        [ProprieteAutomatized(Cle = CLE_IS_PREMIER_REPORT, CleGray = CLE_IS_PREMIER_REPORT_GRAY, ValeurParDefaut = true)]
        public bool IsPremierReport;

        /// <summary>
        /// Maps the gray/pink report type strings to EnumTypeReport, for example TypeReportFlux to
        /// RFlux. Charger passes it to GetProprieteAndRemove for TypeReport, and an unlisted string
        /// throws InterneException instead of falling back to RStandard.
        /// </summary>
        public static EnumTypeReport ConvertEnumTypeReportGrey(string valeur)
        {
            switch (valeur)
            {
                case "TypeReportPromo": return EnumTypeReport.RPromo;
                case "TypeReportLayout": return EnumTypeReport.RPL;
                case "TypeReportLog": return EnumTypeReport.RLogistique;
                case "TypeReportColor": return EnumTypeReport.RColor;
                case "TypeReportStandard": return EnumTypeReport.RStandard;
                case "TypeReportFlux": return EnumTypeReport.RFlux;
                case "TypeReportRang": return EnumTypeReport.RRang;
                case "TypeReportSalon": return EnumTypeReport.RSalon;
                case "TypeReportTableau": return EnumTypeReport.RTableau;
            }
            throw new InterneException("TypeReport inconnu lors de la conversion des types gray/pink vers l'énumération");
        }
        [ProprieteAutomatized(Cle = TYPE_REPORT, CleGray = ETAT_TYPE, ValeurParDefaut = EnumTypeReport.RStandard, ConditionEnregistrer = "false", NomFonctionConvertionGrayPink = "ConvertEnumTypeReportGrey")]
        public EnumTypeReport TypeReport { get; set; }

        /// <summary>
        /// ConditionCharger is false, so Charger leaves this at false from _init until _postCharger
        /// sets it from the GraphicName or GraphicType keys.
        /// </summary>
        [ProprieteAutomatized(Cle = "IsWithGraphic", ValeurParDefaut = false, ConditionEnregistrer = "false", ConditionCharger = "false")]
        public bool IsWithGraphic { get; set; }

        [ProprieteAutomatized(Cle = "GraphicName", CleGray = "NomGraphe", ValeurParDefaut = "", ConditionEnregistrer = "false")]
        public string IdentifiantGraphique { get; private set; }

        [ProprieteAutomatized(Cle = "RealGraphicName", ValeurParDefaut = "", ConditionEnregistrer = "false")]
        public string IdentifiantReelGraphique { get; private set; }

        [ProprieteAutomatized(Cle = "TcdId", ValeurParDefaut = "", ConditionEnregistrer = "false")]
        public string IdentifiantTblCroiseDynamique { get; private set; }

        /// <summary>
        /// Loaded as a list of StructureChampReport built by the factory passed to
        /// GetListAndRemove, and copied element by element through Cloneur.CopyList.
        /// </summary>
        [ProprieteAutomatized(Cle = "FieldSlicers", ValeurParDefaut = "$d => new StructureChampReport()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet, ConditionEnregistrer = "false")]
        public List<StructureChampReport> IdentifiantsSlicers { get; private set; }

        [ProprieteAutomatized(Cle = "HasRupture", ValeurParDefaut = false, ConditionEnregistrer = "false")]
        public bool HasRupture { get; private set; }

        [ProprieteAutomatized(Cle = "HasRuptureLigne", ValeurParDefaut = false, ConditionEnregistrer = "false")]
        public bool HasRuptureLigne { get; set; }

        [ProprieteAutomatized(Cle = "HasRuptureColonne", ValeurParDefaut = false, ConditionEnregistrer = "false")]
        public bool HasRuptureColonne { get; set; }

        [ProprieteAutomatized(Cle = "HasRuptureFeuille", ValeurParDefaut = false, ConditionEnregistrer = "false")]
        public bool HasRuptureFeuille { get; set; }

        /// <summary>
        /// Written only when the list is non-empty, the same test Enregistrer applies before
        /// AjouterFromIList.
        /// </summary>
        [ProprieteAutomatized(Cle = VALEUR_RUPTURE, CleGray = VALEUR_RUPTURE_GRAY, TypeDeCopie = EnumCasDeCopie.ListeDeTypeDeBase, ConditionEnregistrer = "null != ValeurRupture && ValeurRupture.Count > 0")]
        public List<string> ValeurRupture { get; set; }

        [ProprieteAutomatized(Cle = HAS_TITRE_REPORT, ValeurParDefaut = false)]
        public bool HasTitre { get; set; }

        /// <summary>
        /// ConditionCharger is false because _charger loads the title itself from the Title key,
        /// either as a nested group or as a plain string; it is written only when HasTitre is true.
        /// </summary>
        [ProprieteAutomatized(
            Cle = "ReportTitle",
            ValeurParDefaut = "",
            TypeDeCopie = EnumCasDeCopie.TypeDObjet,
            ConditionCharger = "false",
            ConditionEnregistrer = "HasTitre")]
        public TexteFormule TitreReport { get; set; }

        /// <summary>
        /// Rows the title takes above the table: 0 without a title, 1 for RColor and RFlux, and 2
        /// for any other type; for example HasTitre true with RStandard gives 2.
        /// </summary>
        public int DecalageTitre
        {
            get
            {
                if (HasTitre)
                {
                    if (TypeReport.IsIn(EnumTypeReport.RColor, EnumTypeReport.RFlux))
                        return 1;
                    else
                        return 2;
                }
                return 0;
            }

        }
        /// <summary>
        /// Marked not persistent and not written by Enregistrer, yet _charger fills it from
        /// reportTitle, or else from TitreCumul/Title.
        /// </summary>
        [ProprieteAutomatized(Cle = "NameReportZone", ValeurParDefaut = "", IsPersistant = false)]
        public string NomZone { get; set; }

        [ProprieteAutomatized(Cle = "ListingZonesNames", TypeDeCopie = EnumCasDeCopie.ListeDeTypeDeBase, ConditionEnregistrer = "false")]
        public List<string> NomsZonesListing { get; private set; }

        /// <summary>
        /// Reads the parts of the group that need custom handling before Charger takes the plain
        /// values; it only fills TitreReport, NomZone and NomsZonesListing, and it returns success.
        /// </summary>
        private RetourAvecErreur _charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            if (groupe.Contains("Title"))
            {
                // A nested group is loaded into TitreReport; any other value is read as a string
                // and set as the origin text, keeping TitreReport's current language.
                if (groupe.GetDonnee("Title") is GroupePersistantDico)
                    groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.TitreReport, "Title");
                else
                    this.TitreReport.SetTexteOrigine(((ProprieteString)groupe.GetDonnee("Title")).GetValeurString(), this.TitreReport.Langue);
            }

            // reportTitle wins; otherwise the TitreCumul/Title keys are read with an empty
            // default, and when neither is present NomZone stays empty from _init.
            if (groupe.Contains("reportTitle"))
                this.NomZone = groupe.GetPropriete("reportTitle");
            else if (groupe.Contains("TitreCumul", "Title"))
                this.NomZone = groupe.GetPropriete("TitreCumul", "Title", string.Empty);

            // Only one source of listing zone names is read, with FilterNotEmpty taking precedence
            // over ListingCondition; the chosen list is removed from the group.
            if (groupe.Contains("FilterNotEmpty"))
            {
                foreach (GroupePersistantDico sousGroupe in groupe.GetGroupeListAndRemove("FilterNotEmpty").OfType<GroupePersistantDico>
                    ())
                {
                    // A sub-group adds its HideName only when DisplayZone is present and true and
                    // the name is non-empty; list entries that are not groups are skipped by
                    // OfType.
                    if (sousGroupe.Contains("DisplayZone") && sousGroupe.GetPropriete<bool>("DisplayZone"))
                    {
                        if (sousGroupe.Contains("HideName"))
                        {
                            string name = sousGroupe.GetPropriete("HideName", string.Empty);
                            if (!string.IsNullOrEmpty(name))
                                this.NomsZonesListing.Add(name);
                        }
                    }
                }
            }
            else if (groupe.Contains("ListingCondition"))
            {
                foreach (GroupePersistantDico subGroupe in groupe.GetGroupeListAndRemove("ListingCondition").OfType<GroupePersistantDico>())
                {
                    // Same rule as above, using the lower-case keys displayZone and reportTitle.
                    if (subGroupe.Contains("displayZone") && subGroupe.GetPropriete<bool>("displayZone"))
                    {
                        if (subGroupe.Contains("reportTitle"))
                        {
                            string reportTitle = subGroupe.GetPropriete("reportTitle", string.Empty);
                            if (!string.IsNullOrEmpty(reportTitle))
                                this.NomsZonesListing.Add(reportTitle);
                        }
                    }
                }
            }
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Runs after all plain values are loaded because it adds to NombreLigne and DecalageLigne
        /// and tests TypeReport; if it ran earlier, the later loads would overwrite its changes.
        /// </summary>
        private RetourAvecListErreur _postCharger(GroupePersistantDico groupe)
        {
            // A positive BackSpace reserves header rows. For example, BackSpace 1 with no
            // TableHeaderLayout uses LibelleSurValeur, so NombreLigne 10 becomes 12 and
            // DecalageLigne 1 becomes 3. Layouts other than Aucun and the two two-row layouts add
            // 3 instead, and Aucun adds nothing.
            if (groupe.GetProprieteAndRemove<int>("BackSpace", 0) > 0)
            {
                var dispo = EnumDispositionEnteteTableau.LibelleSurValeur;
                if (groupe.Contains("TableHeaderLayout"))
                    dispo = ReportExecutableBase.ConvertEnumDispositionEnteteTableauGrey(((ProprietePersistante<string>)groupe["TableHeaderLayout"]).Valeur);
                if (dispo != EnumDispositionEnteteTableau.Aucun)
                {
                    if (dispo == EnumDispositionEnteteTableau.LibelleGaucheValeur2Cellules || dispo == EnumDispositionEnteteTableau.LibelleSurValeur)
                    {
                        this.NombreLigne += 2;
                        this.DecalageLigne += 2;
                    }
                    else
                    {
                        this.NombreLigne += 3;
                        this.DecalageLigne += 3;
                    }
                }
            }
            // The graphic flag depends on whether a key is present, not on its value: GraphicName
            // for RStandard, RPromo and RLp, and GraphicType for RColor.
            if (this.TypeReport.IsIn(EnumTypeReport.RStandard, EnumTypeReport.RPromo, EnumTypeReport.RLp) && groupe.Contains("GraphicName"))
                this.IsWithGraphic = true;
            if (this.TypeReport == EnumTypeReport.RColor && groupe.Contains("GraphicType"))
                this.IsWithGraphic = true;
            return new RetourAvecListErreur();
        }

        public ICopyable CreerInstance()
        {
            return new StructureTableau();
        }

        /// <summary>
        /// Order matters: _init clears earlier state, _charger runs before the plain values are
        /// read, and _postCharger runs last.
        /// </summary>
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            _init();
            RetourAvecListErreur retour = new RetourAvecListErreur();
            // A failing result from _charger stops loading and is returned on its own.
            RetourAvecErreur resultat = this._charger(groupe, args, isChargerDepuisGray);
            if (!resultat.IsOperationReussie)
            {
                retour.Add(resultat);
                return retour;
            }

            this.NombreColonne = groupe.GetProprieteAndRemove<int>("NbColumn", "Largeur");
            this.NombreLigne = groupe.GetProprieteAndRemove<int>("NbRow", "Hauteur");
            this.DecalageLigne = groupe.GetProprieteAndRemove<int>("ColumnHeight", "HauteurColonne");
            this.DecalageColonne = groupe.GetProprieteAndRemove<int>("RowWidth", "LargeurLigne");
            this.IsPremierReport = groupe.GetProprieteAndRemove<bool>(CLE_IS_PREMIER_REPORT, CLE_IS_PREMIER_REPORT_GRAY, true);
            // A missing key gives RStandard; a present value goes through
            // ConvertEnumTypeReportGrey, which throws on an unknown string.
            this.TypeReport = groupe.GetProprieteAndRemove(TYPE_REPORT, ETAT_TYPE, EnumTypeReport.RStandard, StructureTableau.ConvertEnumTypeReportGrey);
            this.IdentifiantGraphique = groupe.GetProprieteAndRemove("GraphicID", "NomGraphe");
            this.IdentifiantReelGraphique = groupe.GetProprieteAndRemove("RealGraphicName");
            this.IdentifiantTblCroiseDynamique = groupe.GetProprieteAndRemove("TcdId");
            // Errors from loading the slicers are collected into retour rather than stopping the
            // load.
            retour.AddRange(groupe.GetListAndRemove<StructureChampReport>(this.IdentifiantsSlicers, isChargerDepuisGray, args, "FieldSlicers", null, d => new StructureChampReport()));
            this.HasRupture = groupe.GetProprieteAndRemove<bool>("HasRupture");
            this.HasRuptureLigne = groupe.GetProprieteAndRemove<bool>("HasRuptureLigne");
            this.HasRuptureColonne = groupe.GetProprieteAndRemove<bool>("HasRuptureColonne");
            this.HasRuptureFeuille = groupe.GetProprieteAndRemove<bool>("HasRuptureFeuille");
            groupe.FillIListAndRemove(this.ValeurRupture,VALEUR_RUPTURE,VALEUR_RUPTURE_GRAY);
            this.HasTitre = groupe.GetProprieteAndRemove<bool>(HAS_TITRE_REPORT);
            // Names from ListingZonesNames are filled into the list that _charger may already have
            // populated.
            groupe.FillIListAndRemove(this.NomsZonesListing, "ListingZonesNames");
            // Post-load errors are added only when that result reports failure.
            RetourAvecListErreur retourPostCharger = _postCharger(groupe);
            if(!retourPostCharger.IsOperationReussie)
                retour.AddRange(retourPostCharger);
            return retour;
        }

        /// <summary>
        /// Writes only current keys, never gray ones, and the third argument of each AjouterValeur
        /// matches the property's ValeurParDefaut; properties with ConditionEnregistrer false are
        /// not written.
        /// </summary>
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur(this.NombreColonne, "NbColumn", 0);
            groupe.AjouterValeur(this.NombreLigne, "NbRow", 0);
            groupe.AjouterValeur(this.DecalageLigne, "ColumnHeight", 0);
            groupe.AjouterValeur(this.DecalageColonne, "RowWidth", 0);

            groupe.AjouterValeur(this.IsPremierReport, "IsFirstReport", true);
            if (this.ValeurRupture != null && this.ValeurRupture.Count > 0)
                groupe.AjouterFromIList(this.ValeurRupture, "RuptureValue");

            groupe.AjouterValeur(this.HasTitre, "HasTitreReport", false);
            // The title is written as a nested Title group, which _charger reads back through its
            // group branch.
            if (this.HasTitre)
                groupe.AjouterIEnregistrable(args, TitreReport, false, "Title");
        }
        /// <summary>
        /// Copies every property from another StructureTableau and throws InterneException for any
        /// other type.
        /// </summary>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            StructureTableau element = elementACopier as StructureTableau;
            if (element == null)
                throw new InterneException("Impossible de copier l'element de type " + elementACopier.GetType() + " dans une instance de type" + this.GetType());
            this.NombreColonne = element.NombreColonne;
            this.NombreLigne = element.NombreLigne;
            this.DecalageLigne = element.DecalageLigne;
            this.DecalageColonne = element.DecalageColonne;

            this.IsPremierReport = element.IsPremierReport;
            this.TypeReport = element.TypeReport;
            this.IsWithGraphic = element.IsWithGraphic;

            this.IdentifiantGraphique = element.IdentifiantGraphique;
            this.IdentifiantReelGraphique = element.IdentifiantReelGraphique;
            this.IdentifiantTblCroiseDynamique = element.IdentifiantTblCroiseDynamique;
            // Slicers are copied into the existing list and TitreReport is copied in place, while
            // the two string lists are replaced by new lists so the copy does not share them with
            // the source.
            MyKernel.BI.BI.Helper.Cloneur.CopyList(this.IdentifiantsSlicers, element.IdentifiantsSlicers, copyArgs);

            this.HasRupture = element.HasRupture;
            this.HasRuptureLigne = element.HasRuptureLigne;
            this.HasRuptureColonne = element.HasRuptureColonne;

            this.HasRuptureFeuille = element.HasRuptureFeuille;
            this.ValeurRupture = new List<string>(element.ValeurRupture);

            this.HasTitre = element.HasTitre;
            this.TitreReport.Copy(element.TitreReport, copyArgs);

            this.NomZone = element.NomZone;

            this.NomsZonesListing = new List<string>(element.NomsZonesListing);

        }

        /// <summary>
        /// Sets each property to its attribute default and creates fresh lists and a fresh
        /// TitreReport, so Charger always starts from a clean instance.
        /// </summary>
        private void _init()
        {
            this.NombreColonne = 0;
            this.NombreLigne = 0;
            this.DecalageLigne = 0;
            this.DecalageColonne = 0;

            this.IsPremierReport = true;
            this.TypeReport = EnumTypeReport.RStandard;
            this.IsWithGraphic = false;

            this.IdentifiantGraphique = string.Empty;
            this.IdentifiantReelGraphique = string.Empty;
            this.IdentifiantTblCroiseDynamique = string.Empty;
            this.IdentifiantsSlicers = new List<StructureChampReport>();

            this.HasRupture = false;
            this.HasRuptureLigne = false;
            this.HasRuptureColonne = false;

            this.HasRuptureFeuille = false;
            this.ValeurRupture = new List<string>();

            this.HasTitre = false;
            this.TitreReport = new TexteFormule();

            this.NomZone = string.Empty;

            this.NomsZonesListing = new List<string>();
        }


        public string Cle { get { return "Structure"; } }
    }
}
