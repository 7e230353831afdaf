/*
 * Holds a named content part with a content ID and a content type. Only the ID can be changed
 * after construction, and Clone returns a shallow member copy.
 */
using DataAccess;

namespace DataAccess
{
	internal class ContentPart : BaseCommand
	{

		protected internal string name;
		protected internal string contentId;
		protected internal string contentType;
		/// <summary>
		/// Sets every field to an empty string.
		/// </summary>
		public ContentPart() : this("", "", "")
		{
		}

		public ContentPart(string n, string cid, string t)
		{
			name = n;
			contentId = cid;
			contentType = t;
		}

		public string GetName()
		{
			return name;
		}

		public string GetContentId()
		{
			return contentId;
		}

		public string GetContentType()
		{
			return contentType;
		}

		public void SetContentId(string v)
		{
			contentId = v;
		}

		//****************Cloneable Implementation*******************

		public override object Clone()
		{
			return MemberwiseClone();
		}
	}

}
