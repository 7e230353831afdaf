using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using VelmeRex.BI.Interface.Theme;
using VelmeRex.BI.MyEnum;
using VelmeRex.BI.MyEnum.Theme;

using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Resources;

using MyCore.FW.Classe;
using MyCore.FW.Helper;

using MyException.FW.Classe;

using GalroVik.FW.Interface;

using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyKernel.BI.BI.Helper;

namespace VelmeRex.BI.Classe.Theme
{
    /// <summary>
    /// Built-in palette. Its colours come from PaletteTelbeZaV5 and depend on Variation, and only
    /// the variation and the trend colours are stored.
    /// </summary>
    [ClasseAutomatized(Cle = nameof(PaletteTelbeZa), HasPostCharger = true)]
    public sealed partial class PaletteTelbeZa : IPalette, ITheme, IIdentifiable, IEquatable<IPalette>, IEnregistrable, ICopyable
    {
        private EnumVariationPalette _variation;

        private CouleurTheme _tendancePositive;
        private CouleurTheme _tendanceNeutre;
        private CouleurTheme _tendanceNegative;

        /// <summary>
        /// Private so that callers go through the variation constructor or Creer. Init sets every
        /// default.
        /// </summary>
        private PaletteTelbeZa()
        {
            Init();
        }

        public PaletteTelbeZa(EnumVariationPalette variation = EnumVariationPalette.Defaut) : this()
        {
            Variation = variation;
        }

        /// <summary>
        /// Constant identifier. ConditionCharger is "false", so a loaded value never replaces it.
        /// </summary>
        [ProprieteAutomatized(Cle = "Id", 
                              ValeurParDefaut = nameof(PaletteTelbeZa),
                              IsCopyable = false,
                              IsInitialiser = false,
                              ConditionCharger = "false")]
        public string Identifiant => nameof(PaletteTelbeZa);

        [ProprieteAutomatized(IsPersistant = false,
                              IsCopyable = false,
                              IsInitialiser = false)]
        public string Nom => "_rs_DefaultPaletteTelbeZa";

        [ProprieteAutomatized(IsPersistant = false,
                              IsCopyable = false,
                              IsInitialiser = false)]
        public bool IsPaletteTelbeZa => true;

        [ProprieteAutomatized(Cle = "PaletteVariation", ValeurParDefaut = EnumVariationPalette.Defaut)]
        public EnumVariationPalette Variation
        {
            get => _variation;
            set => _variation = value;
        }

        [ProprieteAutomatized(Cle = "TrendColorPositive", 
                              ValeurParDefaut = "$new CouleurTheme(EnumTypeCouleur.Tendance, 0, CouleursTheme.DefaultCouleurTendance1)$",
                              TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public CouleurTheme TendancePositive
        {
            get => _tendancePositive;
            set => _tendancePositive = value;
        }

        /// <summary>
        /// The key is TrendColorNeutre, while Palette uses TrendColorNeutral for the same colour.
        /// </summary>
        [ProprieteAutomatized(Cle = "TrendColorNeutre", 
                              ValeurParDefaut = "$new CouleurTheme(EnumTypeCouleur.Tendance, 1, CouleursTheme.DefaultCouleurTendance3)$",
                              TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public CouleurTheme TendanceNeutre
        {
            get => _tendanceNeutre;
            set => _tendanceNeutre = value;
        }

        [ProprieteAutomatized(Cle = "TrendColorNegative", 
                              ValeurParDefaut = "$new CouleurTheme(EnumTypeCouleur.Tendance, 2, CouleursTheme.DefaultCouleurTendance2)$",
                              TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public CouleurTheme TendanceNegative
        {
            get => _tendanceNegative;
            set => _tendanceNegative = value;
        }

        public IEnumerable<CouleurTheme> GetCouleurs() => GetCouleursVariation(Variation);

        /// <summary>
        /// Builds new colours on every enumeration. Index -1 and type None mean these colours are
        /// not tied to a palette slot.
        /// </summary>
        public static IEnumerable<CouleurTheme> GetCouleursVariation(EnumVariationPalette variation)
        {
#if AUTRE_VERSION_VARIATION
            foreach (Color c in PaletteTelbeZaV5.GetCouleurs())
            {
                // A variation with no case here yields no colours at all.
                switch (variation)
                {
                    case EnumVariationPalette.Defaut:
                        yield return new CouleurTheme(EnumTypeCouleur.None, -1, c);
                        break;

                    case EnumVariationPalette.Groupe1:
                    {
                        Color couleurConverti = c.Convert();
                        yield return new CouleurTheme(EnumTypeCouleur.None, -1, couleurConverti);
                        break;
                    }
                    case EnumVariationPalette.Groupe2:
                    {
                        Color couleurConverti = c.ConvertBis();
                        yield return new CouleurTheme(EnumTypeCouleur.None, -1, couleurConverti);
                        break;
                    }
                }
            }
#else
            // This version's swatches find a palette colour by its number (NuancierBase.GetCouleur): the V5 colours, numbered by position.
            return variation == EnumVariationPalette.Defaut ? PaletteTelbeZaV5.GetCouleurs().Select((c, i) => new CouleurTheme(EnumTypeCouleur.Palette, i, c)).ToList() : [];
#endif
        } 

        public IEnumerable<CouleurTheme> GetCouleursTendances()
        {
            yield return TendancePositive;
            yield return TendanceNeutre;
            yield return TendanceNegative;
        }

        internal static PaletteTelbeZa Creer() => new();

        /// <summary>
        /// Only Variation is compared. The trend colours are ignored for equality and for the hash
        /// code.
        /// </summary>
        public bool Equals(PaletteTelbeZa obj) => obj != null && Variation == obj.Variation;

        /// <summary>
        /// Returns false for any IPalette that is not a PaletteTelbeZa.
        /// </summary>
        public bool Equals(IPalette obj) => obj is PaletteTelbeZa palette && Equals(palette);

        public override int GetHashCode() => HashCodeHelper.GetHashCode(Variation);

        private void Init()
        {
            Variation = EnumVariationPalette.Defaut;

            TendancePositive = new CouleurTheme(EnumTypeCouleur.Tendance, 0, CouleursTheme.DefaultCouleurTendance1);
            TendanceNeutre = new CouleurTheme(EnumTypeCouleur.Tendance, 1, CouleursTheme.DefaultCouleurTendance3);
            TendanceNegative = new CouleurTheme(EnumTypeCouleur.Tendance, 2, CouleursTheme.DefaultCouleurTendance2);
        }
        private RetourAvecListErreur PostCharger(GroupePersistantDico x, EnumEnregistrerArgs y, bool z)
        {
            RetourAvecListErreur result = new RetourAvecListErreur();

            if (x.Contains(nameof(TendancePositive)))
            {
                x.ChargerIEnregistrable(z, y, TendancePositive, nameof(TendancePositive));
            }

            if (x.Contains(nameof(TendanceNegative)))
            {
                x.ChargerIEnregistrable(z, y, TendanceNegative, nameof(TendanceNegative));

                // Rebuilds the loaded negative colour so its identifier is forced back to
                // Tendance, index 2, whatever the stored data says.
                TendanceNegative = new CouleurTheme(new IdentifiantCouleur(EnumTypeCouleur.Tendance, 2), TendanceNegative.Couleur);
            }

            if (x.Contains(nameof(TendanceNeutre)))
            {
                x.ChargerIEnregistrable(z, y, TendanceNeutre, nameof(TendanceNeutre));

                // The same for neutral, which is pinned to index 1. Positive keeps whatever
                // identifier it loaded with.
                TendanceNeutre = new CouleurTheme(new IdentifiantCouleur(EnumTypeCouleur.Tendance, 1), TendanceNeutre.Couleur);
            }

            return result;
        }

        public string Cle => nameof(PaletteTelbeZa);

        #region ICopyable

        public ICopyable CreerInstance()
        {
            return new PaletteTelbeZa();
        }

        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            Init();

            RetourAvecListErreur result = new RetourAvecListErreur();

            Variation = groupe.GetProprieteAndRemove<EnumVariationPalette>(nameof(Variation), null, EnumVariationPalette.Defaut);

            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, TendancePositive, nameof(TendancePositive));
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, TendanceNeutre, nameof(TendanceNeutre));
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, TendanceNegative, nameof(TendanceNegative));

            RetourAvecListErreur resultat = PostCharger(groupe, args, isChargerDepuisGray);
            if (!resultat.IsOperationReussie)
            {
                result.AddRange(resultat);
            }

            return result;
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // The default equals the constant Identifiant.
            groupe.AjouterValeur(Identifiant, nameof(Identifiant), nameof(PaletteTelbeZa));
            groupe.AjouterValeur(Variation, nameof(Variation), EnumVariationPalette.Defaut);

            groupe.AjouterIEnregistrable(args, TendancePositive, false, nameof(TendancePositive));
            groupe.AjouterIEnregistrable(args, TendanceNeutre, false, nameof(TendanceNeutre));
            groupe.AjouterIEnregistrable(args, TendanceNegative, false, nameof(TendanceNegative));
        }

        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            if (elementACopier is not PaletteTelbeZa palette)
            {
                // Throws InterneException when the source is not a PaletteTelbeZa.
                throw new InterneException($"L'élément [{elementACopier.GetType()}] n'est pas de type [{GetType()}");
            }

            Variation = palette.Variation;

            TendancePositive.Copy(palette.TendancePositive, copyArgs);
            TendanceNeutre.Copy(palette.TendanceNeutre, copyArgs);
            TendanceNegative.Copy(palette.TendanceNegative, copyArgs);
        }

        #endregion    
    }
}
