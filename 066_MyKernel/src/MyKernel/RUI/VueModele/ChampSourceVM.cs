/*
 * View model for a source field (Champ) of a file configuration, with inline renaming. The
 * constructor registers a rule that checks this field's name against the names of the other source
 * fields in the configuration. Renaming takes two steps: RenommerColonneCommand turns on
 * IsInEdition, and RenommerChampSourceCommand commits NomEnCoursRenommage through Nom. It then
 * renames each local field whose simple formula points to this source. Setting Nom re-verifies
 * uniqueness on every source field and marks the configuration as modified.
 */
using GalroVik.RUI.VueModele.Interface;
using System.Windows.Input;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.RUI.Commun.Regle;
using MyKernel.RUI.VueModele.Interface;

namespace MyKernel.RUI.VueModele;

public sealed class ChampSourceVM : SelectedBaseVM<Champ>
{
    #region Fields

    private readonly ConfigurationFichierBaseVM configurationFichier;
    private readonly NomUniqueDansListe nomChampUnique;

    private static readonly string proprieteNom = ReflexionHelper<ChampSourceVM>.GetNomMembreAvecAjout(e => e.Nom);

    private static readonly string proprieteIsInEdition = ReflexionHelper<ChampSourceVM>.GetNomMembreAvecAjout(e =>
        e.IsInEdition);

    private static readonly string proprieteNomEnCoursRenommage = ReflexionHelper<ChampSourceVM>.GetNomMembreAvecAjout(e =>
        e.NomEnCoursRenommage);

    private bool isInEdition;
    private string nomEnCoursRenommage;
    private ICommand renommerColonneCommand;

    private ICommand renommerChampSourceCommand;

    #endregion

    #region Constructors

    internal ChampSourceVM(Champ champ, ISelecteur selecteur, ConfigurationFichierBaseVM configurationFichierLocale) :
        base(champ, selecteur)
    {
        configurationFichier = configurationFichierLocale;
        // The name is read through a delegate at check time. Sauf removes this field from the
        // names it is compared with.
        nomChampUnique = new NomUniqueDansListe(RetournerNom,
            configurationFichierLocale.ChampsSource.Sauf(this).Select(champSource => champSource.Nom));
        Regles.Add(NomChampUnique);
    }

    #endregion

    /// <summary>
    /// The cast returns the bound Champ itself.
    /// </summary>
    public static explicit operator Champ(ChampSourceVM champSource) => champSource.ObjetBinded;

    #region Properties

    public NomUniqueDansListe NomChampUnique => nomChampUnique;

    internal ConfigurationExcelVM GetConfigurationExcel()
    {
        // This returns null when the configuration is not an Excel configuration.
        return configurationFichier as ConfigurationExcelVM;
    }

    public string Nom
    {
        get => ObjetBinded.Nom;
        set
        {
            if (value != ObjetBinded.Nom)
            {
                ObjetBinded.Nom = value;
                // Every source field is re-checked, because renaming one field can create or
                // remove a duplicate that another field reports.
                VerifierNomsChampsSource();
                configurationFichier.HasModifications = true;

                OnPropertyChanged(proprieteNom);
            }
        }
    }

    private void VerifierNomsChampsSource()
    {
        foreach (var champSource in configurationFichier.ChampsSource)
            champSource.NomChampUnique.Verifier();
    }

    public bool IsInEdition
    {
        get => isInEdition;
        set
        {
            isInEdition = value;
            OnPropertyChanged(proprieteIsInEdition);
        }
    }

    public string NomEnCoursRenommage
    {
        get => nomEnCoursRenommage;
        set
        {
            nomEnCoursRenommage = value;
            OnPropertyChanged(proprieteNomEnCoursRenommage);
        }
    }

    public ICommand RenommerColonneCommand =>
        renommerColonneCommand ?? (renommerColonneCommand = new DelegateCommand(CommencerRenommage, PeutRenommerColonne));

    private void CommencerRenommage()
    {
        IsInEdition = true;
    }

    private bool PeutRenommerColonne()
    {
        // Renaming is allowed only for an Excel configuration whose preview is up to date and that
        // is either not in listing mode, or in listing mode without a header. Any other
        // configuration returns false.
        return configurationFichier is ConfigurationExcelVM { IsApercuAJour: true, IsModeListing: false } or ConfigurationExcelVM { IsApercuAJour: true, IsModeListing: true, IsEntete: false };
    }

    public ICommand RenommerChampSourceCommand =>
        renommerChampSourceCommand ?? (renommerChampSourceCommand = new DelegateCommand(RenommerChampSource));

    private void RenommerChampSource()
    {
        // The source name is committed first, because the local names below are derived from the
        // new Nom.
        Nom = NomEnCoursRenommage;
        foreach (var champLocalVM in ChampVMHelper
                     .EnumererArbreChamp<ChampBaseLocalBaseVM>(configurationFichier.ChampsDestinations).OfType<ChampLocalVM>()
                     .Where(EstLieAuChampSource))
        {
            // NouveauNom starts from the new source name and is given every other local field,
            // excluding the one being renamed. Assigning Nom also triggers ChampLocalVM's
            // configuration update.
            if (champLocalVM.ObjetBinded.GetChampSourceFormuleSimple(configurationFichier.ModeleFichier) == ObjetBinded)
                champLocalVM.Nom =
                    NomHelper.NouveauNom(ChampVMHelper.EnumererArbreChamp<ChampBaseLocalBaseVM>(configurationFichier.ChampsDestinations).OfType<ChampLocalVM>().Sauf(champLocalVM), Nom, false);
        }
    }

    #endregion

    #region Methods

    private string RetournerNom()
    {
        return Nom;
    }

    private bool EstLieAuChampSource(ChampLocalVM champLocalVM)
    {
        return champLocalVM.ObjetBinded.GetChampSourceFormuleSimple(configurationFichier.ModeleFichier) == ObjetBinded;
    }

    #endregion
}
