/*
 * Holds an SMTP sending configuration: the sender's display name and address, plus a replaceable
 * authentication object that carries the server, port, protocol and credentials. Changing the
 * authentication kind replaces that object through SetTypeAuthentificationParametres. The
 * EmailExpediteur setter copies the sender address into either of the two credential-bearing
 * kinds. Charger resets the instance and reads the sender fields first. It then either migrates a
 * flat legacy layout or loads one typed subgroup per authentication kind, while Enregistrer writes
 * only the typed layout.
 */
namespace MyKernel.BI.BI.Classe
{
	using System;
	using System.Collections.Generic;
	using MyCore.FW.Classe;
	using MyException.FW.Classe;
	using MyException.FW.Interface;
	using GalroVik.FW;
	using GalroVik.FW.Authentification;
	using GalroVik.FW.Cryptage;
	using GalroVik.FW.Helper;
	using GalroVik.FW.Interface;
	using MyKernel.BI.Attribut;
	using MyKernel.BI.Authentification;
	using MyKernel.BI.BI.Helper;
	using MyKernel.BI.BI.Interface;
	using MyPersistance.FW.Persistance.Classe;
	using MyPersistance.FW.Persistance.Interface;
	using MyTranslation.FW;
	
	/// <summary>
	///   SMTP server.
	/// </summary>
	[ClasseAutomatized(Cle = "SMTPServer", HasPostCharger = true, HasPostEnregistrer = true)]
	public sealed class ServeurSMTP: IServeurSMTP, IEnregistrable, ICopyable
	{
		#region Champs

		/// <summary>
		/// Backing store for EmailExpediteur. It survives replacement of
		/// AuthentificationParametres, and SetTypeAuthentificationParametres passes it to each new
		/// credential-bearing object.
		/// </summary>
		private string senderEmail;

		#endregion

		#region Constructeurs

		internal ServeurSMTP()
		{
			// ResetDefaults installs an AucuneAuthentificationParametres first, so the three
			// assignments below go to that object. The SMTPS protocol, port 587 and placeholder
			// server set here are not reapplied when Charger later calls ResetDefaults.
			ResetDefaults();

			AuthentificationParametres.Protocole = EnumProtocole.SMTPS;
			AuthentificationParametres.Port      = 587;
			AuthentificationParametres.Serveur   = Traduction.rs_CleServeurNonRenseigner;
		}
		
		#endregion

		#region Propriétés

		/// <inheritdoc />
		[ProprieteAutomatized(ValeurParDefaut = "$new AucuneAuthentificationParametres()$"
							, IsPersistant     = false)]
		public IAuthentificationParametres AuthentificationParametres { get; private set; }

		/// <inheritdoc />
		[ProprieteAutomatized(Cle              = "SenderName" 
							, ValeurParDefaut  = "")]
		public string NomExpediteur { get; set; }
		
		/// <inheritdoc />
		[ProprieteAutomatized(Cle              = "User"
		                    , CleGray          = "Utilisateur"
		                    , ValeurParDefaut  = "")]
		public string EmailExpediteur
		{
			get => senderEmail;
			set
			{
				// The field is written whatever the current type. The switch forwards the address
				// only to the two SMTP credential types, so with AucuneAuthentificationParametres
				// it is kept only here.
				senderEmail = value;
				switch (AuthentificationParametres)
				{
					case AuthentificationLoginMotDePasseParametresSMTP authentificationLoginMotDePasseParametresSMTP:
						authentificationLoginMotDePasseParametresSMTP.EmailExpediteur = value;
						break;
					
					case AuthentificationClientCredentialParametresSMTP authentificationClientCredentialParametresSMTP:
						authentificationClientCredentialParametresSMTP.EmailExpediteur = value;
						break;
				}
			}
		}
		#endregion

		#region Méthodes

		/// <inheritdoc />
		public bool IsRenseigned()
		{
			// Unset means a null or empty server, or one equal to the placeholder ignoring case; a
			// freshly constructed instance therefore returns false until Serveur is changed.
			return !string.IsNullOrEmpty(AuthentificationParametres.Serveur) && !AuthentificationParametres.Serveur.Equals(Traduction.rs_CleServeurNonRenseigner, StringComparison.InvariantCultureIgnoreCase);
		}

		/// <inheritdoc />
		public void SetTypeAuthentificationParametres(EnumTypeAuthentification typeAuthentification)
		{
			// Each case builds a new object from the current one and replaces the property, so
			// callers must reread AuthentificationParametres after this call. An unlisted value
			// throws ArgumentOutOfRangeException and leaves the current object in place.
			switch (typeAuthentification)
			{
				case EnumTypeAuthentification.Aucun:
					AuthentificationParametres = new AucuneAuthentificationParametres(AuthentificationParametres);
					break;
					
				case EnumTypeAuthentification.LoginMdp:
					AuthentificationParametres = new AuthentificationLoginMotDePasseParametresSMTP(AuthentificationParametres, EmailExpediteur);
					break;
				
				case EnumTypeAuthentification.ClientCredentials:
					AuthentificationParametres = new AuthentificationClientCredentialParametresSMTP(AuthentificationParametres, EmailExpediteur);
					break;
				
				default:
					throw new ArgumentOutOfRangeException(nameof(typeAuthentification), typeAuthentification, null);
			}
		}
		
		/// <inheritdoc />
		public static IEnumerable<EnumTypeAuthentification> GetTypeAuthentifications()
		{
			// Fixed order: none, then login/password, then client credentials.
			yield return EnumTypeAuthentification.Aucun;
			yield return EnumTypeAuthentification.LoginMdp;
			yield return EnumTypeAuthentification.ClientCredentials;
		}

		/// <summary>
		/// Méthode de chargement des paramètres pour le service SMTP de l'email.
		/// </summary>
		/// <param name="groupe">Groupe contenant la sauvegarde des paramètres de service SMTP pour l'envoie d'e-mail.</param>
		private void LoadLegacyProperties(in GroupePersistantDico groupe)
		{
			var loginExpediteur    = groupe.GetProprieteAndRemove(TraductionData.rs_CleLoginEmail,    string.Empty);
			var mpExpediteur       = groupe.GetProprieteAndRemove(TraductionData.rs_CleMotDePasse,    string.Empty);
			var nomServeurExterieur = groupe.GetProprieteAndRemove(TraductionData.rs_CleServeurExterne, string.Empty);
			
			if (!string.IsNullOrEmpty(loginExpediteur)) //Donnée d'avant.
			{
				// Only a non-empty legacy login produces credentials; without one the
				// authentication object stays as ResetDefaults left it.
				SetTypeAuthentificationParametres(EnumTypeAuthentification.LoginMdp);
				if (AuthentificationParametres is AuthentificationLoginMotDePasseParametresSMTP authentificationLoginMotDePasseParametresSMTP)
				{
					authentificationLoginMotDePasseParametresSMTP.Login = loginExpediteur;
					if (!string.IsNullOrEmpty(mpExpediteur))
					{
						// The legacy password is decrypted with EmailExpediteur as key and
						// re-encrypted with the login as key. EmailExpediteur must therefore
						// already be loaded, as Charger ensures.
						var decrypte = MyDES.DeCrypter(mpExpediteur, EmailExpediteur);
						authentificationLoginMotDePasseParametresSMTP.MotDePasseCrypted = MyDES.Crypter(decrypte, loginExpediteur);
					}
				}
			}

			// Legacy data start as plain SMTP and become SMTPS only when the stored SSL flag is
			// true.
			AuthentificationParametres.Protocole = EnumProtocole.SMTP;
#pragma warning disable CS0618 // Type ou membre est obsolète
			if (groupe.GetProprieteAndRemove(TraductionData.rs_CleActiverSSL, false))
			{
				AuthentificationParametres.Protocole = EnumProtocole.SMTPS;
			}

			// Cle is "ServeurSMTP", so the legacy server name is read under the class's own key.
			// An empty value keeps the current server.
			var server = groupe.GetProprieteAndRemove(Cle, string.Empty);
			if (!string.IsNullOrEmpty(server))
			{
				AuthentificationParametres.Serveur = server;
			}
			
			// An explicit port wins; otherwise the port follows the protocol. For example, SSL
			// true with no port key gives SMTPS on 587, and no SSL flag gives SMTP on 25.
			if (groupe.Contains(TraductionData.rs_ClePortExterne))
			{
				var numero = groupe.GetProprieteAndRemove(TraductionData.rs_ClePortExterne, 25);
				AuthentificationParametres.Port = numero;
			}
			else
			{
				AuthentificationParametres.Port = AuthentificationParametres.Protocole == EnumProtocole.SMTPS ? 587 : 25;
			}
#pragma warning restore CS0618 // Type ou membre est obsolète
		}

		/// <summary>
		/// Charge le groupe d'authentification typé s'il est présent.
		/// </summary>
		/// <param name="groupe">Groupe typé contenant la sauvegarde du groupe des paramètres du service SMTP. </param>
		/// <param name="cle">Clé persistance de l'authentification</param>
		private void LoadAuthentificationGroup(in GroupePersistantDico groupe, string                             cle
		                               , EnumTypeAuthentification typeAuthentification
		                               , EnumEnregistrerArgs                             args
		                               , bool                                          isChargerDepuisGray)
		{
			// A missing or empty subgroup leaves the current object unchanged. Otherwise the type
			// is switched first, so the subgroup loads into an object of the matching kind.
			var groupeAuthentificationPersistance = groupe.GetGroupeDicoAndRemove(cle);
			if (groupeAuthentificationPersistance is not null && groupeAuthentificationPersistance.Count != 0)
			{
				SetTypeAuthentificationParametres(typeAuthentification);
				AuthentificationParametres.Charger(groupeAuthentificationPersistance, args, isChargerDepuisGray);
			}
		}

		/// <summary>
		/// Méthode de chargement des paramètres pour le service SMTP de l'email dans un groupe typée.
		/// </summary>
		/// <param name="groupe">Groupe typé contenant la sauvegarde des paramètres de service SMTP pour l'envoie d'e-mail.</param>
		/// <param name="args">Argument du chargement.</param>
		/// <param name="isChargerDepuisGray"><b>True</b> si le chargement est effectué depuis Gray, sinon <b>false</b>.</param>
		/// <returns>Retourne la liste des erreurs de chargement.</returns>
		private RetourAvecListErreur LoadAuthentifications(in GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
		{
			// Any one of these four flat keys marks the legacy layout, which is migrated instead
			// of reading typed subgroups.
			if (groupe.Contains(Cle) || groupe.Contains(TraductionData.rs_CleMotDePasse) || groupe.Contains(TraductionData.rs_CleLoginEmail) || groupe.Contains(TraductionData.rs_CleServeurExterne))
			{
				LoadLegacyProperties(groupe);
				return new RetourAvecListErreur();
			}
			
			// Subgroup keys are class names. Each subgroup found replaces the previous object, so
			// the last one wins: client credentials over login/password over none.
			LoadAuthentificationGroup(groupe, nameof(AucuneAuthentificationParametres)       , EnumTypeAuthentification.Aucun          , args, isChargerDepuisGray);
			LoadAuthentificationGroup(groupe, nameof(AuthentificationLoginMotDePasseParametresSMTP), EnumTypeAuthentification.LoginMdp, args, isChargerDepuisGray);
			LoadAuthentificationGroup(groupe, nameof(AuthentificationClientCredentialParametresSMTP), EnumTypeAuthentification.ClientCredentials, args, isChargerDepuisGray);
			
			return new RetourAvecListErreur();
		}

		private void SaveAuthentifications(in GroupePersistantDico groupe, EnumEnregistrerArgs args)
		{
			// The object is saved under its own Cle, so a round trip works only while that key
			// equals the class name LoadAuthentifications looks for.
			groupe.AjouterIEnregistrable(args, AuthentificationParametres, false, AuthentificationParametres.Cle);
		}

		/// <inheritdoc cref="IEnregistrable.CreerInstance"/>
		public ICopyable CreerInstance()
		{
			return new ServeurSMTP();
		}

		/// <inheritdoc />
		public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
		{
			// Resetting first means keys absent from the group yield empty names and no
			// authentication rather than earlier values.
			ResetDefaults();
			var retour = new RetourAvecListErreur();
			NomExpediteur    = groupe.GetProprieteAndRemove(TraductionData.rs_CleNomExpediteur, (string)null,                   string.Empty);
			// The address is loaded before LoadAuthentifications because legacy password migration
			// uses it as the decryption key, and the setter forwards it to the credential objects.
			EmailExpediteur  = groupe.GetProprieteAndRemove(TraductionData.rs_CleAdresseExpediteur, TraductionData.rs_CleUser, string.Empty);
			var resultat = LoadAuthentifications(groupe, args, isChargerDepuisGray);
			
			// Errors are copied into the returned list only when the result reports failure.
			if(!resultat.IsOperationReussie)
				retour.AddRange(resultat);
			
			return retour;
		}

		/// <inheritdoc />
		public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
		{
			// Only the typed layout is written, so a saved group reloads through
			// LoadAuthentificationGroup rather than the legacy path.
			groupe.AjouterValeur(NomExpediteur  , TraductionData.rs_CleNomExpediteur    , string.Empty);
			groupe.AjouterValeur(EmailExpediteur, TraductionData.rs_CleAdresseExpediteur, string.Empty);
			SaveAuthentifications(groupe, args);
		}
		
		/// <inheritdoc />
		public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
		{
			if (!(elementACopier is ServeurSMTP serveur))
				throw new InterneException(@"Impossible de copier : " + elementACopier.GetType() + " vers : " + GetType());
			
			// The source's authentication object is cloned with copyArgs rather than shared. It is
			// assigned before EmailExpediteur so the setter forwards the copied address into the
			// clone.
			AuthentificationParametres = (IAuthentificationParametres)((ICopyable)serveur.AuthentificationParametres).Cloner(copyArgs);
			NomExpediteur     = serveur.NomExpediteur;
			EmailExpediteur   = serveur.EmailExpediteur;
		}
		
		private void ResetDefaults()
		{
			// The authentication object is replaced before EmailExpediteur is assigned, so the
			// setter acts on the new object.
			AuthentificationParametres = new AucuneAuthentificationParametres();
			NomExpediteur              = string.Empty;
			EmailExpediteur            = string.Empty;
		}
		
		/// <inheritdoc />
		public string Cle => nameof(ServeurSMTP);
		#endregion
	}
}
