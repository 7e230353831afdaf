/*
 * Holds the options for one DAV request: location, depth, lock owner, access and scope, timeout,
 * namespace bindings and requested property names. When the owner implements IDavListener, the
 * base component's callbacks are relayed to it. Response data on channel 1 is fed to a
 * MultiStatusParser, which calls back into AddResource, NotifyPropertyNames and the property list
 * helpers while it parses. Properties and resources live in lists whose null slots are filled on
 * first access. ResetState clears the per-request options but leaves the resource list and the
 * MaxResources limit as they are.
 */
using System;
using System.Text;
using System.Data.CData.Shared;
using System.Linq;
using System.Resources;

namespace DataAccess
{
	internal sealed class DavRequest : ComponentBase
	{
		public bool IsPropertyQuery;
		private int depth;
		private int operation;
		private MultiStatusParser parser;
		private bool pending;
		private IDavListener listener;
		private string location = "";
		private string source = "";
		private string requestPath = "";
		private string lockOwner = "";
		private string lockAccess = "write";
		private string lockScope = "";
		private string timeout = "";
		protected internal ObjectList3 namespaces = new ObjectList3();
		private ObjectList3 properties = new ObjectList3();
		private ObjectList3 resources = new ObjectList3();
		public StringList PropertyNames = new StringList();
		private int maxResources = - 1;
		protected internal string responseHref = "";
		private string optionValue = "";
		private string optionValue2 = "";
		/// <summary>
		/// The listener is set only when the owner implements IDavListener; without it callbacks
		/// are dropped and response data never reaches the parser. The reset through vr runs before
		/// the parser exists, and any EdiException it throws is ignored.
		/// </summary>
		public DavRequest(object owner, object context) : base (owner, context)
		{
			if (owner is IDavListener)
			{
				listener = (IDavListener) owner;
			}
			try
			{
				vr();
			}
			catch (EdiException)
			{
			}
			ON(0);
			parser = new MultiStatusParser(this, context);
		}
		
		public override void rH(bool disposing)
		{
			if (parser != null)
			{
				parser.Dispose();
			}
			base.rH(disposing);
		}
		
		public override void rv(string value)
		{
			location = StringUtil2.b(value);
		}
		
		public override string uc()
		{
			return location;
		}
		
		public void SetDepth(int value)
		{
			depth = value;
		}
		
		public override string cX()
		{
			return optionValue;
		}
		
		public override void eN(string value)
		{
			optionValue = StringUtil2.T(value);
		}
		
		public override string cN()
		{
			return optionValue2;
		}
		
		public override void ey(string value)
		{
			optionValue2 = StringUtil2.T(value);
		}
		
		public override string cr()
		{
			return responseHref;
		}
		
		public override void vN(string value)
		{
			lock (syncRoot)
			{
				responseHref = StringUtil2.T(value);
			}
		}
		
		public override void vd(DataStream stream)
		{
			base.vd(stream);
			if (stream != null)
			{
				responseHref = "";
			}
		}
		
		public override void vP(DataStream stream)
		{
			base.vP(stream);
			if (cjj != null)
			{
				responseHref = "";
			}
		}
		
		public void SetRequestPath(string value)
		{
			requestPath = (value != null)?value:"";
		}
		
		public void SetLockOwner(string value)
		{
			lockOwner = (value != null)?value:"";
		}
		
		public void SetLockAccess(string value)
		{
			lockAccess = (value != null)?value:"";
		}
		
		public void SetLockScope(string value)
		{
			this.lockScope = (value != null)?value:"";
		}
		
		public void SetTimeout(int seconds)
		{
			// 0 clears the timeout, -1 gives "Infinite", and any other count is written as
			// "Second-" plus the number, so 30 gives "Second-30".
			timeout = (seconds == 0)?"":(seconds == - 1)?"Infinite":"Second-" + seconds;
		}
		
		public ObjectList3 GetNamespaces()
		{
			return namespaces;
		}
		
		/// <summary>
		/// The DAV: binding with prefix "xmlns" is added only when no existing binding reports
		/// "DAV:" from x(), so repeated calls add it at most once.
		/// </summary>
		protected internal void EnsureDavNamespace()
		{
			for (int index = 0; index < namespaces.Count; index++)
			{
				NamespaceBinding binding = (NamespaceBinding) namespaces[index];
				if ("DAV:".Equals(binding.x()))
				{
					return ;
				}
			}
			namespaces.Add(new NamespaceBinding("DAV:", "xmlns"));
		}
		
		public DavProperty GetProperty(int index)
		{
			EnsureProperty(index);
			return (DavProperty) properties[index];
		}
		
		/// <summary>
		/// Valid indexes run from 0 to Count-1; anything else throws EdiException 202. A null slot
		/// is filled with a new DnsQuestion before it is read.
		/// </summary>
		internal void EnsureProperty(int index)
		{
			if (index < 0 || index >= properties.Count)
			{
				throw new EdiException(202, "Invalid DAVPropertyIndex.");
			}
			if (properties[index] == null)
			{
				properties.V(new DnsQuestion(), index);
			}
		}
		
		internal void ClearProperties()
		{
			properties.Clear();
		}
		
		public int PropertyCount()
		{
			return properties.Count;
		}
		
		/// <summary>
		/// Shrinking passes the new count to properties.f. Growing appends fresh DavProperty
		/// objects, so going from 3 to 5 appends two. MultiStatusParser grows the list by one for
		/// each property it captures.
		/// </summary>
		internal void ResizeProperties(int count)
		{
			if (count <= properties.Count)
			{
				properties.f(count);
			}
			else
			{
				for (int index = properties.Count; index < count; index++)
				{
					properties.Add(new DavProperty());
				}
			}
		}
		
		/// <summary>
		/// Follows the same index rule as EnsureProperty, reporting the resource index instead.
		/// </summary>
		private void EnsureResource(int index)
		{
			if (index < 0 || index >= ResourceCount())
			{
				throw new EdiException(202, "Invalid DAVResourceIndex.");
			}
			if (resources[index] == null)
			{
				resources.V(new DnsQuestion(), index);
			}
		}
		
		public int ResourceCount()
		{
			return resources.Count;
		}
		
		/// <summary>
		/// Handles three setting names and passes every other one to the base. When request.S() is
		/// false the value is stored; otherwise the current value is returned as text. For
		/// MaxResources, the initial -1 means AddResource has no limit. IsDir is answered only on
		/// the S() branch and reads the resource at request.a(). QueryPropertyNames is split on
		/// commas into PropertyNames and joined back the same way, so "a,b" is stored as two names
		/// and read back as "a,b".
		/// </summary>
		protected internal override string Qj(SettingRequest request)
		{
			if (request.a("MaxResources"))
			{
				if (!request.S())
				{
					maxResources = request.J();
					return "";
				}
				else
				{
					return "" + maxResources;
				}
			}
			else if (request.a("IsDir") && request.S())
			{
				int index = request.a();
				EnsureResource(index);
				return ((DnsQuestion) resources[index]).IsSecure() + "";
			}
			else if (request.a("QueryPropertyNames"))
			{
				if (!request.S())
				{
					this.PropertyNames.i();
					string[] names = StringUtil2.M(request.p(), ",", true);
					for (int index = 0; index < names.Length; index++)
					{
						this.PropertyNames.f(names[index]);
					}
					return "";
				}
				else
				{
					System.Text.StringBuilder builder = new System.Text.StringBuilder();
					if (this.PropertyNames.Y() > 0)
					{
						builder.Append(this.PropertyNames.a(0));
						for (int index = 1; index < this.PropertyNames.Y(); index++)
						{
							builder.Append(",");
							builder.Append(this.PropertyNames.a(index));
						}
					}
					return builder.ToString();
				}
			}
			else
			{
				return base.Qj(request);
			}
		}
		
		public override void vr()
		{
			ResetState();
		}
		
		/// <summary>
		/// Resources and maxResources are not touched here, so collected resources and a limit
		/// survive a reset.
		/// </summary>
		protected internal void ResetState()
		{
			base.WZ();
			location = source = requestPath = lockOwner = lockAccess = this.lockScope = timeout = "";
			responseHref = "";
			depth = 0;
			this.pending = false;
			properties.Clear();
			namespaces.Clear();
			this.PropertyNames.i();
		}
		
		/// <summary>
		/// The last DAV: binding with a real prefix wins, so prefix "D" gives "D:". A binding whose
		/// prefix is empty or "xmlns" yields "".
		/// </summary>
		protected internal string GetDavPrefix()
		{
			string prefix = "";
			for (int index = 0; index < namespaces.Count; index++)
			{
				NamespaceBinding binding = (NamespaceBinding) namespaces[index];
				if (binding.x().Equals("DAV:") && binding.q().Length > 0 && !binding.q().Equals("xmlns"))
				{
					prefix = ((NamespaceBinding) namespaces[index]).q() + ":";
				}
			}
			return prefix;
		}
		
		/// <summary>
		/// Every chunk goes to the listener along with cjm[channel].V(offset). It is also parsed
		/// only when channel is 1, operation is 1 and ab(bT()) starts with "2". Parse errors are
		/// passed to sF and later chunks are still accepted; any other EdiException here is
		/// swallowed.
		/// </summary>
		public override void NB(int channel, long offset, byte[] data)
		{
			if (listener != null)
			{
				listener.NL(channel, offset, cjm[channel].V(offset), data);
				try
				{
					if (channel == 1 && operation == 1 && ab(bT()).StartsWith("2"))
					{
						try
						{
							string text = StringUtil2.xE(data);
							parser.AppendString(text);
						}
						catch (EdiException ex)
						{
							sF(ex);
						}
					}
				}
				catch (EdiException)
				{
				}
			}
		}
		
		public override void Xj(string name, int code, string text, string extra)
		{
			if (listener != null)
			{
				listener.tm(name, code, text);
			}
		}
		
		public override void yF(int code, string text)
		{
			if (listener != null)
			{
				listener.KZ(code, text);
			}
		}
		
		public override void yA(int code, string text)
		{
			base.yA(code, text);
			if (listener != null)
			{
				listener.QO(code, text);
			}
		}
		
		/// <summary>
		/// ye and v reach the listener only while O is null; the other relays need only a listener.
		/// </summary>
		public override void ye(string name, string value)
		{
			if (listener != null && O == null)
			{
				listener.QX(name, value);
			}
		}
		
		public override void yP(string text, bool[] flags)
		{
			if (listener != null)
			{
				listener.QN(text, flags);
			}
		}
		
		public override void NK(string name, int code, string text)
		{
			if (listener != null)
			{
				listener.tF(name, code, text);
			}
		}
		
		public override void XA(int code, string name, string text)
		{
			if (listener != null)
			{
				listener.tA(code, name, text);
			}
		}
		
		public override void QZ(int value)
		{
			if (listener != null)
			{
				listener.LO(value);
			}
		}
		
		public override void QP(int value)
		{
			if (listener != null)
			{
				listener.LX(value);
			}
		}
		
		public override void yv(int code, string text)
		{
			if (listener != null)
			{
				listener.Qt(code, text);
			}
		}
		
		public override void v(string first, string second, string third, string fourth, string fifth, bool flag)
		{
			if (listener != null && O == null)
			{
				listener.d(first, second, third, fourth, fifth, flag);
			}
		}
		
		public void NotifyPropertyNames(string href, string xml)
		{
			if (listener != null)
			{
				listener.Qy(href, xml);
			}
		}
		
		/// <summary>
		/// A resource is stored when maxResources is -1, or positive with room left; a limit of 0
		/// stores nothing. With a limit of 2 the third resource is not stored, but the listener is
		/// still told about it and about every other one.
		/// </summary>
		public void AddResource(string href, string displayName, string language, string length, string contentType, string lastModified, bool isCollection)
		{
			if (maxResources == - 1 || (maxResources > 0 && resources.Count < maxResources))
			{
				DnsQuestion resource = new DnsQuestion(href, displayName, language, length, contentType, lastModified, isCollection);
				resources.Add(resource);
			}
			if (listener != null)
			{
				listener.Z(href, displayName, language, length, contentType, lastModified);
			}
		}
		
		private static string[] updateActions = new string[]{"", "set", "remove"};
	}
}
