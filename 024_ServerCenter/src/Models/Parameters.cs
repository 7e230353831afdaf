using System.Runtime.Serialization;

namespace ServerCenter.Models
{
	/// <summary>
	/// Options that open a dashboard of a given project, possibly embedded.
	/// </summary>
	[DataContract]
	public sealed class Parameters
	{
		/// <summary>
		/// Crée une instance de la classe <see cref="Parameters"/>
		/// </summary>
		public Parameters()
		{
		}

		#region Properties

		/// <summary>
		/// Marks that the dashboard is shown embedded in another page.
		/// </summary>
		[DataMember(Name = "isEmbedded")]
		public bool IsEmbedded { get; set; }

		/// <summary>
		/// Project that holds the dashboard.
		/// </summary>
		[DataMember(Name = "projectName")]
		public string ProjectName { get; set; }

		/// <summary>
		/// Identifier of the dashboard to open.
		/// </summary>
		[DataMember(Name = "dashboardId")]
		public string DashboardId { get; set; }

		#endregion Properties
	}
}
