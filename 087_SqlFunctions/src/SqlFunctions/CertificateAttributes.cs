/*
 * Holds one set of certificate settings as private fields, each read and written through a plain
 * get/set pair with no validation, so a caller fills an instance field by field and reads it back
 * later. Every string starts as an empty string, the payload starts as ChannelBase.EmptyBytes, the
 * attribute list as a new PathSegmentList, the iteration count at zero and the enabled flag false.
 */
namespace SqlFunctions
{
	internal sealed class CertificateAttributes
	{
		private int iterations;
		private bool enabled;
		/// <summary>
		/// Starts as the shared ChannelBase.EmptyBytes value rather than null, so GetPayload
		/// returns a non-null array until SetPayload stores something else.
		/// </summary>
		private byte[] payload = ChannelBase.EmptyBytes;
		private string alias = "";
		private string subject = "";
		private string issuer = "";
		private string thumbprint = "";
		private string serialNumber = "";
		private string algorithm = "";
		private string location = "";
		private string container = "";
		private string label = "";
		private string description = "";
		private string extension = "";
		private string hint = "";
		private string provider = "";
		private string purpose = "";
		private string usage = "";
		/// <summary>
		/// Created per instance; SetAttributes replaces it without a null check, so a null passed
		/// there is what GetAttributes returns afterwards.
		/// </summary>
		private PathSegmentList attributes = new PathSegmentList();
		internal CertificateAttributes()
		{
		}
		public string GetPurpose()
		{
			return purpose;
		}
		/// <summary>
		/// Like every string setter here, a null value is stored as given and replaces the
		/// empty-string default.
		/// </summary>
		public void SetPurpose(string value)
		{
			purpose = value;
		}
		public string GetUsage()
		{
			return usage;
		}
		public void SetUsage(string value)
		{
			usage = value;
		}
		public byte[] GetPayload()
		{
			return payload;
		}
		/// <summary>
		/// Stores whatever ByteUtility.Copy returns for the given array rather than assigning the
		/// argument directly; GetPayload then returns that stored array itself.
		/// </summary>
		public void SetPayload(byte[] value)
		{
			payload = ByteUtility.Copy(value);
		}
		public string GetAlias()
		{
			return alias;
		}
		public void SetAlias(string value)
		{
			alias = value;
		}
		public string GetSubject()
		{
			return subject;
		}
		public void SetSubject(string value)
		{
			subject = value;
		}
		/// <summary>
		/// Returns the held list itself, so changes a caller makes to it are seen by this instance.
		/// </summary>
		public PathSegmentList GetAttributes()
		{
			return attributes;
		}
		public void SetAttributes(PathSegmentList value)
		{
			attributes = value;
		}
		public string GetIssuer()
		{
			return issuer;
		}
		public void SetIssuer(string value)
		{
			issuer = value;
		}
		public string GetThumbprint()
		{
			return thumbprint;
		}
		public void SetThumbprint(string value)
		{
			thumbprint = value;
		}
		public string GetSerialNumber()
		{
			return serialNumber;
		}
		public void SetSerialNumber(string value)
		{
			serialNumber = value;
		}
		public void SetIterations(int value)
		{
			iterations = value;
		}
		public string GetAlgorithm()
		{
			return algorithm;
		}
		public void SetAlgorithm(string value)
		{
			algorithm = value;
		}
		public string GetLocation()
		{
			return location;
		}
		public void SetLocation(string value)
		{
			location = value;
		}
		public string GetContainer()
		{
			return container;
		}
		public void SetContainer(string value)
		{
			container = value;
		}
		public string GetLabel()
		{
			return label;
		}
		public void SetLabel(string value)
		{
			label = value;
		}
		public string GetDescription()
		{
			return description;
		}
		public void SetDescription(string value)
		{
			description = value;
		}
		public string GetExtension()
		{
			return extension;
		}
		public void SetExtension(string value)
		{
			extension = value;
		}
		public string GetProvider()
		{
			return provider;
		}
		public void SetProvider(string value)
		{
			provider = value;
		}
		public void SetHint(string value)
		{
			hint = value;
		}
		public bool IsEnabled()
		{
			return enabled;
		}
		public void SetEnabled(bool value)
		{
			enabled = value;
		}
	}
}
