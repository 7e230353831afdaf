/*
 * Wraps a list of projects, serialized under "items".
 */
namespace ServerCenter.DTO
{
	[System.Runtime.Serialization.DataContract]
	public sealed class ProjectsDTO
	{
		/// <summary>
		/// Constructeur
		/// </summary>
		/// <param name="projetsName">Liste des projets</param>
		public ProjectsDTO(System.Collections.Generic.List<ProjectDTO> projetsName)
		{
			// Keeps the caller's list itself, not a copy; a null argument leaves Projets null.
			Projets = projetsName;
		}

		#region Properties

		[System.Runtime.Serialization.DataMember(Name = "items")]
		public System.Collections.Generic.List<ProjectDTO> Projets { get; }

		#endregion Properties
	}
}
