/*
 * View model for the origin-file settings of one diffused file. The constructor copies a
 * FichierDiffused into backing fields, builds the file-data and output-format lists, and creates
 * the validation rules. Property setters rerun those rules whenever a value they read changes.
 * Changing FichierOrigine rebuilds the format list and, for a non-Excel path, resets the file data
 * to SansMiseAJour; the chosen file data in turn drives the pivot-refresh and sender-copy flags.
 * The class implements IFichierVerifiable and hands itself to RegleFichierExiste, and it calls two
 * owner callbacks: one on attachment-name changes and one on format selection for email diffusion.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyFile.Data.Helper;
using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Helper;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Service.Streaming;
using MyKernel.RUI.Commun.Regle;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.Regle;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.BI.MyEnum;
using MyMessenger.BI.Service;
using MyMessenger.RUI.VueModele.MyDiffusionVM;
using MyMessenger.RUI.VueModele.Regles;
using MyTableur.FW.FW.MyEnum;
using MyTranslation.FW;

namespace MyMessenger.RUI.VueModele;

/// <summary>
/// Apart from Fichier and IsFichierServeur, the IFichierVerifiable members at the end return fixed
/// values.
/// </summary>
public sealed class ConfigurationFichierOrigineVM : VueModeleBase, IFichierVerifiable
{
    /// <summary>
    /// Type d'envoi.
    /// </summary>
    private readonly EnumTypeDiffusion diffusionType;

    /// <summary>
    /// Source path as loaded; IsFichierServeur compares the current FichierOrigine against it to
    /// tell whether the user picked another file.
    /// </summary>
    private readonly string originalSource;

    /// <summary>
    /// Receives p_refresh; it is assigned only after nomFichierJoint is written, so the constructor
    /// never invokes it, and the NomFichierJoint setter calls it after every change.
    /// </summary>
    private readonly Action onNomFichierChanged;
    /// <summary>
    /// Receives p_changeMailExpediteur; it is only ever called with false, and only when
    /// diffusionType is Email.
    /// </summary>
    private readonly Action<bool> onFormatSelectionChanged;

    /// <summary>
    /// Position of SansMiseAJour in the complete list, taken before Destinataire can be removed;
    /// MettreAJourDonneesFichier reinserts Destinataire at this slot.
    /// </summary>
    private readonly int selectedDonneeIndex;

    /// <summary>
    /// p_chemin and the persistence objects only feed RegleFichierExiste; p_envoyerVm supplies the
    /// public-diffusion flag and the object checked for undiffusable charts;
    /// p_serviceExpeditionClient may be null.
    /// </summary>
    internal ConfigurationFichierOrigineVM(EnumTypeDiffusion p_enumTypeEnvoi, FichierDiffused p_configFichierDiffused, string p_chemin, IEnumerable<FichierDiffused> p_fichiersDiffuses, PersistanceProjetClient p_persistanceProjetClient, DiffusionVM p_envoyerVm, ServiceExpeditionClient p_serviceExpeditionClient, Action p_refresh, Action<bool> p_changeMailExpediteur)
    {
        diffusionType = p_enumTypeEnvoi;
        FichierDiffused lFichierDiffused = p_configFichierDiffused;
        onFormatSelectionChanged = p_changeMailExpediteur;
        ListeDonneeFichier = [];

        foreach (EnumDonneeFichier lDonneeFichier in DonneeFichierHelper.GetDonneeFichiers())
        {
            ListeDonneeFichier.Add(new NommableValeurTraduisibleVM<EnumDonneeFichier>(lDonneeFichier, pDonneeFichier => pDonneeFichier.GetLibelle()));
        }

        // Computed here, while the list still holds every value, so the index stays valid after a
        // later removal of Destinataire.
        selectedDonneeIndex = ListeDonneeFichier.IndexOf(pDonneeFichier => pDonneeFichier.Valeur == EnumDonneeFichier.SansMiseAJour);

        // SelectedDonneeFichier is still null here, so in the public case this only removes
        // Destinataire and changes no selection.
        MettreAJourDonneesFichier(p_envoyerVm.ObjetBinded.IsDiffusionPublic);

        // Written to the field, not the property, because the setter would call
        // RegleFichierExiste.Verifier and RefreshListeFormat before those are ready.
        fichierOrigine = lFichierDiffused.Source;
        originalSource = lFichierDiffused.Source;

        isActualiserTcd = lFichierDiffused.IsActualiserTcd;
        ListeFormat     = [];
        // SelectedFormatFichier is still null, so for an Excel source this selects the first
        // format through the setter, which can clear the comment-removal flag and call the email
        // callback; the next line then replaces that choice.
        RefreshListeFormat();
        // A direct field write, so no callback runs; it stays null when the stored format is
        // missing from the list, for example Resultat in a non-email diffusion.
        selectedFormatFichier = ListeFormat.FirstOrDefault(pFormat => pFormat.Valeur == lFichierDiffused.Format);

        // The setter's switch runs here. For _TelbeZa it forces IsActualiserTcd to true and
        // disables the checkbox, overriding the value read at line 69. For every value it clears
        // IsExpediteurEnCopie, which is why line 78 restores the stored flag afterwards.
        SelectedDonneeFichier = ListeDonneeFichier.FirstOrDefault(pDonneeFichier => pDonneeFichier.Valeur == lFichierDiffused.DonneeDuFichier) ?? ListeDonneeFichier.First();

        // For Destinataire this re-enables the checkbox that the setter's switch has just
        // disabled; for SansMiseAJour it is already enabled.
        if (SelectedDonneeFichier.Valeur.IsIn(EnumDonneeFichier.Destinataire, EnumDonneeFichier.SansMiseAJour)) IsEnabledActualiserTcd = true;
        // Both flags are restored after the setters above, which may have cleared them, so the
        // stored values survive loading.
        isSupprimerCommentairesTelbeZa = lFichierDiffused.IsSupprimerCommentairesTelbeZa;
        isExpediteurEnCopie             = lFichierDiffused.IsEnvoiCopieExpediteur;
        if (string.IsNullOrEmpty(FichierOrigine))
        {
            isUploadServeur = false;
        }
        else
        {
            // A relative path is taken as a file already on the server, so upload starts on; an
            // absolute path is a local file and starts off.
            isUploadServeur = !PathHelper.IsCheminAbsolu(FichierOrigine);
        }

        // ValiderEditionProduit always succeeds, so this rule never reports an error.
        RegleFichierEdionProduit = new RegleLambda(ValiderEditionProduit);
        RegleFichierEdionProduit.Verifier();

        PersistanceMySystemClientLecture lPersistanceAbstraite = p_persistanceProjetClient.GetPersistance();

        ConfigurationServeur lConfigurationServeur = p_persistanceProjetClient.Configuration;

        string lPropositionLibelleErreur = string.Format(Traduction.rs_PropositionRendreFichierAccessibleOuCocherCaseEnregistrer, Traduction.rs_EnregistrerFichierProjet);
        // Passing this lets the rule query the IFichierVerifiable members below.
        RegleFichierExiste = new RegleFichierExiste(EnumEmplacementFichier.ConfigurationLocale, p_chemin, lPersistanceAbstraite, p_persistanceProjetClient.Projet.IdentifiantConnexion, this, lConfigurationServeur, lPropositionLibelleErreur);
        RegleFichierExiste.Verifier();

        // Only names of files carrying different file data are collected, so files with the same
        // data as this one are not counted as clashes.
        List<string> ltNomFichierDejaDiffused = p_fichiersDiffuses.Where(pFichier => pFichier.DonneeDuFichier != lFichierDiffused.DonneeDuFichier)
                                                                  .Select(pFichier => pFichier.NomDuFichier)
                                                                  .ToList();

        // The lambdas are read at each Verifier call, so the rule sees the current attachment name
        // and data choice, not the values at construction.
        RegleFichierDiffusedUniqueSurServeur = new DejaDiffuseRegle(() => NomFichierJoint, ltNomFichierDejaDiffused, () => lFichierDiffused.IsDiffused, () => IsSelectedDonneeFichierDestinataire);

        RegleFichierDiffusedUniqueSurServeur.Verifier();

        // The check reads FichierOrigine but is rerun from the NomFichierJoint setter.
        RegleNomFichierValide = new NomFichierValide(() => FichierOrigine, false);
        RegleInfoActualiserTcd = new RegleInformation(() => Traduction.rs_ActualisationTcdClasseursVolumineuxProblemesPerformances);

        RegleInfoMailCopieExpediteur = new RegleInformation(() => Traduction.rs_NombreMailsTooltip);

        // A direct field write, so neither the name rule nor the refresh callback runs during
        // construction.
        nomFichierJoint     = lFichierDiffused.NomDuFichier;
        onNomFichierChanged = p_refresh;
        // These rules must exist before the values are loaded below, because each of those setters
        // calls its rule's Verifier.
        RegleDelimiteurCSV = new RegleStringVide(() => DelimiteurCSV, () => IsOptionSystemCSV, Traduction.rs_VousDevezRenseignerDelimiteurCSV);
        RegleDelimiteurCSV.Verifier();
        RegleDelimiteurDecimales = new RegleStringVide(() => SeparateurDecimale, () => IsOptionSystemCSV, Traduction.rs_VousDevezRenseignerDelimiteurDesDecimales);
        RegleDelimiteurDecimales.Verifier();
        RegleDelimiteurMilliers = new RegleStringVide(() => SeparateurMillier, () => IsOptionSystemCSV, Traduction.rs_VousDevezRenseignereDelimiteurMilliers);
        RegleDelimiteurMilliers.Verifier();
        RegleDelimiteurDates = new RegleStringVide(() => SeparateurDate, () => IsOptionSystemCSV, Traduction.rs_VousDevezRenseignerDelimiteurDates);
        RegleDelimiteurDates.Verifier();
        RegleFormatDate = new RegleStringVide(() => FormatDate, () => IsOptionSystemCSV, Traduction.rs_VousDevezRenseignerLeFormatDates);
        RegleFormatDate.Verifier();
        InformationFormatDate = new RegleInformation(() => Traduction.rs_AideFormatDate);

        // Set after the first verifications; the CSV setters just below run them again once their
        // values are in.
        IsOptionSystemCSV = lFichierDiffused.OptionRegionale.IsOptionSystem;
        DelimiteurCSV     = lFichierDiffused.DelimiteurCSV;
        DelimiteurTexte   = lFichierDiffused.DelimiteurTexte;

        SeparateurDecimale = lFichierDiffused.OptionRegionale.SeparateurDecimale;
        SeparateurMillier  = lFichierDiffused.OptionRegionale.SeparateurMillier;
        SeparateurDate     = lFichierDiffused.OptionRegionale.SeparateurDate;
        FormatDate         = lFichierDiffused.OptionRegionale.FormatDate;

        // Without an expedition service this rule is never created and the property stays null.
        if (p_serviceExpeditionClient != null)
        {
            RegleFichierContientTypeGrapheIndiffusable = new RegleFichierContientTypeGrapheIndiffusable(p_envoyerVm.ObjetBinded, lFichierDiffused, p_serviceExpeditionClient);
            RegleFichierContientTypeGrapheIndiffusable.Verifier();
        }
    }

    private IRetourAvecErreur ValiderEditionProduit()
    {
        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Adds or removes the Destinataire entry depending on whether the diffusion is public. Calling
    /// it again with the same flag is harmless: the removal finds nothing and the insertion is
    /// skipped when the entry already exists.
    /// </summary>
    internal void MettreAJourDonneesFichier(bool p_isDiffusionPublic)
    {
        if (p_isDiffusionPublic)
        {
            // The selection is moved away first, through the setter so its switch resets the
            // dependent flags, so the removed entry is never left selected.
            if (SelectedDonneeFichier != null && SelectedDonneeFichier.Valeur == EnumDonneeFichier.Destinataire)
            {
                SelectedDonneeFichier = ListeDonneeFichier.First(pDonneeFichier => pDonneeFichier.Valeur != EnumDonneeFichier.Destinataire);
            }

            ListeDonneeFichier.Remove(pDonneeFichier => pDonneeFichier.Valeur == EnumDonneeFichier.Destinataire);
            return;
        }

        if (!ListeDonneeFichier.ToList().Exists(pDonneeFichier => pDonneeFichier.Valeur == EnumDonneeFichier.Destinataire))
        {
            // Inserting at the stored index puts Destinataire where SansMiseAJour stood in the
            // complete list, which need not be its original place.
            ListeDonneeFichier.Insert(selectedDonneeIndex, new NommableValeurTraduisibleVM<EnumDonneeFichier>(EnumDonneeFichier.Destinataire, pDonneeFichier => pDonneeFichier.GetLibelle()));
        }
    }

    public RegleBase RegleFichierExiste                 { get; }

    public RegleBase RegleFichierDiffusedUniqueSurServeur { get; }

    public RegleBase RegleFichierEdionProduit { get; }

    public RegleBase RegleNomFichierValide { get; }

    public RegleInformation RegleInfoActualiserTcd { get; }
    public RegleInformation RegleInfoMailCopieExpediteur { get; }

    public RegleFichierContientTypeGrapheIndiffusable RegleFichierContientTypeGrapheIndiffusable { get; }

    private RegleStringVide regleDelimiteurCsv;

    public RegleStringVide RegleDelimiteurCSV
    {
        get => regleDelimiteurCsv;
        set
        {
            regleDelimiteurCsv = value;
            OnPropertyChanged(nameof(RegleDelimiteurCSV));
        }
    }
    private RegleStringVide regleDelimiteurDecimales;

    public RegleStringVide RegleDelimiteurDecimales
    {
        get => regleDelimiteurDecimales;
        set
        {
            regleDelimiteurDecimales = value;
            OnPropertyChanged(nameof(RegleDelimiteurDecimales));
        }
    }
    private RegleStringVide regleDelimiteurMilliers;

    public RegleStringVide RegleDelimiteurMilliers
    {
        get => regleDelimiteurMilliers;
        set
        {
            regleDelimiteurMilliers = value;
            OnPropertyChanged(nameof(RegleDelimiteurMilliers));
        }
    }
    private RegleStringVide regleDelimiteurDates;

    public RegleStringVide RegleDelimiteurDates
    {
        get => regleDelimiteurDates;
        set
        {
            regleDelimiteurDates = value;
            OnPropertyChanged(nameof(RegleDelimiteurDates));
        }
    }
    private RegleStringVide regleFormatDate;

    public RegleStringVide RegleFormatDate
    {
        get => regleFormatDate;
        set
        {
            regleFormatDate = value;
            OnPropertyChanged(nameof(RegleFormatDate));
        }
    }
    public RegleInformation InformationFormatDate { get; }

    /// <summary>
    /// Liste de format fichiers.
    /// </summary>
    public ObservableCollection<NommableFormatVM> ListeFormat { get; }

    /// <summary>
    /// Rebuilds the format list and tries to keep the chosen format. The new items are new
    /// instances, so a match is made on Valeur rather than by reference.
    /// </summary>
    private void RefreshListeFormat()
    {
        NommableValeurTraduisibleVM<EnumFormat> lSelectedFormat = SelectedFormatFichier;

        ListeFormat.Clear();

        ListeFormat.AddRange(CreateFormats());

        // For a non-Excel source nothing is reassigned and the previous selection stays as it was.
        if (lSelectedFormat != null && IsFichierExcel) SelectedFormatFichier = ListeFormat.FirstOrDefault(pFormat => pFormat.Valeur == lSelectedFormat.Valeur);

        // Fallback to the first entry: with Email diffusion that is the Resultat item, otherwise
        // Classeur.
        if (SelectedFormatFichier == null && IsFichierExcel) SelectedFormatFichier       = ListeFormat.FirstOrDefault();

        // Raised again because the view must rebind its selection to the rebuilt list even when no
        // setter ran.
        OnPropertyChanged(nameof(SelectedFormatFichier));
    }

    /// <summary>
    /// The blank entry: the format of the result itself.
    /// </summary>
    private static NommableFormatVM GetItemVide() => new(EnumFormat.Resultat);

    private IEnumerable<NommableFormatVM> CreateFormats()
    {
        // The Resultat entry is offered only for email diffusion; other types start at Classeur.
        if (diffusionType == EnumTypeDiffusion.Email) yield return GetItemVide();

        yield return new NommableFormatVM(EnumFormat.Classeur);
        yield return new NommableFormatVM(EnumFormat.xlWorkbookDefault);
        yield return new NommableFormatVM(EnumFormat.OpenOffice);
        yield return new NommableFormatVM(EnumFormat.Csv);
        yield return new NommableFormatVM(EnumFormat.Texte);
        yield return new NommableFormatVM(EnumFormat.Xps);
        yield return new NommableFormatVM(EnumFormat.Pdf);
        yield return new NommableFormatVM(EnumFormat.Html);
    }

    /// <summary>
    /// Turning upload on or off changes what the existence and uniqueness rules must check, so all
    /// three are rerun on every assignment.
    /// </summary>
    public bool IsUploadServeur
    {
        get => isUploadServeur;
        set
        {
            isUploadServeur = value;
            IsForcerUpload = value;

            RegleFichierExiste.Verifier();
            RegleFichierDiffusedUniqueSurServeur.Verifier();
            RegleFichierEdionProduit.Verifier();
            OnPropertyChanged(nameof(IsUploadServeur));
        }
    }

    private bool isUploadServeur;

    /// <summary>
    /// Has no change notification; it follows IsUploadServeur and is also forced to true when the
    /// source changes while upload is on.
    /// </summary>
    public bool IsForcerUpload
    {
        get => isForcerUpload;
        private set => isForcerUpload = value;
    }

    private bool isForcerUpload;

    /// <summary>
    /// Upload can only be offered for an absolute, local path.
    /// </summary>
    public bool IsUploadEnable => PathHelper.IsCheminAbsolu(FichierOrigine);

    /// <summary>
    /// The order matters: rules are rerun and the format list rebuilt before the data choice is
    /// reset, because the reset depends on IsFichierExcel for the new path.
    /// </summary>
    public string FichierOrigine
    {
        get => fichierOrigine;
        set
        {
            fichierOrigine = value;

            if (isUploadServeur) IsForcerUpload = true;
            RegleFichierExiste.Verifier();
            RegleFichierDiffusedUniqueSurServeur.Verifier();
            RegleFichierEdionProduit.Verifier();
            RefreshListeFormat();

            // A non-Excel source can only use SansMiseAJour; the setter's default branch
            // re-enables the pivot checkbox and clears the sender copy.
            if (!IsFichierExcel) SelectedDonneeFichier = ListeDonneeFichier.First(pDonneeFichier => pDonneeFichier.Valeur == EnumDonneeFichier.SansMiseAJour);

            OnPropertyChanged(nameof(IsFichierExcel));
            OnPropertyChanged(nameof(FichierOrigine));
            OnPropertyChanged(nameof(IsUploadEnable));
            OnPropertyChanged(nameof(IsSourceEtSortieFichierExcel));
        }
    }

    private string fichierOrigine;

    public bool IsFichierExcel => FichierExcelHelper.IsPathFichierExcel(FichierOrigine);

    #region SelectedFormatFichier

    /// <summary>
    /// Format du fichier sélectionné.
    /// </summary>
    public NommableValeurTraduisibleVM<EnumFormat> SelectedFormatFichier
    {
        get => selectedFormatFichier;
        // Notifies every property derived from the format, then applies side effects only for a
        // non-null selection.
        set
        {
            selectedFormatFichier = value;
            OnPropertyChanged(nameof(SelectedFormatFichier));
            OnPropertyChanged(nameof(IsSortieFichierExcel));
            OnPropertyChanged(nameof(IsAfficherOptionsCsv));
            OnPropertyChanged(nameof(IsSourceEtSortieFichierExcel));

            if (selectedFormatFichier != null)
            {
                if (EnumTypeDiffusion.Email == diffusionType) onFormatSelectionChanged(false);

                // Comment removal only applies to Classeur output, so any other format clears the
                // stored flag.
                if (selectedFormatFichier.Valeur != EnumFormat.Classeur) IsSupprimerCommentairesTelbeZa = false;
            }
        }
    }
    private NommableValeurTraduisibleVM<EnumFormat> selectedFormatFichier;

    /// <summary>
    /// Only Classeur counts: xlWorkbookDefault, although an Excel format, gives false here.
    /// </summary>
    public bool IsSortieFichierExcel => SelectedFormatFichier?.Valeur == EnumFormat.Classeur;

    public bool IsSourceEtSortieFichierExcel => IsSortieFichierExcel && IsFichierExcel;

    /// <summary>
    /// CSV options are shown for Csv output unless the data is Expediteur.
    /// </summary>
    public bool IsAfficherOptionsCsv => SelectedFormatFichier?.Valeur == EnumFormat.Csv && SelectedDonneeFichier.Valeur != EnumDonneeFichier.Expediteur;

    public bool IsActualiserTcd
    {
        get => isActualiserTcd;
        set
        {
            isActualiserTcd = value;
            OnPropertyChanged(nameof(IsActualiserTcd));
        }
    }

    public bool IsEnabledActualiserTcd
    {
        get => isEnabledActualiserTcd;
        set
        {
            isEnabledActualiserTcd = value;
            OnPropertyChanged(nameof(IsEnabledActualiserTcd));
        }
    }

    public bool IsSelectedDonneeFichierDestinataire => SelectedDonneeFichier.Valeur == EnumDonneeFichier.Destinataire;

    #endregion SelectedFormatFichier

    #region SelectedDonneeFichier

    public NommableValeurTraduisibleVM<EnumDonneeFichier> SelectedDonneeFichier
    {
        get => selectedDonneeFichier;
        set
        {
            selectedDonneeFichier = value;
            // The event fires before the switch below adjusts the dependent flags, so handlers see
            // the flags of the previous choice.
            OnSelectedDonneeFichierChanged();
            OnPropertyChanged(nameof(SelectedDonneeFichier));
            OnPropertyChanged(nameof(IsAfficherOptionsCsv));
            OnPropertyChanged(nameof(IsSelectedDonneeFichierDestinataire));

            // _TelbeZa always refreshes pivot tables and Xl never does, both with the checkbox
            // locked. Other data let the user choose. Every branch clears copying the sender.
            switch (selectedDonneeFichier.Valeur)
            {
                case EnumDonneeFichier.Destinataire:
                    IsEnabledActualiserTcd = false;
                    IsActualiserTcd        = true;
                    IsExpediteurEnCopie    = false;
                    break;

                case EnumDonneeFichier.Expediteur:
                    IsEnabledActualiserTcd = false;
                    IsActualiserTcd        = false;
                    IsExpediteurEnCopie    = false;
                    break;

                // IsActualiserTcd keeps its current value here; only the checkbox is unlocked.
                default:
                    IsEnabledActualiserTcd = true;
                    IsExpediteurEnCopie    = false;
                    break;
            }
        }
    }

    private NommableValeurTraduisibleVM<EnumDonneeFichier> selectedDonneeFichier;
    private bool isActualiserTcd;
    private bool isEnabledActualiserTcd;

    /// <summary>
    /// Raised with this as sender and null event arguments.
    /// </summary>
    public event EventHandler SelectedDonneeFichierChanged;

    private void OnSelectedDonneeFichierChanged()
    {
        SelectedDonneeFichierChanged?.Invoke(this, null);
    }

    #endregion SelectedDonneeFichier

    /// <summary>
    /// Liste de types de fichiers joints.
    /// </summary>
    public ObservableCollection<NommableValeurTraduisibleVM<EnumDonneeFichier>> ListeDonneeFichier { get; }

    public bool IsSupprimerCommentairesTelbeZa
    {
        // The stored flag is kept but reported as false whenever the output is not Classeur.
        get => isSupprimerCommentairesTelbeZa && IsSortieFichierExcel;
        set
        {
            isSupprimerCommentairesTelbeZa = value;
            OnPropertyChanged(nameof(IsSupprimerCommentairesTelbeZa));
        }
    }

    private bool isSupprimerCommentairesTelbeZa;

    public bool IsExpediteurEnCopie
    {
        // Example: stored true with data Expediteur reads as false; switching back to Destinataire
        // goes through the setter's switch, which clears the stored flag.
        get => isExpediteurEnCopie && IsSelectedDonneeFichierDestinataire;
        set
        {
            isExpediteurEnCopie = value;
            OnPropertyChanged(nameof(IsExpediteurEnCopie));
        }
    }

    private bool isExpediteurEnCopie;

    public string NomFichierJoint
    {
        get => nomFichierJoint;
        set
        {
            nomFichierJoint = value;
            RegleNomFichierValide.Verifier();
            // The owner callback runs after the name rule, so it sees the rule's current state.
            onNomFichierChanged();
            OnPropertyChanged(nameof(NomFichierJoint));
        }
    }

    private string nomFichierJoint;

    /// <summary>
    /// The string rules read this through a lambda; this setter does not rerun them, so they pick
    /// up the new value at their next Verifier call.
    /// </summary>
    public bool IsOptionSystemCSV
    {
        get => isOptionSystemCsv;
        set
        {
            isOptionSystemCsv = value;
            OnPropertyChanged(nameof(IsOptionSystemCSV));
        }
    }

    private bool isOptionSystemCsv;

    /// <summary>
    /// Gets or sets la délimiteur CSV.
    /// </summary> 
    public string DelimiteurCSV
    {
        get => delimiteurCsv;
        set
        {
            delimiteurCsv = value;
            OnPropertyChanged(nameof(DelimiteurCSV));
            RegleDelimiteurCSV.Verifier();
        }
    }

    private string delimiteurCsv;

    /// <summary>
    /// Délimiteur de texte.
    /// </summary>
    public string DelimiteurTexte
    {
        // The character '\0' stands for no text delimiter and is shown as an empty string.
        get
        {
            if (!delimiteurTexte.Equals('\0')) return char.ToString(delimiteurTexte);
            return string.Empty;
        }
        set
        {
            // char.TryParse succeeds only for a string of exactly one character and otherwise
            // returns '\0', so the condition always holds: "ab", empty or null all store '\0' and
            // read back as an empty string.
            if (char.TryParse(value, out char lDelimiteurTexte) || lDelimiteurTexte == '\0')
            {
                delimiteurTexte = lDelimiteurTexte;
                OnPropertyChanged(nameof(DelimiteurTexte));
            }
        }
    }

    private char delimiteurTexte;
    
    /// <summary>
    /// This setter and the three that follow store the value, notify, then rerun their matching
    /// empty-string rule.
    /// </summary>
    public string SeparateurDecimale
    {
        get => separateurDecimale;
        set
        {
            separateurDecimale = value;
            OnPropertyChanged(nameof(SeparateurDecimale));
            RegleDelimiteurDecimales.Verifier();
        }
    }

    private string separateurDecimale;

    public string SeparateurMillier
    {
        get => separateurMillier;
        set
        {
            separateurMillier = value;
            OnPropertyChanged(nameof(SeparateurMillier));
            RegleDelimiteurMilliers.Verifier();
        }
    }

    private string separateurMillier;

    public string SeparateurDate
    {
        get => separateurDate;
        set
        {
            separateurDate = value;

            OnPropertyChanged(nameof(SeparateurDate));
            RegleDelimiteurDates.Verifier();
        }
    }

    private string separateurDate;

    public string FormatDate
    {
        get => formatDate;
        set
        {
            formatDate = value;

            OnPropertyChanged(nameof(FormatDate));
            RegleFormatDate.Verifier();
        }
    }

    private string formatDate;

    private ICommand explorateurSourceCommand;

    /// <summary>
    /// Ouvre un explorer pour sélectionner un fichier.
    /// </summary>
    public ICommand ExplorateurSourceCommand => explorateurSourceCommand ?? (explorateurSourceCommand = new DelegateCommand(() =>
                                                                                  {
                                                                                      // The path only changes on Ok; a cancelled dialog
                                                                                      // leaves every setting untouched.
                                                                                      if (Prompt.ShowOpenFileDialog(Traduction.rs_ChoixFichier, string.Empty, string.Empty, true, out string lstrChemin) == EnumDialogResult.Ok)
                                                                                      {
                                                                                          // FichierOrigine is set first, while upload may
                                                                                          // still be on, so IsForcerUpload can briefly become
                                                                                          // true; the next line sets upload, and with it
                                                                                          // IsForcerUpload, back to false.
                                                                                          FichierOrigine  = lstrChemin;
                                                                                          IsUploadServeur = false;
                                                                                          OnPropertyChanged(nameof(IsUploadServeur));
                                                                                          OnPropertyChanged(nameof(IsUploadEnable));
                                                                                      }
                                                                                  }));

    /// <summary>
    /// No OneDrive token is ever supplied, consistent with IsFichierDrive being false.
    /// </summary>
    public RetourAvecErreur<Tuple<TokenBase, Drive>> TokenOneDrive => null;

    public MyPath Fichier => new MyPath(FichierOrigine);

    /// <summary>
    /// The file is always submitted for verification.
    /// </summary>
    public bool IsAVerifier => true;

    public bool IsFichierDrive => false;

    /// <summary>
    /// Traces: upload off gives true; upload on with a source different from originalSource gives
    /// false; upload on, unchanged source but an absolute path gives false; only an unchanged
    /// relative path with upload on gives true.
    /// </summary>
    public bool IsFichierServeur
    {
        get
        {
            if (!isUploadServeur) return true;
            if (FichierOrigine != originalSource) return false;
            if (PathHelper.IsCheminAbsolu(FichierOrigine)) return false;

            return true;
        }
    }
}
