using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Helper;

namespace MyIdentityProvider.Abstraction.Classe;

/// <summary>
/// Contient les informations sur un groupe Identity Provider.
/// </summary>
public sealed record InfoGroupeIdentityProvider
{
	/// <summary>
	/// Initialise une nouvelle instance de la classe <see cref="InfoGroupeIdentityProvider"/>.
	/// </summary>
	public InfoGroupeIdentityProvider()
	{
		// The defaults give a new group non-null text and an empty member map, so SidUtilisateurs
		// and AffecterUtilisateurs work on it without further setup.
		Sid = string.Empty;
		Nom = string.Empty;
		Utilisateurs = [];
	}

	/// <summary>
	/// Sid du groupe Identity Provider.
	/// </summary>
	public string Sid { get; init; }

	/// <summary>
	/// Nom du groupe Identity Provider.
	/// </summary>
	public string Nom { get; init; }

	/// <summary>
	/// Utilisateurs du groupe Identity Provider.
	/// </summary>
	public ConcurrentDictionary<string, InfoUtilisateurIdentityProvider> Utilisateurs { get; init; }

	/// <summary>
	/// Sid des utilisateurs du groupe Identity Provider.
	/// </summary>
	public IReadOnlyCollection<string> SidUtilisateurs => Utilisateurs.Keys.ToList();

	/// <summary>
	/// Utilisateurs du groupe Identity Provider totalement charges ? (false par defaut)
	/// </summary>
	public bool IsFullyLoaded { get; set; } = false;

	/// <summary>
	/// Ajoute des utilisateurs au groupe Identity Provider.
	/// </summary>
	public void AffecterUtilisateurs(IEnumerable<InfoUtilisateurIdentityProvider> utilisateurs, bool isFullyLoaded = false)
	{
		utilisateurs.ForEach(_AffecterUtilisateur);

		// With |=, the flag can be set but never cleared by this method. A later partial load
		// keeps an earlier true. An empty list passed with true still marks the group as loaded.
		IsFullyLoaded |= isFullyLoaded;
	}

	private void _AffecterUtilisateur(InfoUtilisateurIdentityProvider utilisateur)
	{
		// Members are keyed by Sid, so a repeated Sid replaces the earlier entry instead of
		// failing.
		Utilisateurs[utilisateur.Sid] = utilisateur;
	}
}
