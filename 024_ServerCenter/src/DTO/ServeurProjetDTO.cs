namespace ServerCenter.DTO
{
	/// <summary>
	/// Connection settings of the server and its install state, as shown to the client.
	/// </summary>
	[System.Runtime.Serialization.DataContract]
	public sealed class ServeurProjetDTO
	{
		/// <summary>
		/// Constructeur
		/// </summary>
		public ServeurProjetDTO()
		{
		}

		#region Properties

		/// <summary>
		/// Récupère ou définit l'url du serveur
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name = "url")]
		public string URL { get; set; }

		/// <summary>
		/// Récupère ou définit le port du serveur
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name = "port")]
		public string Port { get; set; }

		/// <summary>
		/// Récupère ou définit la version du serveur
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name = "version")]
		public string Version { get; set; }

		/// <summary>
		/// Récupère ou définit le login de l'utilisateur
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name = "userLogin")]
		public string UserLogin { get; set; }

		/// <summary>
		/// Récupère ou définit si le serveur utilise SSL
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name = "isSSL")]
		public bool IsSSL { get; set; }

		/// <summary>
		/// Récupère ou définit le nom du compte
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name = "account")]
		public string Account { get; set; }

		/// <summary>
		/// Récupère ou définit si le serveur center a été configuré ou non
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name = "isServerConfigured")]
		public bool IsServeurConfigured { get; set; }

		/// <summary>
		/// Récupère ou définit si le serveur center a été installé via le setup
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name = "isInstalledFromSetup")]
		public bool IsInstalledFromSetup { get; set; }

		#endregion Properties
	}
}
