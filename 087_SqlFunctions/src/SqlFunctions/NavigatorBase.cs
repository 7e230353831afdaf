/*
 * Base for transfer classes that parse each response body into PrimaryNavigator and expose
 * navigation over it both as methods and as X-prefixed configuration items. OnComplete reloads
 * PrimaryNavigator with every response, and the wrapper methods read or move its current position.
 * SecondaryNavigator is only reset and set to build a DOM here. The PreserveWhitespace flag is
 * applied to PrimaryNavigator each time ConfigurePrimary reconfigures it.
 */
using SqlFunctions;

namespace SqlFunctions
{
	internal abstract class NavigatorBase : TransferCore
	{
		protected internal XmlNavigator SecondaryNavigator;

		protected internal XmlNavigator PrimaryNavigator;

		protected internal bool PreserveWhitespace;

		private ByteBuffer textBuffer = new ByteBuffer();

		public NavigatorBase(object owner, object context) : base(owner, context)
		{
			this.SecondaryNavigator = new XmlNavigator(owner, context);
			this.PrimaryNavigator = new XmlNavigator(owner, context);
			RemoveExpiredCookies();
			PreserveWhitespace = false;
		}

		/// <summary>
		/// Resets both navigators and the scratch text buffer; the constructor runs it, and Reset
		/// runs it after the base reset.
		/// </summary>
		protected internal void RemoveExpiredCookies()
		{
			ResetSecondary();
			ConfigurePrimary();
			this.textBuffer.Clear();
		}

		public PathSegmentList GetBytesTransferred()
		{
			return this.PrimaryNavigator.GetChildren();
		}

		public int GetChildCount()
		{
			return this.PrimaryNavigator.GetChildCount();
		}

		public string GetAuthorizationString()
		{
			return this.PrimaryNavigator.GetElement();
		}

		public string GetParentNode()
		{
			return this.PrimaryNavigator.GetParent();
		}

		public string GetXPath()
		{
			return this.PrimaryNavigator.GetXPath();
		}

		public void Head(string path)
		{
			this.PrimaryNavigator.SetXPath(path);
		}

		public string GetSubTree()
		{
			return this.PrimaryNavigator.GetSubTree();
		}

		public string Abort()
		{
			return this.PrimaryNavigator.GetText();
		}

		public override void Reset()
		{
			base.Reset();
			RemoveExpiredCookies();
		}

		/// <summary>
		/// Child items take their index from the item and return an empty string when it is outside
		/// 0 to GetChildCount()-1. Of the navigation items only XPath can be set, and setting it
		/// moves PrimaryNavigator; read-only items ignore sets and return an empty string.
		/// </summary>
		protected internal override string GetOrSetConfig(ConfigItem config)
		{
			if (config.Is("XChildCount"))
			{
				if (config.IsGet())
				{
					return string.Concat((object)GetChildCount());
				}
			}
			else if (config.Is("XChildName"))
			{
				if (config.IsGet())
				{
					int index = config.GetIndex();
					if (index >= 0 && index < GetChildCount())
					{
						return ((JsonNode)GetBytesTransferred().Get(index)).GetName();
					}
				}
			}
			else if (config.Is("XChildXText"))
			{
				if (config.IsGet())
				{
					int index = config.GetIndex();
					if (index >= 0 && index < GetChildCount())
					{
						return ((JsonNode)GetBytesTransferred().Get(index)).GetInnerText();
					}
				}
			}
			else if (config.Is("XElement"))
			{
				if (config.IsGet())
				{
					return GetAuthorizationString();
				}
			}
			else if (config.Is("XParent"))
			{
				if (config.IsGet())
				{
					return GetParentNode();
				}
			}
			else if (config.Is("XPath"))
			{
				if (config.IsGet())
				{
					return GetXPath();
				}
				Head(config.GetValue());
			}
			else if (config.Is("XSubTree"))
			{
				if (config.IsGet())
				{
					return GetSubTree();
				}
			}
			else if (config.Is("XText"))
			{
				if (config.IsGet())
				{
					return Abort();
				}
			}
			else if (config.Is("XMLPreserveWhitespace"))
			{
				if (config.IsGet())
				{
					if (!PreserveWhitespace)
					{
						return "False";
					}
					return "True";
				}
				// The new value is applied only when ConfigurePrimary next runs, on the next
				// response or Reset, not to the document already loaded.
				PreserveWhitespace = config.GetBool();
			}
			else
			{
				return base.GetOrSetConfig(config);
			}
			return "";
		}

		/// <summary>
		/// PrimaryNavigator is reset on every response, so an empty response leaves it empty rather
		/// than keeping the earlier document.
		/// </summary>
		protected internal override void OnComplete(ByteBuffer response)
		{
			ConfigurePrimary();
			if (response.Length() == 0)
			{
				return;
			}
			this.PrimaryNavigator.SetInput(response.GetString());
			this.PrimaryNavigator.Parse();
		}

		internal void ResetSecondary()
		{
			this.SecondaryNavigator.Reset();
			this.SecondaryNavigator.SetBuildDom(true);
		}

		/// <summary>
		/// Runs before SetInput and Parse: it resets the navigator, then applies DOM building,
		/// StringProcessingOptions=1, the current PreserveWhitespace value and
		/// ResolveXPathOnSet=False.
		/// </summary>
		internal void ConfigurePrimary()
		{
			this.PrimaryNavigator.Reset();
			this.PrimaryNavigator.SetBuildDom(true);
			((ChannelBase)this.PrimaryNavigator).Config("StringProcessingOptions=1");
			if (PreserveWhitespace)
			{
				((ChannelBase)this.PrimaryNavigator).Config("PreserveWhitespace=true");
			}
			else
			{
				((ChannelBase)this.PrimaryNavigator).Config("PreserveWhitespace=false");
			}
			((ChannelBase)this.PrimaryNavigator).Config("ResolveXPathOnSet=False");
		}

		/// <summary>
		/// Compares the current element's text, as returned by Abort, with true without regard to
		/// case.
		/// </summary>
		internal bool IsTrue()
		{
			return ((ChannelBase)this).CompareIgnoreCase("true", Abort()) == 0;
		}

		/// <summary>
		/// Parses the current element's text by loading it into textBuffer, which ParseLong also
		/// uses.
		/// </summary>
		internal int ParseInt()
		{
			this.textBuffer.SetString(Abort());
			return this.textBuffer.ToInt32();
		}

		internal long ParseLong()
		{
			this.textBuffer.SetString(Abort());
			return this.textBuffer.ToInt64();
		}

		/// <summary>
		/// Moves to parent + "/[" + index + "]" + child; for example ("/a", 2, "/b") gives
		/// "/a/[2]/b".
		/// </summary>
		internal void SetIndexedPath(string parent, int index, string child)
		{
			Head(string.Concat(new object[]
			{
				parent,
				"/[",
				index,
				"]",
				child
			}));
		}

		internal bool Matches(string path)
		{
			return this.PrimaryNavigator.Matches(path);
		}

		/// <summary>
		/// On success, copies the text at path into result and moves back to the saved path, so the
		/// current position is kept. When path does not exist, it returns false and result is not
		/// touched.
		/// </summary>
		internal bool TryEvaluate(string path, ByteBuffer result)
		{
			string savedPath = this.PrimaryNavigator.GetXPath();
			if (!Exists(path))
			{
				return false;
			}
			result.SetString(this.PrimaryNavigator.GetText());
			this.PrimaryNavigator.SetXPath(savedPath);
			return true;
		}

		internal bool Exists(string path)
		{
			return this.PrimaryNavigator.TrySetXPath(path);
		}

		internal bool ExistsPrefixed(string prefix, string path)
		{
			return Exists(prefix + path);
		}
	}
}
