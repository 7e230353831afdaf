namespace ServerCenter.DTO
{
	/// <summary>
	/// Revision of the dashboard index, both sent over the API and saved through the persistence
	/// layer under the key "Revision".
	/// </summary>
	[System.Runtime.Serialization.DataContract]
	[MyKernel.BI.Attribut.ClasseAutomatizedAttribute(Cle = "Revision")]
	public sealed class RevisionDTO : MyKernel.BI.BI.Interface.ICopyable, MyPersistance.FW.Persistance.Interface.IEnregistrable
	{
		/// <summary>
		/// Constructeur
		/// </summary>
		public RevisionDTO()
		{
			// The parameterless constructor starts from an empty revision, so Revision is never
			// null after it.
			Initialiser();
		}

		/// <summary>
		/// Constructeur
		/// </summary>
		/// <param name="revision">Révision</param>
		public RevisionDTO(string revision)
		{
			// This constructor skips Initialiser, so Revision keeps whatever value is passed, null
			// included.
			Revision = revision;
		}

		#region Properties

		/// <summary>
		/// Récupère ou définit la révision du Dashboard
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name = "revision")]
		[MyKernel.BI.Attribut.ProprieteAutomatizedAttribute(Cle = "revision", ValeurParDefaut = "")]
		public string Revision { get; private set; }

		/// <summary>
		/// Permet de récupérer la clé d'une instance à automatiser.
		/// </summary>
		public string Cle => "Revision";

		#endregion Properties


		#region Public Methods

		/// <summary>
		/// Permet de créer une instance de l'implémentation de <see cref="MyKernel.BI.BI.Interface.ICopyable"/>
		/// </summary>
		public MyKernel.BI.BI.Interface.ICopyable CreerInstance()
		{
			// Returns a blank instance with an empty revision; the copy machinery fills it
			// afterwards through Copy.
			return new RevisionDTO();
		}

		/// <summary>
		/// Permet de charger l'objet avec un groupe persistant
		/// </summary>
		/// <param name="groupe">Groupe persistant depuis lequel charger les valeurs.</param>
		/// <param name="args">Arguments d'enregistrement</param>
		/// <param name="isChargerDepuisGray">True si le chargement se fait depuis un fichier Gray, False sinon</param>
		public MyException.FW.Classe.RetourAvecListErreur Charger(MyPersistance.FW.Persistance.Classe.GroupePersistantDico groupe, MyPersistance.FW.Persistance.Interface.EnumEnregistrerArgs args, bool isChargerDepuisGray)
		{
			// Resets first so that nothing from an earlier state remains when the group lacks the
			// value.
			Initialiser();

			// No checks are made here, so the returned list of errors is always empty.
			MyException.FW.Classe.RetourAvecListErreur retour = new MyException.FW.Classe.RetourAvecListErreur();

			// Reads and removes the "revision" entry, taking an empty string when it is absent;
			// removing it keeps the entry from being seen as unread.
			Revision = groupe.GetProprieteAndRemove("revision", null, string.Empty);

			return retour;
		}

		/// <summary>
		/// Permet d'enregistrer l'instance
		/// </summary>
		/// <param name="groupe">Groupe d'enregistrement</param>
		/// <param name="args">Arguments d'enregistrement</param>
		public void Enregistrer(MyPersistance.FW.Persistance.Classe.GroupePersistantDico groupe, MyPersistance.FW.Persistance.Interface.EnumEnregistrerArgs args)
		{
			// Saved under the same "revision" key and default that Charger reads, so a save
			// followed by a load gives back the same value.
			groupe.AjouterValeur(Revision, "revision", string.Empty);
		}

		/// <summary>
		/// Permet de copier un objet dans l'objet en cours
		/// </summary>
		/// <param name="elementACopier">Element à copier</param>
		/// <param name="copyArgs">Arguments de copie</param>
		public void Copy(MyKernel.BI.BI.Interface.ICopyable elementACopier, MyKernel.BI.BI.Interface.CopyArgs copyArgs)
		{
			// Copying is only allowed between two RevisionDTO instances; a null source throws a
			// NullReferenceException before the message is built.
			if (elementACopier is not RevisionDTO castedElementACopier)
			{
				string messageErreur = "L'élément " + elementACopier.GetType() + " n'est pas de type " + GetType();
				throw new MyCore.FW.Classe.InterneException(messageErreur);
			}

			Revision = castedElementACopier.Revision;
		}

		#endregion Public Methods

		#region Private Methods

		/// <summary>
		/// Permet d'initialiser les données de l'instance
		/// </summary>
		private void Initialiser()
		{
			// Empty string rather than null, matching the default used when loading and saving.
			Revision = string.Empty;
		}

		#endregion Private Methods
	}
}
