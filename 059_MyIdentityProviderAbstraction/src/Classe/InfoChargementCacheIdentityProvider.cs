using System;
using MyIdentityProvider.Abstraction.MyEnum;

namespace MyIdentityProvider.Abstraction.Classe;

/// <summary>
/// Contient les informations de chargement de cache d'Identity Provider.
/// </summary>
public sealed record InfoChargementCacheIdentityProvider
{
	/// <summary>
	/// Etat du cache d'Identity Provider.
	/// </summary>
	public EnumEtatCacheIdentityProvider Etat { get; init; } = default;

	/// <summary>
	/// Date du dernier chargement.
	/// </summary>
	public DateTime? DateDernierChargement { get; init; } = default;

	/// <summary>
	/// Le chargement du cache a-t-il ete effectue ?
	/// </summary>
	public bool IsCharged => DateDernierChargement.HasValue;

	/// <summary>
	/// Temps du dernier chargement.
	/// </summary>
	public TimeSpan? TempsDernierChargement { get; init; } = default;

	/// <summary>
	/// Nombre d'utilisateurs charges depuis Identity Provider.
	/// </summary>
	public int NombreUtilisateursCharges { get; init; } = 0;

	/// <summary>
	/// Nombre de groupes charges depuis Identity Provider.
	/// </summary>
	public int NombreGroupesCharges { get; init; } = 0;

	/// <summary>
	/// Initialise une nouvelle instance de la classe <see cref="InfoChargementCacheIdentityProvider"/>.
	/// </summary>
	public InfoChargementCacheIdentityProvider(EnumEtatCacheIdentityProvider? etat = default, DateTime? dateDernierChargement = default, TimeSpan? tempsDernierChargement = default)
	{
		// A null state keeps the value the property initializer already set, so passing null is
		// the same as omitting the state.
		Etat = etat ?? Etat;
		// IsCharged depends only on this date, so a null date reports no load even when a duration
		// is supplied.
		DateDernierChargement = dateDernierChargement;
		TempsDernierChargement = tempsDernierChargement;
	}

	/// <summary>
	/// Initialise une nouvelle instance de la classe <see cref="InfoChargementCacheIdentityProvider"/>.
	/// </summary>
	public InfoChargementCacheIdentityProvider(EnumEtatCacheIdentityProvider? etat, DateTime? dateDernierChargement, TimeSpan? tempsDernierChargement, int nombreUtilisateursCharges, int nombreGroupesCharges)
	{
		// The counts are only set here. The shorter constructor leaves both at zero. Object
		// initializers can still override any property after either constructor runs.
		Etat = etat ?? Etat;
		DateDernierChargement = dateDernierChargement;
		TempsDernierChargement = tempsDernierChargement;
		// The counts are stored as given, with no check on their range.
		NombreUtilisateursCharges = nombreUtilisateursCharges;
		NombreGroupesCharges = nombreGroupesCharges;
	}
}
