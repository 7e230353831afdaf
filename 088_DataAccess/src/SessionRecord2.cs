/*
 * Stores nine values for one record (host, user, domain, id, type, path, size, creation text,
 * comment) with no accessors; Clone gives a shallow copy.
 */
namespace DataAccess
{
	internal sealed class SessionRecord2 : BaseCommand
	{
		private string host;

		private string user;

		private string domain;

		private string id;

		private string type;

		private string path;

		private long size;

		private string created;

		private string comment;

		public SessionRecord2(string id, long size, string user, string domain, string host, string path, string type, string created, string comment)
		{
			this.host = host;
			this.user = user;
			this.domain = domain;
			this.id = id;
			this.type = type;
			this.path = path;
			this.size = size;
			this.created = created;
			this.comment = comment;
		}

		/// <summary>
		/// Sets every string to "" and size to 0 rather than leaving nulls.
		/// </summary>
		public SessionRecord2()
		{
			host = "";
			user = "";
			domain = "";
			id = "";
			type = "";
			path = "";
			size = 0L;
			created = "";
			comment = "";
		}

		public override object Clone()
		{
			return MemberwiseClone();
		}
	}
}
