using System.Linq.Expressions;
using MyCore.FW;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.RUI.VueModele;

/// <summary>
/// Vue modèle pour le nouvel utilisateur
/// </summary>
internal sealed class CreationUtilisateurVM : VueModeleBase
{
	private readonly ProjectUsersViewModel _NouvelUtilisateurDC;
	private readonly Utilisateur _NouvelUtilisateur;

	/// <inheritdoc />
	public CreationUtilisateurVM(ProjectUsersViewModel qNouvelUtilisateurDC, Projet qProjet)
	{
		_NouvelUtilisateurDC = qNouvelUtilisateurDC;
		// A fresh user is built against the project and its user manager; this constructor does
		// not add it to any list.
		_NouvelUtilisateur = new Utilisateur(qProjet, qProjet.GestionUtilisateurs);
	}

	/// <summary>
	/// Nom de la propriété <see cref="Nom"/>
	/// </summary>
	private static readonly string _NomProprieteNom = ReflexionHelper<CreationUtilisateurVM>.GetNomMembreAvecAjout(vm => vm.Nom);
	/// <summary>
	/// Nom de la propriété <see cref="Prenom"/>
	/// </summary>
	private static readonly string _NomProprietePrenom = ReflexionHelper<CreationUtilisateurVM>.GetNomMembreAvecAjout(vm => vm.Prenom);
	/// <summary>
	/// Nom de la propriété <see cref="Email"/>
	/// </summary>
	private static readonly string _NomProprieteEmail = ReflexionHelper<CreationUtilisateurVM>.GetNomMembreAvecAjout(vm => vm.Email);

	/// <summary>
	/// Vue modèle du nouvel utilisateur
	/// </summary>
	public ProjectUsersViewModel NouvelUtilisateurDC => _NouvelUtilisateurDC;
	/// <summary>
	/// Nouvel utilisateur
	/// </summary>
	public Utilisateur NouvelUtilisateur => _NouvelUtilisateur;

	/// <summary>
	/// Nom de l'utilisateur
	/// </summary>
	public string Nom
	{
		// The properties write straight through to the new user object; nothing is buffered in
		// this view model.
		get => NouvelUtilisateur.NomUtilisateur;
		// The rules are rechecked after every edit and before PropertyChanged, so validation
		// already sees the new value when bindings refresh.
		set { NouvelUtilisateur.NomUtilisateur = value; NouvelUtilisateurDC.Regles.Verifier(); OnPropertyChanged(_NomProprieteNom); }
	}
	
	/// <summary>
	/// Prenom de l'utilisateur
	/// </summary>
	public string Prenom
	{
		get => NouvelUtilisateur.Prenom;
		set { NouvelUtilisateur.Prenom = value; NouvelUtilisateurDC.Regles.Verifier(); OnPropertyChanged(_NomProprietePrenom); }
	}
	
	/// <summary>
	/// Email de l'utilisateur
	/// </summary>
	public string Email
	{
		get => NouvelUtilisateur.Email;
		set { NouvelUtilisateur.Email = value; NouvelUtilisateurDC.Regles.Verifier(); OnPropertyChanged(_NomProprieteEmail); }
	}
}
