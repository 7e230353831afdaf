/*
 * Holds a user palette: an ordered list of palette colours numbered by slot, three trend colours,
 * and a name and GUID identifier. The constructor and Init set the defaults. Charger resets
 * through Init, reads the keys Enregistrer writes, then PostCharger reloads the trend colours
 * whose property-named keys are present. Copy fills this instance's existing objects from another
 * Palette. Equality looks at the colours and trends only.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using VelmeRex.BI.Interface.Theme;
using VelmeRex.BI.MyEnum.Theme;

using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Resources;

using MyCore.FW.Classe;
using MyCore.FW.Helper;

using MyException.FW.Classe;

using GalroVik.FW.Helper;
using GalroVik.FW.Interface;

using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

using MyTranslation.FW;

namespace VelmeRex.BI.Classe.Theme
{
    [ClasseAutomatized(Cle = nameof(Palette), HasPostCharger = true)]
    public sealed partial class Palette : IPalette, ITheme, IIdentifiable, IEquatable<IPalette>, IEnregistrable, ICopyable, IHeritable
    {
        /// <summary>
        /// Within this class, only CreerAvecCouleursParDefaut uses this limit, to create slots 0 to
        /// 7; AddCouleur and AddCouleurs do not check it.
        /// </summary>
        public const int MAX_COULEURS_PALETTE = 8;

        private string _identifiant;
        private string _nom;

        /// <summary>
        /// A default entry is built as a palette colour whose index is the list's current count,
        /// the same numbering AddCouleur and PostChargerCouleur use.
        /// </summary>
        [ProprieteAutomatized(Cle = "Colors", 
                              ValeurParDefaut = "$_ => new CouleurTheme(EnumTypeCouleur.Palette, _Couleurs.Count, CouleursTheme.DefaultCouleurPalette)$",
                              TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        private List<CouleurTheme> _Couleurs = new();

        /// <summary>
        /// Default indices are 0, 1 and 2 in the positive, neutral, negative order of
        /// GetCouleursTendances, while their default colours are DefaultCouleurTendance1, 3 and 2
        /// respectively.
        /// </summary>
        private CouleurTheme _tendancePositive;
        private CouleurTheme _tendanceNeutre;
        private CouleurTheme _tendanceNegative;

        /// <summary>
        /// Not persistent: Enregistrer never writes it, and Charger leaves it as the Heritage(0)
        /// set by Init.
        /// </summary>
        private Heritage _heritage;

        public Palette() 
        {
            // Init clears Identifiant to empty, so the GUID and the default name must be assigned
            // after it or they would be wiped.
            Init();

            Identifiant = System.Guid.NewGuid().ToString();
            Nom = Traduction.rs_PalettePersonnalisee;

            return;
        }

        /// <summary>
        /// The object initialiser runs after the constructor, so nom replaces the translated
        /// default name; each slot takes its loop index, 0 to 7, with the default palette colour.
        /// </summary>
        public static Palette CreerAvecCouleursParDefaut(string nom)
        {
            Palette palette = new() { Nom = nom };

            for (int i = 0; i < MAX_COULEURS_PALETTE; i++)
            {
                palette._Couleurs.Add(new CouleurTheme(EnumTypeCouleur.Palette, i, CouleursTheme.DefaultCouleurPalette));
            }

            return palette;
        }

        [ProprieteAutomatized(Cle = "Id", ValeurParDefaut = "")]
        public string Identifiant
        {
            get => _identifiant;
            private set => _identifiant = value;
        }

        [ProprieteAutomatized(Cle = "Name", ValeurParDefaut = "")]
        public string Nom
        {
            get => _nom;
            set => _nom = value;
        }
        
        /// <summary>
        /// Lets callers tell this user palette apart from PaletteTelbeZa without a type check.
        /// </summary>
        public bool IsPaletteTelbeZa => false;

        [ProprieteAutomatized(Cle = "TrendColorPositive", 
                              ValeurParDefaut = "$new CouleurTheme(EnumTypeCouleur.Tendance, 0, CouleursTheme.DefaultCouleurTendance1)$",
                              TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public CouleurTheme TendancePositive
        {
            get => _tendancePositive;
            set => _tendancePositive = value;
        }

        [ProprieteAutomatized(Cle = "TrendColorNeutral", 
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

        [ProprieteAutomatized(IsPersistant = false, 
                              ValeurParDefaut = "$new Heritage()$",
                              TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public Heritage Heritage { get => _heritage; private set => _heritage = value; }

        /// <summary>
        /// Returns the internal list itself, so later AddCouleur or AddCouleurs calls show through
        /// it, and changing it while a caller enumerates makes List&lt;T&gt; throw.
        /// </summary>
        public IEnumerable<CouleurTheme> GetCouleurs() => _Couleurs;

        /// <summary>
        /// Reads the three properties when enumerated, not when called, in positive, neutral,
        /// negative order.
        /// </summary>
        public IEnumerable<CouleurTheme> GetCouleursTendances()
        {
            yield return TendancePositive;
            yield return TendanceNeutre;
            yield return TendanceNegative;
        }

        /// <summary>
        /// Replaces rather than appends: existing colours are cleared first and the given ones keep
        /// the indices they carry, without renumbering.
        /// </summary>
        public void AddCouleurs(IEnumerable<CouleurTheme> couleurs)
        {
            if (_Couleurs.Count > 0)
            {
                _Couleurs.Clear();                
            }

            _Couleurs.AddRange(couleurs);

            return;
        }

        /// <summary>
        /// The new colour is numbered with the current count, so with eight colours it gets index
        /// 8.
        /// </summary>
        public void AddCouleur(Color couleur)
        {
            _Couleurs.Add(new CouleurTheme(EnumTypeCouleur.Palette, _Couleurs.Count, couleur));

            return;
        }

        /// <summary>
        /// Colours are compared pairwise in order through SequenceEqual, and the trends with ==;
        /// Identifiant, Nom and Heritage play no part, so palettes with different names can be
        /// equal.
        /// </summary>
        public bool Equals(IPalette obj) => obj != null
                                            && _Couleurs.SequenceEqual(obj.GetCouleurs())
                                            && TendancePositive == obj.TendancePositive
                                            && TendanceNegative == obj.TendanceNegative
                                            && TendanceNeutre == obj.TendanceNeutre;

        /// <summary>
        /// Only accepts a Palette. A PaletteTelbeZa never equals a Palette through this overload.
        /// </summary>
        public override bool Equals(object obj) => obj is Palette palette && Equals(palette);

        /// <summary>
        /// Uses only the trend colours, which Equals also compares, so two equal palettes return
        /// the same hash code.
        /// </summary>
        public override int GetHashCode() => HashCodeHelper.GetHashCode(TendancePositive, TendanceNegative, TendanceNeutre);

        /// <summary>
        /// Resets every field; Charger calls it first so that keys missing from the stored group
        /// leave defaults, not previous values.
        /// </summary>
        private void Init()
        {
            Identifiant = string.Empty;
            Nom = string.Empty;

            _Couleurs = new List<CouleurTheme>();

            TendancePositive = new CouleurTheme(EnumTypeCouleur.Tendance, 0, CouleursTheme.DefaultCouleurTendance1);
            TendanceNeutre = new CouleurTheme(EnumTypeCouleur.Tendance, 1, CouleursTheme.DefaultCouleurTendance3);
            TendanceNegative = new CouleurTheme(EnumTypeCouleur.Tendance, 2, CouleursTheme.DefaultCouleurTendance2);

            Heritage = new Heritage(0);

            return;
        }

        /// <summary>
        /// Reloads a trend colour only when the group has a key equal to the property name, into
        /// the instance Charger already loaded; it adds no error to result itself.
        /// </summary>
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
            }

            if (x.Contains(nameof(TendanceNeutre)))
            {
                x.ChargerIEnregistrable(z, y, TendanceNeutre, nameof(TendanceNeutre));
            }

            return result;
        }

        /// <summary>
        /// Callback for GetListAndRemove: ignores the group and returns a default palette colour
        /// numbered with _Couleurs.Count at call time, for example 3 once three colours are in the
        /// list.
        /// </summary>
        private CouleurTheme PostChargerCouleur(GroupePersistantDico groupeCouleur)
        {
            return new CouleurTheme(EnumTypeCouleur.Palette, _Couleurs.Count, CouleursTheme.DefaultCouleurPalette);
        }

        public string Cle => nameof(Palette);

        #region ICopyable 

        /// <summary>
        /// The new instance gets a fresh GUID and the translated name, which Copy then overwrites
        /// from the source.
        /// </summary>
        public ICopyable CreerInstance()
        {
            return new Palette();
        }

        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            Init();

            RetourAvecListErreur result = new RetourAvecListErreur();

            // Keys are the property names, the same ones Enregistrer writes, with an empty string
            // used when a key is absent.
            Identifiant = groupe.GetProprieteAndRemove(nameof(Identifiant), null, string.Empty);
            Nom = groupe.GetProprieteAndRemove(nameof(Nom), null, string.Empty);

            // Colours under the Couleurs key go into the list Init just emptied, and their errors
            // join the result.
            result.AddRange(groupe.GetListAndRemove(_Couleurs, isChargerDepuisGray, args, "Couleurs", null, PostChargerCouleur));

            // Trend colours load into the instances Init created; the references are passed by
            // value, so the fields are not replaced here.
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, TendancePositive, nameof(TendancePositive));
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, TendanceNeutre, nameof(TendanceNeutre));
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, TendanceNegative, nameof(TendanceNegative));

            RetourAvecListErreur resultat = PostCharger(groupe, args, isChargerDepuisGray);
            // PostCharger's errors are merged only when it reports failure.
            if (!resultat.IsOperationReussie)
            {
                result.AddRange(resultat);
            }

            return result;
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // Keys mirror Charger: Identifiant, Nom, the Couleurs list, then the three trends;
            // Heritage is not written.
            groupe.AjouterValeur(Identifiant, nameof(Identifiant), string.Empty);
            groupe.AjouterValeur(Nom, nameof(Nom), string.Empty);

            groupe.AjouterFromList(args, _Couleurs, "Couleurs");

            groupe.AjouterIEnregistrable(args, TendancePositive, false, nameof(TendancePositive));
            groupe.AjouterIEnregistrable(args, TendanceNeutre, false, nameof(TendanceNeutre));
            groupe.AjouterIEnregistrable(args, TendanceNegative, false, nameof(TendanceNegative));

            return;
        }

        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // Any source that is not a Palette, a PaletteTelbeZa included, is rejected with
            // InterneException.
            if (elementACopier is not Palette palette)
            {
                throw new InterneException($"L'élément [{elementACopier.GetType()}] n'est pas de type [{GetType()}");
            }

            // The identifier is copied too, so the copy carries the same Identifiant as its
            // source.
            Identifiant = palette.Identifiant;
            Nom = palette.Nom;

            Cloneur.CopyList(_Couleurs, palette._Couleurs, copyArgs);

            // Trend colours and Heritage are copied into the existing objects, so references held
            // elsewhere stay valid and see the new values.
            TendancePositive.Copy(palette.TendancePositive, copyArgs);
            TendanceNeutre.Copy(palette.TendanceNeutre, copyArgs);
            TendanceNegative.Copy(palette.TendanceNegative, copyArgs);

            Heritage.Copy(palette.Heritage, copyArgs);

            return;
        }

        #endregion
    }
}
