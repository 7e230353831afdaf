/*
 * Backs the dialog that adds a user group, either by typing a new group name or by picking a group
 * from the identity provider. The typed name is stored on a new UtilisateurGroupe built for the
 * project, and the Nom property reads and writes straight through to it. Three rules are
 * registered in Regles: the name must be filled in, it must differ from every existing group name,
 * and an identity provider group must pass CheckGroupeAD. All rules are checked once at the end of
 * construction and again whenever the name or the add-mode flag changes. The commands are created
 * lazily.
 */
using MyAdministrator.RUI.VueModele;
using GalroVik.FW.Interface;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Ged.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.RUI.Commun.Regle;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using MyKernel.RUI.VueModele.Regle;
using MyTranslation.FW;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using MyCore.FW.Exception;
using MyCore.FW.Helper;

/// <summary>
/// Classe de gestion du formulaire d'ajout d'un groupe
/// </summary>
internal sealed partial class GroupeEditVM : IdentityProviderSearchProperties
{
    /// <summary>
    /// The group being built; its Nom is the only place the typed name is kept, because the
    /// view-model's Nom property has no field of its own.
    /// </summary>
    private readonly UtilisateurGroupe _nouveauGroupeTelbeZa;
    private readonly RegleBase _regleNouveauGroupeNomRenseigned;
    private readonly RegleBase _regleNouveauGroupeNomUnique;
    private readonly RegleBase _regleGroupeAdSelected;

    /// <summary>
    /// Starts true. The name-required rule reads this flag through a delegate on every check, so
    /// changing it can change that rule's outcome.
    /// </summary>
    private bool _isAjoutNouvelUtilisateurTelbeZa = true;

    private readonly RechercheUtilisateurBaseVM _rechercheGroupe;

    private ICommand _verifierSelectedGroupeAdCommand;
    private ICommand _okCommand;
    private ICommand _annulerCommand;

    /// <summary>
    /// The base class gets true only when the account's identity provider type is anything other
    /// than Aucun.
    /// </summary>
    internal GroupeEditVM(ProjetAdministratorDC projetAdministratorDC, PersistanceProjetClient persistanceProjet)
        : base(projetAdministratorDC, persistanceProjet.InfoCompte.IdentityProviderType != MyIdentityProvider.Abstraction.MyEnum.EnumIdentityProviderType.Aucun)
    {
        _nouveauGroupeTelbeZa = new UtilisateurGroupe(persistanceProjet.Projet, persistanceProjet.Projet.GestionUtilisateurs);

        // The search offers the project's existing groups, cast to UtilisateurBase, and runs in
        // identity-provider-only mode.
        _rechercheGroupe = new RechercheUtilisateurBaseVM(EnumTypeRechercheUtilisateur.Groupes, persistanceProjet, persistanceProjet.Projet.GestionUtilisateurs.Groupes.OfType<UtilisateurBase>().ToList(), EnumModeRechercheUtilisateur.IdentityProviderUniquement, false);

        _regleNouveauGroupeNomRenseigned = new RegleStringVide(() => Nom, () => IsAjoutNouvelUtilisateurTelbeZa, Traduction.rs_LeNomNePeutPasEtreVide);
        Regles.Add(RegleNouveauGroupeNomRenseigned);

        // The entered name is compared against the names of all groups already held by the
        // project's user management.
        _regleNouveauGroupeNomUnique = new NomUniqueDansListe(() => Nom, persistanceProjet.Projet.GestionUtilisateurs.Groupes.Select(groupe => groupe.Nom),
            Traduction.rs_NomDejaUtilisedParAutreGroupe);
        Regles.Add(RegleNouveauGroupeNomUnique);

        _regleGroupeAdSelected = new RegleLambda(() => CheckGroupeAD());
        Regles.Add(RegleGroupeAdSelected);

        // Evaluates every rule once, so the form opens with its error state already computed
        // rather than waiting for the first edit.
        RegleHelper.Verifier(Regles);
    }

    public UtilisateurGroupe NouveauGroupeTelbeZa { get { return _nouveauGroupeTelbeZa; } }

    public RegleBase RegleNouveauGroupeNomRenseigned { get { return _regleNouveauGroupeNomRenseigned; } }

    public RegleBase RegleNouveauGroupeNomUnique { get { return _regleNouveauGroupeNomUnique; } }

    public RegleBase RegleGroupeAdSelected { get { return _regleGroupeAdSelected; } }

    public RechercheUtilisateurBaseVM RechercheGroupe { get { return _rechercheGroupe; } }

    private static readonly string IsAjoutNouvelUtilisateurTelbeZaMember = ReflexionHelper<GroupeEditVM>.GetNomMembreAvecAjout(m => m.IsAjoutNouvelUtilisateurTelbeZa);
    public bool IsAjoutNouvelUtilisateurTelbeZa
    {
        get { return _isAjoutNouvelUtilisateurTelbeZa; }
        set
        {
            _isAjoutNouvelUtilisateurTelbeZa = value;

            // Every rule is re-checked, not just the name rule, because the name-required rule
            // reads this flag.
            RegleHelper.Verifier(Regles);

            OnPropertyChanged(IsAjoutNouvelUtilisateurTelbeZaMember);
        }
    }

    private static readonly string NomMember = ReflexionHelper<GroupeEditVM>.GetNomMembreAvecAjout(m => m.Nom);
    public string Nom
    {
        get { return NouveauGroupeTelbeZa.Nom; }
        set
        {
            NouveauGroupeTelbeZa.Nom = value;
            OnPropertyChanged(NomMember);

            // Re-checks the whole rule list, since both the required rule and the uniqueness rule
            // read Nom.
            RegleHelper.Verifier(Regles);
        }
    }

    /// <summary>
    /// Each command is built on first read and then cached; OkCommand also takes OkEnabled, which
    /// it uses to decide whether it can run.
    /// </summary>
    public ICommand VerifierSelectedGroupeAdCommand { get { return _verifierSelectedGroupeAdCommand ?? (_verifierSelectedGroupeAdCommand = new DelegateCommand(VerifierSelectedGroupeAd)); } }
    public ICommand OkCommand { get { return _okCommand ?? (_okCommand = new DelegateCommand(Ok, OkEnabled)); } }
    public ICommand AnnulerCommand { get { return _annulerCommand ?? (_annulerCommand = new DelegateCommand(Annuler)); } }
}
