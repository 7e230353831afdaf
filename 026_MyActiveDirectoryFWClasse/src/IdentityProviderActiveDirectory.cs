/*
 * Connects Active Directory to the identity-provider framework: a static method registers a
 * constructor with FabriqueIdentityProvider, and the overridden Interne* methods do the provider's
 * work. Password checks get a domain PrincipalContext, decrypt the supplied password with its salt
 * and ask the domain to validate the pair. User lookups by SID or login go to CacheLoadClosures
 * with the user and group collections of the cache passed in. Cache loading lists the domain's
 * user and group principals into SID-keyed dictionaries and reports progress between phases;
 * lookup and password errors come back as results carrying translated messages.
 */
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Cryptage;
using GalroVik.FW.Helper;
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Abstraction.Interface;
using MyIdentityProvider.Abstraction.MyEnum;
using MyIdentityProvider.FW.Classe;
using MyTranslation.FW;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace MyActiveDirectory.FW.Classe
{
	public sealed partial class IdentityProviderActiveDirectory
		: IdentityProviderBase
	{
		/// <summary>
		/// Same object the base receives, kept with its Active Directory type so Domaine,
		/// Identifiant, MotDePasse and IsOnlyFirstLevel can be read without a cast.
		/// </summary>
		readonly ConfigurationIdPActiveDirectory _configurationActiveDirectory;

		/// <summary>
		/// Private, so instances come only from the factory lambda registered in
		/// InitialiserActiveDirectory.
		/// </summary>
		private IdentityProviderActiveDirectory( ConfigurationIdPActiveDirectory configurationIdP, IServiceIdentityProviderCallBack serviceCallBack = null, Action<InfoRechargementCacheIdentityProvider> recupererInfoRechargement = null )
			: base( configurationIdP, serviceCallBack, recupererInfoRechargement )
		{
			_configurationActiveDirectory = configurationIdP;
		}

		/// <summary>
		/// Initialiser le type de connexion Active Directory pour les fonctions initialiser avec l'enum concernant le type de connexion Active Directory
		/// </summary>
		public static void InitialiserActiveDirectory()
		{
			// Must run before the factory can build this provider type; the cast throws
			// InvalidCastException if a configuration of another class is supplied for this enum
			// value.
			FabriqueIdentityProvider.Initialiser( EnumIdentityProviderType.ActiveDirectory, ( configurationIdP, serviceCallBack, recupererInfoRechargement ) => new IdentityProviderActiveDirectory( (ConfigurationIdPActiveDirectory)configurationIdP, serviceCallBack, recupererInfoRechargement ) );
		}
		/// <inheritdoc/>
		protected override RetourAvecErreurIdentityProvider<bool> InterneVerifierMotDePasse( string login, string passwordCrypted, string sel, CacheIdentityProvider cache )
		{
			// Log, context and validation run inside the try so COM errors from the directory
			// become results; other exception types propagate to the caller.
			try
			{
				// Log Début Actif Directory
				EnumLogHelper.Ecrire( EnumJournalDiagnostic.DebugMedium, () => $"** Entrée dans {nameof( IdentityProviderActiveDirectory )}.{nameof( InterneVerifierMotDePasse )}( ... {nameof( login )}:={login} ) **" );

				// Récupérer le contexte du principal
				if( !GetPrincipal().TryGetRetour( out var principalContext ) )
					return RetournerResultat( false, false, Traduction.rs_ProblemeConnexionIdentityProvider );

				// retourner le résultat de la validation
				if( !principalContext.ValidateCredentials( login, MyDES.DeCrypter( passwordCrypted, sel ) ) )
					return RetournerResultat( false, false, Traduction.rs_LoginMdpIncorrect );

				// Reached only when a context was obtained and ValidateCredentials accepted the
				// decrypted password.
				return RetournerResultat( true, true );
			}
			// exception lorsque le login ne fournit pas les informations de la complexité login
			catch( DirectoryServicesCOMException dce )
			{
				// DirectoryServicesCOMException derives from COMException, so this catch has to
				// come before the general COM one; it is reported as a wrong login or password.
				Journal.EcrireException( dce );
				return RetournerResultat( false, false, Traduction.rs_LoginMdpIncorrect );
			}
			// exception lorsque la connexion n'a pas pu se faire au domaine
			catch( COMException coe )
			{
				// Any other COM error is reported as a failure to reach the domain.
				Journal.EcrireException( coe );
				return RetournerResultat( false, false, Traduction.rs_ProblemeConnexionAuDomaine );
			}
		}
		/// <inheritdoc/>
		protected override RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider> InterneGetInfoUtilisateurBySid( string sid, CacheIdentityProvider cache, bool isChargerGroupesParents )
		{
			// Any exception during the lookup is logged and turned into an error result naming the
			// requested SID.
			try
			{
				// Log Début Actif Directory
				EnumLogHelper.Ecrire( EnumJournalDiagnostic.DebugMedium, () => $"** Entrée dans {nameof( IdentityProviderActiveDirectory )}.{nameof( InterneGetInfoUtilisateurBySid )}( ... {nameof( sid )}:={sid} ) **" );

				// Rechercher l'utilisateur directement dans le cache
				var retourUtilisateur = GetInfoUtilisateur( cache, sid, _configurationActiveDirectory, EnumTypeReference.Sid, isChargerGroupesParents );

				// Log Fin AD
				EnumLogHelper.Ecrire( EnumJournalDiagnostic.DebugMedium, () => $"** Sortie dans {nameof( IdentityProviderActiveDirectory )}.{nameof( InterneGetInfoUtilisateurBySid )}() **" );

				// The found user, as returned by the cache lookup, is wrapped without further
				// checks.
				return new RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider>( retourUtilisateur, true );
			}
			catch( Exception ex )
			{
				Journal.EcrireException( ex );
				return new RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider>( true, string.Format( Traduction.rs_ErreurADRecuperationInfo0, sid ) );
			}
		}
		/// <inheritdoc/>
		protected override RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider> InterneGetInfoUtilisateurByLogin( string login, CacheIdentityProvider cache, bool isChargerGroupesParents )
		{
			try
			{
				// Log Début Actif Directory
				EnumLogHelper.Ecrire( EnumJournalDiagnostic.DebugMedium, () => $"** Entrée dans {nameof( IdentityProviderActiveDirectory )}.{nameof( InterneGetInfoUtilisateurByLogin )}( ... {nameof( login )}:={login} ) **" );

				// Same path as the SID lookup; only the reference kind differs, so the login is
				// matched as a user name.
				var retourUtilisateur = GetInfoUtilisateur( cache, login, _configurationActiveDirectory, EnumTypeReference.NomUtilisateur, isChargerGroupesParents );

				// Log Fin AD
				EnumLogHelper.Ecrire( EnumJournalDiagnostic.DebugMedium, () => $"** Sortie dans {nameof( IdentityProviderActiveDirectory )}.{nameof( InterneGetInfoUtilisateurByLogin )}() **" );

				return new RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider>( retourUtilisateur, true );
			}
			catch( Exception ex )
			{
				Journal.EcrireException( ex );
				return new RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider>( true, string.Format( Traduction.rs_ErreurADRecuperationInfo0, login ) );
			}
		}
		/// <inheritdoc/>
		protected override RetourAvecErreurIdentityProvider<CacheIdentityProviderTravail> InterneChargerCacheIdentityProvider()
		{
			// Created before the context is requested so that even the failure result carries an
			// empty working cache.
			var cacheTravail = new CacheIdentityProviderTravail();

			// Récupérer le contexte du principal
			if( !GetPrincipal().TryGetRetour( out var principalContext ) )
				return new RetourAvecErreurIdentityProvider<CacheIdentityProviderTravail>( cacheTravail, true, false, Traduction.rs_ErreurLorsChargementCacheIdentityProvider );

			// Progress is reported in order: Initialisation once the context exists,
			// ChargementUtilisateurs after users, ChargementGroupes after groups.
			CallBack_Chargement_EnCours( _configurationActiveDirectory, EnumProgressionChargementCacheIdP.Initialisation );

			// Users are loaded first, then groups, both through the same context.
			cacheTravail.Utilisateurs.AddRangeIfNotContains( GetUtilisateurs( principalContext ) );

			CallBack_Chargement_EnCours( _configurationActiveDirectory, EnumProgressionChargementCacheIdP.ChargementUtilisateurs );

			cacheTravail.Groupes.AddRangeIfNotContains( GetGroupes( principalContext ) );

			// Charger les groupes
			CallBack_Chargement_EnCours( _configurationActiveDirectory, EnumProgressionChargementCacheIdP.ChargementGroupes );

			// Disposed only after both enumerations, since each searcher reads through this
			// context.
			principalContext.Dispose();

			// There is no catch here, so a directory error during either enumeration reaches the
			// caller as an exception.
			return new RetourAvecErreurIdentityProvider<CacheIdentityProviderTravail>( cacheTravail, true );
		}

		private RetourAvecErreurIdentityProvider<PrincipalContext> GetPrincipal()
		{
			// The context is built inside a delegate handed to MemoiseurHelper.Memoiser and
			// invoked at once.
			return MemoiseurHelper.Memoiser( () =>
			{
				var domainName = _configurationActiveDirectory.Domaine;

				// With both Identifiant and MotDePasse filled, the context binds with those
				// credentials after MyRijndael decryption; if either is empty, it uses the running
				// process's own identity.
				try
				{
					// Si toutes les propriétés de l'identité provider sont renseignés 
					if( !string.IsNullOrEmpty( _configurationActiveDirectory.Identifiant ) && !string.IsNullOrEmpty( _configurationActiveDirectory.MotDePasse ) )
						return new RetourAvecErreurIdentityProvider<PrincipalContext>( new PrincipalContext( ContextType.Domain, domainName, _configurationActiveDirectory.Identifiant, MyRijndael.DeCrypter( _configurationActiveDirectory.MotDePasse ) ), true );

					return new RetourAvecErreurIdentityProvider<PrincipalContext>( new PrincipalContext( ContextType.Domain, domainName ), true );
				}
				catch( Exception ex )
				{
					// On an exception the catch still returns a context built from the domain name
					// alone, together with the exception message.
					return new RetourAvecErreurIdentityProvider<PrincipalContext>( new PrincipalContext( ContextType.Domain, domainName ), true, false, ex.Message );
				}

			} ).Invoke();
		}
		/// <summary>
		/// Query by example: an empty UserPrincipal used as the filter makes FindAll return every
		/// user in the context.
		/// </summary>
		private static IDictionary<string, InfoUtilisateurIdentityProvider> GetUtilisateurs( PrincipalContext principalContext )
		{
			// Utilisé pour récupérer les utilisateurs du domaine souhaité
			var searcherUtilisateur = new ConcurrentDictionary<string, InfoUtilisateurIdentityProvider>();
			// récupérer tous les utilisateurs de la recherche
			var principalUtilisateurRecherche = new UserPrincipal( principalContext );

			// The searcher takes its search scope and context from the template principal.
			var principalSearherUtilisateur = new PrincipalSearcher( principalUtilisateurRecherche );
			// Parallel.ForEach writes from several threads, which is why a ConcurrentDictionary is
			// used; the indexer overwrites, so if two principals share a SID only the last write
			// remains.
			try
			{
				// Récupérer tous les utilisateurs du domaine souhaité et les ajouter au "dictionnaire des utilisateurs" avec la clé comme étant le sid et le nom de l'utilisateur
#pragma warning disable CA1416 // Valider la compatibilité de la plateforme
				Parallel.ForEach( principalSearherUtilisateur.FindAll().OfType<UserPrincipal>(), principal =>
				{
					// Sid.ToString yields the string form of the SID, starting with S-1-, which
					// serves as the dictionary key.
					var sid = principal.Sid.ToString();

					searcherUtilisateur[ sid ] = new InfoUtilisateurIdentityProvider()
					{
						Sid = sid,
						Nom = principal.Name
					};
				} );
#pragma warning restore CA1416 // Valider la compatibilité de la plateforme
			}
			finally
			{
				((IDisposable)principalUtilisateurRecherche).Dispose();
			}

			// Callers get the SID-keyed map of name entries; the concrete type stays thread-safe.
			return searcherUtilisateur;
		}
		/// <summary>
		/// Same pattern as GetUtilisateurs with a GroupPrincipal filter, so FindAll lists every
		/// group of the context.
		/// </summary>
		private static IDictionary<string, InfoGroupeIdentityProvider> GetGroupes( PrincipalContext principalContext )
		{
			// Utilisé pour récupérer les Groupes du domaine souhaité
			var searcherGroupe = new ConcurrentDictionary<string, InfoGroupeIdentityProvider>();
			// récupérer tous les Groupes de la recherche
			var principalGroupeRecherche = new GroupPrincipal( principalContext );

			var principalSearcherGroupe = new PrincipalSearcher( principalGroupeRecherche );
			try
			{
				// Récupérer tous les Groupes du domaine souhaité et les ajouter au "dictionnaire des Groupes" avec la clé comme étant le sid et le nom du Groupe
#pragma warning disable CA1416 // Valider la compatibilité de la plateforme
				Parallel.ForEach( principalSearcherGroupe.FindAll().OfType<GroupPrincipal>(), principal =>
				{
					// Group SIDs are keyed in the same string form as user SIDs.
					var sid = principal.Sid.ToString();

					searcherGroupe[ sid ] = new InfoGroupeIdentityProvider()
					{
						Sid = sid,
						Nom = principal.Name
					};
				} );
#pragma warning restore CA1416 // Valider la compatibilité de la plateforme
			}
			finally
			{
				((IDisposable)principalGroupeRecherche).Dispose();
			}

			// Entries hold only SID and name; membership is not read here.
			return searcherGroupe;
		}

		/// <summary>
		/// Group lookup against the cache's collections, shaped like GetInfoUtilisateur without the
		/// parent-group option.
		/// </summary>
		private static InfoGroupeIdentityProvider GetInfoGroupe( CacheIdentityProvider cacheTravail, string referenceRecherche, ConfigurationIdPActiveDirectory configuration, EnumTypeReference enumTypeReference )
		{
			return CacheLoadClosures.GetInfoGroupe( referenceRecherche, cacheTravail.Utilisateurs, cacheTravail.Groupes, configuration, enumTypeReference, true );
		}
		private static InfoUtilisateurIdentityProvider GetInfoUtilisateur( CacheIdentityProvider cacheTravail, string referenceRecherche, ConfigurationIdPActiveDirectory configuration, EnumTypeReference enumTypeReference, bool isChargerGroupesParents )
		{
			// Parent groups are requested only when the caller asks and the configuration allows
			// more than one level: isChargerGroupesParents true with IsOnlyFirstLevel true passes
			// false.
			return CacheLoadClosures.GetInfoUtilisateur( referenceRecherche, cacheTravail.Utilisateurs, cacheTravail.Groupes, configuration, enumTypeReference, true, isChargerGroupesParents && !configuration.IsOnlyFirstLevel );
		}
	}
}
