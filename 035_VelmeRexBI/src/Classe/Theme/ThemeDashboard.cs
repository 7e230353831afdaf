/*
 * Holds a dashboard's own theme settings and a selected palette that falls back to the owning
 * ThemeProjet. Only the palette's identifier is persisted. Enregistrer derives it from the
 * selected palette, Charger reads it back as text, and OwnerChargementFini must then be called
 * with the palettes manager and the project theme to turn it back into a palette object. The
 * fallback getters need _themeProjet, which only the second constructor, OwnerChargementFini or
 * Copy set. Init resets the persisted values to defaults and runs from both constructors, Charger
 * and InitialiserHeritable.
 */
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.Interface.Theme;
using VelmeRex.BI.MyEnum.Theme;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.Static;
using MyKernel.BI.Resources;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTableur.FW.FW.MyEnum;
using System.Collections.Generic;
using System.Linq;
using VelmeRex.BI.Interface.Core;
using VelmeRex.BI.Static;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Static.Core;
using Ent = VelmeRex.BI.Entities.Theme;

namespace VelmeRex.BI.Classe.Theme
{
    /// <summary>
    /// Theme lié au dashboard
    /// </summary>
    [ClasseAutomatized(Cle = "ThemeDashboard", HasPreEnregistrer = true)]
    public sealed partial class ThemeDashboard : IThemeDashboard
    {
        #region FIELDS : DECLARATION

        #region Persistable

        /// <summary>
        /// Saved identifier of the selected palette, null when the dashboard had no selection at
        /// save time.
        /// </summary>
        [ProprieteAutomatized(Cle = "PaletteId", ValeurParDefaut = null)]
        private string? _paletteID;

        #endregion

        #region Non persistés

        /// <summary>
        /// Not persisted. OwnerChargementFini rebuilds it from _paletteID, or
        /// SetPaletteSelectionned or Copy set it.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, IsInitialiser = false)]
        private IPalette _paletteSelectionne;

        /// <summary>
        /// Le projet qui contient ce thème
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, IsInitialiser = false)]
        private ThemeProjet _themeProjet;

        /// <summary>
        /// Stays -1 until set, because Init, Charger and Copy never touch it.
        /// </summary>
        private int _niveauHeritageAEnregistrer = -1;

        #endregion
        #endregion

        #region CONSTRUCTEURS
        /// <summary>
        /// Instancie ce thème
        /// </summary>
        public ThemeDashboard() : base()
        {
            Init();
        }

        /// <summary>
        /// instancie ce thème
        /// </summary>
        /// <param name="themeProjet"></param>
        public ThemeDashboard(ThemeProjet themeProjet) : this()
        {
            // The parameterless constructor leaves _themeProjet null, so instances made by
            // CreerInstance depend on OwnerChargementFini or Copy to set it.
            _themeProjet = themeProjet;
        }

        #endregion

        #region Getters et setters

        #region Position Titre

        [ProprieteAutomatized("HorizontalAlignment", EnumAlignementHorizontal.Gauche, EnumCasDeCopie.TypeDeBase)]
        public EnumAlignementHorizontal PositionHorizontaleTitre { get; set; }

        #endregion

        #region Couleur bouton action


        [ProprieteAutomatized("ActionButtonColor", "$DefaultCouleurBoutonAction$", EnumCasDeCopie.TypeDObjet)]
        public CouleurTheme CouleurBoutonAction { get; set; }

        /// <summary>
        /// Builds a new object on each read, so each dashboard gets its own button colour and
        /// copying into one never changes another.
        /// </summary>
        public static CouleurTheme DefaultCouleurBoutonAction => new(EnumTypeCouleur.Independante, 0, CouleursTheme.DefaultCouleurBoutonAction);


        #endregion

        #region IconeTableauDeBord

        [ProprieteAutomatized("Partial.DashboardIconColor", "$new CouleurNuancier(EnumTypeCouleur.Palette, 0)$", EnumCasDeCopie.TypeDObjet)]
        public CouleurNuancier IconeTableauDeBord { get; set; }

        #endregion

        #region InfoExtension

        [ProprieteAutomatized("InfoExtension", "$new InfoExtension()$", EnumCasDeCopie.TypeDObjet)]
        public InfoExtension InfoExtension { get; private set; }

        #endregion

        #endregion

        #region METHODES

        public IEnumerable<CouleurTheme> GetCouleurs()
        {
            // With no selected palette the project theme supplies the colours, which needs
            // _themeProjet to be set.
            return _paletteSelectionne?.GetCouleurs() ?? _themeProjet.GetCouleurs();
        }



        public IEnumerable<CouleurTheme> GetCouleursTendances()
        {
            return _paletteSelectionne?.GetCouleursTendances() ?? _themeProjet.GetCouleursTendances();
        }

        /// <inheritdoc />
        public void SetPaletteSelectionned(IPalette palette)
        {
            _paletteSelectionne = palette;
        }

        /// <inheritdoc />
        public bool IsPaletteSelectionned()
        {
            return _paletteSelectionne != null;
        }

        /// <inheritdoc />
        public IPalette GetPaletteProjet()
        {
            return _themeProjet.GetPaletteProjet();
        }

        /// <inheritdoc />
        public IPalette GetPaletteSelectionned()
        {
            // Same fallback as GetCouleurs: when the dashboard has no selection, the project
            // theme's selection is used.
            return _paletteSelectionne ?? _themeProjet.GetPaletteSelectionned();
        }

        /// <inheritdoc />
        public string? GetIdPalettedSelectionned()
        {
            // Returns the stored identifier, which can lag behind the selected palette until the
            // next Enregistrer refreshes it through SetPaletteID.
            return _paletteID;
        }

        public void OwnerChargementFini(PalettesManager manager, ThemeProjet theme)
        {
            _themeProjet = theme;
            // With no saved identifier the current selection is left as it is.
            if (_paletteID is null)
            {
                return;
            }

            // Searches every palette the manager exposes, parent ones included, then the project
            // palette, then the project's selected palette, and p?. allows a null entry among
            // those last two. If nothing matches, the selection becomes null and the getters fall
            // back to the project theme.
            _paletteSelectionne = manager.GetPalettes().Select(x => x.gradient).GetByIdentifiant(_paletteID)
                ?? new[] { theme.GetPaletteProjet(), theme.GetPaletteSelectionned() }
                    .FirstOrDefault(p => p?.Identifiant == _paletteID);
        }

        private void SetPaletteID()
        {
            // With no selection this writes null, replacing any identifier loaded earlier.
            _paletteID = _paletteSelectionne?.Identifiant;
        }


        /// <summary>
        /// Ancienne version où PositionHorizontal était dans une entité et pas directement dans ce thème
        /// </summary>
        /// <param name="gp"></param>
        internal void ChargerVersion23(GroupePersistantDico gp)
        {
            // Without the older nested group the current alignment is kept.
            if (!gp.Contains(Ent.ThemeProjet.CLE))
            {
                return;
            }

            // Removes the nested group from gp as it reads it, passing Gauche as the default
            // alignment.
            GroupePersistantDico groupe = gp.GetGroupeDicoAndRemove(Ent.ThemeProjet.CLE);
            PositionHorizontaleTitre = groupe.GetProprieteAndRemove(nameof(PositionHorizontaleTitre), null,
                EnumAlignementHorizontal.Gauche, null);
        }

        #region Niveau héritage

        /// <inheritdoc />
        public int NiveauHeritageAEnregistrer
        {
            get => _niveauHeritageAEnregistrer;
            set => _niveauHeritageAEnregistrer = value;
        }
        /// <inheritdoc />
        public void SetNiveauAEnregistrer(int niveau)
        {
            NiveauHeritageAEnregistrer = niveau;
        }
        #endregion

        #region PALETTES

        public void InitialiserHeritable()
        {
            // Resets the persisted settings only, so the selected palette, the project theme and
            // the inheritance level stay.
            Init();
        }
        #endregion

        #region CLONAGE

        /// <inheritdoc />
        public ICopyable CreerInstance()
        {
            return new ThemeDashboard();
        }

        /// <inheritdoc />
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Init runs first so any key absent from the group leaves its default.
            // CouleurBoutonAction, IconeTableauDeBord and InfoExtension are fresh objects that the
            // calls below fill.
            Init();

            RetourAvecListErreur result = new();

            // The key is the field's name, the same one Enregistrer writes, so renaming the field
            // changes the key and data saved under the old name is no longer read.
            _paletteID = groupe.GetProprieteAndRemove(nameof(_paletteID));
            PositionHorizontaleTitre = groupe.GetProprieteAndRemove(nameof(PositionHorizontaleTitre), null,
                EnumAlignementHorizontal.Gauche, null);
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, CouleurBoutonAction,
                ThemeDashboardBuild.CLE_COULEURACTION);
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, IconeTableauDeBord,
                ThemeDashboardBuild.CLE_ICONETABLEAUDEBORD);
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, InfoExtension,
                ThemeDashboardBuild.CLE_INFOEXTENSION);


            return result;
        }

        /// <inheritdoc />
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // Refreshes the identifier from the current selection before it is written.
            SetPaletteID();
            groupe.AjouterValeur(_paletteID, nameof(_paletteID));
            groupe.AjouterValeur(PositionHorizontaleTitre, nameof(PositionHorizontaleTitre),
                EnumAlignementHorizontal.Gauche);
            groupe.AjouterIEnregistrable(args, CouleurBoutonAction, false,
                ThemeDashboardBuild.CLE_COULEURACTION);
            groupe.AjouterIEnregistrable(args, IconeTableauDeBord, false,
                ThemeDashboardBuild.CLE_ICONETABLEAUDEBORD);
            groupe.AjouterIEnregistrable(args, InfoExtension, false,
                ThemeDashboardBuild.CLE_INFOEXTENSION);
        }

        /// <inheritdoc />
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            ThemeDashboard other = elementACopier as ThemeDashboard
                ?? throw new InterneException(IdentificationInterne.IdentificationsCenter + 51 + elementACopier.GetType() + " != " + GetType());
            // The selected palette and the project theme are shared references, not copies, so
            // afterwards both dashboards point to the same palette and project.
            _paletteID = other._paletteID;
            _paletteSelectionne = other._paletteSelectionne;
            _themeProjet = other._themeProjet;
            PositionHorizontaleTitre = other.PositionHorizontaleTitre;
            // Colour and extension objects are copied into this instance's own objects, which stay
            // separate from the source.
            CouleurBoutonAction.Copy(other.CouleurBoutonAction, copyArgs);
            IconeTableauDeBord.Copy(other.IconeTableauDeBord, copyArgs);
            InfoExtension.Copy(other.InfoExtension, copyArgs);
        }
        #endregion

        #region INIT
        /// <summary>
        /// Initialiser les attributs
        /// </summary>
        private void Init()
        {
            // _paletteSelectionne and _themeProjet are not reset here, so a reset keeps the
            // resolved palette even though its identifier is cleared.
            this._paletteID = null;
            this.PositionHorizontaleTitre = EnumAlignementHorizontal.Gauche;
            this.CouleurBoutonAction = DefaultCouleurBoutonAction;
            IconeTableauDeBord = new CouleurNuancier(EnumTypeCouleur.Palette, 0);
            InfoExtension = new InfoExtension();
        }
        #endregion
        #endregion

        public string Cle => ThemeDashboardBuild.CLE;
    }
}
