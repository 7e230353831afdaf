/*
 * Sends data with POST, PUT or PATCH and publishes the same outputs as the GET operation. The body
 * is chosen in order: postdata, then putdata, then paramname#/paramvalue# pairs encoded as URL
 * form or multipart form data. The content type is defaulted from the method or from a file
 * extension. For OAuth 1.0 or 2.0, the body and content type go into the Authorization signature
 * before the request is sent.
 */
namespace OAuthClient
{
	using System;
	using EvdeFen.Sql;
	using MelmeTro;

	internal class HttpPostOperation : CertificateValidator, MIRORELOperation {
		public String Info() {
			return "<mirorel:info desc='Post data to a URL using the HTTP post method.'>" + HttpOperationHelper.CommonInputSchema + HttpOperationHelper.AuthInputSchema + HttpOperationHelper.OAuthInputSchema + "<input name=header:name#            desc='The name for each custom header to pass with the request.' /><input name=header:value#           desc='The value for each custom header to pass with the request.' />" + HttpOperationHelper.ParamInputSchema + "<input name=url                 desc='The destination URL. It is required. Default is empty'/><input name=postdata            desc='Data to include in the post. Use file:// followed by a file path to post the contents of a file. Default is empty' /><input name=contenttype         desc='The content type for the post. Default is application/x-www-form-urlencoded' /><input name=formencoding        desc='When encoding paramname# and paramvalue#, the format to use. Valid values are URLENCODED and FORMDATA. Default is URLENCODED' /><input name=method              desc='The HTTP Method. Valid values are POST,PUT, and PATCH. Default is POST' /></mirorel:info>";
		}

		public void Exec(MIRORELContext ctx) {
			// Checks the POST-specific inputs before the shared checks in ValidateInputs.
			if (!StringUtil2.Tk(ctx.GetInput("method")) && !StringUtil2.kC(ctx.GetInput("method"), "PUT") && !StringUtil2.kC(ctx.GetInput("method"), "PATCH") && !StringUtil2.kC(ctx.GetInput("method"), "POST")) {
				throw new TimeParseException("method should be set to one of these values: PUT, PATCH, POST");
			}
			if (!StringUtil2.Tk(ctx.GetInput("formencoding")) && !StringUtil2.kC(ctx.GetInput("formencoding"), "URLENCODED") && !StringUtil2.kC(ctx.GetInput("formencoding"), "FORMDATA")) {
				throw new TimeParseException("formencoding should be set to one of these values: URLENCODED, FORMDATA");
			}
			HttpOperationHelper.ValidateInputs(ctx);
			InitializeValidation(ctx);
		}


		protected override void OnInitialize(MIRORELContext ctx) {
			String text = ctx.GetInput("method");
			// With no method input, a non-empty putdata selects PUT and anything else selects
			// POST.
			if (StringUtil2.Tk(text)) {
				if (!StringUtil2.Tk(ctx.GetInput("putdata"))) {
					text = "PUT";
				} else {
					text = "POST";
				}
			}
			if (StringUtil2.ky(text, "POST") && StringUtil2.V()) {
				StringUtil2.Eh(ctx, null);
			}
			context = ctx;
			MIRORELItem cItem = HttpOperationHelper.CreateRequestItem(ctx);
			bool flag = HttpOperationHelper.HandleNoThrowRedirect(cItem);
			HttpRequestSettings dd = HttpOperationHelper.CreateRequestOptions(ctx, cItem);
			HttpRequestProcessor resp = new HttpRequestProcessor(dd);
			// postdata takes precedence, and putdata is read only when postdata is empty.
			String text2 = ctx.GetInput("postdata");
			if (StringUtil2.Tk(text2)) {
				text2 = ctx.GetInput("putdata");
			}
			String text3 = ctx.GetInput("contenttype");
			String text4 = ctx.GetInput("version");
			TextBuilder2 ccNReset = new TextBuilder2();
			if (!StringUtil2.Tk(text2)) {
				// Inline data defaults to form encoding for POST and to text/html for PUT or
				// PATCH. Only form-encoded data is escaped, with TZ for OAuth 1.0 and Tq
				// otherwise.
				if (!text2.StartsWith("file://")) {
					if (StringUtil2.Tk(text3)) {
						if (StringUtil2.ky(text, "POST")) {
							text3 = "application/x-www-form-urlencoded";
						} else {
							text3 = "text/html";
						}
					}
					if (text3.Equals("application/x-www-form-urlencoded")) {
						if (!StringUtil2.Tk(text4) && text4.Equals("1.0")) {
							ccNReset.nwd(StringUtil2.TZ(text2));
						} else {
							ccNReset.nwd(StringUtil2.Tq(text2));
						}
					} else {
						ccNReset.nwd(text2);
					}
				} else {
					if (StringUtil2.Tk(text3)) {
						text3 = GetContentType(StringHelper.S(text2, 7));
					}
					ccNReset.nwd(text2);
				}
			} else if (ctx.GetInputCount("paramname") > 0) {
				int inputCount = ctx.GetInputCount("paramname");
				int inputCount2 = ctx.GetInputCount("paramvalue");
				// Names and values pair by index, so unequal counts are rejected before anything
				// is added.
				if (inputCount != inputCount2) {
					throw new TimeParseException("Mismatch between the paramname and paramvalue parameters.");
				}

				bool flag2 = StringUtil2.kC(ctx.GetInput("formencoding"), "FORMDATA");
				if (flag2) {
					dd.SetAcceptEncoding("MULTIPARTFORMDATA");
				}
				for (int i = 0; i < inputCount; i++) {
					String input = ctx.GetInput("paramname", i);
					String input2 = ctx.GetInput("paramvalue", i);
					if (flag2) {
						if (input2.StartsWith("file:///")) {
							try {
								resp.t(input, StringUtil2.k((BinaryValue)new BinaryInputStream(StringHelper.S(input2, "file:///".Length))));
							} catch (Exception) {
								throw new TimeParseException("Unable to open the file.");
							}
						} else {
							resp.D(input, input2);
						}
					} else {
						if (input2.StartsWith("file:///")) {
							throw new TimeParseException("file:///filename is only supported for FORMDATA formencoding (URLENCODED,FORMDATA).");
						}

						// Builds name=value pairs joined by &. For example, a=1 and b=2 give
						// a=1&b=2. Names are written raw, and values are escaped like inline form
						// data.
						if (i > 0) {
							ccNReset.nwd("&");
						}
						ccNReset.nwd(input);
						ccNReset.nwd("=");
						if (!StringUtil2.Tk(text4) && text4.Equals("1.0")) {
							ccNReset.nwd(StringUtil2.TZ(input2));
						} else {
							ccNReset.nwd(StringUtil2.Tq(input2));
						}
					}
				}
			}
			// Stays empty for FORMDATA parameters, whose values were added to resp directly, so no
			// text body is set then.
			if (ccNReset.t() > 0) {
				resp.P(ccNReset.ToString());
			}
			// The content type and the body read back from resp.ks() are given to the signature,
			// so both must be final before this point.
			if (!StringUtil2.Tk(text4) && (text4.Equals("1.0") || text4.Equals("2.0"))) {
				OAuthSettings bearerToken = OAuthSettings.CreateFromContext(ctx);
				bearerToken.SessionKey(text3);
				if (ccNReset.t() > 0) {
					bearerToken.PostData(resp.ks());
				}
				dd.SetHeader("Authorization", OAuthSignatureBuilder.W(bearerToken, text, dd.GetUrl()));
			}
			dd.SetContentType(text3);
			string value = "";
			try {
				// On a swallowed NOTHROW redirect failure, value stays empty, and the outputs
				// below still run.
				value = new ReceiverAdapter().c(resp, text);
			} catch (MIRORELException) {
				if (!flag || !HttpOperationHelper.IsRedirectStatus(resp)) {
					throw;
				}
			} finally {
				resp.Y();
			}
			ctx.SetOutput("statuscode", resp.kk());
			ctx.SetOutput("rss:guid", HttpOperationHelper.ToBase64(value));
			if (!resp.W().Equals("") && !resp.F().Equals("")) {
				ctx.SetOutput("ssl:issuer", resp.W());
				ctx.SetOutput("ssl:subject", resp.F());
			}
			HeaderCollection co = resp.N();
			HeaderCollection co2 = resp.i();
			HttpOperationHelper.SetCookieOutputs(ctx, co);
			HttpOperationHelper.SetHeaderOutputs(ctx, co2);
			ctx.SetOutput("content", value);
			ctx.PushItem(text + " to " + ctx.GetInput("url"), value);
		}


		/// <summary>
		/// Maps the extension string from nx(kq(cn(sPath), "")) by exact comparison. Only .txt,
		/// .xml, .jpg/.jpeg, .png and .json are known, and everything else, including a path with
		/// no extension, gives application/octet-stream.
		/// </summary>
		private static string GetContentType(string sPath) {
			string text = StringUtil2.nx(StringUtil2.kq(StringUtil2.cn(sPath), ""));
			if (text.Equals(".txt")) {
				return "text/plain";
			}
			if (text.Equals(".xml")) {
				return "application/xml";
			}
			if (text.Equals(".jpg") || text.Equals(".jpeg")) {
				return "image/jpeg";
			}
			if (text.Equals(".png")) {
				return "image/png";
			}
			if (text.Equals(".json")) {
				return "application/json";
			}
			return "application/octet-stream";
		}
	}
}
