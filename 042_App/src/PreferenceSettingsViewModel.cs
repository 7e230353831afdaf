/*
 * Holds the editable preference values for a settings view: three choice lists, each paired with
 * its own single selector, several boolean flags and a formula language. The constructor fills
 * each list with every EnumChoixPreference value, binds each entry to that list's selector, then
 * loads current values through Reinitialiser when the project manager's Preference is a
 * PreferenceData. Each property setter raises a change notification using a member name resolved
 * once into a static field. Undo and redo, for creation as well as modification, are built as a
 * PreferenceChangeUndoRedo that receives this view model, the project manager and the
 * model-building view model.
 */
using MyCore.FW.Helper;
using MyData.RUI.MyPreference;
using MyData.RUI.PreRequete;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Helper.VueHelper;
using MyData.Static;
using MyException.FW.MyException;
using GalroVik.FW.Helper;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.MyManager;
using MyKernel.BI.MyManager.Classe;
using MyKernel.BI.MyManager.Interface;
using MyKernel.RUI.Navigation;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using MyTranslation.FW;
using MyTranslation.FW.MyEnum;
using System.Collections.ObjectModel;
using System.Windows.Input;

internal sealed partial class PreferenceSettingsViewModel : ProprieteVueModeleDCBase
{
    #region Champs

    private readonly ManagerProjetClient _managerProjetClient;
    private readonly ConstructionModeleVM _constructionModeleVM;

    /// <summary>
    /// Each choice is a list/selector pair: the list offers the values and the selector, passed to
    /// every entry, tracks which one is chosen.
    /// </summary>
    private readonly ObservableCollection<NommableValeurTraduisibleVM<EnumChoixPreference>> _listeChoixIsConfirmationVoirValeurFiltre = new();
    private readonly SelecteurUnique<NommableValeurTraduisibleVM<EnumChoixPreference>> _selecteurChoixIsConfirmationVoirValeurFiltre = new(string.Empty);

    private bool _isProposerOuvrirExportZoom;
    /// <summary>
    /// The name sent with the change notification is computed once per type from the property
    /// expression, so it follows the property if it is renamed.
    /// </summary>
    private static readonly string NomIsProposerOuvrirExportZoom = ReflexionHelper<PreferenceSettingsViewModel>.GetNomMembreAvecAjout(x => x.IsProposerOuvrirExportZoom);
    private bool _isAffichageMultiRequete;
    private static readonly string NomIsAffichageMultiRequete = ReflexionHelper<PreferenceSettingsViewModel>.GetNomMembreAvecAjout(x => x.IsAffichageMultiRequete);
    private bool _isRubanReduit;
    private static readonly string NomIsRubanReduit = ReflexionHelper<PreferenceSettingsViewModel>.GetNomMembreAvecAjout(x => x.IsRubanReduit);
    private bool _isMessageSuppressionElement;
    private static readonly string NomIsMessageSuppressionElement = ReflexionHelper<PreferenceSettingsViewModel>.GetNomMembreAvecAjout(x => x.IsMessageSuppressionElement);
    /// <summary>
    /// Same list/selector pattern as the filter-value confirmation choice, here for the dictionary
    /// modification message.
    /// </summary>
    private readonly ObservableCollection<NommableValeurTraduisibleVM<EnumChoixPreference>> _listeChoixIsMessageModificationDictionnaire = new();
    private readonly SelecteurUnique<NommableValeurTraduisibleVM<EnumChoixPreference>> _selecteurChoixIsMessageModificationDictionnaire = new(string.Empty);
    /// <summary>
    /// Same pattern again, for the description message; the three lists are filled identically in
    /// the constructor.
    /// </summary>
    private readonly ObservableCollection<NommableValeurTraduisibleVM<EnumChoixPreference>> _listeChoixIsMessageDescriptionAS400 = new();
    private readonly SelecteurUnique<NommableValeurTraduisibleVM<EnumChoixPreference>> _selecteurChoixIsMessageDescriptionAS400 = new(string.Empty);


    /// <summary>
    /// Resolved the same way as the other notification names, from the LanguePourFormule property
    /// expression.
    /// </summary>
    private static readonly string NomLanguePourFormule = ReflexionHelper<PreferenceSettingsViewModel>.GetNomMembreAvecAjout(x => x.LanguePourFormule);
    private EnumLanguePourFormule _languePourFormule;
    /// <summary>
    /// No initializer, so this stays null until the private Langues setter assigns a collection.
    /// </summary>
    private ObservableCollection<EnumLanguePourFormule> _langues;
    private static readonly string NomLangues = ReflexionHelper<PreferenceSettingsViewModel>.GetNomMembreAvecAjout(x => x.Langues);

    #endregion

    #region Constructeur

    internal PreferenceSettingsViewModel(ManagerProjetClient managerProjetClient, UndoRedoManager undoRedoManager, ConstructionModeleVM constructionModeleVM)
        : base(false, undoRedoManager, false)
    {
        _managerProjetClient = managerProjetClient;
        _constructionModeleVM = constructionModeleVM;

        // Every value of the enum is wrapped with GetLibelle as its label and the matching
        // selector, so the list shows one translatable entry per value, in the order EnumHelper
        // returns them.
        foreach (EnumChoixPreference enumChoixPreference in EnumHelper.GetValeurs<EnumChoixPreference>())
            ListeChoixIsConfirmationVoirValeurFiltre.Add(new NommableValeurTraduisibleVM<EnumChoixPreference>(enumChoixPreference, x => x.GetLibelle(), SelecteurChoixIsConfirmationVoirValeurFiltre));


        // Each list gets its own entry objects bound to its own selector, so choosing in one list
        // does not change the others.
        foreach (EnumChoixPreference enumChoixPreference in EnumHelper.GetValeurs<EnumChoixPreference>())
            ListeChoixIsMessageModificationDictionnaire.Add(new NommableValeurTraduisibleVM<EnumChoixPreference>(enumChoixPreference, x => x.GetLibelle(), SelecteurChoixIsMessageModificationDictionnaire));

        foreach (EnumChoixPreference enumChoixPreference in EnumHelper.GetValeurs<EnumChoixPreference>())
            ListeChoixIsMessageDescriptionAS400.Add(new NommableValeurTraduisibleVM<EnumChoixPreference>(enumChoixPreference, x => x.GetLibelle(), SelecteurChoixIsMessageDescriptionAS400));


        // On doit aller chercher la prefecenceProjet en particulier ici car on construit la VM avec l'autre preference dans le projetclientVM
        if (managerProjetClient.Preference is PreferenceData preferenceProjet)
            Reinitialiser(preferenceProjet);

    }

    #endregion

    #region Accesseur

    #region choix

    public ObservableCollection<NommableValeurTraduisibleVM<EnumChoixPreference>> ListeChoixIsConfirmationVoirValeurFiltre => _listeChoixIsConfirmationVoirValeurFiltre;
    public SelecteurUnique<NommableValeurTraduisibleVM<EnumChoixPreference>> SelecteurChoixIsConfirmationVoirValeurFiltre => _selecteurChoixIsConfirmationVoirValeurFiltre;

    public bool IsProposerOuvrirExportZoom
    {
        get => _isProposerOuvrirExportZoom;
        set
        {
            // No comparison with the previous value, so the notification is raised on every
            // assignment, even of an unchanged value.
            _isProposerOuvrirExportZoom = value;
            OnPropertyChanged(NomIsProposerOuvrirExportZoom);
        }
    }
    public bool IsAffichageMultiRequete
    {
        get => _isAffichageMultiRequete;
        set
        {
            // Same pattern as the other flags: store the value, then notify with the precomputed
            // name.
            _isAffichageMultiRequete = value;
            OnPropertyChanged(NomIsAffichageMultiRequete);
        }
    }
    public bool IsRubanReduit
    {
        get => _isRubanReduit;
        set
        {
            _isRubanReduit = value;
            OnPropertyChanged(NomIsRubanReduit);
        }
    }
    public bool IsMessageSuppressionElement
    {
        get => _isMessageSuppressionElement;
        set
        {
            _isMessageSuppressionElement = value;
            OnPropertyChanged(NomIsMessageSuppressionElement);
        }
    }

    public ObservableCollection<NommableValeurTraduisibleVM<EnumChoixPreference>> ListeChoixIsMessageModificationDictionnaire => _listeChoixIsMessageModificationDictionnaire;
    public SelecteurUnique<NommableValeurTraduisibleVM<EnumChoixPreference>> SelecteurChoixIsMessageModificationDictionnaire => _selecteurChoixIsMessageModificationDictionnaire;

    public ObservableCollection<NommableValeurTraduisibleVM<EnumChoixPreference>> ListeChoixIsMessageDescriptionAS400 => _listeChoixIsMessageDescriptionAS400;
    public SelecteurUnique<NommableValeurTraduisibleVM<EnumChoixPreference>> SelecteurChoixIsMessageDescriptionAS400 => _selecteurChoixIsMessageDescriptionAS400;

    #endregion

    public EnumLanguePourFormule LanguePourFormule
    {
        get => _languePourFormule;
        set
        {
            // Also notifies on every assignment without comparing to the previous value.
            _languePourFormule = value;
            OnPropertyChanged(NomLanguePourFormule);
        }
    }
    public ObservableCollection<EnumLanguePourFormule> Langues
    {
        get => _langues;
        // Only code inside the class can replace the collection; replacing it raises the
        // notification, while adding or removing items is reported by the ObservableCollection
        // itself.
        private set
        {
            _langues = value;
            OnPropertyChanged(NomLangues);
        }
    }

    #endregion

    #region Command

    #region ReinitialiserCommand

    private DelegateCommand _reinitialiserCommand;
    /// <summary>
    /// The command is created on first read and the same instance is returned afterwards; executing
    /// it runs Reinitialiser.
    /// </summary>
    public ICommand ReinitialiserCommand => _reinitialiserCommand ??= new DelegateCommand(Reinitialiser);

    #endregion

    #endregion

    #region Methode

    #region Redo

    /// <inheritdoc/>
    public override UndoRedoBase CreerUndoRedoPourCreation()
    {
        // Creation has no undo-redo of its own and reuses the modification one, so both cases
        // produce the same kind of object.
        return CreerUndoRedoPourModification();
    }

    /// <inheritdoc/>
    public override UndoRedoBase CreerUndoRedoPourModification()
    {
        // A new undo-redo object is built on each call, holding this view model together with the
        // project manager and model-building view model it needs.
        return new PreferenceChangeUndoRedo(this, _managerProjetClient, _constructionModeleVM);
    }

    #endregion

    #endregion
}
