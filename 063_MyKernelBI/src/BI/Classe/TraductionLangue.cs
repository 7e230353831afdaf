using MyCore.FW.Classe;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.Interface;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Helper;
using GalroVik.FW.Helper;

namespace MyKernel.BI.BI.Classe
{
	/// <summary>
	/// Classe presisté mais pas comme les autre classe dans le <see cref="GroupePersistantDico"/>
	/// </summary>
	[ClasseAutomatized(Cle = "TranslationLanguage", HasPostEnregistrer = true, HasPostCharger = true, HasPostCopy = true)]
	public sealed class TraductionLangue : IIdentifiable, ICopyable, IEnregistrable
	{
		#region [ Constructeurs ]
		/// <summary>
		/// Methode pour s'assurer que rien n'est null.
		/// </summary>
		internal TraductionLangue()
		{
			// Initialiser clears only the identifier and language; the dictionary is created just
			// after it.
			this.Initialiser();

			// Ordinal comparison makes keys case-sensitive and independent of culture, so "Title"
			// and "title" are two separate entries.
			this.Traduction = new Dictionary<string, string>(System.StringComparer.Ordinal);
		}

		/// <summary>
		/// Constructeur qui init juste la langue et le nom de la langue..
		/// </summary>
		/// <param name="identifiant"></param>
		/// <param name="nomLangue"></param>
		public TraductionLangue(string identifiant, string nomLangue) : this()
		{
			this.Identifiant = identifiant;
			this.Langue = nomLangue;
		}
		#endregion

		#region [ Propriétées ]

		/// <summary>
		/// Identifiant de la langue pour faire le lien.
		/// </summary>
		[ProprieteAutomatized(Cle = "ID")]
		public string Identifiant { get; private set; }

		/// <summary>
		/// Langue  de la traduction
		/// </summary>
		[ProprieteAutomatized(Cle = "Language")]
		public string Langue { get; private set; }

		private Dictionary<string, string> Traduction { get; set; }
		#endregion

		#region [ Méthodes ]
		#region Hors Persistance

		/// <summary>
		/// Récupérer une copie des traductions
		/// </summary>
		/// <returns></returns>
		public Dictionary<string, string> GetTraductions()
		{
			// A copy is returned so callers cannot change the internal table.
			return new Dictionary<string, string>(this.Traduction);
		}

		/// <summary>
		/// Récupérer une traduction
		/// </summary>
		/// <param name="item"></param>
		/// <param name="valeurParDefaut">Valeur par defaut à envoyer</param>
		/// <returns></returns>
		public string GetTraduction(string item, string valeurParDefaut)
		{
			// An entry with an empty text counts as missing, so the default is returned, just as
			// it would be for an unknown key.
			if (this.Traduction.TryGetValue(item, out string? traduction) && string.IsNullOrEmpty(traduction) != true)
			{
				return traduction;
			}
			return valeurParDefaut;
		}

		/// <summary>
		/// Ajouter ou mettre a jour une traduction existante.
		/// </summary>
		/// <param name="item"></param>
		/// <param name="traduction"></param>
		public void SetTraduction(string item, string traduction)
		{
			// The indexer alone would insert or update; the explicit check only avoids the
			// exception Add throws on a duplicate key.
			if (this.Traduction.ContainsKey(item))
			{
				this.Traduction[item] = traduction;
				return;
			}
			this.Traduction.Add(item, traduction);
		}

		/// <summary>
		/// Mettre a jour toute la collection.
		/// </summary>
		/// <param name="traduction"></param>
		internal void ReplaceTranslations(Dictionary<string, string> traduction)
		{
			// Clearing first makes this a full replacement, so keys that are absent from the
			// source are removed.
			this.Traduction.Clear();
			this.Traduction.AddRange(traduction);
		}

		#endregion
		#region Persisatnce méthodes

		private void SetTraduction(GroupePersistantDico groupe)
		{
			// The capacity passed is the full count, but empty translations are skipped below, so
			// fewer items may be written.
			GroupePersistantList listTraduction = groupe.AjouterGroupeList("TradKeyValue", this.Traduction.Count);
			foreach (KeyValuePair<string, string> item in this.Traduction.Where(x => string.IsNullOrEmpty(x.Value) != true))
			{
				GroupePersistantDico trad = listTraduction.AjouterGroupe("TradItem");
				// The diese markers are added on save and removed on load by OterDiese; the two
				// sides must stay paired.
				trad.AjouterValeur(item.Key.AjouterDiese(), "TradKeyID192CAF70FEE4DB59E2451E91F606F5F");
				trad.AjouterValeur(item.Value.AjouterDiese(), "TradVAlueID192CAF70FEE4DB59E2451E91F606F5F");
			}
		}

		private RetourAvecListErreur GetTraduction(GroupePersistantDico groupe)
		{
			this.Traduction.Clear();
			// The list is looked up under PersistenceKey and "TradKeyValue" and removed from the
			// group once read.
			GroupePersistantList? listTraduction = groupe.GetGroupeListAndRemove(this.PersistenceKey, "TradKeyValue");
			RetourAvecListErreur ret = new RetourAvecListErreur();
			if (listTraduction == null)
			{
				// When no saved list exists, the object loads with an empty table and no error.
				return ret;
			}

			foreach (GroupePersistantDico groupeTrad in listTraduction)
			{
				string key = groupeTrad.GetProprieteAndRemove<string>("TradKeyID192CAF70FEE4DB59E2451E91F606F5F")!.OterDiese();
				// A missing value loads as an empty string, which GetTraduction then treats as no
				// translation.
				string value = groupeTrad.GetProprieteAndRemove<string>("TradVAlueID192CAF70FEE4DB59E2451E91F606F5F", string.Empty, null)!.OterDiese();
				// SetTraduction is used so that a duplicate key in the saved data overwrites the
				// earlier entry instead of throwing.
				this.SetTraduction(key, value);
			}
			return ret;
		}
		#endregion
		#endregion

		#region [ interface ICopyable ]
		private void Copy(TraductionLangue TraductionLangue)
		{
			// The translations are copied entry by entry into this object's own dictionary, not
			// shared with the source.
			this.ReplaceTranslations(TraductionLangue.Traduction);
		}

		/// <inheritdoc />
		public ICopyable CreerInstance()
		{
			return new TraductionLangue();
		}

		#endregion

		#region [ interface ISerialiseMyGray ]

		/// <summary>
		/// clé de la structure
		/// </summary>
		public string PersistenceKey => "TranslationList";


		/// <inheritdoc />
		public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
		{
			// Resetting first keeps no identifier or language from an earlier load if the keys are
			// missing.
			this.Initialiser();
			var ret = new RetourAvecListErreur();

			this.Identifiant = groupe.GetProprieteAndRemove<string>("ID");
			this.Langue = groupe.GetProprieteAndRemove<string>("Language");

			RetourAvecListErreur g = this.GetTraduction(groupe);
			if (g.IsOperationReussie != true)
			{
				ret.AddRange(g);
			}
			return ret;
		}

		/// <inheritdoc />
		public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
		{
			groupe.AjouterValeur(this.Identifiant, "ID");
			groupe.AjouterValeur(this.Langue, "Language");

			this.SetTraduction(groupe);
		}

		/// <inheritdoc />
		public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
		{
			if (!(elementACopier is TraductionLangue autre))
			{
				throw new InterneException("Tentative de copier un objet " + elementACopier.GetType() + " dans un objet " + this.GetType());
			}
			this.Identifiant = autre.Identifiant;
			this.Langue = autre.Langue;
			this.Copy(autre);
		}
		#endregion

		#region [ Implémentation virtuelle ]
		private void Initialiser()
		{
			this.Identifiant = null;
			this.Langue = null;
		}
		#endregion
	}
}
