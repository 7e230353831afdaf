/*
 * Exposes the licence state of an extension item bound to an InfoExtension. It reports whether the
 * item is under a commercial licence, locked for import, expired or inactive, and builds
 * translated messages from the extension name, a caller-supplied name delegate and the contact
 * details. The expired and inactive flags are set from outside. Each of their setters raises
 * change notifications for the properties derived from them, so bound views refresh. The
 * constructor registers a RegleLocatifBientotExpire rule built on this instance as a warning.
 * UpdateInsideProperties pushes inside-editor values into the bound object and announces the three
 * matching properties.
 */
using System;
using GalroVik.RUI.Vue;
using System.Linq.Expressions;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyIdentity.BI.MyEnum;
using MyIdentityProvider.Service.Abstraction.Service;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Persistance.Classe;
using MyKernel.RUI.Vue;
using MyKernel.RUI.Vue.Import;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.Regle;
using GalroVik.RUI.VueModele;
using GalroVik.FW.Classe;
using MyIdentity.BI.Interface;
using MyTranslation.FW;
using GalroVik.RUI.VueModele.Interface;

namespace MyKernel.RUI.VueModele
{
	public class ItemExtensionVM : VueModeleBase<InfoExtension>, IInfoExtension, IItemLicenceLocative
	{
		protected readonly Func<string> _GetNom;

		private EnumErreurLicenceLocatives _etatLicence;

		private string _erreurLicence;

		private RegleLocatifBientotExpire _regleModeleBientotExpire;

		private bool _isLicenceLocativeExpired;

		private bool _isLicenceInactive;

		public InfoExtension InfoExtension => base.ObjetBinded;

		/// <summary>
		/// True for a commercial licence, or for an item locked directly or through Heritage;
		/// IsImportVerrouilled below keeps only the locked case without a commercial licence.
		/// </summary>
		public bool IsExtension => base.ObjetBinded.IsLicenceCommerciale || base.ObjetBinded.IsVerrouilled || base.ObjetBinded.Heritage.IsItemVerrouilled;

		public EnumErreurLicenceLocatives EtatLicence
		{
			get
			{
				return _etatLicence;
			}
			set
			{
				_etatLicence = value;
			}
		}

		public string ErreurLicence
		{
			get
			{
				return _erreurLicence;
			}
			set
			{
				_erreurLicence = value;
			}
		}

		public RegleLocatifBientotExpire RegleModeleBientotExpire
		{
			get
			{
				return _regleModeleBientotExpire;
			}
			set
			{
				_regleModeleBientotExpire = value;
			}
		}

		public bool IsInside => base.ObjetBinded.IsInside;

		public bool IsLicenceCommercialeValide => IsLicenceCommerciale && !IsLicenceCommercialeInvalide;

		/// <summary>
		/// Both conditions are needed: a commercial item with IsLicenceLocativeExpired set gives
		/// invalid true and valid false, while a non-commercial item is never invalid whatever the
		/// flags are. This property is virtual, so derived classes may redefine the rule that
		/// IsLicenceCommercialeValide negates.
		/// </summary>
		public virtual bool IsLicenceCommercialeInvalide => IsLicenceCommerciale && (_isLicenceLocativeExpired || _isLicenceInactive);

		public bool IsImportVerrouilled => !base.ObjetBinded.IsLicenceCommerciale && (base.ObjetBinded.IsVerrouilled || base.ObjetBinded.Heritage.IsItemVerrouilled);

		public bool IsLicenceCommerciale => base.ObjetBinded.IsLicenceCommerciale;

		public string NomExtension => base.ObjetBinded.NomExtension;

		public string CoordonneesContact => base.ObjetBinded.CoordonneesContactExtension;

		public bool IsLicenceLocativeExpired
		{
			get
			{
				return _isLicenceLocativeExpired;
			}
			set
			{
				_isLicenceLocativeExpired = value;
				// The derived validity flags and messages read this field, so they are
				// re-announced after each assignment.
				UpdateAllProperty();
			}
		}

		public string CleEditeurInside => base.ObjetBinded.CleEditeurInside;

		public string NomEditeurInside => base.ObjetBinded.NomEditeurInside;

		public bool IsLicenceInactive
		{
			get
			{
				return _isLicenceInactive;
			}
			set
			{
				_isLicenceInactive = value;
				UpdateAllProperty();
				// Unlike the expired setter, this one also announces its own property name after
				// the derived ones.
				OnPropertyChanged(ReflexionHelper<ItemExtensionVM>.GetNomMembreAvecAjout<bool>((ItemExtensionVM item) => item.IsLicenceInactive));
			}
		}

		public virtual string MessageLicenceCommercialeInvalide
		{
			get
			{
				// Expired is tested first, so when both flags are set the expired message wins.
				// Neither flag set yields an empty string.
				if (IsLicenceLocativeExpired)
				{
					// Arguments are passed in order: extension name, the current result of
					// _GetNom, then the contact details.
					return string.Format(Traduction.rs_LicenceExtension0DateExpireePourElement1ContactResponsable, base.ObjetBinded.NomExtension, _GetNom(), base.ObjetBinded.CoordonneesContactExtension);
				}
				if (IsLicenceInactive)
				{
					return string.Format(Traduction.rs_LicenceExtension0NonActivePouElement1ContactResponsable, base.ObjetBinded.NomExtension, _GetNom(), base.ObjetBinded.CoordonneesContactExtension);
				}
				return string.Empty;
			}
		}

		public virtual string MessageLicenceCommercialeInvalideReduit
		{
			get
			{
				// Same precedence as the full message, but without the contact details.
				if (IsLicenceLocativeExpired)
				{
					return string.Format(Traduction.rs_LicenceExtension0DateExpirePourElement1, NomExtension, _GetNom());
				}
				if (IsLicenceInactive)
				{
					return string.Format(Traduction.rs_LicenceExtension0NonActivePourElement1, NomExtension, _GetNom());
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Built whatever the licence state is, and not re-announced by UpdateAllProperty.
		/// </summary>
		public string MessageLicenceCommercialeValide => string.Format(Traduction.rs_LicenceExtension0ActivePourElement1, NomExtension, _GetNom());

		public string MessageProjetSourceImport => string.Format(Traduction.rs_ElementIssuDuProjetSourceX, NomExtension);
	
		/// <summary>
		/// getNom is invoked on every message read, so the messages reflect the name at that moment
		/// rather than at construction.
		/// </summary>
		public ItemExtensionVM(InfoExtension infoExtension, Func<string> getNom)
			: base(infoExtension)
		{
			_GetNom = getNom;
			// The rule receives this instance and is added to Avertissements once per item.
			RegleModeleBientotExpire = new RegleLocatifBientotExpire(this);
			Avertissements.Add(RegleModeleBientotExpire);
		}

		internal void UpdateInsideProperties(bool isInside, string nomEditeurIns, string cleEditeurIns)
		{
			base.ObjetBinded.SetProprietesInside(isInside, nomEditeurIns, cleEditeurIns);
			OnPropertyChanged(ReflexionHelper<ItemExtensionVM>.GetNomMembreAvecAjout<bool>((ItemExtensionVM item) => item.IsInside));
			OnPropertyChanged(ReflexionHelper<ItemExtensionVM>.GetNomMembreAvecAjout<string>((ItemExtensionVM item) => item.CleEditeurInside));
			OnPropertyChanged(ReflexionHelper<ItemExtensionVM>.GetNomMembreAvecAjout<string>((ItemExtensionVM item) => item.NomEditeurInside));
		}

		/// <summary>
		/// Announces the five licence-dependent properties. IsLicenceCommerciale and
		/// MessageLicenceCommercialeValide are not included, since they do not depend on the two
		/// flags.
		/// </summary>
		protected void UpdateAllProperty()
		{
			OnPropertyChanged(ReflexionHelper<ItemExtensionVM>.GetNomMembreAvecAjout<bool>((ItemExtensionVM item) => item.IsLicenceCommercialeInvalide));
			OnPropertyChanged(ReflexionHelper<ItemExtensionVM>.GetNomMembreAvecAjout<bool>((ItemExtensionVM item) => item.IsLicenceCommercialeValide));
			OnPropertyChanged(ReflexionHelper<ItemExtensionVM>.GetNomMembreAvecAjout<bool>((ItemExtensionVM item) => item.IsImportVerrouilled));
			OnPropertyChanged(ReflexionHelper<ItemExtensionVM>.GetNomMembreAvecAjout<string>((ItemExtensionVM item) => item.MessageLicenceCommercialeInvalideReduit));
			OnPropertyChanged(ReflexionHelper<ItemExtensionVM>.GetNomMembreAvecAjout<string>((ItemExtensionVM item) => item.MessageLicenceCommercialeInvalide));
		}
    }
}
