/*
 * Holds the display settings of one chart (size, proportion, position, title, chart type, legend,
 * per-series overrides, colors, border) and moves them between memory and a GroupePersistantDico.
 * Charger first resets every property through InitialiserValeurs, then reads each value by key,
 * removing the key from the group as it goes. It then runs PostCharger, which maps legacy Gray
 * keys onto TypeGraphe and the title, clears 3D types from series overrides and recomputes
 * Proportion. Enregistrer writes most of the same keys back with the same defaults, and Copy
 * transfers every property from another instance.
 */
#region Using

using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using MyBuilder.BI.BI.Interface;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTableur.FW.FW.MyEnum;

#endregion

namespace MyBuilder.BI.BI.Classe
{
    [ClasseAutomatized(Cle = "GraphProperty",HasPostCharger = true)]
    public sealed class ProprieteGraphique : IProprieteGraphe, ICopyable, IEnregistrable
    {
        private bool isExecuterAvecGraphe;
        private bool isGraphiqueAutonome;
        private int hauteurGraphe;

        private int largeurGraphe;

        private bool isConserverProportion;

        /// <summary>
        /// Width-to-height ratio, kept only in memory; PostCharger derives it from the loaded width
        /// and height when the proportion is to be kept.
        /// </summary>
        private double proportion;

        private EnumPositionGraphique positionGraphe;
        private EnumPositionTitreGraphique positionTitreGraphe;

        private string titreGraphe;

        private bool isSeparationAvecTitreReport;

        private EnumTypeGraphique typeGraphe;

        private bool isAbscisseColonneGraphe;

        private EnumPositionLegendeGraphique positionLegendeGraphe;

        /// <summary>
        /// InitialiserValeurs sets this to a new empty list, which Charger fills and PostCharger
        /// iterates; the public setter can still replace it.
        /// </summary>
        private List<SurchargeSerie> surchargeSerie;
        private bool isAjusterTaille;

        private Color? backColor1;
        private Color? backColor2;
        private Color? borderColor;
        private Color? totalColor;
        private Color? positiveColor;
        private Color? negativeColor;

        private EnumEpaisseurBordure border;
        private bool isCoinsArrondi;

        /// <summary>
        /// Starts from the same defaults that Charger restores before each load, so a new object
        /// and a freshly reset one hold identical values.
        /// </summary>
        internal ProprieteGraphique()
        {
            InitialiserValeurs();
        }

        /// <summary>
        /// ConditionEnregistrer is "false" here, and Enregistrer writes no key for this property,
        /// while Charger still reads one from the group.
        /// </summary>
        [ProprieteAutomatized(Cle = "IsExecuteWithGraph", CleGray = "IsExecuterAvecGraphe", ConditionEnregistrer = "false", ValeurParDefaut = false)]
        public bool IsExecuterAvecGraphe
        {
            get
            {
                return isExecuterAvecGraphe;
            }
            set
            {
                isExecuterAvecGraphe = value;
            }
        }

        [ProprieteAutomatized(Cle = "IsAutonomous", ValeurParDefaut = false)]
        public bool IsGraphiqueAutonome
        {
            get
            {
                return isGraphiqueAutonome;
            }
            set
            {
                isGraphiqueAutonome = value;
            }
        }
        /// <summary>
        /// Always true for this class; no field backs it, so nothing is saved, loaded or copied for
        /// it.
        /// </summary>
        public bool IsModeGraphique
        {
            get
            {
                return true;
            }
        }

        [ProprieteAutomatized(Cle = "GraphHeight", CleGray = "HauteurGraphe", ValeurParDefaut = 200)]
        public int HauteurGraphe
        {
            get
            {
                return hauteurGraphe;
            }
            set
            {
                hauteurGraphe = value;
            }
        }

        [ProprieteAutomatized(Cle = "GraphWidth", CleGray = "LargeurGraphe", ValeurParDefaut = 400)]
        public int LargeurGraphe
        {
            get
            {
                return largeurGraphe;
            }
            set
            {
                largeurGraphe = value;
            }
        }

        [ProprieteAutomatized(Cle = "GraphKeepProportion", ValeurParDefaut = true)]
        public bool IsConserverProportion
        {
            get
            {
                return isConserverProportion;
            }
            set
            {
                isConserverProportion = value;
            }
        }

        /// <summary>
        /// Not persisted; its default 2 equals the default width 400 divided by the default height
        /// 200, so a fresh object already matches IsConserverProportion being true.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = 2d)]
        public double Proportion
        {
            get
            {
                return proportion;
            }
            set
            {
                proportion = value;
            }
        }

        [ProprieteAutomatized(Cle = "GraphPosition", ValeurParDefaut = EnumPositionGraphique.AuMilieu)]
        public EnumPositionGraphique PositionGraphe
        {
            get
            {
                return positionGraphe;
            }
            set
            {
                positionGraphe = value;
            }
        }

        [ProprieteAutomatized(Cle = "GraphTitlePosition", ValeurParDefaut = EnumPositionTitreGraphique.Rien)]
        public EnumPositionTitreGraphique PositionTitreGraphe
        {
            get
            {
                return positionTitreGraphe;
            }
            set
            {
                positionTitreGraphe = value;
            }
        }

        [ProprieteAutomatized(Cle = "GraphTitle", ValeurParDefaut = "")]
        public string TitreGraphe
        {
            get
            {
                return titreGraphe;
            }
            set
            {
                titreGraphe = value;
            }
        }

        [ProprieteAutomatized(Cle = "IsSeparationAvecTitreReport", ValeurParDefaut = false)]
        public bool IsSeparationAvecTitreReport
        {
            get
            {
                return isSeparationAvecTitreReport;
            }
            set
            {
                isSeparationAvecTitreReport = value;
            }
        }

        [ProprieteAutomatized(Cle = "GraphType", ValeurParDefaut = EnumTypeGraphique.Bar)]
        public EnumTypeGraphique TypeGraphe
        {
            get
            {
                return typeGraphe;
            }
            set
            {
                typeGraphe = value;
            }
        }

        [ProprieteAutomatized(Cle = "IsColumnAbsciss", CleGray = "AbscisseGraphe", NomFonctionConvertionGrayPink = "ConvertAbscisseGrapheGray", ValeurParDefaut = false)]
        public bool IsAbscisseColonneGraphe
        {
            get
            {
                return isAbscisseColonneGraphe;
            }
            set
            {
                isAbscisseColonneGraphe = value;
            }
        }

        [ProprieteAutomatized(Cle = "GraphCaptionPosition", ValeurParDefaut = EnumPositionLegendeGraphique.Top)]
        public EnumPositionLegendeGraphique PositionLegendeGraphe
        {
            get
            {
                return positionLegendeGraphe;
            }
            set
            {
                positionLegendeGraphe = value;
            }
        }

        /// <summary>
        /// The default is given as a text expression creating a SurchargeSerie, matching the
        /// factory lambda that Charger passes to GetListAndRemove.
        /// </summary>
        [ProprieteAutomatized(Cle = "SeriesOverload", ValeurParDefaut = "$d => new SurchargeSerie()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<SurchargeSerie> SurchargeSerie
        {
            get
            {
                return surchargeSerie;
            }
            set
            {
                surchargeSerie = value;
            }
        }

        [ProprieteAutomatized(Cle = "IsAjustSize", ValeurParDefaut = false)]
        public bool IsAjusterTaille
        {
            get
            {
                return isAjusterTaille;
            }
            set
            {
                isAjusterTaille = value;
            }
        }

        /// <summary>
        /// Null is the default for each color, and Enregistrer writes no key for a color that is
        /// null.
        /// </summary>
        [ProprieteAutomatized(Cle = "BackColor1", ValeurParDefaut = null)]
        public Color? BackColor1
        {
            get
            {
                return backColor1;
            }
            set
            {
                backColor1 = value;
            }
        }

        [ProprieteAutomatized(Cle = "BackColor2", ValeurParDefaut = null)]
        public Color? BackColor2
        {
            get
            {
                return backColor2;
            }
            set
            {
                backColor2 = value;
            }
        }

        [ProprieteAutomatized(Cle = "BorderColor", ValeurParDefaut = null)]
        public Color? BorderColor
        {
            get
            {
                return borderColor;
            }
            set
            {
                borderColor = value;
            }
        }

        [ProprieteAutomatized(Cle = "TotalColor", ValeurParDefaut = null)]
        public Color? TotalColor
        {
            get
            {
                return totalColor;
            }
            set
            {
                totalColor = value;
            }
        }

        [ProprieteAutomatized(Cle = "PositiveColor", ValeurParDefaut = null)]
        public Color? PositiveColor
        {
            get
            {
                return positiveColor;
            }
            set
            {
                positiveColor = value;
            }
        }

        [ProprieteAutomatized(Cle = "NegativeColor", ValeurParDefaut = null)]
        public Color? NegativeColor
        {
            get
            {
                return negativeColor;
            }
            set
            {
                negativeColor = value;
            }
        }

        [ProprieteAutomatized(Cle = "Border", ValeurParDefaut = EnumEpaisseurBordure.Mince)]
        public EnumEpaisseurBordure Border
        {
            get
            {
                return border;
            }
            set
            {
                border = value;
            }
        }

        [ProprieteAutomatized(Cle = "RoundedCorners", ValeurParDefaut = false)]
        public bool IsCoinsArrondi
        {
            get
            {
                return isCoinsArrondi;
            }
            set
            {
                isCoinsArrondi = value;
            }
        }

        /// <summary>
        /// Runs after every other value has been read in Charger and adjusts those loaded values.
        /// The only keys it reads are the four legacy Graphe* keys, and only when loading from
        /// Gray. Its result is a new RetourAvecListErreur to which nothing is added.
        /// </summary>
        private RetourAvecListErreur PostCharger(GroupePersistantDico groupe, bool isChargerDepuisGray)
        {
            if (isChargerDepuisGray)
            {
                // Each legacy key is removed as it is read, so none stays behind in the group;
                // isEntier falls back to false and titre to an empty string when their keys are
                // missing.
                string type = groupe.GetProprieteAndRemove("Graphe1Type");
                string sousType = groupe.GetProprieteAndRemove("Graphe2Type");
                bool isEntier = groupe.GetProprieteAndRemove("Graphe3Type", false);
                string titre = groupe.GetProprieteAndRemove("Graphe4Titre", string.Empty);
                // A non-empty legacy title replaces whatever Charger read for TitreGraphe and
                // forces the ToutEnHaut title position; an empty or missing one leaves both
                // unchanged.
                if (!string.IsNullOrEmpty(titre))
                {
                    PositionTitreGraphe = EnumPositionTitreGraphique.ToutEnHaut;
                    TitreGraphe = titre;
                }

                // TypeGraphe changes only when both legacy type strings are non-null; otherwise
                // the value read by Charger, or its Bar default, stays.
                if (type != null && sousType != null)
                {
                    // For "camembert", isEntier picks between two variants: "empile" gives
                    // SemiPieEntiere when true and Camembert when false, "square" gives
                    // SemiCirqueEntier or Donut. Any other sousType leaves TypeGraphe as loaded.
                    if (type == "camembert")
                    {
                        if (sousType == "empile")
                        {
                            TypeGraphe = (isEntier ? EnumTypeGraphique.SemiPieEntiere : EnumTypeGraphique.Camembert);
                        }
                        else if (sousType == "square")
                        {
                            TypeGraphe = (isEntier ? EnumTypeGraphique.SemiCirqueEntier : EnumTypeGraphique.Donut);
                        }
                        else if (sousType == "square")
                        {
                            TypeGraphe = (isEntier ? EnumTypeGraphique.SemiDonutEntier : EnumTypeGraphique.SemiDonut);
                        }
                    }
                    else if (type == "camembert3D")
                    {
                        if (sousType == "empile")
                        {
                            TypeGraphe = (isEntier ? EnumTypeGraphique.SemiPieEntiere3D : EnumTypeGraphique.Pie3D);
                        }
                        else if (sousType == "square")
                        {
                            TypeGraphe = (isEntier ? EnumTypeGraphique.SemiCirqueEntier3D : EnumTypeGraphique.Donut3D);
                        }
                        else if (sousType == "square")
                        {
                            TypeGraphe = (isEntier ? EnumTypeGraphique.SemiDonutEntier3D : EnumTypeGraphique.SemiDonut3D);
                        }
                    }
                    else if (type == "histo")
                    {
                        if (sousType == "empile")
                        {
                            TypeGraphe = EnumTypeGraphique.BarEmpile;
                        }
                        else if (sousType == "square")
                        {
                            TypeGraphe = EnumTypeGraphique.BarSegment;
                        }
                        else if (sousType == "square")
                        {
                            TypeGraphe = EnumTypeGraphique.Square;
                        }
                    }
                    else if (type == "stacked (100%)")
                    {
                        TypeGraphe = (isEntier ? EnumTypeGraphique.StockedFull3D : EnumTypeGraphique.StockedFull);
                    }
                    else if (type == "histo3D")
                    {
                        if (sousType == "empile")
                        {
                            TypeGraphe = (isEntier ? EnumTypeGraphique.Stocked3D : EnumTypeGraphique.Stocked);
                        }
                        else if (sousType == "square")
                        {
                            TypeGraphe = (isEntier ? EnumTypeGraphique.StockedMaxi3D : EnumTypeGraphique.StockedMaxi);
                        }
                        else if (sousType == "square")
                        {
                            TypeGraphe = (isEntier ? EnumTypeGraphique.StockedEqualizedMaxi3D : EnumTypeGraphique.StockedEqualizedMaxi);
                        }
                    }
                    else if (type == "iso")
                    {
                        TypeGraphe = EnumTypeGraphique.BarEcarte;
                    }
                    else if (type == "transit")
                    {
                        TypeGraphe = EnumTypeGraphique.Sankey2;
                    }
                    else if (type == "cascade")
                    {
                        TypeGraphe = EnumTypeGraphique.Waterfall3D;
                    }
                }
            }

            // Runs on every load, Gray or not: any series override with a 3D type is reset to the
            // enum's default value, so after loading no override keeps a 3D type.
            foreach (SurchargeSerie item in SurchargeSerie)
            {
                if (item.Type.IsTypeEn3D())
                {
                    item.Type = default(EnumTypeGraphique);
                }
            }

            // Since 3D types were just cleared from the overrides, a non-default override type
            // here is 2D. If the main type is 3D and at least one override has such a type, the
            // main type falls back to Bar. With an empty list or all overrides at the default, the
            // main type is kept.
            if (TypeGraphe.IsTypeEn3D() && SurchargeSerie.Any((SurchargeSerie surcharge) => surcharge.Type != 0))
            {
                TypeGraphe = EnumTypeGraphique.Bar;
            }

            // Recomputed from the loaded size: width 400 and height 200 give 2.0. The float casts
            // make this a floating division, so a height of 0 yields infinity (or NaN when both
            // are 0) instead of an exception. When the flag is false, Proportion keeps the 2.0
            // from InitialiserValeurs because it is never read from the group.
            if (IsConserverProportion)
            {
                Proportion = (float)LargeurGraphe / (float)HauteurGraphe;
            }

            return new RetourAvecListErreur();
        }

        /// <summary>
        /// Returns a new object holding defaults, not a copy of this one; Copy transfers values
        /// into such an instance.
        /// </summary>
        public ICopyable CreerInstance()
        {
            return new ProprieteGraphique();
        }

        /// <summary>
        /// Resets first, so no value from an earlier load or edit survives when a key is missing
        /// from this group. Each read removes its key. Errors from the series list and from
        /// PostCharger are gathered into the returned object.
        /// </summary>
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            InitialiserValeurs();
            RetourAvecListErreur retourAvecListErreur = new RetourAvecListErreur();
            IsExecuterAvecGraphe = groupe.GetProprieteAndRemove("GrapheArecGraphe", "GrapheAvecGraphe", defaut: false);
            IsGraphiqueAutonome = groupe.GetProprieteAndRemove("GrapheAutonome", defaut: false);
            HauteurGraphe = groupe.GetProprieteAndRemove("GrapheHauteur", "A1", 200);
            LargeurGraphe = groupe.GetProprieteAndRemove("GrapheLargeur", "B1", 400);
            IsConserverProportion = groupe.GetProprieteAndRemove("GrapheConserverProportion", defaut: true);
            PositionGraphe = groupe.GetProprieteAndRemove("GraphePosition", defaut: EnumPositionGraphique.AuMilieu);
            PositionTitreGraphe = groupe.GetProprieteAndRemove("GraphePositionTitre", defaut: EnumPositionTitreGraphique.Rien);
            TitreGraphe = groupe.GetProprieteAndRemove("GrapheTitre", "Graphe2Titre", string.Empty);
            IsSeparationAvecTitreReport = groupe.GetProprieteAndRemove("GrapheSeparationTitreReport", defaut: false);
            TypeGraphe = groupe.GetProprieteAndRemove("GrapheType", defaut: EnumTypeGraphique.Bar);
            // The extra converter turns a stored string into true only when it equals "grille";
            // any other text gives false.
            IsAbscisseColonneGraphe = groupe.GetProprieteAndRemove("GrapheAbscissecolonne", "Graphe5AbscissePointilles", defaut: false, (string val) => val == "grille");
            PositionLegendeGraphe = groupe.GetProprieteAndRemove("GraphePositionLegende", defaut: EnumPositionLegendeGraphique.Top);
            // Passes the list InitialiserValeurs just emptied, with a factory creating a new
            // SurchargeSerie for each sub-group; any errors go into the result regardless of what
            // PostCharger returns.
            retourAvecListErreur.AddRange(groupe.GetListAndRemove(SurchargeSerie, isChargerDepuisGray, args, "GrapheSurchargeSerie", null, (GroupePersistantDico sousGroupe) => new SurchargeSerie()));

            IsAjusterTaille = groupe.GetProprieteAndRemove("GrapheAjusterTaille", defaut: false);
            // Colors are read as nullable values, matching Enregistrer, which writes a color key
            // only when a color is set.
            BackColor1 = groupe.GetProprieteAsNullableAndRemove<Color>("GrapheCouleurFond1");
            BackColor2 = groupe.GetProprieteAsNullableAndRemove<Color>("GrapheCouleurFond2");
            BorderColor = groupe.GetProprieteAsNullableAndRemove<Color>("GrapheCouleurBordure");
            TotalColor = groupe.GetProprieteAsNullableAndRemove<Color>("GrapheCouleurTotal");
            PositiveColor = groupe.GetProprieteAsNullableAndRemove<Color>("GrapheCouleurPositif");
            NegativeColor = groupe.GetProprieteAsNullableAndRemove<Color>("GrapheCouleurNegatif");
            Border = groupe.GetProprieteAndRemove("GrapheBordure", defaut: EnumEpaisseurBordure.Mince);
            IsCoinsArrondi = groupe.GetProprieteAndRemove("GrapheCoinsArrondi", defaut: false);
            // Must come last because it works on TypeGraphe, SurchargeSerie, the sizes and the
            // title read above; its errors are added only when it reports failure.
            RetourAvecListErreur retourPostCharger = PostCharger(groupe, isChargerDepuisGray);
            if (!retourPostCharger.IsOperationReussie)
            {
                retourAvecListErreur.AddRange(retourPostCharger);
            }

            return retourAvecListErreur;
        }

        /// <summary>
        /// Writes each property under the key Charger reads, passing the same defaults Charger
        /// uses. IsExecuterAvecGraphe and Proportion are not written: on reload the first comes
        /// from the group only if some other writer stored its key, and the second is recomputed or
        /// reset to 2.0.
        /// </summary>
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur(IsGraphiqueAutonome, "GrapheAutonome", defaut: false);
            groupe.AjouterValeur(HauteurGraphe, "GrapheHauteur", 200);
            groupe.AjouterValeur(LargeurGraphe, "GrapheLargeur", 400);
            groupe.AjouterValeur(IsConserverProportion, "GrapheConserverProportion", defaut: true);
            groupe.AjouterValeur(PositionGraphe, "GraphePosition", defaut: EnumPositionGraphique.AuMilieu);
            groupe.AjouterValeur(PositionTitreGraphe, "GraphePositionTitre", defaut: EnumPositionTitreGraphique.Rien);
            groupe.AjouterValeur(TitreGraphe, "GrapheTitre", string.Empty);
            groupe.AjouterValeur(IsSeparationAvecTitreReport, "GrapheSeparationTitreReport", defaut: false);
            groupe.AjouterValeur(TypeGraphe, "GrapheType", defaut: EnumTypeGraphique.Bar);
            groupe.AjouterValeur(IsAbscisseColonneGraphe, "GrapheAbscissecolonne", defaut: false);
            groupe.AjouterValeur(PositionLegendeGraphe, "GraphePositionLegende", defaut: EnumPositionLegendeGraphique.Top);
            groupe.AjouterFromList(args, SurchargeSerie, "GrapheSurchargeSerie");
            groupe.AjouterValeur(IsAjusterTaille, "GrapheAjusterTaille", defaut: false);

            // A null color writes no entry at all rather than a placeholder value; this applies to
            // each of the six colors below.
            if (BackColor1.HasValue)
            {
                groupe.AjouterValeur(BackColor1.Value, "GrapheCouleurFond1");
            }

            if (BackColor2.HasValue)
            {
                groupe.AjouterValeur(BackColor2.Value, "GrapheCouleurFond2");
            }

            if (BorderColor.HasValue)
            {
                groupe.AjouterValeur(BorderColor.Value, "GrapheCouleurBordure");
            }

            if (TotalColor.HasValue)
            {
                groupe.AjouterValeur(TotalColor.Value, "GrapheCouleurTotal");
            }

            if (PositiveColor.HasValue)
            {
                groupe.AjouterValeur(PositiveColor.Value, "GrapheCouleurPositif");
            }

            if (NegativeColor.HasValue)
            {
                groupe.AjouterValeur(NegativeColor.Value, "GrapheCouleurNegatif");
            }

            groupe.AjouterValeur(Border, "GrapheBordure", defaut: EnumEpaisseurBordure.Mince);
            groupe.AjouterValeur(IsCoinsArrondi, "GrapheCoinsArrondi", defaut: false);
        }

        /// <summary>
        /// Transfers every stored property from another ProprieteGraphique, including Proportion
        /// and IsExecuterAvecGraphe, which Enregistrer skips. Any other ICopyable type raises
        /// InterneException before any property changes.
        /// </summary>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            if (!(elementACopier is ProprieteGraphique proprieteGraphique))
            {
                throw new MyCore.FW.Classe.InterneException("Impossible de copier un " + elementACopier.GetType() + " dans un " + GetType());
            }

            IsExecuterAvecGraphe = proprieteGraphique.IsExecuterAvecGraphe;
            IsGraphiqueAutonome = proprieteGraphique.IsGraphiqueAutonome;
            HauteurGraphe = proprieteGraphique.HauteurGraphe;
            LargeurGraphe = proprieteGraphique.LargeurGraphe;
            IsConserverProportion = proprieteGraphique.IsConserverProportion;
            Proportion = proprieteGraphique.Proportion;
            PositionGraphe = proprieteGraphique.PositionGraphe;
            PositionTitreGraphe = proprieteGraphique.PositionTitreGraphe;
            TitreGraphe = proprieteGraphique.TitreGraphe;
            IsSeparationAvecTitreReport = proprieteGraphique.IsSeparationAvecTitreReport;
            TypeGraphe = proprieteGraphique.TypeGraphe;
            IsAbscisseColonneGraphe = proprieteGraphique.IsAbscisseColonneGraphe;
            PositionLegendeGraphe = proprieteGraphique.PositionLegendeGraphe;
            // The list is not assigned by reference: this object's existing list is passed to
            // Cloneur.CopyList along with the source list, so the SurchargeSerie field keeps
            // pointing at this object's own list.
            Cloneur.CopyList(SurchargeSerie, proprieteGraphique.SurchargeSerie, copyArgs);
            IsAjusterTaille = proprieteGraphique.IsAjusterTaille;
            BackColor1 = proprieteGraphique.BackColor1;
            BackColor2 = proprieteGraphique.BackColor2;
            BorderColor = proprieteGraphique.BorderColor;
            TotalColor = proprieteGraphique.TotalColor;
            PositiveColor = proprieteGraphique.PositiveColor;
            NegativeColor = proprieteGraphique.NegativeColor;
            Border = proprieteGraphique.Border;
            IsCoinsArrondi = proprieteGraphique.IsCoinsArrondi;
        }

        /// <summary>
        /// Sets each property to the default also declared in its attribute and used by Charger and
        /// Enregistrer, so a changed default must be updated in all four places. Replacing
        /// SurchargeSerie with a new list means a caller still holding the previous list no longer
        /// sees this object's series.
        /// </summary>
        private void InitialiserValeurs()
        {
            IsExecuterAvecGraphe = false;
            IsGraphiqueAutonome = false;
            HauteurGraphe = 200;
            LargeurGraphe = 400;
            IsConserverProportion = true;
            Proportion = 2.0;
            PositionGraphe = EnumPositionGraphique.AuMilieu;
            PositionTitreGraphe = EnumPositionTitreGraphique.Rien;
            TitreGraphe = string.Empty;
            IsSeparationAvecTitreReport = false;
            TypeGraphe = EnumTypeGraphique.Bar;
            IsAbscisseColonneGraphe = false;
            PositionLegendeGraphe = EnumPositionLegendeGraphique.Top;
            SurchargeSerie = new List<SurchargeSerie>();
            IsAjusterTaille = false;
            BackColor1 = null;
            BackColor2 = null;
            BorderColor = null;
            TotalColor = null;
            PositiveColor = null;
            NegativeColor = null;
            Border = EnumEpaisseurBordure.Mince;
            IsCoinsArrondi = false;
        }

        /// <summary>
        /// Constant identifier, the same for every instance and independent of any loaded value.
        /// </summary>
        public string Cle
        {
            get
            {
                return "Graphe";
            }
        }
    }
}
