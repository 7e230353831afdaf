/*
 * Runs one request against an http or https URI and writes through a stream: a caller-supplied
 * stream object, a file at FilePath, or a LogStreamSink whose text is returned as FileData. Exec
 * calls PrepareRequest, which copies the input item, applies connection settings and request
 * defaults, merges parsed Headers and Parameters into the item, and opens the stream and storage.
 * Exec then hands a StorageItem to the storage object and closes the stream in every case.
 * SliceColumnCriteria marks criteria columns listed in a table's queryslicercolumn.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using MelmeTro;
using EvdeFen.Sql;
using EvdeFen.Sql.MIROREL;

namespace OAuthClient {
	internal class HttpRequestOperation : MIRORELOperation {
		/// <summary>
		/// These fields are set by PrepareRequest through QD_OpenStream; Exec depends on that call
		/// having run.
		/// </summary>
		IDataStream stream = null;
		StorageBase storage = null;
		string uri;
		ConnectionType connectionType;
		#region MIRORELServiceProvider Interface

		public void Exec(MIRORELContext context) {
			PrepareRequest(context);

			try
			{
				StorageItem res = new StorageItem(connectionType, uri);
				storage.nwO(res);

				// Only the in-memory sink returns its content; file and caller-supplied streams
				// yield only Success.
				if (stream is LogStreamSink)
				{
					context.SetOutput("FileData", StringUtil2.Ef(stream.ToString()));
				}
				context.SetOutput("Success", "True");
				context.PushItem();
			}
			finally 
			{
				// Flush and CloseSource run even when the storage call throws. An IOException here
				// is swallowed so it does not replace the earlier exception.
				try 
				{ 
					stream.Flush();
					stream.CloseSource(); 
				}
				catch (IOException) { }
			}

		} //Exec

		public void PrepareRequest(MIRORELContext context) {
			MIRORELItem newitem = context.CreateItem();
			StringUtil2.Ji(context.GetInputItem(), newitem, false);
			PrepareRequest(context, newitem);
		}

		/// <summary>
		/// Order matters: format settings and connection defaults come first, then method defaults,
		/// then Headers and Parameters, and the stream last, because QD_OpenStream reads the
		/// finished item.
		/// </summary>
		public void PrepareRequest(MIRORELContext context, MIRORELItem newitem) {

			QD_ProcessFormat(context, newitem);
			QD_ProcessMethod(context, newitem);
			QD_CopyResultAttrs(context, newitem, newitem.GetAttr("Headers"));
			QD_CopyResultAttrs(context, newitem, newitem.GetAttr("Parameters"));
			QD_OpenStream(context, newitem);

		}

		/// <summary>
		/// Format is read after ConnectionDefaults, so a connection-level format counts. CSV, or
		/// any value other than JSON or XML under kC, throws.
		/// </summary>
		private void QD_ProcessFormat(MIRORELContext context, MIRORELItem newitem) {
			ConnectionDefaults.ApplyConnectionDefaults(context, newitem);
			string format = StringUtil2.kq(newitem.GetAttr("Format"), "JSON");
			if(StringUtil2.kC(format, "JSON")) {
				ConnectionSettingsApplier.ApplyConnectionSettings(context, newitem);
			}
            else if(StringUtil2.kC(format, "XML")) {
				ConnectionAttributes.ApplyConnectionProperties(context, newitem);
			} else {
				throw new MIRORELException("REST", "Only JSON or XML supported as valid formats");
			}
		}

		/// <summary>
		/// method, data and contenttype each take their URIRequest connection property only when
		/// the item's value passes Tk and the property's value does not.
		/// </summary>
		private void QD_ProcessMethod(MIRORELContext context, MIRORELItem newitem) {
			IDataConnection odc = (IDataConnection)(context.GetObject("connection"));

			if (StringUtil2.Tk(newitem.GetAttr("method"))) {
				if (!StringUtil2.Tk(odc.GetConnectionProperty("URIRequestMethod")))
					newitem.SetAttr("method", odc.GetConnectionProperty("URIRequestMethod"));
			}

			if (StringUtil2.Tk(newitem.GetAttr("data"))) {
				if (!StringUtil2.Tk(odc.GetConnectionProperty("URIRequestBody")))
					newitem.SetAttr("data", odc.GetConnectionProperty("URIRequestBody"));
			}

			if (StringUtil2.Tk(newitem.GetAttr("contenttype"))) {
				if (!StringUtil2.Tk(odc.GetConnectionProperty("URIRequestContentType")))
					newitem.SetAttr("contenttype", odc.GetConnectionProperty("URIRequestContentType"));
			}
		}

		private void QD_OpenStream(MIRORELContext context, MIRORELItem newitem) {
			IConnection odc = (IConnection)(context.GetObject("connection"));
			// Only the first listed entry is used as the request URI.
			ItemList<string> colist = PathResolver.ListItemFiles(context, newitem, ",", '*');
			uri = colist.bf(0);
			connectionType = QD_ResolveConnectionType(uri, odc);
			stream = QD_CreateStream(context, newitem, odc);
			ConnectionContext connectionContext = new ConnectionContext(context, newitem, uri);
			connectionContext.SetOutputStream(stream);
			storage = ConnectionFactory.GetInstance().CreateStorage(connectionContext);
		}

		/// <summary>
		/// Each parsed attribute is written at the index given by GetAttrCount for its name, so it
		/// goes after any values already there. Input that passes Tk is skipped.
		/// </summary>
		private void QD_CopyResultAttrs(MIRORELContext context, MIRORELItem newitem, string nameValueCollection) {
			if (StringUtil2.Tk(nameValueCollection))
				return;
			ItemCollector collector = new ItemCollector(context);
			collector.Search(nameValueCollection);
			using (IEnumerator<MIRORELItem> itr = collector.GetItems().a()) {
				while (itr.MoveNext()) {
					MIRORELItem olist = itr.Current;
					foreach (string olist2 in olist.ListAttrs()) {
						int icur = newitem.GetAttrCount(olist2);
						newitem.SetAttr(olist2, olist.GetAttr(olist2), icur);
					}
				}
			}
		}

		private ConnectionType QD_ResolveConnectionType(string requestUri, IConnection odc) {
			ConnectionType type = ConnectionTypeResolver.ResolveType(requestUri, odc);
			// Any other connection type throws before a stream is opened.
			if (type != ConnectionType.Http && type != ConnectionType.Https)
				throw new MIRORELException("REST", "Only http or https URIs are supported as sources");
			return type;
		}

		/// <summary>
		/// The stream:FileStream object in the context wins over FilePath, and FilePath wins over
		/// the in-memory sink.
		/// </summary>
		private IDataStream QD_CreateStream(MIRORELContext context, MIRORELItem newitem, IConnection odc) {
			string filePath = newitem.GetAttr("FilePath");
			BinaryValue fileStream = (BinaryValue)context.GetObject("stream:FileStream");
			IDataStream result = null;
			if (fileStream != null) {
				result = new OutputStreamSink((Stream)fileStream);
			} else if (!StringUtil2.Tk(filePath)) {
				try {
					odc.D(OperationKinds.DiskIoKeyword, "GetResource");
					result = new OutputStreamSink(filePath, false);
				}
				catch (FileNotFoundException ex) {
					throw new MIRORELException("ERROR", "Unable to stream resource to path" + filePath, ex);
				}
			} else {
				result = new LogStreamSink();
			}
			return result;
		}

		public string Info() {
			return "";
		}

		#endregion
	}
	/// <summary>
	/// Parser settings are fixed in the constructor. Each batch from SinkItems goes to items.B, and
	/// GetItems returns that list.
	/// </summary>
	internal sealed class ItemCollector : IItemReceiver {
		private JsonItemParser parser;
		private ItemList<MIRORELItem> items = new ItemList<MIRORELItem>();

		internal ItemCollector(MIRORELContext context) {
			parser = new JsonItemParser(context);
			parser.SetRepeatOrder(false);
			parser.SetSkipCount(10);
			parser.SetItemSink(this);
		}

		internal void Search(string text) {
			parser.ParseJson(text);
		}

		internal ItemList<MIRORELItem> GetItems() { return items; }
		public void SinkContext(MIRORELContext context) { }

		public void SinkItems(ItemList<MIRORELItem> received) {
			items.B((ICollection<MIRORELItem>)received);
		}
	}
	internal class SliceColumnCriteria : SliceQueryEvaluator {
		/// <summary>
		/// Returns CONVERT with 1 when c is listed in the table's queryslicercolumn under the ET
		/// test. Returns DIRECT with -1 when the table info is missing, when the value passes Tk,
		/// or when c isn't listed.
		/// </summary>
		protected internal override object MatchSliceColumn(SqlCriteria s, SqlTable t, string c) {
			TableInfo ti = ProviderUtilities.GetConnectionTables(this.GetConnection(), t.GetName(), true);
			if (ti == null)
				return new GI(GI.sF.DIRECT, -1);
			string column = ti.GetExtraInfo("queryslicercolumn");
			if(!StringUtil2.Tk(column) && StringUtil2.ET(StringUtil2.LN(column, ","), c, true)) {
				return new GI(GI.sF.CONVERT, 1);
			}
			return new GI(GI.sF.DIRECT, -1);
		}
	}
}
