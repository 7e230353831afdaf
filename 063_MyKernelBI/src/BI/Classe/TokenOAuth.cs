/*
 * Holds an OAuth access token, its refresh token, its token type and an optional expiry date, and
 * moves them to and from a GroupePersistantDico. Charger and Enregistrer each run the base step
 * first. They handle the access token and token type only when args is
 * EnumEnregistrerArgs.ExecutionTCPIP, and the refresh token under every args. Copy, Clean and the
 * internal constructor all work on the same four backing values, and Clean puts them back to empty
 * strings and no date through Initialiser.
 */
#region Using Directives

using MyCore.FW.Classe;
using MyException.FW.Classe;
using GalroVik.FW.Interface;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System;

#endregion

namespace MyKernel.BI.BI.Classe
{
	/// <summary>
	/// Classe des token OAuth
	/// </summary>
	[ClasseAutomatized]
	public sealed class TokenOAuth : TokenBase, IEnregistrable, ICopyable
	{
		#region [ PUBLIC ]

		#region [ Init ]

		/// <inheritdoc />
		public TokenOAuth()
			: base()
		{
		}

		/// <inheritdoc />
		internal TokenOAuth(string token, string refreshToken, string tokenType, DateTime? dateExpired)
		{
			// The three strings go through their properties, while the expiry goes straight to its
			// field, which has no public setter.
			this.Token = token;
			this.RefreshToken = refreshToken;
			this.TokenType = tokenType;

			this.fDateExpired = dateExpired;
		}

		#endregion

		#region [ Propriétés ]

		#region [ Token ]

		/// <inheritdoc />
		private string fToken;
		/// <inheritdoc />
		[ProprieteAutomatized(Cle = "AccessToken",
			ValeurParDefaut = "",
			ConditionCharger = "args == EnumEnregistrerArgs.ExecutionTCPIP",
			ConditionEnregistrer = "args == EnumEnregistrerArgs.ExecutionTCPIP"
		)]
		public override string Token
		{
			get { return this.fToken; }
			set { this.fToken = value; }
		}


		#endregion

		#region [ RefreshToken ]

		private string fRefreshToken;
		/// <summary>
		/// Token de rafraichissement [utilisé pour obtenir un nouveau AccessToken]
		/// </summary>
		[ProprieteAutomatized(Cle = "RefreshToken",
			ValeurParDefaut = ""
		)]
		public string RefreshToken
		{
			get { return this.fRefreshToken; }
			set { this.fRefreshToken = value; }
		}


		#endregion

		#region [ TokenType ]

		private string fTokenType;

		/// <summary>
		/// Type de token [ex: Bearer]
		/// </summary>
		[ProprieteAutomatized(Cle = "TokenType",
			ValeurParDefaut = "",
			ConditionCharger = "args == EnumEnregistrerArgs.ExecutionTCPIP",
			ConditionEnregistrer = "args == EnumEnregistrerArgs.ExecutionTCPIP"
		)]
		public string TokenType
		{
			get { return this.fTokenType; }
			set { this.fTokenType = value; }
		}

		#endregion

		#region [ DateExpired ]

		/// <summary>
		/// The expiry has no property and is null when unknown. Only the internal constructor,
		/// SetExpiryDate, Charger, Copy and Initialiser set it.
		/// </summary>
		[ProprieteAutomatized(Cle = "DateExpired",
			ValeurParDefaut = null
		)]
		private DateTime? fDateExpired;


		internal void SetExpiryDate(DateTimeOffset dateExpired)
		{
			// DateTimeOffset.DateTime keeps the clock time and drops the offset, so 10:00 at
			// +02:00 is stored as 10:00.
			this.fDateExpired = dateExpired.DateTime;
		}

		#endregion

		#endregion

		#region [ Méthodes ]


		#region [ Status ]

		/// <inheritdoc />
		public override EnumTypeToken TypeToken
		{
			get { return EnumTypeToken.OAuth; }
		}

		#endregion

		#region [ IsVide ]

		/// <inheritdoc />
		public override bool IsVide()
		{
			// The token is empty only when both the refresh token and the access token are null or
			// empty; token type and expiry are not looked at.
			return string.IsNullOrEmpty(this.RefreshToken) && string.IsNullOrEmpty(this.Token);
		}

		#endregion

		#region [ Dispose ]

		/// <inheritdoc />
		public override void Clean()
		{
			this.Initialiser();
		}
		#endregion

		#region [ CreerInstance ]

		/// <inheritdoc />
		public override ICopyable CreerInstance()
		{
			return new TokenOAuth();
		}

		#endregion

		#region [ Charger ]

		/// <inheritdoc />
		public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
		{
			var ret = new RetourAvecListErreur();

			var b = base.Charger(groupe, args, isChargerDepuisGray);

			// A failed base load is returned as it is, before any of this class's keys are read.
			if (!b.IsOperationReussie)
			{
				return b;
			}

			// Outside ExecutionTCPIP the access_token key is neither read nor removed from the
			// group.
			if (args == EnumEnregistrerArgs.ExecutionTCPIP)
			{
				this.Token = groupe.GetProprieteAndRemove("access_token", null, string.Empty, null);
			}
			this.RefreshToken = groupe.GetProprieteAndRemove("refresh_token", null, string.Empty, null);

			if (args == EnumEnregistrerArgs.ExecutionTCPIP)
			{
				this.TokenType = groupe.GetProprieteAndRemove("token_type", null, string.Empty, null);
			}

			// The expiry is read under every args, like the refresh token.
			this.fDateExpired = groupe.GetProprieteDateTimeAndRemove("DateExpired", null, null);

			return ret;
		}

		#endregion

		#region [ Enregistrer ]

		/// <inheritdoc />
		public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
		{
			base.Enregistrer(groupe, args);

			if (args == EnumEnregistrerArgs.ExecutionTCPIP)
			{
				groupe.AjouterValeur(this.Token, "access_token", string.Empty);
			}
			groupe.AjouterValeur(this.RefreshToken, "refresh_token", string.Empty);
			if (args == EnumEnregistrerArgs.ExecutionTCPIP)
			{
				groupe.AjouterValeur(this.TokenType, "token_type", string.Empty);
			}

			// A missing expiry writes no DateExpired key at all rather than a null value.
			if (this.fDateExpired.HasValue)
			{
				groupe.AjouterValeur<DateTime>(this.fDateExpired.Value, "DateExpired");
			}
		}

		#endregion

		#region [ Copy ]

		/// <inheritdoc />
		public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
		{
			base.Copy(elementACopier, copyArgs);

			// The type check comes after base.Copy, so a source of the wrong type throws
			// InterneException only once base.Copy has already run.
			if (!(elementACopier is TokenOAuth autre))
			{
				throw new InterneException("Tentative de copier un objet " + elementACopier.GetType() + " dans un objet " + this.GetType());
			}

			this.Token = autre.Token;
			this.RefreshToken = autre.RefreshToken;
			this.TokenType = autre.TokenType;
			// All four values come from the source, so copying, unlike saving, does not depend on
			// ExecutionTCPIP.
			this.fDateExpired = autre.fDateExpired;
		}

		#endregion

		#region [ Initialiser ]

		/// <inheritdoc />
		protected override void Initialiser()
		{
			base.Initialiser();

			// The strings are reset to empty rather than null, so IsVide reports true right after
			// Clean.
			this.Token = string.Empty;
			this.RefreshToken = string.Empty;
			this.TokenType = string.Empty;
			this.fDateExpired = default(DateTime?);
		}

		#endregion

		#endregion
		#endregion
	}
}
