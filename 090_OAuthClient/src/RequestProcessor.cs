/*
 * Runs one request whose response is fed to an optional JsonItemParser. ProcessRequest either
 * opens a transfer for the uri input, with an ErrorResponseParser watching error paths and, for
 * HTTP schemes, a ResponseHeaderHandler, or passes the text input to PushText followed by
 * Complete. Parse and completion errors are parked in PendingError rather than thrown, and
 * rethrown after the transfer is closed. Abort, which ResponseFlushCounter calls mid-transfer,
 * flushes the parser and stops the transfer once, and the cancelling flag then makes
 * ProcessRequest drop any exception that follows.
 */
using System;
using MelmeTro;
using EvdeFen;
using EvdeFen.Sql;

namespace OAuthClient
{
internal class RequestProcessor {

	/// <summary>
	/// Transfer currently running; kept so Abort can stop it and CloseTransfer can close it.
	/// </summary>
	protected internal StorageBase ActiveTransfer;

	/// <summary>
	/// Parser for the response body; when null, pushed text is dropped and, with parsedata off, a
	/// ResponseFlushCounter becomes the cache instead.
	/// </summary>
	protected internal JsonItemParser Consumer;

	private ErrorResponseParser errorParser;

	internal ResponseHeaderHandler HeaderHandler;

	/// <summary>
	/// Error parked by PushText, Complete or the error-response check, thrown at the end of a URI
	/// request unless the request failed outright.
	/// </summary>
	protected internal MIRORELException PendingError;

	private bool cancelling;

	protected internal void ProcessRequest(MIRORELContext context) {
		EvdeFen.Sql.IDataConnection connection = (EvdeFen.Sql.IDataConnection) context.GetObject("connection");
		string filelocation = context.GetInput("filelocation");
		string uri = context.GetInput("uri");
		string text = context.GetInput("text");

		bool ignoreContentType = StringUtil2.kd(context.GetInput("ignorecontenttype"), false);
		bool rawData = !StringUtil2.kd(context.GetInput("parsedata"), true);

		// One of uri or text is required; uri wins when both are given.
		if (StringUtil2.Tk(uri) && StringUtil2.Tk(text)) {
			throw new TimeParseException("The uri or text attribute must be specified.");
		}
		if (!StringUtil2.Tk(uri)) {
			bool forceClose = false;
			try {
				ConnectionType scheme = ConnectionTypeResolver.ResolveType(uri, connection);
				// Value 0 means the URI resolved to no connection type.
				if (scheme == 0) {
					throw new TimeParseException("Could not resolve URI " + uri + ", check that a file exists there");
				}
				if (scheme == ConnectionType.Relative) {
					uri = StringUtil2.V(filelocation, StringUtil2.j(uri));
				}
				// The transfer is described by a separate item built from the input item through
				// StringUtil2.Ji, plus the URI and connection attributes.
				MIRORELItem outputItem = context.CreateItem();
				StringUtil2.Ji(context.GetInputItem(), outputItem, false);
				outputItem.SetAttr("URI", uri);
				ProviderUtilities.ApplyConnectionAttributes(outputItem, connection);
				PathResolver.ConfigureConnection(context, outputItem, (IConnection) connection);
				ConnectionContext fi = new ConnectionContext(context, outputItem);
				if (Consumer != null) {
					// The three error paths are copied under errorcodepath, successcodepath and
					// errormessagepath before ErrorResponseParser is built from the item; the
					// parser is then the consumer's callback and the consumer becomes the cache.
					outputItem.AppendAttr("errorcodepath", outputItem.GetAttr("resultcodexpath"));
					outputItem.AppendAttr("successcodepath", outputItem.GetAttr("resultsuccesscode"));
					outputItem.AppendAttr("errormessagepath", outputItem.GetAttr("errormsgxpath"));
					errorParser = new ErrorResponseParser(outputItem);
					Consumer.SetCallback(errorParser);
					fi.SetCache(Consumer);
				} else if (rawData) {
					// Raw mode without a parser only counts response text, aborting after 4096
					// characters.
					fi.SetCache(new ResponseFlushCounter(this));
				}
				if (scheme == ConnectionType.Http || scheme == ConnectionType.Https) {
					HeaderHandler = new ResponseHeaderHandler(fi, Consumer);
					HeaderHandler.SetIgnoreContentType(ignoreContentType);
					ActiveTransfer = ConnectionFactory.GetInstance().CreateStorageWithFactory(fi, HeaderHandler);
				} else {
					ActiveTransfer = ConnectionFactory.GetInstance().CreateStorage(fi);
				}
				StorageItem crp = new StorageItem(fi.GetConnectionType(), fi.GetPath());
				ActiveTransfer.nwO(crp);
				// An error response found during the transfer is thrown right after it; since
				// PendingError is checked first, an earlier parked error takes precedence.
				ThrowErrorResponse();
				return;
			} catch (Exception ex) {
				// forceClose stops the finally block from rethrowing PendingError, so the
				// exception thrown here is not replaced. While cancelling, the exception is
				// dropped and any parked error still surfaces from finally.
				forceClose = true;
				if (cancelling) {
					// If we are trying to cancel, just eat exceptions.
					forceClose = false;
				} else {
					if (ex is MIRORELException) {
						throw;
					} else {
						// MIRORELException passes through unchanged; anything else is wrapped in
						// TimeParseException.
						throw new TimeParseException(ex);
					}
				}
				return;
			} finally {
				CloseTransfer();
				if (!forceClose && PendingError != null) {
					throw PendingError;
				}
			}
		}else{
			PushText(text);
		}
		// Reached only on the text path; the URI path returns from inside try or catch, after its
		// finally block has run.
		Complete();
	}

	/// <summary>
	/// Runs at most once per instance, since cancelling stays true afterwards; every exception here
	/// is swallowed, so aborting cannot fail.
	/// </summary>
	public void Abort() {
		if (cancelling) {
			// we have already tried to cancel
			return;
		}
		try {
			cancelling = true;
			Complete();
			if (ActiveTransfer != null) {
				ActiveTransfer.nwU();
			}
		} catch (Exception) {
		}
	}

	public void PushText(string chunk) {
		try {
			if (Consumer != null) {
				Consumer.ParseText(chunk);
			}
		} catch (MIRORELException rfx) {
			PendingError = rfx;
		}
	}

	/// <summary>
	/// Checks for an error response, then flushes the parser; any failure is parked in
	/// PendingError, with exceptions other than MIRORELException wrapped in TimeParseException.
	/// </summary>
	public void Complete() {
		try {
			ThrowErrorResponse();
			if (Consumer != null) {
				Consumer.FlushPending();
			}
		} catch (MIRORELException rfx) {
			PendingError = rfx;
		} catch (Exception ex) {
			PendingError = new TimeParseException(ex);
		}
	}

	/// <summary>
	/// Skipped when an error is already parked, so the first error is the one reported.
	/// </summary>
	private void ThrowErrorResponse() {
		if (PendingError == null && errorParser != null) {
			MIRORELException result = errorParser.GetException();
			if (result != null) {
				throw result;
			}
		}
	}

	private void CloseTransfer() {
		if (ActiveTransfer != null) {
			ActiveTransfer.On();
		}
	}
}
}
