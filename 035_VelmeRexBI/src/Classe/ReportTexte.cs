using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.Interface;
using MyBuilder.Engine.MyEnum;
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.MyEnum;
using VelmeRex.BI.MyEnum.Theme;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyException.FW.Helper;
using MyException.FW.Interface;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Helper;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System;
using System.Linq;

namespace VelmeRex.BI.Classe
{
    /// <summary>
    /// Defines the <see cref="ReportTexte" />
    /// </summary>
    [ClasseAutomatizedAttribute(Cle = ReportTexte.CLE_REPORT_TEXT, HasPreCharger = true)]
    public sealed class ReportTexte : ReportBase, IEnregistrable, ICopyable
    {
        #region Identification

        public const string CLE_REPORT_TEXT = "ReportText";

        #endregion

        public static void InitialiserFabriqueTexte()
        {
            FabriqueReportAndCo.Initialiser(EnumCategorieReport.ReportTexte,
                                            (managerReport, nomGetReport) => new ReportTexte());
        }



        /// <summary>
        /// Shared default; instances always take a clone so that editing one report's colour never
        /// changes this value.
        /// </summary>
        private static readonly CouleurNuancier _CouleurFondDefaut = new CouleurNuancier(EnumTypeCouleur.Complementaire, 0, 100);

        private ReportTexte()
        {
            Initialiser();
        }


        [ProprieteAutomatizedAttribute(Cle = "TypeReport", ValeurParDefaut = EnumTypeReport.Titre, IsToujoursEnregistrer = true, IsChargerSiPropExiste = true)]
        public override EnumTypeReport TypeReport { get; set; }

        [ProprieteAutomatizedAttribute(Cle = "HasTitreReport", ValeurParDefaut = false)]
        public bool HasTitre { get; set; }

        [ProprieteAutomatizedAttribute(Cle = "TitleFormat",
            ValeurParDefaut = "$new FormatTitre()$",
            TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public FormatTitre FormatTitre { get; private set; } = new FormatTitre();

        [ProprieteAutomatizedAttribute(Cle = "ReportTitle",
            ValeurParDefaut = "",
            TypeDeCopie = EnumCasDeCopie.TypeDObjet,
            ConditionCharger = "false")]
        public TexteFormule TitreReport { get; private set; }

        [ProprieteAutomatizedAttribute(Cle = "HTML", ValeurParDefaut = null)]
        public string HTML { get; set; }

        [ProprieteAutomatizedAttribute(Cle = "BackgroundColorReport",
        IsInitialiser = true,
        ValeurParDefaut = "$_CouleurFondDefaut.Cloner()$",
            ConditionEnregistrer = "!CouleurFond.Equals(_CouleurFondDefaut)",
            TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public CouleurNuancier CouleurFond { get; set; }

        /// <summary>
        /// Replaces the colour with a new object rather than mutating the current one, which may be
        /// the one shared by copies.
        /// </summary>
        internal void SetCouleurFond(int x, int y)
        {
            this.CouleurFond = new CouleurNuancier(EnumTypeCouleurHelper.GetEnumTypeCouleur(x), y);
        }

        #region Methodes

        public override ICopyable CreerInstance()
        {
            return new ReportTexte();
        }

        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur resultat = new RetourAvecListErreur();

            RetourAvecListErreur baseCharger = base.Charger(groupe, args, isChargerDepuisGray);
            // A failed base load is returned as is, so none of this block's own properties are
            // read from the group.
            if (!baseCharger.IsOperationReussie) { return baseCharger; }
            // Colour migration runs before the regular properties are read; if it fails, its
            // errors are returned and HTML, title format and colour keep their initialised values.
#if MIGRATION_COULEURS_V5
            var retourAvecErreurBase = this.CustomChargerMigrationCouleurReport(groupe, args, isChargerDepuisGray);
            if (!retourAvecErreurBase.IsOperationReussie) { resultat.Add(retourAvecErreurBase); return resultat; }
#endif

            // TypeReport is only overwritten when the key is present, so a group without it keeps
            // Titre from Initialiser.
            if (groupe.Contains("TypeReport"))
            {
                this.TypeReport = groupe.GetProprieteAndRemove<EnumTypeReport>("TypeReport", null, null);
            }

            // Reads remove their keys from the group as they go, so each key is consumed once.
            this.HasTitre = groupe.GetProprieteAndRemove<bool>("HasTitreReport", null, false, null);
            // FormatTitre and CouleurFond are loaded into the existing instances, which
            // Initialiser must have created beforehand.
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.FormatTitre, "TitleFormat", null);
            this.HTML = groupe.GetProprieteAndRemove<string>("HTML", null, null, null);
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.CouleurFond, "BackgroundColorReport", null);


            return resultat;
        }

        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            base.Enregistrer(groupe, args);

            groupe.AjouterValeur<EnumTypeReport>(this.TypeReport, "TypeReport");
            groupe.AjouterValeur<bool>(this.HasTitre, "HasTitreReport", false);
            groupe.AjouterIEnregistrable(args, this.FormatTitre, false, "TitleFormat");
            // ReportTitle is always written, but its attribute's load condition is "false" and
            // Charger never reads it back, so the title is rebuilt as an empty TexteFormule on
            // load.
            groupe.AjouterIEnregistrable(args, this.TitreReport, false, "ReportTitle");
            groupe.AjouterValeur(this.HTML, "HTML", null);
            // The background colour is written only when it differs from the default; on load a
            // missing key leaves the default clone from Initialiser, so the round trip gives back
            // the same colour.
            if (!this.CouleurFond.Equals(_CouleurFondDefaut))
            {
                groupe.AjouterIEnregistrable(args, this.CouleurFond, false, "BackgroundColorReport");
            }

        }

        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            base.Copy(elementACopier, copyArgs);
            ReportTexte source = elementACopier as ReportTexte;
            // Copying between different report types is refused after the base copy has already
            // run, so the target may be partly overwritten when this throws.
            if (source is null) { throw new InterneException("Erreur interne - impossible de cloner un elment de type [" + elementACopier.GetType() + "] avec une instance de class[" + this.GetType() + "]"); }

            this.TypeReport = source.TypeReport;
            this.HasTitre = source.HasTitre;
            // Complex members are copied into this instance's own objects rather than sharing the
            // source's references.
            this.FormatTitre.Copy(source.FormatTitre, copyArgs);
            this.TitreReport.Copy(source.TitreReport, copyArgs);
            this.HTML = source.HTML;
            this.CouleurFond.Copy(source.CouleurFond, copyArgs);
        }

        #endregion

        /// <summary>
        /// Every complex member gets a fresh instance here, because Charger and Copy write into
        /// them and would fail on null.
        /// </summary>
        protected override void Initialiser()
        {
            base.Initialiser();
            this.TypeReport = EnumTypeReport.Titre;
            this.HasTitre = false;
            this.FormatTitre = new FormatTitre();
            this.TitreReport = new TexteFormule();
            this.HTML = null;
            // Cloned, never assigned directly, so no report holds the shared default instance.
            this.CouleurFond = Cloneur.Cloner(_CouleurFondDefaut);
        }

        /// <summary>
        /// Gets the Cle.
        /// </summary>
        public override string Cle => UtilCenter.CLE_REPORT_TEXT;


    }


}
