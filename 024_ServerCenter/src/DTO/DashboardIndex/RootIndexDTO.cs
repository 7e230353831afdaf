namespace ServerCenter.DTO.DashboardIndex
{
	/// <summary>
	/// Top of the dashboard tree sent to the client, together with the revision it was built from.
	/// </summary>
	[System.Runtime.Serialization.DataContract]
	public sealed class RootIndexDTO
	{
		/// <summary>
		/// Constructeur
		/// </summary>
		/// <param name="revision">Revision contenue dans le fichier RootIndex.gray utilisé par l'application cliente pour savoir si elle a besoin de mettre à jour ses xml de RootIndex.gray</param>
		public RootIndexDTO(RevisionDTO revision)
		{
			// Only the string is copied, so later changes to the RevisionDTO instance do not reach
			// this index; a null revision argument throws here.
			Revision = revision.Revision;
			// Items starts empty so the tree can be filled with folders and distributions after
			// construction.
			Items = new System.Collections.Generic.List<ElementIndexDTOBase>();
		}

		#region Properties

		/// <summary>
		/// Get-only: the revision is fixed by the constructor and cannot be changed afterwards.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name = "revision")]
		public string Revision { get; }

		[System.Runtime.Serialization.DataMember(Name = "items")]
		public System.Collections.Generic.List<ElementIndexDTOBase> Items { get; set; }

		#endregion Properties
	}
}
