namespace ServerCenter.DTO
{
	/// <summary>
	/// Server description returned to clients, including the identity server address they must
	/// authenticate against.
	/// </summary>
	[System.Runtime.Serialization.DataContract]
	public sealed class InformationsServeurCenterDTO
	{
		/// <summary>
		/// Crée une instance de la classe <see cref="InformationsServeurCenterDTO"/>
		/// </summary>
		public InformationsServeurCenterDTO()
		{
		}

		#region Properties

		/// <summary>
		/// Récupère ou définit la version du serveur
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name = "version")]
		public string Version { get; set; }

        /// <summary>
        /// Récupère ou définit la version longue du serveur
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "longVersion")]
        public string LongVersion { get; set; }

        /// <summary>
		/// Récupère ou définit la révision du serveur
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name = "revision")]
		public string Revision { get; set; }

		/// <summary>
		/// Récupère ou définit l'heure de compilation du projet
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name = "compilation")]
		public string Compilation { get; set; }

		/// <summary>
		/// Récupère ou définit l'éditeur du serveur
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name = "editor")]
		public string Editor { get; set; }

		/// <summary>
		/// Récupère ou définit le nom du produit serveur
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name = "productName")]
		public string ProductName { get; set; }

		/// <summary>
		/// Récupère ou définit l'adresse du serveur d'identité
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name = "urlAuthentication")]
		public string AdresseAuthentification { get; set; }

        #endregion Properties
    }
}
