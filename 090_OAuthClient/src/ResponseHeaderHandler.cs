/*
 * Records response headers under lower-cased names and passes Content-Type to the parser. Headers
 * the StringUtil2.kC check matches to Set-Cookie are left out of the record, and a repeated header
 * is joined with commas, so Vary values "Accept" then "Origin" become "Accept,Origin";
 * GetCapturedHeaders exposes the record.
 */
using System;
using EvdeFen;

namespace OAuthClient
{
internal sealed class ResponseHeaderHandler : HttpResponseHandler
{

	private readonly JsonItemParser consumer;

	private readonly VariableDictionary<string, string> headers = new VariableDictionary<string, string>();

	private bool ignoreContentType;

	public ResponseHeaderHandler(ConnectionContext connection, JsonItemParser jServices) : base(connection) {
		consumer = jServices;
	}

	public void SetIgnoreContentType(bool ignoreContentType) {
		this.ignoreContentType = ignoreContentType;
	}

	public override void OnPair(string name, string value) {
		// The base handler sees every header first, Set-Cookie included.
		base.OnPair(name, value);
		if (!StringUtil2.kC(name, "Set-Cookie")) {
			if (headers.ContainsKey(name.ToLower())) {
				value = headers.N(name.ToLower()) + "," + value;
			}
			headers.S(name.ToLower(), value);
		}
		// The Content-Type header, matched in any letter case, sets the expected root.
		if (consumer == null || ignoreContentType || !StringUtil2.kC(name, "Content-Type")) {
			return;
		}
		consumer.SetExpectedRoot(value);
	}

	public VariableDictionary<string, string> GetCapturedHeaders() {
		return headers;
	}
}
}
