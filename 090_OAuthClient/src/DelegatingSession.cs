/*
 * Storage wrapper that makes reads and listings archive-aware: Read and ListResources run a new
 * FileReader or DirectoryLister over the wrapped session, options and handler on each call, while
 * the other operations are passed to the wrapped session unchanged.
 */
using System.Runtime.CompilerServices;

namespace OAuthClient
{
	internal partial class DelegatingSession : StorageBase, IStorage
	{
		private readonly StorageBase inner;

		private readonly ConnectionContext options;

		private readonly HttpResponseHandler handler;

		public DelegatingSession(StorageBase session, ConnectionContext context, HttpResponseHandler responseHandler)
		{
			inner = session;
			options = context;
			handler = responseHandler;
		}

		public void Read(StorageItem item)
		{
			new FileReader(inner, options, handler).ProcessItem(item);
		}

		public FilteredNodeList ListResources(StorageItem item)
		{
			DirectoryLister lister = new DirectoryLister(inner, options, handler);
			// The lister fills its result while processing, so GetResult is read only after
			// ProcessItem returns.
			lister.ProcessItem(item);
			return lister.GetResult();
		}

		public void Interrupt()
		{
			inner.Interrupt();
		}

		public bool Delete(StorageItem item)
		{
			return inner.Delete(item);
		}

		public void Copy(StorageItem source, StorageItem target)
		{
			inner.Copy(source, target);
		}

		public void Move(StorageItem source, StorageItem target)
		{
			inner.Move(source, target);
		}

		public void Upload(StorageItem item, BinaryValue content)
		{
			inner.Upload(item, content);
		}

		public void Close()
		{
			inner.Close();
		}
	}
}
