using System;
using System.Collections.Concurrent;
using System.Linq;
using MyIdentityProvider.Abstraction.Classe;

namespace MyActiveDirectory.FW.Classe
{
	/// <summary>
	/// Recherches dans le cache Active Directory (écrites d'après IdentityProviderActiveDirectory)
	/// </summary>
	internal static class CacheLoadClosures
	{
		/// <summary>
		/// Utilisateur du cache par son sid ou son nom, null s'il n'y est pas
		/// </summary>
		internal static InfoUtilisateurIdentityProvider GetInfoUtilisateur( string referenceRecherche, ConcurrentDictionary<string, InfoUtilisateurIdentityProvider> utilisateurs, ConcurrentDictionary<string, InfoGroupeIdentityProvider> groupes, ConfigurationIdPActiveDirectory configuration, EnumTypeReference enumTypeReference, bool isRecupererGroupes, bool isChargerGroupesParents = false )
		{
			var utilisateur = enumTypeReference == EnumTypeReference.Sid
				? utilisateurs.GetValueOrDefault( referenceRecherche ?? string.Empty )
				: utilisateurs.Values.FirstOrDefault( u => string.Equals( u.Login, referenceRecherche, StringComparison.OrdinalIgnoreCase ) || string.Equals( u.Nom, referenceRecherche, StringComparison.OrdinalIgnoreCase ) );
			if( utilisateur == null || isRecupererGroupes )
				return utilisateur;
			return utilisateur with { Groupes = new ConcurrentDictionary<string, InfoGroupeIdentityProvider>() };
		}

		/// <summary>
		/// Groupe du cache par son sid ou son nom, null s'il n'y est pas
		/// </summary>
		internal static InfoGroupeIdentityProvider GetInfoGroupe( string referenceRecherche, ConcurrentDictionary<string, InfoUtilisateurIdentityProvider> utilisateurs, ConcurrentDictionary<string, InfoGroupeIdentityProvider> groupes, ConfigurationIdPActiveDirectory configuration, EnumTypeReference enumTypeReference, bool isRecupererUtilisateurs )
		{
			var groupe = enumTypeReference == EnumTypeReference.Sid
				? groupes.GetValueOrDefault( referenceRecherche ?? string.Empty )
				: groupes.Values.FirstOrDefault( g => string.Equals( g.Nom, referenceRecherche, StringComparison.OrdinalIgnoreCase ) );
			if( groupe == null || isRecupererUtilisateurs )
				return groupe;
			return groupe with { Utilisateurs = new ConcurrentDictionary<string, InfoUtilisateurIdentityProvider>() };
		}
	}
}
