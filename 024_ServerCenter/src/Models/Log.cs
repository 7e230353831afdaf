using System.Runtime.Serialization;

namespace ServerCenter.Models
{
	/// <summary>
	/// The DataMember attribute has no effect without a DataContract attribute on the class.
	/// </summary>
	public sealed class Log
	{
		/// <summary>
		/// Crée une instance de la classe <see cref="Log"/>
		/// </summary>
		public Log()
		{
		}

		#region Properties

		/// <summary>
		/// Name of the tab the log entry refers to.
		/// </summary>
		[DataMember(Name = "tabName")]
        public string TabName { get; set; }
        #endregion Properties
    }
}
