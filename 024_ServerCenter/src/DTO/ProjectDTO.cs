/*
 * Carries one project name, serialized as "name"; the parameterless constructor leaves it null.
 */
namespace ServerCenter.DTO
{
	[System.Runtime.Serialization.DataContract]
	public sealed class ProjectDTO
	{
		/// <summary>
		/// Constructeur
		/// </summary>
		public ProjectDTO()
		{
		}

		public ProjectDTO(string nom)
		{
			Nom = nom;
		}

		#region Properties

		[System.Runtime.Serialization.DataMember(Name = "name")]
		public string Nom { get; set; }

		#endregion Properties
	}
}
