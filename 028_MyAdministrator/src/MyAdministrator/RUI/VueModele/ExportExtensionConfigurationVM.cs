/*
 * View model for setting up an extension export: it wraps a ProjetExtension and exposes its name,
 * version, description, type, product key, contact and connection-parameter flag for binding,
 * writing each edit straight back to the bound object. The first constructor narrows the offered
 * export types and contact kinds from an optional final-step flag. The second chains to it with
 * the flag taken from the export data context, then stores that context and the server
 * configuration and registers four validation rules. Most setters re-check their own rule and the
 * data context's rules before raising change notification. A new non-empty product key starts an
 * asynchronous lookup of the extension name.
 */
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyFile.Data.Helper;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Authentification;
using MyKernel.RUI.Commun;
using MyKernel.RUI.Commun.Regle;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Regle;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MyAdministrator.BI.Classe;
using MyAdministrator.BI.MyEnum;


namespace MyAdministrator.RUI.VueModele;

public sealed class ExportExtensionConfigurationVM : VueModeleBase<ProjetExtension>
{
    /// <summary>
    /// Null when the view model is built through the first constructor alone; the guarded setters
    /// then skip the data context's rules.
    /// </summary>
    private readonly ExportExtensionDC? exportDC;

    /// <summary>
    /// Name captured at construction, restored when the product key lookup fails and passed to the
    /// file-name helper on success.
    /// </summary>
    private readonly string nomInitial;
    private readonly ConfigurationServeur configurationServeur;
    private readonly RegleBase regleNomValide;
    private readonly RegleBase regleVersionValide;
    private readonly RegleBase regleCleProduit;
    private readonly RegleBase regleContactValide;
    /// <summary>
    /// Property names are computed once through the reflection helper and reused for every
    /// OnPropertyChanged call.
    /// </summary>
    private static readonly string proprieteNom = ReflexionHelper<ExportExtensionConfigurationVM>.GetNomMembreAvecAjout(_ => _.Nom);
    private static readonly string proprieteVersion = ReflexionHelper<ExportExtensionConfigurationVM>.GetNomMembreAvecAjout(_ => _.Version);
    private static readonly string proprieteDescription = ReflexionHelper<ExportExtensionConfigurationVM>.GetNomMembreAvecAjout(_ => _.Description);

    private readonly MyObservableNommableValeurCollection<EnumTypeExportExtension> exportTypes;

    private NommableValeurVM<EnumTypeExportExtension> type;

    private static readonly string proprieteType = ReflexionHelper<ExportExtensionConfigurationVM>.GetNomMembreAvecAjout(_ => _.Type);
    private static readonly string proprieteCleProduit = ReflexionHelper<ExportExtensionConfigurationVM>.GetNomMembreAvecAjout(_ => _.CleProduit);
    private static readonly string proprieteContact = ReflexionHelper<ExportExtensionConfigurationVM>.GetNomMembreAvecAjout(_ => _.Contact);
    private readonly MyObservableNommableValeurCollection<EnumCoordonneesExportExtension> exportCoordonnees;
    private NommableValeurVM<EnumCoordonneesExportExtension> coordonnees;

    private static readonly string proprieteCoordonnees = ReflexionHelper<ExportExtensionConfigurationVM>.GetNomMembreAvecAjout(_ => _.Coordonnees);
    private static readonly string proprieteIsExporterParamsConnexion = ReflexionHelper<ExportExtensionConfigurationVM>.GetNomMembreAvecAjout(_ => _.IsExporterParamsConnexion);
    private static readonly string proprieteIsExtensionCommerciale = ReflexionHelper<ExportExtensionConfigurationVM>.GetNomMembreAvecAjout(_ => _.IsExtensionCommerciale);

    private ICommand afficherInfoTypeCommand;

    private ICommand afficherInfoContactCommand;


    /// <summary>
    /// The flag picks the offered types: null gives every type, true gives Projet and Releve, false
    /// gives only Commercial.
    /// </summary>
    internal ExportExtensionConfigurationVM(ProjetExtension projetExtension, bool? isFinalStep = null) :  base(projetExtension)
    {
        List<EnumTypeExportExtension> types = [];
        if (isFinalStep == null)
            types.AddRange(EnumTypeExportExtensionHelper.GetTypes());
        else if (isFinalStep == true)
        {
            types.Add(EnumTypeExportExtension.Projet);
            types.Add(EnumTypeExportExtension.Releve);
        }
        else
            types.Add(EnumTypeExportExtension.Commercial);

        exportTypes = new MyObservableNommableValeurCollection<EnumTypeExportExtension>(types, _ => _.GetStringValue(), null);
        // Keeps the extension's current type when it is among the offered ones, otherwise falls
        // back to the first entry.
        NommableValeurVM<EnumTypeExportExtension> typeCourant = ExportTypes.FirstOrDefault(_ => _.Valeur == projetExtension.Type);
        // Assigning through the property runs its setter, which also writes the bound object;
        // exportDC is still null here, so the export call and data-context checks in that setter
        // are skipped.
        Type = typeCourant ?? ExportTypes.First();

        List<EnumCoordonneesExportExtension> listeCoordonnees = new();

        // Any non-null flag limits contact kinds to Email and Url; null offers them all.
        if (isFinalStep == null)
            listeCoordonnees.AddRange(EnumCoordonneestExportExtensionHelper.GetTypes());
        else
        {
            listeCoordonnees.Add(EnumCoordonneesExportExtension.Email);
            listeCoordonnees.Add(EnumCoordonneesExportExtension.Url);
        }
        exportCoordonnees = new MyObservableNommableValeurCollection<EnumCoordonneesExportExtension>(listeCoordonnees, _ => _.GetStringValue());

        // Always starts on the first contact kind, whatever the extension already holds.
        Coordonnees = ExportCoordonnees.First();
    }

    /// <summary>
    /// A null data context passes a null flag, so the chained constructor offers the full lists.
    /// </summary>
    internal ExportExtensionConfigurationVM(ExportExtensionDC exportExtensionDC, ProjetExtension projetExtension, ConfigurationServeur configuration) : this(projetExtension, exportExtensionDC?.IsFinalStep())
    {
        exportDC = exportExtensionDC;
        nomInitial = projetExtension.Nom;
        configurationServeur = configuration;
        regleNomValide = new NomFichierValide(() => ObjetBinded.Nom, false);
        regleVersionValide = new NomFichierValide(() => Version!, true);
        // The second lambda ties the empty-key check to the Commercial type.
        regleCleProduit = new RegleStringVide(() => ObjetBinded.CleProduit, () => ObjetBinded.Type == EnumTypeExportExtension.Commercial, string.Format(Traduction.rs_ChampXPeutPasEtreVide, Traduction.rs_CleProduit));
        // Non-commercial types always pass; for Commercial the contact is checked as an email when
        // Email is selected and as a URL otherwise, so Commercial with Url and "abc" fails with
        // the invalid-URL message.
        regleContactValide = new RegleLambda(() =>
        {
            if (Type.Valeur != EnumTypeExportExtension.Commercial)
                return RetourAvecErreur.OperationReussie;

            if (Coordonnees.Valeur == EnumCoordonneesExportExtension.Email)
            {
                if (!RegexHelper.IsEmailValide(Contact))
                    return new RetourAvecErreur(false, Traduction.rs_LAdresseEmailPasValide, null, false);
            }
            else
            {
                if (!RegexHelper.IsUrlValide(Contact))
                    return new RetourAvecErreur(false, Traduction.rs_UrlPasValide, null, false);
            }
            return RetourAvecErreur.OperationReussie;
        });
        Regles.Add(RegleNomValide);
        Regles.Add(RegleVersionValide);
        Regles.Add(RegleCleProduit);
        Regles.Add(RegleContactValide);
        // Runs every rule once so the initial state is validated as soon as the view model exists.
        RegleHelper.Verifier(Regles);
    }

    /// <inheritdoc />
    public RegleBase RegleNomValide => regleNomValide;

    /// <inheritdoc />
    public RegleBase RegleVersionValide => regleVersionValide;

    /// <inheritdoc />
    public RegleBase RegleCleProduit => regleCleProduit;

    /// <inheritdoc />
    public RegleBase RegleContactValide => regleContactValide;

    public string? Nom
    {
        get => ObjetBinded.Nom;
        set
        {
            ObjetBinded.Nom = value!;

            // The rule fields stay null when only the first constructor ran, hence the
            // null-conditional call.
            RegleNomValide?.Verifier();
            if (exportDC != null)
                RegleHelper.Verifier(exportDC.Regles);
            OnPropertyChanged(proprieteNom);
        }
    }

    public string? Version
    {
        get => ObjetBinded.Version;
        set
        {
            ObjetBinded.Version = value!;
            RegleVersionValide?.Verifier();
            if (exportDC != null)
                RegleHelper.Verifier(exportDC.Regles);
            OnPropertyChanged(proprieteVersion);
        }
    }

    public string? Description
    {
        get => ObjetBinded.Description;
        set
        {
            ObjetBinded.Description = value!;
            OnPropertyChanged(proprieteDescription);
        }
    }

    public MyObservableNommableValeurCollection<EnumTypeExportExtension> ExportTypes => exportTypes;
 

    public NommableValeurVM<EnumTypeExportExtension> Type
    {
        get => type!;
        set
        {
            type = value;
            ObjetBinded.Type = type.Valeur;
            // Passes true only when the chosen type is Projet.
            exportDC?.ExportAsync(type.Valeur == EnumTypeExportExtension.Projet);
            // Re-checks all rules because the product key and contact rules depend on the type.
            RegleHelper.Verifier(Regles);

            if (exportDC != null)
                RegleHelper.Verifier(exportDC.Regles);
            OnPropertyChanged(proprieteType);
            // IsExtensionCommerciale is derived from the type, so its notification is raised
            // alongside.
            OnPropertyChanged(proprieteIsExtensionCommerciale);
        }
    }

    public bool IsExtensionCommerciale => type.Valeur == EnumTypeExportExtension.Commercial;

    /// <inheritdoc cref="ProjetExtension.CleProduit" />
    public string? CleProduit
    {
        get => ObjetBinded.CleProduit;
        set
        {
            // The key is trimmed and compared ignoring case, so changing "abc" to "ABC" leaves the
            // object untouched and starts no lookup.
            string cleProduit = value!.Trim();
            if (!string.Equals(ObjetBinded.CleProduit, cleProduit, StringComparison.OrdinalIgnoreCase))
            {
                ObjetBinded.CleProduit = cleProduit;
                RegleCleProduit?.Verifier();
                // A lookup only starts for a non-empty key.
                if (RegleCleProduit != null && !StringHelper.IsStringNullOrEmpty(ObjetBinded.CleProduit))
                {
                    RechercherNomExtension();
                }
                RegleHelper.Verifier(exportDC!.Regles);
                OnPropertyChanged(proprieteCleProduit);
            }
        }
    }

    /// <inheritdoc cref="ProjetExtension.Contact" />
    public string? Contact
    {
        get => ObjetBinded.Contact;
        set
        {
            ObjetBinded.Contact = value!;
            RegleContactValide?.Verifier();
            if (exportDC != null)
                RegleHelper.Verifier(exportDC.Regles);
            OnPropertyChanged(proprieteContact);
        }
    }

    public MyObservableNommableValeurCollection<EnumCoordonneesExportExtension> ExportCoordonnees => exportCoordonnees;

    public NommableValeurVM<EnumCoordonneesExportExtension> Coordonnees
    {
        get => coordonnees!;
        set
        {
            coordonnees = value;
            // The contact rule reads the selected kind, so every rule is re-checked.
            RegleHelper.Verifier(Regles);

            if (exportDC != null)
                RegleHelper.Verifier(exportDC.Regles);
            OnPropertyChanged(proprieteCoordonnees);
        }
    }

    public bool IsExporterParamsConnexion
    {
        get => ObjetBinded.IsExporterParamsConnexion;
        set
        {
            ObjetBinded.IsExporterParamsConnexion = value;
            OnPropertyChanged(proprieteIsExporterParamsConnexion);
        }
    }

    /// <summary>
    /// Always null.
    /// </summary>
    public int? NombreSelected => null;

    /// <summary>
    /// Both commands are created on first access and cached in their fields.
    /// </summary>
    public ICommand AfficherInfoTypeCommand => afficherInfoTypeCommand ??= new DelegateCommand(() => Prompt.ShowInformation(Traduction.rs_ExportTypeInfo));

    public ICommand AfficherInfoContactCommand => afficherInfoContactCommand ??= new DelegateCommand (() => Prompt.ShowInformation(Traduction.rs_ExportContactInfo));

    /// <summary>
    /// Queries the authentication service for the extension name that matches the product key and
    /// sets Nom from the answer.
    /// </summary>
    private async void RechercherNomExtension()
    {
        try
        {
            using ServiceAuthentificationClient client = new(configurationServeur, EditeurRUI.Produit);
            // Marks the data context as loading and shows a wait cursor; the finally block resets
            // both even when the call throws.
            exportDC!.IsChargementEnCours = true;
            WindowHelper.SetCursorWait();
            // The service call runs on a thread-pool thread so the window keeps responding while
            // waiting.
            RetourAvecErreur<string?> retour = await Task.Run(() => client.GetNomProjetExtension(ObjetBinded.CleProduit!));
            if (retour.IsOperationReussie)
            {
                // Going through the Nom property re-runs the name rule and the data context's
                // rules.
                Nom = FileHelper.GetValidFileName(retour.Retour!, nomInitial);
                Prompt.ShowInformation(string.Format(Traduction.rs_Extension0Trouved, Nom));
            }
            else
            {
                // On failure the name returns to its initial value and the returned error is
                // shown.
                Nom = nomInitial;
                Prompt.ShowRetourAvecErreur(retour);
            }
        }
        finally
        {
            exportDC!.IsChargementEnCours = false;
            WindowHelper.SetCursorNull();
        }



    }


}
