/*
 * Edits the cross-tab report format that an owner exposes. The constructor captures the owner's
 * live FormatTableauCroise and its template name, and selects the assignment and header-layout
 * options. CreerFormats wraps each area of that format in a FormatVM, paired with the same area
 * from the selected template as its default, and then places the header cells for the chosen
 * layout. Switching templates moves the value-cell background colour from the old template to the
 * new one. Loading a full format starts from the template and lays the persisted group over it.
 * Resetting reapplies template defaults, optionally merged with user preferences.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using App.Views;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyBuilder.BI.MyPreference.Classe;
using MyBuilder.Engine.Moteur.Helper;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;
using MyTableur.FW.FW.MyEnum;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.MyManager.Classe;
using MyKernel.RUI.VueModele;
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.Interface;
using MyBuilder.Engine.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;


internal sealed partial class CrossTabFormatVM : FormatBaseDC
{
    /// <summary>
    /// The owner is kept for the lifetime of this view model; the constructor reads the format
    /// object, the assignment and the header layout from it.
    /// </summary>
    private readonly IFormatTableauCroiseOwner _IFormatTableauCroiseOwner;
    /// <summary>
    /// Captured once in the constructor, so this is the owner's object at that moment. Both the
    /// FormatVM wrappers and FinaliserOuvertureFormatComplet write into this same instance.
    /// </summary>
    private readonly FormatTableauCroise _FormatTableauCroise;

    #region Constructeur

    public CrossTabFormatVM(IFormatTableauCroiseOwner owner, IOwnerGraphiqueVM graphiqueOwner, PreferenceBuilder prefBuilder, ManagerProjetClient managerProjet, bool isRuntime)
        :base(graphiqueOwner, prefBuilder, managerProjet, isRuntime)
    {
        // The format reference is taken before anything else, because the base members and
        // CreerFormats work on the areas of this object.
        _FormatTableauCroise = owner.FormatTableauCroise;
        _IFormatTableauCroiseOwner = owner;
        // The template name is read from the owner's current format, which is the same object
        // stored just above.
        _SelectedNomFormatReport = _IFormatTableauCroiseOwner.FormatTableauCroise.NomModeleFormat;

        // FirstOrDefault yields null when no predefined option matches the owner's value, and this
        // does not throw. A null header option later makes MettreAJourDispositionFiltre skip its
        // work.
        _AffectationFormat = StaticOptionLists.AffectationFormats.FirstOrDefault(i => Equals(i.Valeur, owner.AffectationFormat));
        _Entete = StaticOptionLists.DispositionHeaderOptions.FirstOrDefault(e => Equals(e.Valeur, owner.DispositionEntete));
    }

    #endregion //Constructeur

    #region Proprietes

    #region NomFormatReport

    /// <summary>
    /// Only defers to the base getter. It is the name CreerFormats and
    /// FinaliserOuvertureFormatComplet use to fetch the template.
    /// </summary>
    internal override string GetSelectedNomFormatReport()
    {
        return base.GetSelectedNomFormatReport();
    }

    /// <summary>
    /// An unchanged name does nothing, so the colour replacement below runs only on a real template
    /// switch.
    /// </summary>
    internal override void SetSelectedNomFormatReport(string value)
    {
        if (_SelectedNomFormatReport != value)
        {
            // The value-cell back colour is read before the template switch, so it is the colour
            // the outgoing template used; reading it after would hand the same colour twice.
            Color colBack = Formats.First(i => Equals(i.Disposition, EnumDisposition.IndicValeurEntete)).BackColor;

            // After this call the collection reflects the new template, which is why the second
            // lookup below reads the incoming colour.
            base.SetSelectedNomFormatReport(value);

            Color choixBack = Formats.First(i => Equals(i.Disposition, EnumDisposition.IndicValeurEntete)).BackColor;


            // Runs only on a real change; First throws if the collection has no IndicValeurEntete
            // entry, so that disposition must stay in the collection.
            ParametreFormatVM.ReplaceBackColor(colBack,choixBack);
        }
    }

    #endregion

    #endregion

    #region Méthodes

    /// <summary>
    /// Rebuilds the area list from scratch, adding the areas in a fixed order. Each FormatVM gets
    /// the live area to edit, its disposition, the matching area of the selected template as its
    /// default, the interface flag, the shared selector, then positional and boolean settings.
    /// </summary>
    protected override void CreerFormats(bool creerInterface)
    {
        // Clearing reuses the existing collection instance instead of replacing it. Only the first
        // call creates one.
        if (_Formats == null)
            _Formats = new ObservableCollection<FormatVM>();
        else
            _Formats.Clear();

        // The template is looked up again on every rebuild, so the defaults always follow the
        // currently selected name.
        FormatTableauCroise  defaut = FormatReports.GetFormatTableauCroise( GetSelectedNomFormatReport());

        // The title is the only area created with a first span value of 5; every other area uses 1
        // or 2 in those slots.
        _Formats.Add(new FormatVM(_FormatTableauCroise.TitreReport,
                                    EnumDisposition.Titre,
                                    defaut.TitreReport,
                                    creerInterface,
                                    _SelecteurFormats,
                                    0, 0, 5, 1,
                                    false, false));

        _Formats.Add(new FormatVM(_FormatTableauCroise.LibelleEntete,
                                    EnumDisposition.EnteteLibelle,
                                    defaut.LibelleEntete,
                                    creerInterface,
                                    _SelecteurFormats,
                                    2, 0, 1, 1,
                                    false, false));

        // The position given here for EnteteValeur is overwritten by MettreAJourDispositionFiltre
        // at the end whenever a header option is set. For example, Defaut moves it from column 1
        // to column 0.
        _Formats.Add(new FormatVM(_FormatTableauCroise.ValeurEntete,
                                    EnumDisposition.EnteteValeur,
                                    defaut.ValeurEntete,
                                    creerInterface,
                                    _SelecteurFormats,
                                    2, 1, 1, 1,
                                    false, false));


        _Formats.Add(new FormatVM(_FormatTableauCroise.ColonneLibelle,
                                    EnumDisposition.ColonneLibelleEntete,
                                    defaut.ColonneLibelle,
                                    creerInterface,
                                    _SelecteurFormats,
                                    5, 1, 1, 1,
                                    false, false));

        _Formats.Add(new FormatVM(_FormatTableauCroise.LigneLibelle,
                                    EnumDisposition.LigneLibelleEntete,
                                    defaut.LigneLibelle,
                                    creerInterface,
                                    _SelecteurFormats,
                                    7, 0, 1, 1,
                                    false, false));

        _Formats.Add(new FormatVM(_FormatTableauCroise.ColonneValeur,
                                    EnumDisposition.ColonneValeurEntete,
                                    defaut.ColonneValeur,
                                    creerInterface,
                                    _SelecteurFormats,
                                    6, 1, 1, 2,
                                    true, false));

        // ColonneSsTotalEntete is the other area whose position the header layout rewrites, or
        // hides in the Libelle case.
        _Formats.Add(new FormatVM(_FormatTableauCroise.ColonneSsTotal,
                                    EnumDisposition.ColonneSsTotalEntete,
                                    defaut.ColonneSsTotal,
                                    creerInterface,
                                    _SelecteurFormats,
                                    6, 2, 1, 2,
                                    false, false));

        _Formats.Add(new FormatVM(_FormatTableauCroise.ColonneTotal,
                                    EnumDisposition.ColonneTotalEntete,
                                    defaut.ColonneTotal,
                                    creerInterface,
                                    _SelecteurFormats,
                                    6, 4, 1, 2,
                                    false, false));

        _Formats.Add(new FormatVM(_FormatTableauCroise.LigneValeur,
                                    EnumDisposition.LigneValeurEntete,
                                    defaut.LigneValeur,
                                    creerInterface,
                                    _SelecteurFormats,
                                    8, 0, 1, 1,
                                    false, true));

        _Formats.Add(new FormatVM(_FormatTableauCroise.IndicValeur,
                                    EnumDisposition.IndicValeurEntete,
                                    defaut.IndicValeur,
                                    creerInterface,
                                    _SelecteurFormats,
                                    8, 1, 1, 1,
                                    false, false));

        _Formats.Add(new FormatVM(_FormatTableauCroise.IndicSsTotalLigne,
                                    EnumDisposition.IndicSsTotalLigneEntete,
                                    defaut.IndicSsTotalLigne,
                                    creerInterface,
                                   _SelecteurFormats,
                                    8, 2, 1, 1,
                                    false, false));

        _Formats.Add(new FormatVM(_FormatTableauCroise.IndicTotalLigne,
                                    EnumDisposition.IndicTotalLigneEntete,
                                    defaut.IndicTotalLigne,
                                    creerInterface,
                                    _SelecteurFormats,
                                    8, 4, 1, 1,
                                    false, false));


        _Formats.Add(new FormatVM(_FormatTableauCroise.LigneSsTotal,
                                    EnumDisposition.LigneSsTotalEntete,
                                    defaut.LigneSsTotal,
                                    creerInterface,
                                    _SelecteurFormats,
                                    9, 0, 1, 1,
                                    false, false));

        _Formats.Add(new FormatVM(_FormatTableauCroise.IndicSsTotalColonne,
                                    EnumDisposition.IndicSsTotalColonneEntete,
                                    defaut.IndicSsTotalColonne,
                                    creerInterface,
                                   _SelecteurFormats,
                                    9, 1, 1, 1,
                                    false, false));

        _Formats.Add(new FormatVM(_FormatTableauCroise.IndicSsTotalCroise,
                                    EnumDisposition.IndicSsTotalCroiseEntete,
                                    defaut.IndicSsTotalCroise,
                                    creerInterface,
                                    _SelecteurFormats,
                                    9, 2, 1, 1,
                                    false, false));

        _Formats.Add(new FormatVM(_FormatTableauCroise.IndicTotalSsTotalLigne,
                                    EnumDisposition.IndicTotalSsTotalLigneEntete,
                                   defaut.IndicTotalSsTotalLigne,
                                    creerInterface,
                                    _SelecteurFormats,
                                    9, 4, 1, 1,
                                    false, false));


        _Formats.Add(new FormatVM(_FormatTableauCroise.LigneTotal,
                                    EnumDisposition.LigneTotalEntete,
                                    defaut.LigneTotal,
                                    creerInterface,
                                    _SelecteurFormats,
                                    11, 0, 1, 1,
                                    false, false));

        _Formats.Add(new FormatVM(_FormatTableauCroise.IndicTotalColonne,
                                    EnumDisposition.IndicTotalColonneEntete,
                                    defaut.IndicTotalColonne,
                                    creerInterface,
                                   _SelecteurFormats,
                                    11, 1, 1, 1,
                                    false, false));

        _Formats.Add(new FormatVM(_FormatTableauCroise.IndicTotalSsTotalColonne,
                                    EnumDisposition.IndicTotalSsTotalColonneEntete,
                                    defaut.IndicTotalSsTotalColonne,
                                    creerInterface,
                                    _SelecteurFormats,
                                    11, 2, 1, 1,
                                    false, false));

        _Formats.Add(new FormatVM(_FormatTableauCroise.IndicTotalCroise,
                                    EnumDisposition.IndicTotalCroiseEntete,
                                    defaut.IndicTotalCroise,
                                    creerInterface,
                                    _SelecteurFormats,
                                    11, 4, 1, 1,
                                    false, false));

        // Runs after every area exists, because the layout step looks up two of them with First,
        // which would throw on an incomplete list.
        MettreAJourDispositionFiltre(Entete);
    }

    /// <summary>
    /// Builds a persistence group under the FormatWord key. It holds the saved state of a newly
    /// constructed FormatTableauCroise, not of _FormatTableauCroise.
    /// </summary>
    protected override GroupePersistantDico GetGroupePersistantDico()
    {
        GroupePersistantDico d = new GroupePersistantDico(MyFormatConst.FormatWord);
         
        FormatTableauCroise fmt = new FormatTableauCroise();
        // The new object is passed through CreerUndoRedoPourModification and run with
        // UndoRedoManager.Do before it is saved, so that step is recorded with the undo/redo
        // manager.
        UndoRedoManager.Do(CreerUndoRedoPourModification(fmt, null));

        // The save happens after the undo/redo step, so the group reflects the object as it stands
        // after that step ran.
        fmt.Enregistrer(d, EnumEnregistrerArgs.Defaut);

        return d;
    }

    protected override void FinaliserOuvertureFormatComplet(GroupePersistantDico groupe, bool forcerService)
    {
        // The template is copied in first, and the persisted group is loaded over it. Values the
        // group carries end up on top, while the rest keep the template's values.
        _FormatTableauCroise.Copy(FormatReports.GetFormatTableauCroise(GetSelectedNomFormatReport()), CopyArgs.Defaut);
        // forcerService is passed straight through to Charger.
        _FormatTableauCroise.Charger(groupe, EnumEnregistrerArgs.Defaut, forcerService);
        
        // Called with false for the interface flag, so the rebuilt FormatVMs are created without
        // their interface part.
        CreerFormats(false); //Recréer complétement tous les formats
        // The panel shows the loaded colours once the full format is loaded; they are not moved
        // from one template to another.
        ParametreFormatVM.RefreshAllProperties();
    }

    /// <summary>
    /// A null option leaves every position untouched. Otherwise both header areas must be in the
    /// collection, or First throws.
    /// </summary>
    protected override void MettreAJourDispositionFiltre(NommableValeurTraduisibleVM<EnumDispositionEnteteTableau> colonneFiltre)
    {
        if (colonneFiltre != null)
        {
            FormatVM valeurVM = _Formats.First(i => i.Disposition == EnumDisposition.EnteteValeur);
            FormatVM ssTotalVM = _Formats.First(i => i.Disposition == EnumDisposition.ColonneSsTotalEntete);

            //Mettre à jour les métas donnees du format entete par rapport au choix de disposition
            switch (colonneFiltre.Valeur)
            {
                // Defaut stacks the two header cells: the value cell sits at row 2, column 0, and
                // the subtotal cell sits below it at row 3, column 0. Both take their label from
                // DispositionHelper.
                case EnumDispositionEnteteTableau.Defaut:

                    valeurVM.Ligne = 2;
                    valeurVM.Colonne = 0;
                    valeurVM.EtendueLigne = 1;
                    valeurVM.EtendueColonne = 1;
                    valeurVM.IsVisible = true;
                    valeurVM.Libelle = DispositionHelper.GetLibelle(valeurVM.Disposition);

                    ssTotalVM.Ligne = 3;
                    ssTotalVM.Colonne = 0;
                    ssTotalVM.EtendueLigne = 1;
                    ssTotalVM.EtendueColonne = 1;
                    ssTotalVM.IsVisible = true;
                    ssTotalVM.Libelle = DispositionHelper.GetLibelle(ssTotalVM.Disposition);
                    break;
                // Continu puts them side by side on row 2, with the value cell at column 0 and the
                // subtotal cell at column 1.
                case EnumDispositionEnteteTableau.Continu:

                    valeurVM.Ligne = 2;
                    valeurVM.Colonne = 0;
                    valeurVM.EtendueLigne = 1;
                    valeurVM.EtendueColonne = 1;
                    valeurVM.IsVisible = true;
                    valeurVM.Libelle = DispositionHelper.GetLibelle(valeurVM.Disposition);

                    ssTotalVM.Ligne = 2;
                    ssTotalVM.Colonne = 1;
                    ssTotalVM.EtendueLigne = 1;
                    ssTotalVM.EtendueColonne = 1;
                    ssTotalVM.IsVisible = true;
                    ssTotalVM.Libelle = DispositionHelper.GetLibelle(ssTotalVM.Disposition);

                    break;
                // Libelle keeps the value cell at row 2, column 0, but gives it the translated
                // value label instead of the disposition label. It hides the subtotal cell and
                // leaves that cell's position as it was.
                case EnumDispositionEnteteTableau.Libelle:

                    valeurVM.Ligne = 2;
                    valeurVM.Colonne = 0;
                    valeurVM.EtendueLigne = 1;
                    valeurVM.EtendueColonne = 1;
                    valeurVM.IsVisible = true;
                    valeurVM.Libelle = Traduction.rs_LibelleValeur;

                    ssTotalVM.IsVisible = false;

                    break;
                // Any enum value without a case here throws, so a new header layout needs its own
                // branch.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    /// <summary>
    /// With resetPref, the theme goes back to the default one and each area merges the template default
    /// with the user preference for that disposition; without it, each area takes the template
    /// default as is.
    /// </summary>
    protected override void ResetFormats(bool resetPref)
    {
        // One merger instance serves every area in the loop.
        FusionneurFormat formatMaker = new FusionneurFormat();

        // First throws if no theme carries the translated default value, so that entry must exist
        // whenever preferences are reset.
        if (resetPref)
            SelectedTheme = Themes.First(i => Equals(i.Valeur, Traduction.rs_defaut));

        // Areas are processed in collection order. Each one receives either its merged format or
        // its template default through ApplyFormat.
        foreach (FormatVM formatVM in _Formats)
        {
            Format maj;

            if (resetPref)
                maj = formatMaker.Fusionner(formatVM.FormatParDefaut, _PreferenceBuilder.FormatTableauCroise.GetFormat(formatVM.Disposition), true);
            else
                maj = formatVM.FormatParDefaut;

            formatVM.ApplyFormat(maj);
        }
    }

    #endregion

    #region Overrides IFormatOwnerVM

    /// <summary>
    /// Always true here, which marks this format owner as the cross-tab variant.
    /// </summary>
    public override bool IsTableauCroise => true;

    #endregion //Overrides IFormatOwnerVM
}
