/*
 * Holds nine fields for one ticket, set only through the constructor. Only location, details and
 * signature can be read back, and Clone returns a shallow copy.
 */
namespace DataAccess
{
	internal sealed class SessionTicket : BaseCommand
	{
		private string user;

		private string service;

		private string domain;

		private string name;

		private long size;

		private string host;

		private string location;

		private string details;

		private string signature;

		public SessionTicket(string name, string host, string user, string domain, string service, long size, string location, string details, string signature)
		{
			this.name = name;
			this.host = host;
			this.user = user;
			this.domain = domain;
			this.service = service;
			this.size = size;
			this.location = location;
			this.details = details;
			this.signature = signature;
		}

		/// <summary>
		/// All strings start as "" and size as 0, so the getters do not return null for a default
		/// instance.
		/// </summary>
		public SessionTicket()
		{
			name = "";
			host = "";
			user = "";
			domain = "";
			service = "";
			size = 0L;
			location = "";
			details = "";
			signature = "";
		}

		public string GetLocation()
		{
			return location;
		}

		public string GetDetails()
		{
			return details;
		}

		public string GetSignature()
		{
			return signature;
		}

		public override object Clone()
		{
			return MemberwiseClone();
		}
	}
}
