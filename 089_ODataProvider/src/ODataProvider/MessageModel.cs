/*
 * Stores the parsed schema of one message: version, release and message type, name-keyed tables of
 * segment definitions, element definitions and code lists, and an ordered list of top-level
 * segment nodes. SchemaParser fills the header fields and the top-level list, and CodeFieldParser
 * adds code lists under their field names.
 */
using System.Collections;

namespace ODataProvider
{
	internal sealed class MessageModel : AmqpObject
	{
		/// <summary>
		/// SchemaParser sets 0 when the Meta agency is X12 and 1 for any other agency.
		/// </summary>
		private int version = 0;

		private string release = null;

		private string messageType = null;

		private Hashtable segments = new Hashtable();

		private Hashtable elements = new Hashtable();

		private Hashtable codeLists = new Hashtable();

		private ObjectList2 topLevelSegments = new ObjectList2();

		public int GetVersion()
		{
			return this.version;
		}

		public void SetVersion(int value)
		{
			this.version = value;
		}

		public string GetRelease()
		{
			return this.release;
		}

		public void SetRelease(string value)
		{
			this.release = value;
		}

		public string GetMessageType()
		{
			return this.messageType;
		}

		public void SetMessageType(string value)
		{
			this.messageType = value;
		}

		/// <summary>
		/// Segments and elements are keyed by GetName(), so a node's name must be set before it is
		/// added.
		/// </summary>
		public void AddSegment(SchemaNode3 node)
		{
			CollectionHelper.d(this.segments, node.GetName(), node);
		}

		public SchemaNode3 GetSegment(string name)
		{
			return (SchemaNode3)CollectionHelper.i(this.segments, name);
		}

		public void AddElement(SchemaNode3 node)
		{
			CollectionHelper.d(this.elements, node.GetName(), node);
		}

		public SchemaNode3 GetElement(string name)
		{
			return (SchemaNode3)CollectionHelper.i(this.elements, name);
		}

		public void AddCodeList(string name, ObjectList2 codes)
		{
			CollectionHelper.d(this.codeLists, name, codes);
		}

		public ObjectList2 GetCodeList(string name)
		{
			return (ObjectList2)CollectionHelper.i(this.codeLists, name);
		}

		/// <summary>
		/// Returns the model's own list rather than a copy, so changes made by callers change the
		/// model.
		/// </summary>
		public ObjectList2 GetTopLevelSegments()
		{
			return this.topLevelSegments;
		}

		public void AddTopLevelSegment(SchemaNode3 node)
		{
			this.topLevelSegments.Add(node);
		}
	}
}
