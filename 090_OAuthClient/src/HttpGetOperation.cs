/*
 * Runs an HTTP GET from the inputs and publishes the status code, the content, the cookies, the
 * headers and the server certificate's issuer and subject. When version is 1.0 or 2.0, it adds an
 * OAuth Authorization header. Shared validation and request setup come from HttpOperationHelper.
 */
namespace OAuthClient
{
	using System;
	using EvdeFen.Sql;
	using MelmeTro;

	internal class HttpGetOperation : CertificateValidator, MIRORELOperation {
		public string Info() {
			return "<mirorel:info desc='Get a document from the Web using the HTTP get method.'>" + HttpOperationHelper.CommonInputSchema + HttpOperationHelper.AuthInputSchema + HttpOperationHelper.OAuthInputSchema + "<input name=header:name#            desc='The name for each custom header to pass with the request.' /><input name=header:value#           desc='The value for each custom header to pass with the request.' /><input name=url                 desc='The URL to retrieve. It is required. Default is empty'/><input name=ifmodifiedsince     desc='The if-modified-since date and time to use as a filter for the results retrieved (for example: Sat, 25 Feb 2006 04:11:47 GMT)' /><input name=localfile           desc='If specified, the results of the get will be written to this file' /></mirorel:info>";
		}

		/// <summary>
		/// Input validation runs before InitializeValidation, so a bad input is rejected before any
		/// request setup.
		/// </summary>
		public void Exec(MIRORELContext ctx) {
			HttpOperationHelper.ValidateInputs(ctx);
			InitializeValidation(ctx);
		}

		protected override void OnInitialize(MIRORELContext ctx) {
			if (StringUtil2.V()) {
				StringUtil2.Eh(ctx, new string[1] { "localfile" });
			}
			context = ctx;
			MIRORELItem cItem = HttpOperationHelper.CreateRequestItem(ctx);
			bool flag = HttpOperationHelper.HandleNoThrowRedirect(cItem);
			HttpRequestSettings dd = HttpOperationHelper.CreateRequestOptions(ctx, cItem);
			bool flag2 = StringUtil2.kd(ctx.GetInput("Base64EncodeResponse"), false);
			string version = ctx.GetInput("version");
			// Version Disabled or an empty version sends no OAuth header. The signature covers the
			// GET method and the final URL from the settings.
			if (!StringUtil2.Tk(version) && (version.Equals("1.0") || version.Equals("2.0"))) {
				//authentication
				OAuthSettings atBearer = OAuthSettings.CreateFromContext(ctx);
				dd.SetHeader("Authorization", OAuthSignatureBuilder.W(atBearer, "GET", dd.GetUrl()));
			}
			string text7 = ctx.GetInput("localfile");
			if (!StringUtil2.Tk(text7)) {
				// localfile is passed through ctx.MapPath before use, so a relative name resolves
				// the way the context maps paths.
				dd.SetLocalFile(ctx.MapPath(text7));
			}
			HttpRequestProcessor resp = new HttpRequestProcessor(dd);
			ReceiverAdapter kb = new ReceiverAdapter();
			try {
				kb.D(resp, "GET");
			} catch (MIRORELException) {
				// A failure is swallowed only when followredirects was NOTHROW and the status is
				// 3xx. Any other failure propagates after resp.Y() runs in the finally block.
				if (!flag || !HttpOperationHelper.IsRedirectStatus(resp)) {
					throw;
				}
			} finally {
				resp.Y();
			}
			cookies = resp.N();
			headers = resp.i();
			string value = null;
			// With Base64EncodeResponse true, content comes from EL applied to kb.g(). Otherwise
			// it comes from kb.H().
			value = ((!flag2) ? kb.H() : StringUtil2.EL(kb.g()));
			ctx.SetOutput("statuscode", resp.kk());
			ctx.SetOutput("rss:guid", HttpOperationHelper.ToBase64(value));
			// The SSL outputs are set only when both issuer and subject are non-empty.
			if (!resp.W().Equals("") && !resp.F().Equals("")) {
				ctx.SetOutput("ssl:issuer", resp.W());
				ctx.SetOutput("ssl:subject", resp.F());
			}
			HttpOperationHelper.SetCookieOutputs(ctx, cookies);
			HttpOperationHelper.SetHeaderOutputs(ctx, headers);
			ctx.SetOutput("content", value);
			ctx.PushItem("Get " + ctx.GetInput("url"), value);
		}

		private HeaderCollection cookies = new HeaderCollection();

		private HeaderCollection headers = new HeaderCollection();
	}
}
