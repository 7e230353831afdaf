using MyKernel.BI.Moteur.Classe;
using System.Collections.Generic;
using System.Linq;
using GalroVik.FW.BinarySerialisable;
using MyPersistance.FW.Persistance.Classe;
using System.Runtime.Serialization;

namespace MyBuilder.Engine.Service
{
	using RTT = List<TableauTableurAvecRupture>;

	/// <summary>
	/// Retour du calcul des tableaux suivi des ruptures pour le tableur.
	/// </summary>
	[DataContract(Name = "SpreadsheetTableReturn", Namespace = "TelbeZa.DataContract")]
	public sealed class RetourTableauTableur
	{
		/// <summary>
		/// Not a DataMember; it crosses the wire only as strings through SerialisationTableaux.
		/// </summary>
		private RTT tableauxSuiviAvecRuptures;
		private List<GroupePersistantBinaire> alertes;
		private List<GroupePersistantBinaire> formats;
		private List<GroupePersistantBinaire> formatsSecondaires;

		/// <summary>
		/// Constructeur.
		/// </summary>
		public RetourTableauTableur() : this(new RTT())
		{
		}

		/// <summary>
		/// Constructeur.
		/// </summary>
		/// <param name="tableaux">Liste des tableaux avec les ruptures associes.</param>
		public RetourTableauTableur(RTT tableaux)
		{
			// Every list is initialised here, so the getters never return null on a constructed
			// instance, although the setters accept null.
			this.SetTableaux(tableaux);
			this.Formats = new List<GroupePersistantBinaire>();
			this.FormatsSecondaires = new List<GroupePersistantBinaire>();
			this.Alertes = new List<GroupePersistantBinaire>();
		}

		/// <summary>
		/// Retourne les tableaux suivis des ruptures.
		/// </summary>
		/// <returns>Liste des tableaux avec les ruptures associes.</returns>
		internal RTT GetTableaux()
		{
			// The live list is returned, not a copy, so callers' changes affect what gets
			// serialised.
			return this.tableauxSuiviAvecRuptures;
		}

		private void SetTableaux(RTT tableaux)
		{
			this.tableauxSuiviAvecRuptures = tableaux;
		}

		#region Accesseurs

		/// <summary>
		/// Serialisation des tableaux.<br></br>
		/// Ceci est en attendant le correctif de WCF sur les collections : valeur par dfaut.
		/// </summary>
		[DataMember(Name = "SpreadsheetTables")]
		public List<string> SerialisationTableaux
		{
			get
			{
				// Each table is turned into a string on every read, so each access to the property
				// re-serialises all tables.
				return this.GetTableaux().Select(t => t.Serialiser()).ToList();
			}
			set
			{
				// The setter replaces the tables with a fresh list built from the strings; a null
				// value throws, and tables come back in the same order as the strings.
				this.SetTableaux(value.Select(t => t.Deserialiser((MyBinaryReader m) => new TableauTableurAvecRupture(m))).ToList());
			}
		}
		/// <summary>
		/// Liste des alertes actives.
		/// </summary>
		[DataMember(Name = "Alerts")]
		public List<GroupePersistantBinaire> Alertes
		{
			get { return this.alertes; }
			set { this.alertes = value; }
		}
		/// <summary>
		/// Liste des formats calculs.
		/// </summary>
		[DataMember(Name = "Formats")]
		public List<GroupePersistantBinaire> Formats
		{
			get { return this.formats; }
			set { this.formats = value; }
		}
		/// <summary>
		/// Liste des formats secondaires.
		/// </summary>
		[DataMember(Name = "SecondaryFormats")]
		public List<GroupePersistantBinaire> FormatsSecondaires
		{
			get { return this.formatsSecondaires; }
			set { this.formatsSecondaires = value; }
		}
		#endregion
	}
}
