/*
 * Wraps a session and writes a trace line before and after each storage operation, passing the
 * operation itself to the wrapped session. Describe builds each line from a label, the operation
 * name and the items involved. There is no try/finally, so a call that throws leaves only its
 * "Executing" line.
 */
using System;
using System.Diagnostics;

namespace OAuthClient
{
	internal partial class LoggingSession : StorageBase, IStorage
	{
		private readonly StorageBase inner;

		private readonly string sessionName;

		public LoggingSession(StorageBase session, StorageBase owner)
		{
			inner = session;
			// The label is the owner's type name, not the wrapped session's.
			sessionName = StringUtil2.GetTypeName(owner);
		}

		public void Read(StorageItem item)
		{
			ConnectionContext.Trace("Executing " + Describe("read", item));
			inner.Read(item);
			ConnectionContext.Trace("Finished executing " + Describe("read"));
		}

		public FilteredNodeList ListResources(StorageItem item)
		{
			ConnectionContext.Trace("Executing " + Describe("listResources", item));
			FilteredNodeList list = inner.ListResources(item);
			ConnectionContext.Trace("Finished executing " + Describe("listResources"));
			return list;
		}

		public void Interrupt()
		{
			ConnectionContext.Trace("Executing " + Describe("interrupt"));
			inner.Interrupt();
			ConnectionContext.Trace("Finished executing " + Describe("interrupt"));
		}

		public bool Delete(StorageItem item)
		{
			ConnectionContext.Trace("Executing " + Describe("delete", item));
			bool result = inner.Delete(item);
			ConnectionContext.Trace("Finished executing " + Describe("delete"));
			return result;
		}

		public void Copy(StorageItem source, StorageItem target)
		{
			ConnectionContext.Trace("Executing " + Describe("copy", source, target));
			inner.Copy(source, target);
			ConnectionContext.Trace("Finished executing " + Describe("copy"));
		}

		public void Move(StorageItem source, StorageItem target)
		{
			ConnectionContext.Trace("Executing " + Describe("move", source, target));
			inner.Move(source, target);
			ConnectionContext.Trace("Finished executing " + Describe("move"));
		}

		public void Upload(StorageItem item, BinaryValue content)
		{
			ConnectionContext.Trace("Executing " + Describe("upload", item));
			inner.Upload(item, content);
			ConnectionContext.Trace("Finished executing " + Describe("upload"));
		}

		public void Close()
		{
			ConnectionContext.Trace("Executing " + Describe("close"));
			inner.Close();
			ConnectionContext.Trace("Finished executing " + Describe("close"));
		}

		/// <summary>
		/// Builds text such as "Owner#copy. Node#a.txt: '/src/a.txt' Node#a.txt: '/dst/a.txt'", one
		/// Node part per item; with no items the text ends after the period.
		/// </summary>
		private string Describe(string operation, params StorageItem[] items)
		{
			TextBuilder2 builder = new TextBuilder2();
			builder.Append(sessionName).Append("#").Append(operation)
				.Append(".");
			foreach (StorageItem item in items)
			{
				string path = item.GetPath();
				// Paths without a leading "/" get one, so "dir/f.txt" is shown as '/dir/f.txt'.
				if (!StringUtil2.StartsWith(path, "/", false))
				{
					path = "/" + path;
				}
				builder.Append(" ").Append("Node#").Append(item.GetName())
					.Append(": ")
					.Append("'")
					.Append(path)
					.Append("'");
			}
			return builder.ToString();
		}
	}
}
