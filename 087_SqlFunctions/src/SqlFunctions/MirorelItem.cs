/*
 * Serves "_mirorel", an item reporting the authenticated user, the current script's path, and the
 * template cache file and key of the request stream. Scripts may set or clear the cache file and
 * key. Values come from the current host, the top of the options' script stack and, when the
 * request stream is a CacheTeeStream, its FileCacheStream.
 */
using SqlFunctions;
using System;

namespace SqlFunctions {
internal sealed class MirorelItem : SettingsBase {
	private RequestContext context;
	public string Filter = "*";
	public string AuthUser = "";

	public MirorelItem(RequestContext a) {
		this.context = a;
		this.ItemName = "_mirorel";
	}

	public override AttributeItem SelectAttributes(string a, bool d) {
		return new MirorelItem(this.context) {
			Filter = a
		};
	}

	/// <summary>
	/// A non-empty user from the current host wins; otherwise the AuthUser field is returned. This
	/// name is matched case-insensitively, unlike "script".
	/// </summary>
	public override string GetFirstValue(string a, bool d) {
		string result = null;
		if (StringHelper.EqualsIgnoreCase(a, "authuser")) {
			HttpContext host = HostLocator.GetCurrentHost();
			if (host != null) {
				string text = host.GetUser();
				if (text != null && text.Length > 0) {
					return text;
				}
			}
			return this.AuthUser;
		}
		// A ContextLoader's path is returned as is. Other scripts get a full forward-slash path,
		// and under a host a path containing the app root is rewritten from the root's length. For
		// example, root "C:/site/" and script "C:/site/pages/x" give "~/pages/x".
		if (a.Equals("script")) {
			ScriptBlock script = (ScriptBlock)this.context.options.ScriptStack.Peek();
			if (script is ContextLoader) {
				result = script.GetScriptPath();
			} else {
				string text = MirorelUtils.ToForwardSlashes(MirorelUtils.GetFullPathName(script.GetScriptPath()));
				HttpContext host2 = HostLocator.GetCurrentHost();
				result = text;
				if (host2 != null) {
					string text2 = MirorelUtils.ToForwardSlashes(this.context.options.AppRoot);
					if (text.IndexOf(text2) != -1 && text2.Length < text.Length) {
						result = "~/" + StringHelper.Substring(text, text2.Length);
					}
				}
			}
		} else {
			// Without a CacheTeeStream both cache names yield null, as does any unrecognised name.
			if (StringHelper.EqualsIgnoreCase(a, "templateCacheFile")) {
				if (this.context.requestStream is CacheTeeStream) {
					result = ((CacheTeeStream)this.context.requestStream).GetCacheStream().GetFilePath();
				}
			} else {
				if (StringHelper.EqualsIgnoreCase(a, "templateCacheKey") && this.context.requestStream is CacheTeeStream) {
					result = ((CacheTeeStream)this.context.requestStream).GetCacheStream().GetCacheName();
				}
			}
		}
		return result;
	}

	/// <summary>
	/// The literal "NULL" clears the value to null. Writes to the two cache names are ignored when
	/// the stream is not a CacheTeeStream, and any other name throws ProviderException.
	/// </summary>
	public override void AddAttribute(string a, string d) {
		if (StringHelper.EqualsIgnoreCase(a, "templateCacheFile")) {
			if (this.context.requestStream is CacheTeeStream) {
				FileCacheStream cache = ((CacheTeeStream)this.context.requestStream).GetCacheStream();
				if (d.Equals("NULL")) {
					cache.SetFilePath((string)null);
					return;
				}
				cache.SetFilePath(d);
				return;
			}
		} else {
			if (StringHelper.EqualsIgnoreCase(a, "templateCacheKey")) {
				if (this.context.requestStream is CacheTeeStream) {
					FileCacheStream cache2 = ((CacheTeeStream)this.context.requestStream).GetCacheStream();
					if (d.Equals("NULL")) {
						cache2.SetCacheName((string)null);
						return;
					}
					cache2.SetCacheName(d);
					return;
				}
			} else {
				throw new ProviderException("mirorel", "The attribute " + a + " cannot be set.");
			}
		}
	}

	/// <summary>
	/// Lists three fixed names regardless of the pattern. authuser can be read but is not listed.
	/// </summary>
	public override ObjectList MatchKeys(string a, bool d) {
		ObjectList result = new ObjectList();
		string[] array = {
			"script",
			"templateCacheFile",
			"templateCacheKey"
		};
		for (int i = 0; i < array.Length; i++) {
			result.Add(array[i]);
		}
		return result;
	}
}
}
