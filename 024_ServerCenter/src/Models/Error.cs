using System.Runtime.Serialization;

namespace ServerCenter.Models
{
	/// <summary>
	/// Error body sent to the client under the "error" key.
	/// </summary>
	[DataContract]
	public sealed class Error
	{
		/// <summary>
		/// Crée une instance de la classe <see cref="Error"/>
		/// </summary>
		public Error()
		{
		}

		#region Properties

		/// <summary>
		/// Récupère ou définit l'erreur
		/// </summary>
		[DataMember(Name = "error")]
		public string Erreur { get; set; }

		#endregion Properties
	}
}
