/*
 * Runs a JSON path search and pushes one item per found node with its value, name and path. Given
 * a handle, it searches through that handle's reader. Otherwise it works on the "_json" object
 * kept in the context, opening a new handle from the uri or text input when that object is null or
 * source.zR returns false. While items are pushed "_json" points at the searched source and is put
 * back afterwards, and a handle opened in that branch is closed in a finally block.
 */
using System;
using EvdeFen;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
internal class DomSearchOperation3 : MIRORELOperation {

	public string Info() {
		return "";
	}

	public void Exec(MIRORELContext context) {
		string handle = context.GetInput("handle");
		string jsonPath = context.GetInput("jsonpath");
		if (StringUtil2.Tk(jsonPath)) {
			throw new MIRORELException("DOMSearch", "JSONPath required by DOMSearch");
		}
		if (!StringUtil2.Tk(handle)) {
			ItemQueue<JsonElement> nodes = Dev.ReadNodes(Dev.GetReader(context, handle), jsonPath);
			for (int index = 0; index < nodes.H(); index++) {
				JsonElement node = nodes.P(index);
				if (node != null) {
					context.SetOutput("jsonpath", node.GetValue());
					context.SetOutput("name", node.GetName());
					context.SetOutput("type", node.GetPath());
					context.PushItem();
				}
			}
		} else {
			// Remembered so the inner finally block can put the caller's "_json" object back.
			object previous = context.GetObject("_json");
			IXPathSource source = (IXPathSource) previous;
			string uri = context.GetInput("uri");
			string text = context.GetInput("text");
			if (!StringUtil2.Tk(uri)) {
				if (source == null || !source.zR(uri)) {
					// Handle kind 1 opens from a URI and kind 2 from inline text; either way the
					// new reader replaces the source.
					handle = Dev.OpenHandle(context, 1, uri);
					source = (IXPathSource) Dev.GetReader(context, handle);
				}
			} else if (!StringUtil2.Tk(text)) {
				if (source == null || !source.zR(text)) {
					handle = Dev.OpenHandle(context, 2, text);
					source = (IXPathSource) Dev.GetReader(context, handle);
				}
			} else if (source == null) {
				throw new MIRORELException("DOMSearch", "Unable to find Json object, make sure the file has been loaded.");
			}
			try {
				// A relative jsonpath is resolved against source.dC() only when handle is still
				// null, that is when no handle was opened here.
				string currentPath = handle == null ? source.dC() : null;
				ItemQueue<JsonElement> nodes = Dev.ReadNodes((FormattedFileParser) source, CombinePath(currentPath, jsonPath));
				context.SetObject("_json", source);
				try {
					for (int index = 0; index < nodes.H(); index++) {
						JsonElement node = nodes.P(index);
						if (node != null) {
							// source.OU gets each node's value before the push and currentPath
							// after it, and the finally block repeats the currentPath call if a
							// push throws.
							source.OU(node.GetValue());
							context.SetOutput("jsonpath", node.GetValue());
							context.SetOutput("name", node.GetName());
							context.SetOutput("type", node.GetPath());
							context.PushItem();
							if (currentPath != null) {
								source.OU(currentPath);
							}
						}
					}
				} finally {
					if (currentPath != null) {
						source.OU(currentPath);
					}
					context.SetObject("_json", previous);
				}
			} finally {
				if (handle != null) {
					Dev.CloseHandle(handle);
				}
			}
		}
	}

	/// <summary>
	/// Joins a base path and a relative path: when StringUtil2.Tk flags either, the other is
	/// returned, an absolute path wins, and otherwise one '/' separates them, so ("/a", "b") and
	/// ("/a/", "b") both give "/a/b".
	/// </summary>
	private string CombinePath(string basePath, string path) {
		if (StringUtil2.Tk(basePath)) {
			return path;
		}
		if (StringUtil2.Tk(path)) {
			return basePath;
		}
		if (path.StartsWith("/")) {
			return path;
		}
		if (!basePath.EndsWith("/")) {
			return (basePath + "/") + path;
		}
		return basePath + path;
	}
}
}
