/*
 * Calls the taxonomy SOAP web service under siteurl and outputs either term sets or the child
 * terms of one term. When termid is empty, Exec sends GetTermSets for the given term store and
 * term set. Otherwise it sends GetChildTermsInTerm for that term. The request is POSTed with at
 * most one cookie, and an empty response ends the operation with no output. Each result element
 * holds XML as encoded text, which is decoded and parsed again to read records. WriteItems renames
 * known attributes to lowercase outputs and pushes one item per non-empty record. IsTermSetRequest
 * decides both the request built and the response paths read, so the two always match.
 */
using System;

namespace OAuthClient
{
	/// <summary>
	/// Gets all term sets of a specific sspId or gets all child terms of a specific termId.
	/// </summary>
	internal class TermStoreOperation : MelmeTro.MIRORELOperation {
		
		public String Info() {
			return "";
		}
		public void Exec(MelmeTro.MIRORELContext context) {
			RequestDispatcher.RequireInput("siteurl", context);

			String siteURL = context.GetInput("siteurl");

			// A slash is added only when missing, so a siteurl with or without a trailing slash
			// gets exactly one separator before the service path.
			if (!siteURL.EndsWith("/")) {
				siteURL = siteURL + "/";
			}
			
			siteURL = siteURL + "_vti_bin/taxonomyclientservice.asmx"; 
			
			string termSetId = context.GetInput("termSetId");
			string termStoreId = context.GetInput("termStoreId");
			// lcid, dateTime and version fall back to fixed defaults when absent. termSetId,
			// termStoreId and termid have no default and may be empty.
			string lcid = RequestDispatcher.GetInputOrDefault("lcid", context, "1033");
			string dateTime = RequestDispatcher.GetInputOrDefault("dateTime", context, "1900-01-01T00:00:00");
			string version = RequestDispatcher.GetInputOrDefault("version", context, "1");
			
			string termId = context.GetInput("termid");

			string cookies = context.GetInput("cookies");

			HttpRequestSettings creds = new HttpRequestSettings(context.GetInputItem(), ProviderUtilities.GetLogger(context));

			creds.SetUrl(siteURL);

			if (!(StringUtil2.IsNullOrEmpty(cookies))) {

				// cookies is treated as a single name=value pair split at the first '='; for
				// example, a=b=c gives the name a and the value b=c.
				String key = StringHelper.Substring(cookies, 0, cookies.IndexOf("="));

				String value = StringHelper.Substring(cookies, cookies.IndexOf("=") + 1);

				creds.AddCookie(key, value);
			};

			// A SOAP 1.2 content type, matching the soap12 envelope built by both request
			// builders.
			creds.SetContentType("application/soap+xml");

			HttpRequestProcessor httpClient = new HttpRequestProcessor(creds);

			EventAdapter requester = new EventAdapter();

			// Only the presence of termid chooses the request; a termSetId alone still sends
			// GetTermSets.
			if (IsTermSetRequest(context)) {

				httpClient.SetRequestBody(BuildGetTermSetsRequest(termStoreId, termSetId, lcid, dateTime, version));

			} else {

				httpClient.SetRequestBody(BuildGetChildTermsRequest(termStoreId, termSetId, lcid, termId));
			}

			string responseString = null;

			try {
				responseString = requester.Send(httpClient, "POST");
			}
			catch (Exception ex) {
				if (!(StringUtil2.IsNullOrEmpty(responseString))) {
					throw new TimeParseException(responseString);
				}
				// Failures from Send are rethrown wrapped in TimeParseException, with the original
				// exception passed in.
				throw new TimeParseException(ex);
			}
			// An empty body ends Exec without pushing anything.
			if (StringUtil2.IsNullOrEmpty(responseString)) {
				return;
			}

			FeedConfigReader uzl = new FeedConfigReader(context, responseString);

			if (IsTermSetRequest(context)) {
				// Both results come back as XML-encoded text inside the SOAP element, so each is
				// decoded with XmlDecode and then parsed by a new reader.
				string termsets = StringUtil2.XmlDecode(uzl.ReadText("/soap:Envelope/soap:Body/GetTermSetsResponse/GetTermSetsResult"));
				
				string timestamps = StringUtil2.XmlDecode(uzl.ReadText("/soap:Envelope/soap:Body/GetTermSetsResponse/serverTermSetTimeStampXml"));
				
				if (!(StringUtil2.IsNullOrEmpty(termsets))) {

					uzl = new FeedConfigReader(context, termsets);
					
					// The option is set on each new reader, because every FeedConfigReader here is
					// created fresh.
					uzl.SetOption("DefaultOutputAll=true");
					
					// Term set records sit under /Container/TermStore/T.
					ItemList2 items = uzl.ReadRecords("/Container/TermStore/T");

					WriteItems(context, items);
				}

				if (!(StringUtil2.IsNullOrEmpty(timestamps))) {

					uzl = new FeedConfigReader(context, timestamps);

					uzl.SetOption("DefaultOutputAll=true");

					// Timestamp records from /Container/Node are pushed after the term sets, so
					// one Exec can push both kinds of item into the same output.
					ItemList2 items2 = uzl.ReadRecords("/Container/Node");

					WriteItems(context, items2);
				} 
			} else {

				// Child term records are read from /TermStore/T, which has no Container root.
				String terms = StringUtil2.XmlDecode(uzl.ReadText("/soap:Envelope/soap:Body/GetChildTermsInTermResponse/GetChildTermsInTermResult"));

				if (!(StringUtil2.IsNullOrEmpty(terms))) {

					uzl = new FeedConfigReader(context, terms);

					uzl.SetOption("DefaultOutputAll=true");

					ItemList2 items = uzl.ReadRecords("/TermStore/T");

					WriteItems(context, items);
				}
				
			}			
		}

		private bool IsTermSetRequest(MelmeTro.MIRORELContext context) {
			// termid alone decides the mode, and Exec calls this twice, once for the request and
			// once for the response.
			return StringUtil2.IsNullOrEmpty(context.GetInput("termid"));
		}

		/// <summary>
		/// Each list parameter is itself an XML fragment embedded as escaped text. For example,
		/// termStoreId s1 puts &lt;sspIds&gt;&lt;sspId&gt;s1&lt;/sspId&gt;&lt;/sspIds&gt;, encoded
		/// by XmlEncode, inside sharedServiceIds. An empty input leaves its wrapper element empty,
		/// while lcid goes in as plain text.
		/// </summary>
		private string BuildGetTermSetsRequest(string termStoreId, string termSetId, string lcid, string dateTime, string version) {
			TextBuilder2 soapReqString = new TextBuilder2();
			soapReqString.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			soapReqString.Append("<soap12:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soap12=\"http://www.w3.org/2003/05/soap-envelope\">");
			soapReqString.Append("<soap12:Body>");
			soapReqString.Append("<GetTermSets xmlns=\"http://schemas.microsoft.com/sharepoint/taxonomy/soap/\">");
			// The braces after each Append are plain blocks and do not change control flow.
			soapReqString.Append("<sharedServiceIds>"); {
				if (!(StringUtil2.IsNullOrEmpty(termStoreId))) {
					soapReqString.Append(StringUtil2.XmlEncode("<sspIds><sspId>" + termStoreId + "</sspId></sspIds>"));
				}
			}
			soapReqString.Append("</sharedServiceIds>");
			soapReqString.Append("<termSetIds>"); {
				if (!(StringUtil2.IsNullOrEmpty(termSetId))) {
					soapReqString.Append(StringUtil2.XmlEncode("<termSetIds><termSetId>" + termSetId + "</termSetId></termSetIds>"));
				}
			}
			soapReqString.Append("</termSetIds>");
			soapReqString.Append("<lcid>"); {
				if (!(StringUtil2.IsNullOrEmpty(lcid))) {
					soapReqString.Append(lcid);
				}
			}
			soapReqString.Append("</lcid>");
			soapReqString.Append("<clientTimeStamps>"); {
				if (!(StringUtil2.IsNullOrEmpty(dateTime))) {
					soapReqString.Append(StringUtil2.XmlEncode("<dateTimes><dateTime>" + dateTime + "</dateTime></dateTimes>"));
				}
			}
			soapReqString.Append("</clientTimeStamps>");
			soapReqString.Append("<clientVersions>"); {
				if (!(StringUtil2.IsNullOrEmpty(version))) {
					soapReqString.Append(StringUtil2.XmlEncode("<versions><version>" + version + "</version></versions>"));
				}
			}
			soapReqString.Append("</clientVersions>");
			soapReqString.Append("</GetTermSets></soap12:Body></soap12:Envelope>");
			return soapReqString.ToString();
		}

		/// <summary>
		/// Unlike the term set request, the values are appended as plain text without XmlEncode,
		/// and an empty value leaves its element empty.
		/// </summary>
		private string BuildGetChildTermsRequest(string termStoreId, string termSetId, string lcid, string termId) {
			TextBuilder2 soapReqString = new TextBuilder2();
			soapReqString.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			soapReqString.Append("<soap12:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soap12=\"http://www.w3.org/2003/05/soap-envelope\">");
			soapReqString.Append("<soap12:Body>");
			soapReqString.Append("<GetChildTermsInTerm xmlns=\"http://schemas.microsoft.com/sharepoint/taxonomy/soap/\">");
			soapReqString.Append(""); {
				if (!(StringUtil2.IsNullOrEmpty(termStoreId))) { 
					soapReqString.Append(termStoreId);
				}
			}
			soapReqString.Append("");
			soapReqString.Append("<termSetId>"); {
				if (!(StringUtil2.IsNullOrEmpty(termSetId))) {
					soapReqString.Append(termSetId);
				}
			}
			soapReqString.Append("</termSetId>");
			soapReqString.Append("<lcid>"); {
				if (!(StringUtil2.IsNullOrEmpty(lcid))) {
					soapReqString.Append(lcid);
				}
			}
			soapReqString.Append("</lcid>");
			soapReqString.Append("<termId>"); {
				if (!(StringUtil2.IsNullOrEmpty(termId))) {
					soapReqString.Append(termId);
				}
			}
			soapReqString.Append("</termId>");
			soapReqString.Append("</GetChildTermsInTerm></soap12:Body></soap12:Envelope>");
			return soapReqString.ToString();
		}

		/// <summary>
		/// Each record is a HeaderCollection. Recognized names, matched ignoring case, are written
		/// under lowercase output names, and any other key keeps its own name. Values are written
		/// through ToString.
		/// </summary>
		private void WriteItems(MelmeTro.MIRORELContext context, ItemList2 items) {
			for (int i = 0; i < items.Count(); i++) {
				HeaderCollection item = (HeaderCollection) items.Get(i);
				AttributeEnumerator enumeration = item.GetKeys();
				while (enumeration.HasNext()) {
					object key = enumeration.Next();
                    string key_str = key.ToString();
					object value = item.Get(key);
					
                    if (StringHelper.EqualsIgnoreCase(key_str, "ID")) {

						context.SetOutput("id", value.ToString());
					}
                    else if (StringHelper.EqualsIgnoreCase(key_str, "Description")) {

						context.SetOutput("description", value.ToString());

					}
                    else if (StringHelper.EqualsIgnoreCase(key_str, "NameInRequestedLang")) {

						context.SetOutput("nameinrequestedlang", value.ToString());

					}
                    else if (StringHelper.EqualsIgnoreCase(key_str, "IsOpen")) {

						context.SetOutput("isopen", value.ToString());

					}
                    else if (StringHelper.EqualsIgnoreCase(key_str, "IsTaggingAvailable")) {

						context.SetOutput("istaggingavailable", value.ToString());

					}
                    else if (StringHelper.EqualsIgnoreCase(key_str, "Deprecated")) {

						context.SetOutput("deprecated", value.ToString());

					}
                    else if (StringHelper.EqualsIgnoreCase(key_str, "InternalID")) {

						context.SetOutput("internalid", value.ToString());

					}
                    else if (StringHelper.EqualsIgnoreCase(key_str, "TermSetContact")) {

						context.SetOutput("termsetcontact", value.ToString());

					}
                    else if (StringHelper.EqualsIgnoreCase(key_str, "WssIdList")) {

						context.SetOutput("wssidlist", value.ToString());

					}
					
					else if (StringHelper.EqualsIgnoreCase(key_str, "ContainerDesc")) {

						context.SetOutput("containerdesc", value.ToString());

					}
                    else if (StringHelper.EqualsIgnoreCase(key_str, "SingleTermLabelDesc")) {

						context.SetOutput("singletermlabeldesc", value.ToString());

					}
                    else if (StringHelper.EqualsIgnoreCase(key_str, "IsDefaultLabel")) {

						context.SetOutput("isdefaultlabel", value.ToString());

					}
                    else if (StringHelper.EqualsIgnoreCase(key_str, "TermLabelValue")) {

						context.SetOutput("termlabelvalue", value.ToString());

					}
                    else if (StringHelper.EqualsIgnoreCase(key_str, "BelongsTo")) {

						context.SetOutput("belongsto", value.ToString());

					}
                    else if (StringHelper.EqualsIgnoreCase(key_str, "NameInRequestedLang")) {

						context.SetOutput("nameinrequestedlang", value.ToString());

					}
                    else if (StringHelper.EqualsIgnoreCase(key_str, "IsTaggingAvailable")) {

						context.SetOutput("istaggingavailable", value.ToString());

					}
					
					else if (StringHelper.EqualsIgnoreCase(key_str, "TermSetId")) {

						context.SetOutput("termsetid", value.ToString());

					}
                    else if (StringHelper.EqualsIgnoreCase(key_str, "PertainingToTerm")) {

						context.SetOutput("pertainingtoterm", value.ToString());

					}
                    else if (StringHelper.EqualsIgnoreCase(key_str, "TermPath")) {

						context.SetOutput("termpath", value.ToString());

					}
                    else if (StringHelper.EqualsIgnoreCase(key_str, "TermPathOfTermWithIds")) {

						context.SetOutput("termpathoftermwithids", value.ToString());

					}
					
					else if (StringHelper.EqualsIgnoreCase(key_str, "ChildTerms")) {

						context.SetOutput("childterms", value.ToString());

					}
                    else if (StringHelper.EqualsIgnoreCase(key_str, "HasChildTerms")) {

						context.SetOutput("haschildterms", value.ToString());

					}
                    else if (StringHelper.EqualsIgnoreCase(key_str, "termsetId")) {

						context.SetOutput("termsetid", value.ToString());

					}
					
					else {
						// An unrecognized key is written under its own name, so Name stays Name.
						context.SetOutput(key_str, value.ToString());
					}
				}if (item.GetCount() != 0) {
					context.PushItem();
				}
			}
		}
	}
}
