/*
 * Base for data sources that carry a project name, an optional persistence file name and a file
 * manager. Derived classes decide whether a source is file- or project-based and how it is
 * validated. The configuration-based constructors build the file manager from one of three
 * configuration kinds. Loading and copying touch only the name and file name, so Gestionnaire
 * keeps whatever its constructor set.
 */
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;

namespace MyKernel.BI.BI.Classe
{
	[ClasseAutomatized(Cle = "Source")]
	public abstract partial class SourceBase: INom, IEnregistrable, ICopyable
	{
		public abstract bool                                  IsSourceFichier();
		public abstract bool                                  IsSourceProjet();
		public abstract RetourAvecErreur                      IsValide();
		public abstract ICopyable                             CreerInstance();
		
		protected SourceBase()
		{
			// Initialiser is virtual and runs here before derived constructor bodies, so an
			// override sees derived fields still at their default values.
			Initialiser();
		}

		/// <summary>
		/// Chains to the parameterless constructor, which already calls Initialiser, then resets
		/// again before setting Nom, so the given name survives the reset.
		/// </summary>
		private SourceBase(string nom) : this()
		{
			Initialiser();
			Nom = nom;
		}

		protected SourceBase(ConfigurationFichier configurationFichier, string nomProjet) : this(nomProjet)
		{
			// Each configuration-based constructor wraps its configuration in a
			// ManagerCheminFichier inside a new GestionnaireFichierSource. The parameterless
			// constructor leaves Gestionnaire null.
			Gestionnaire = new GestionnaireFichierSource(new ManagerCheminFichier(configurationFichier));
		}

		protected SourceBase(ConfigurationServeur configurationServeur, string nomProjet) : this(nomProjet)
		{
			Gestionnaire = new GestionnaireFichierSource(new ManagerCheminFichier(configurationServeur));
		}

		protected SourceBase(ConfigurationMySystemLocal configurationMySystemLocal, string nomProjet) : this(nomProjet)
		{
			Gestionnaire = new GestionnaireFichierSource(new ManagerCheminFichier(configurationMySystemLocal));
		}

		/// <inheritdoc />
		public GestionnaireFichierSource Gestionnaire { get; protected set; }
		
		/// <inheritdoc />
		[ProprieteAutomatized(Cle = "NameProject", ValeurParDefaut = "")]
		public string Nom { get; protected set; }

		[ProprieteAutomatized(Cle                 = "FileNamePersist"
								, ConditionEnregistrer = "true"
								, ValeurParDefaut      = null)]
		public string NomFichierPersistance { get; set; }

		/// <inheritdoc />
		public virtual RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
		{
			// Resetting first means absent keys yield an empty name and a null file name instead
			// of earlier values.
			Initialiser();
			var retour = new RetourAvecListErreur();
			Nom = groupe.GetProprieteAndRemove(TraductionData.rs_CleNomSource, (string)null, string.Empty);
			NomFichierPersistance = groupe.GetProprieteAndRemove(TraductionData.rs_CleCheminFichier, (string)null, (string)null);
			return retour;
		}

		/// <inheritdoc />
		public virtual void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
		{
			groupe.AjouterValeur(Nom                 , TraductionData.rs_CleNomSource      , string.Empty);
			// Null is the default here, matching Initialiser and Charger.
			groupe.AjouterValeur(NomFichierPersistance, TraductionData.rs_CleCheminFichier, (string)null);
		}

		/// <inheritdoc />
		public virtual void Copy(ICopyable elementACopier, CopyArgs copyArgs)
		{
			// Accepts any SourceBase subclass, not only the same concrete type. Only Nom and
			// NomFichierPersistance are copied.
			if (!(elementACopier is SourceBase sourceBase))
				throw new InterneException(@"Impossible de copier : " + elementACopier.GetType() + " vers : " + GetType());

			Nom                  = sourceBase.Nom;
			NomFichierPersistance = sourceBase.NomFichierPersistance;
		}

		#region IAide Members

		protected virtual void     Initialiser()
		{
			Nom = string.Empty;
			NomFichierPersistance = null;
		}

        public virtual string Cle => nameof(SourceBase);

        #endregion
    }
}
