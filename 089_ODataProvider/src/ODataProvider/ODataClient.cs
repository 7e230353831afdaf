using System;
using EvdeFen.Sql;

namespace ODataProvider
{
	internal class ODataClient
	{
		protected internal IStreamContext Context;

		protected internal string TimezoneName;

		protected internal bool UseIdUrl;

		private ContentItem result;

		/// <summary>
		/// A map of the properties that includes the properties and their types.
		/// This map is used to create the atom entry for the entity which allows us to do updates and creates within a batch request.
		/// </summary>
		protected internal KeyValueMap<string, ColumnMetadata> Properties = new KeyValueMap<string, ColumnMetadata>();

		/// <summary>
		/// Property for character encoding of the response data.
		/// </summary>
		protected internal string Charset = "utf-8";

		protected internal string ServiceRoot = "";

		/// <summary>
		/// This keeps track of whether the format used for the OData feed is ATOM, XML, or JSON.
		/// ATOM and XML map to the same internal representation.
		/// </summary>
		protected internal string Format = "";

		/// <summary>
		/// These properties are used to convert date and time values to the format specified here.
		/// </summary>
		protected internal string DateFormat = "yyyy-MM-dd";
		protected internal string TimeFormat = "HH:mm:ss";
		protected internal string DateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss";
		protected internal string DateTimeOffsetFormat = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";

		/// <summary>
		/// Variable storing the ODataVersion to be used to create/send the requests correctly.
		/// We can use -1 to indicate we should try to dynamically detect.
		/// </summary>
		protected internal double ODataVersion = -1;

		/// <summary>
		/// Constructor.
		/// </summary>
		public ODataClient()
		{
		}

		public ODataClient(IStreamContext context)
		{
			Context = context;
			// Set up the date, time, and timestamp format properties if they are set.
			if (!StringUtil.Nm(Context.pp("TimeFormat")))
			{
				TimeFormat = Context.pp("TimeFormat");
			}
			if (!StringUtil.Nm(Context.pp("DateTimeFormat")))
			{
				DateTimeFormat = Context.pp("DateTimeFormat");
			}
			if (!StringUtil.Nm(Context.pp("DateFormat")))
			{
				DateFormat = Context.pp("DateFormat");
			}
			if (!StringUtil.Nm(Context.pp("DateTimeOffsetFormat")))
			{
				DateTimeOffsetFormat = Context.pp("DateTimeOffsetFormat");
			}
			if (!StringUtil.Nm(Context.pp("ConvertToTimezone")))
			{
				TimezoneName = Context.pp("ConvertToTimezone");
			}
			if (!StringUtil.Nm(Context.pp("useidurl")))
			{
				UseIdUrl = StringUtil.Tx(Context.pp("useidurl"), UseIdUrl);
			}
		}// end constructor

		public void SendRequest(string url, string queryType, string method)
		{
			SetCharset(Context.pp("charset"));
			RequestConfig config = new RequestConfig(Context.pe(), HashUtil.WJ(Context));
			// Now we must set the log target for this connection.
			config.SetLogger((ILogger)Context.DV("logger"));
			if (StringUtil.Nm(method))
			{
				method = "GET";
			}
			else
			{
				method = method.ToUpper();
			}
			string count = Context.pp("count");
			// Generate the URL into which we are sending the request and reading the response.
			if (queryType.Equals("search") || queryType.Equals("id") || queryType.Equals("entityhref"))
			{
				if (!StringUtil.Nm(ServiceRoot))
				{
					url = BuildUrl(ServiceRoot, queryType);
				}
				else
				{
					url = BuildUrl(url, queryType);
				}
			}
			else
			{
				url = ValidateUrl(url);
			}
			ODataReader reader = new ODataReader(Context);
			if (StringUtil.Nm(ServiceRoot) && !StringUtil.Nm(Context.pp("baseurl")))
			{
				ServiceRoot = Context.pp("baseurl");
			}
			if (!ServiceRoot.EndsWith("/"))
			{
				ServiceRoot = ServiceRoot + "/";
			}
			// Check to see if this is a query for one specific entity
			if (queryType.Equals("id"))
			{
				reader.ParseEnabled = true;
			}
			if ("Singleton".Equals(Context.pp("kind")))
			{
				reader.IsComplete = true;
			}
			if (!StringUtil.Nm(Context.pp("collectionformat")))
			{
				reader.CollectionFormat = Context.pp("collectionformat").ToLower();
			}
			if (!StringUtil.Nm(Context.pp("pushOnNavigation")))
			{
				reader.NavigationName = Context.pp("pushOnNavigation");
			}
			if (StringUtil.Nm(count) || !count.ToLower().Equals("countonly"))
			{
				AddAcceptHeader(config);
			}
			AddVersionHeaders(config);
			url = StringUtil.Ty(url, "&apos;", "'");
			string postData = Context.pp("postdata");
			if (StringUtil.Nm(postData))
			{
				postData = "";
			}
			ResponsePayload response = null;
			if (method.Equals("POST"))
			{
				response = ExecuteRequest(url, "", config, reader, method, false, queryType);
			}
			else if (method.Equals("GET"))
			{
				response = ExecuteRequest(url, "", config, reader, "GET", false, queryType);
			}
			else if (method.Equals("PUT"))
			{
				response = ExecuteRequest(url, postData, config, reader, "PUT", false, queryType);
			}
			else
			{
				config.AddHeader("x-http-method", method);
				response = ExecuteRequest(url, "", config, reader, "POST", false, queryType);
			}
			byte[] data = response.Data;
			if (!StringUtil.Nm(count) && count.ToLower().Equals("countonly"))
			{
				int offset = 0;
				if ((response.Data.Length >= 3) && (data[0] == Utf8Bom[0]) && (data[1] == Utf8Bom[1]) && (data[2] == Utf8Bom[2]))
				{
					offset = 3;
				}
				Context.ph().DI(true);
				Context.ph().Lc("count", StringUtil.NJ(data, offset, data.Length - offset));
				Context.pY();
			}
		}// end processrequest()

		public virtual ContentItem GetResult()
		{
			return result;
		}

		public virtual void ResetResult()
		{
			result = null;
		}

		public void LoadFeed(bool collect)
		{
			LoadMetadataOrFeed(collect, false);
		}

		public void LoadMetadataOrFeed(bool collect, bool jsonMetadata)
		{
			SetCharset(Context.pp("charset"));
			// Check to see if the FeedURL is set, we will just return
			// the actual feed document NOT the modified metadata.
			if (!StringUtil.Nm(Context.pp("FeedURL")))
			{
				FeedParser feedParser = new FeedParser(Context);
				feedParser.OnContentType(Context.pp("FeedURL"));
				RequestConfig feedConfig = new RequestConfig(Context.pe(), HashUtil.WJ(Context));
				// Now we must set the log target for this connection.
				feedConfig.SetLogger((ILogger)Context.DV("logger"));
				AddVersionHeaders(feedConfig);
				this.ExecuteRequest(Context.pp("FeedURL"), "", feedConfig, feedParser, "GET", false, "");
				feedParser.Close();
				result = feedParser.GetResult();
				return;
			}
			Format = "XML";
			// Handle the case where the user wants us to convert the metadata document
			// and return the modified document.
			MetadataParser parser = new MetadataParser(Context);
			((ODataClient)parser).SetODataVersion("" + ODataVersion);
			parser.SetFormat(Format);
			parser.SetCollecting(collect);
			// If they point to a file with the _metadatafile property then we will read that instead of
			// hitting the odata service.
			if (!StringUtil.Nm(Context.pp("_metadatafile")))
			{
				parser.OnWhitespace(Context.pp("_metadatafile"));
			}
			else
			{
				string metadataUrl = "";
				// Check to see if the _odataserviceurl connection property is specified, if it is we simply
				// append the metadata part of the URL
				if (!StringUtil.Nm(Context.pp("_odataserviceurl")))
				{
					metadataUrl = BuildUrl(Context.pp("_odataserviceurl"), "metadata");
				}
				// Check the service root now, before the url property since the url property might be the FeedURL property.
				else if (!StringUtil.Nm(ServiceRoot))
				{
					metadataUrl = BuildUrl(ServiceRoot, "metadata");
				}
				else
				{
					metadataUrl = BuildUrl(Context.pp("url"), "metadata");
				}
				RequestConfig config = new RequestConfig(Context.pe(), HashUtil.WJ(Context));
				// Now we must set the log target for this connection.
				config.SetLogger((ILogger)Context.DV("logger"));
				if (StringUtil.Tx(Context.pp("getannotations"), false))
				{
					SqlStringBuilder builder = new SqlStringBuilder();
					if (config.GetHeaders().ContainsKey("Prefer"))
					{
						builder.OGI(config.GetHeaders().B("Prefer")).OGI(",");
					}
					builder.OGI("odata.include-annotations=\"*\"");
					config.GetHeaders().S("Prefer", builder.ToString());
				}
				AddVersionHeaders(config);
				if (config.GetHeaders().Contains("accept"))
				{
					config.GetHeaders().Remove("accept");
				}
				// Set the accept header to the atom and xml types if requested.
				if (jsonMetadata)
				{
					config.GetHeaders().S("Accept", "application/atom+xml,application/atomsvc+xml,application/xml");
				}
				try
				{
					this.ExecuteRequest(metadataUrl, "", config, parser, "GET", false, "");
				}
				catch (System.Exception ex)
				{
					if (StringUtil.TI(StringUtil.CJ(ex), "404", false))
					{
						metadataUrl = GetMetadataEndpoint();
						if (!StringUtil.Nm(metadataUrl))
						{
							DoMetadataRequest(parser, config, metadataUrl);
						}
						// If not successful get next available server
						else
						{
							Context.LV(new ODataReset(), Context.pe());
							// try second time
							metadataUrl = GetMetadataEndpoint();
							if (!StringUtil.Nm(metadataUrl))
							{
								DoMetadataRequest(parser, config, metadataUrl);
							}
							else
							{
								throw new ConnectorException("404", StringUtil.CJ(ex), ex);
							}
						}
					}
					else
					{
						throw new ConnectorException("404", StringUtil.CJ(ex), ex);
					}
				}
				result = parser.GetResult();
				((ODataClient)parser).ResetResult();
			}
			parser.Finish();
		}

		/// <summary>
		/// This method reads the service root URL for the service and returns the metadata endpoint.
		/// </summary>
		private string GetMetadataEndpoint()
		{
			return (string)HashUtil.eW(HashUtil.WB(Context), "@odata.context");
		}// end getMetadataEndpoint()

		/// <summary>
		/// This method executes a request to the metadata endpoint.
		/// </summary>
		private void DoMetadataRequest(MetadataParser parser, RequestConfig config, string metadataUrl)
		{
			// Before sending we need to reset the parser.
			parser.ResetResult();
			this.ExecuteRequest(metadataUrl, "", config, parser, "GET", false, "");
		}// end doMetadataRequest()

		public void LoadServiceDocument()
		{
			SetCharset(Context.pp("charset"));
			RequestConfig config = new RequestConfig(Context.pe(), HashUtil.WJ(Context));
			// Now we must set the log target for this connection.
			config.SetLogger((ILogger)Context.DV("logger"));
			string serviceUrl = "";
			if (!StringUtil.Nm(Context.pp("_odataserviceurl")))
			{
				serviceUrl = Context.pp("_odataserviceurl");
			}
			else if (!StringUtil.Nm(ServiceRoot))
			{
				serviceUrl = ValidateUrl(ServiceRoot);
			}
			else if (!StringUtil.Nm(Context.pp("FeedURL")))
			{
				serviceUrl = ValidateUrl(Context.pp("FeedURL"));
			}
			else
			{
				serviceUrl = ValidateUrl(Context.pp("url"));
			}
			if (StringUtil.Nm(ServiceRoot))
			{
				ServiceRoot = serviceUrl;
			}
			if (Format.Equals("ATOM") || Format.Equals("XML"))
			{
				config.AddHeader("accept", "application/atom+xml,application/atomsvc+xml,application/xml");
			}
			else if (Format.Equals("JSON"))
			{
				config.GetHeaders().S("accept", "application/json");
			}
			AddVersionHeaders(config);
			ServiceDocumentHandler handler = new ServiceDocumentHandler(Context);
			handler.SetSortEntries(true);
			handler.ServiceRoot = serviceUrl;
			if (!handler.ServiceRoot.EndsWith("/"))
			{
				handler.ServiceRoot = handler.ServiceRoot + "/";
			}
			if (!StringUtil.Nm(Context.pp("FeedURL")))
			{
				handler.SetSkipping(true);
			}
			// Now we will append the url params if they have been set.
			else if (!StringUtil.Nm(Context.pp("customurlparams")))
			{
				serviceUrl = serviceUrl + "?" + Context.pp("customurlparams");
			}
			this.ExecuteRequest(serviceUrl, "", config, handler, "GET", false, "");
			handler.EndDocument();
		}// end handleFeedUrl

		public void Insert(string method)
		{
			SetCharset(Context.pp("charset"));
			RequestConfig config = new RequestConfig(Context.pe(), HashUtil.WJ(Context));
			// Now we must set the log target for this connection.
			config.SetLogger((ILogger)Context.DV("logger"));
			if (Format.Equals(""))
			{
				Format = "XML";
			}
			if (StringUtil.Nm(method))
			{
				method = "POST";
			}
			else
			{
				method = method.ToUpper();
			}
			string url = "";
			if (!StringUtil.Nm(ServiceRoot))
			{
				url = BuildUrl(ServiceRoot, "insert");
			}
			else
			{
				url = BuildUrl(Context.pp("url"), "insert");
			}
			AddRequestDigest(config, url);
			// Now we must store the properties from the statement.
			ReadProperties();
			string postData = Context.pp("postdata");
			if (postData == null)
			{
				postData = "";
			}
			AddAcceptHeader(config);
			AddVersionHeaders(config);
			// Now let's add any links if they are specified.
			string links = GetLinks(Context);
			//
			// Now we need to build the image (which is either an atom entry or JSON encoding of the insert, this is defined in the OData
			// spec).
			//
			if (Format.Equals("ATOM") || Format.Equals("XML"))
			{
				config.SetContentType("application/atom+xml");
			}
			else
			{
				config.SetContentType("application/json");
			}
			if (StringUtil.Nm(postData))
			{
				if (Format.Equals("ATOM") || Format.Equals("XML"))
				{
					postData = ODataFormatter.BuildXmlEntry("", links, "", Context.pp("schemanamespace"), Context.pp("entityname"), Properties, ODataVersion, GetBodyFormat(ODataVersion), "insert");
				}
				else
				{
					postData = ODataFormatter.BuildJsonEntry("", links, "", Context.pp("schemanamespace"), Context.pp("entityname"), Properties, ODataVersion, GetBodyFormat(ODataVersion), StringUtil.Tx(Context.pp("excludeType"), false), "insert");
				}
			}
			ODataReader reader = new ODataReader(Context);
			reader.ParseEnabled = true;
			if (!StringUtil.Nm(Context.pp("collectionformat")))
			{
				reader.CollectionFormat = Context.pp("collectionformat").ToLower();
			}
			ResponsePayload response = null;
			if (method.Equals("POST"))
			{
				response = this.ExecuteRequest(url, postData, config, reader, "POST", false, "");
			}
			else if (method.Equals("PUT"))
			{
				response = this.ExecuteRequest(url, postData, config, reader, "PUT", false, "");
			}
			else
			{
				config.AddHeader("x-http-method", method);
				response = this.ExecuteRequest(url, postData, config, reader, "POST", false, "");
			}
			// Handle 204 statusCode to get the ETag back in the HttpRequest.
			MetadataRequest request = response.Source;
			if (request.P().ContainsKey("etag"))
			{
				Context.hz("entry:entry_etag", (string)request.P().B("etag"));
			}
			if (request.y() == 204)
			{
				// We need to now set the id on this, for later use.
				if (request.P().ContainsKey("odata-entityid"))
				{
					Context.hz("id", (string)request.P().B("odata-entityid"));
				}
				Context.pY();
			}
		}// end handleInsert

		/// <summary>
		/// Method called to build the body format provider, this must be done after looking at the odataversion
		/// connection property since this is used to determine the mechanism through which to build the bodies.
		/// </summary>
		private EdmTypeRule GetBodyFormat(double version)
		{
			EdmTypeRule bodyFormat = (EdmTypeRule)Context.DV("odatabodyformat");
			if (bodyFormat == null)
			{
				if (version <= 3)
				{
					bodyFormat = new IntegerRangeRule();
				}
				else
				{
					bodyFormat = new NumericRangeRule();
				}
				bodyFormat.SetNullable(true);
				bodyFormat.SetKey(true);
			}
			// Deal with the case where the caller does not set it
			if (StringUtil.Nm(bodyFormat.GetSchemaName()))
			{
				bodyFormat.SetNames(DateFormat, DateTimeFormat, TimeFormat, DateTimeOffsetFormat, TimezoneName);
			}
			return bodyFormat;
		}

		public void Update(string method)
		{
			SetCharset(Context.pp("charset"));
			RequestConfig config = new RequestConfig(Context.pe(), HashUtil.WJ(Context));
			// Now we must set the log target for this connection.
			config.SetLogger((ILogger)Context.DV("logger"));
			if (Format.Equals(""))
			{
				Format = "XML";
			}
			if (StringUtil.Nm(method))
			{
				if (ODataVersion >= 3)
				{
					method = "PATCH";
				}
				else
				{
					method = "MERGE";
				}
			}
			else
			{
				method = method.ToUpper();
			}
			// The id SHOULD BE AN ABSOLUTE URI.
			string url = "";
			if (!StringUtil.Nm(Context.pp("id")))
			{
				url = ValidateUrl(Context.pp("id"));
			}
			else
			{
				throw new HttpRequestException("You must specify the id in order to perform an update operation.");
			}
			if (!StringUtil.Nm(Context.pp("customurlparams")))
			{
				url = url + "?" + Context.pp("customurlparams");// Check for the customurlparams
			}
			AddRequestDigest(config, url);
			AddAcceptHeader(config);
			AddVersionHeaders(config);
			if (Format.Equals("JSON"))
			{
				config.SetContentType("application/json");
			}
			else
			{
				config.SetContentType("application/xml");
			}
			bool useETags = true;
			if (!StringUtil.Nm(Context.pp("useetags")))
			{
				useETags = ValueParser.ParseBool(Context.pp("useetags"));
			}
			if (useETags)
			{
				if (!StringUtil.Nm(Context.pp("etag")))
				{
					config.AddHeader("If-Match", Context.pp("etag"));
				}
				else
				{
					config.AddHeader("If-Match", "*");
				}
			}
			// Now we must store the properties from the statement.
			ReadProperties();
			string postData = Context.pp("postdata");
			if (postData == null)
			{
				postData = "";
			}
			// Now let's add any links if they are specified.
			string links = GetLinks(Context);
			if (Format.Equals("ATOM") || Format.Equals("XML"))
			{
				config.SetContentType("application/atom+xml");
			}
			else
			{
				config.SetContentType("application/json");
			}
			if (StringUtil.Nm(postData))
			{
				if (Format.Equals("ATOM") || Format.Equals("XML"))
				{
					postData = ODataFormatter.BuildXmlEntry(url, links, "", Context.pp("schemanamespace"), Context.pp("entityname"), Properties, ODataVersion, GetBodyFormat(ODataVersion), "update");
				}
				else
				{
					postData = ODataFormatter.BuildJsonEntry("", links, "", Context.pp("schemanamespace"), Context.pp("entityname"), Properties, ODataVersion, GetBodyFormat(ODataVersion), StringUtil.Tx(Context.pp("excludeType"), false), "insert");
				}
			}
			ResponsePayload response;
			if (method.Equals("POST") || method.Equals("PATCH") || method.Equals("PUT"))
			{
				response = this.ExecuteRequest(url, postData, config, null, method, false, "id");
			}
			else
			{
				config.AddHeader("x-http-method", method);
				response = this.ExecuteRequest(url, postData, config, null, "POST", false, "id");
			}
			if (!this.IsValidWriteStatus(response.Source))
			{
				throw new InternalException("The specified entity does not exist.");
			}
			// Since we are returning a response we should set the success property as well.
			Context.hz("success", "true");
			// We will return the ID of the resource that was updated.
			Context.hz("id", Context.pp("id"));
			Context.pY();
		}// end handleUpdate

		public void Delete(string method)
		{
			SetCharset(Context.pp("charset"));
			RequestConfig config = new RequestConfig(Context.pe(), HashUtil.WJ(Context));
			// Now we must set the log target for this connection.
			config.SetLogger((ILogger)Context.DV("logger"));
			// The id SHOULD BE AN ABSOLUTE URI.
			string url = "";
			if (StringUtil.Nm(method))
			{
				method = "DELETE";
			}
			else
			{
				method = method.ToUpper();
			}
			if (!StringUtil.Nm(Context.pp("id")))
			{
				url = ValidateUrl(Context.pp("id"));
			}
			else
			{
				throw new HttpRequestException("You must specify the id in order to perform a delete operation.");
			}
			if (!StringUtil.Nm(Context.pp("customurlparams")))
			{
				url = url + "?" + Context.pp("customurlparams");// Check for the customurlparams
			}
			AddRequestDigest(config, url);
			AddVersionHeaders(config);
			bool useETags = true;
			if (!StringUtil.Nm(Context.pp("useetags")))
			{
				useETags = ValueParser.ParseBool(Context.pp("useetags"));
			}
			if (useETags)
			{
				if (!StringUtil.Nm(Context.pp("etag")))
				{
					config.AddHeader("If-Match", Context.pp("etag"));
				}
				else
				{
					config.AddHeader("If-Match", "*");
				}
			}
			ResponsePayload response;
			if (method.Equals("POST"))
			{
				response = this.ExecuteRequest(url, "", config, null, "POST", false, "id");
			}
			else if (method.Equals("DELETE"))
			{
				response = this.ExecuteRequest(url, "", config, null, "DELETE", false, "id");
			}
			else
			{
				config.AddHeader("x-http-method", method);
				response = this.ExecuteRequest(url, "", config, null, "POST", false, "id");
			}
			if (!this.IsValidWriteStatus(response.Source))
			{
				throw new InternalException("The specified entity does not exist.");
			}
		}

		public void ExecuteBatch()
		{
			RequestConfig config = new RequestConfig(Context.pe(), HashUtil.WJ(Context));
			// Now we must set the log target for this connection.
			config.SetLogger((ILogger)Context.DV("logger"));
			string batchUrl = "";
			// We need to create the URL to send the request into.
			if (!StringUtil.Nm(ServiceRoot))
			{
				batchUrl = ServiceRoot + (ServiceRoot.EndsWith("/") ? "" : "/") + "$batch";
			}
			else
			{
				batchUrl = Context.pp("url") + (Context.pp("url").EndsWith("/") ? "" : "/") + "$batch";
			}
			if (!StringUtil.Nm(Context.pp("customurlparams")))
			{
				batchUrl = batchUrl + "?" + Context.pp("customurlparams");// Check for the customurlparams
			}
			bool continueOnError = false;
			if (!StringUtil.Nm(Context.pp("continueonerror")))
			{
				continueOnError = StringUtil.Tx(Context.pp("continueonerror"), false);
			}
			AddVersionHeaders(config);
			if ((ODataVersion >= 4) & continueOnError)
			{
				config.AddHeader("Prefer", "odata.continue-on-error=\"true\"");
			}
			string postData = Context.pp("postdata");
			string batchId = Context.pp("batchid");
			// Multipart body doesn't require quotes even if boundaries contain special characters.
			config.SetContentType("multipart/mixed; boundary=batch_" + batchId);
			// Here we must get the response as a MIME message.
			ResponsePayload response = this.ExecuteRequest(batchUrl, postData, config, null, "POST", true, "");
			// Go through each response and parse it.
			this.EvaluateBatchResponse("Content-Type: " + response.Source.H(), response.Text, continueOnError);
		}// end evaluateBatchResponses

		private void EvaluateBatchResponse(string contentType, string body, bool continueOnError)
		{
			MultipartReader multipart = new MultipartReader();
			multipart.Q(contentType);
			multipart.A(body);
			multipart.N("MaxParts=-1");
			multipart.m();
			for (int partIndex = 0; partIndex < multipart.B(); partIndex++)
			{
				string partType = multipart.o(partIndex);
				string partBody = multipart.d(partIndex);
				string entityId = null;
				if (!StringUtil.Nm(partType) && partType.ToLower().Contains("multipart/mixed"))
				{
					// This is a changeset, call the same method with the changeset part.
					EvaluateBatchResponse(multipart.R(partIndex), partBody, continueOnError);
				}
				else
				{
					string[] lines = StringUtil.NU(partBody, "\r\n");
					string responseFormat = "";
					foreach (string line in lines)
					{
						if (line.StartsWith("OData-EntityId"))
						{
							entityId = StringUtil2.d(line, line.IndexOf("http"));
						}
						if (responseFormat.Equals("") && line.ToLower().StartsWith("content-type:"))
						{
							if (line.IndexOf("atom") > 0 || line.IndexOf("xml") > 0)
							{
								responseFormat = "XML";
							}

							if (line.IndexOf("json") > 0)
							{
								responseFormat = "JSON";
							}
						}
					}
					if (partBody.Contains("\r\n\r\n"))
					{
						// HTTP-Response uses \r\n\r\n as a separator.
						string content = StringUtil2.d(partBody, partBody.IndexOf("\r\n\r\n") + 2);
						ODataReader reader = new ODataReader(Context);
						reader.SetFormat(responseFormat);
						string error = XmlNavigator.ApplyFilters(content, responseFormat, "", "", StringUtil.GN(ErrorPathTable.ErrorMessagePaths), StringUtil.GN(ErrorPathTable.ErrorCodePaths), null);
						if (!StringUtil.Nm(error) & continueOnError)
						{
							Context.hz("error_message", error);
							Context.pY();
						}
						else
						{
							if (!StringUtil.Nm(error))
							{
								throw new HttpRequestException(error);
							}
							if (StringUtil.Nm(content) || content.Equals("\r\n"))
							{
								if (!StringUtil.Nm(entityId))
								{
									foreach (string segment in ODataFormatter.SplitTypeArguments(entityId))
									{
										int separator = segment.IndexOf('=');
										if (separator == -1)
										{
											Context.hz("@id_", segment);
										}
										else
										{
											Context.hz(StringUtil2.d(segment, 0, separator), StringUtil2.d(segment, separator + 1));
										}
									}
									Context.pY();
								}
								else
								{
									Context.hz("success", "true");
									Context.pY();
								}
							}
							else
							{
								// For the case of the returning query we must push the data onto a feed and read it.
								reader.IsComplete = true;
								reader.ProcessText(content);
								reader.Finish();
							}
						}
					}
				}
			}
		}// end evaluateBatchResponses

		public void Invoke(string url)
		{
			SetCharset(Context.pp("charset"));
			RequestConfig config = new RequestConfig(Context.pe(), HashUtil.WJ(Context));
			// Now we must set the log target for this connection.
			config.SetLogger((ILogger)Context.DV("logger"));
			string method = Context.pp("");
			ODataReader reader = new ODataReader(Context);
			AddVersionHeaders(config);
			url = StringUtil.Ty(url, "&apos;", "'");
			string postData = Context.pp("postdata");
			if (StringUtil.Nm(postData))
			{
				postData = "";
			}
			if (Format.Equals("ATOM") || Format.Equals("XML"))
			{
				config.SetContentType("application/atom+xml");
			}
			else
			{
				config.SetContentType("application/json");
			}
			this.ExecuteRequest(url, postData, config, reader, method, false, "");
		}

		public void ReadLinkReferences(string entityUrl, string navigationName)
		{
			RequestConfig config = new RequestConfig(Context.pe(), HashUtil.WJ(Context));
			// Now we must set the log target for this connection.
			config.SetLogger((ILogger)Context.DV("logger"));
			if (!entityUrl.EndsWith("/"))
			{
				entityUrl += "/";
			}
			string linksUrl = entityUrl + "$links/" + navigationName;
			if (ODataVersion >= 4)
			{
				linksUrl = entityUrl + navigationName + "/$ref/";
			}
			ResponsePayload response = this.ExecuteRequest(linksUrl, "", config, null, "GET", true, "");
			string contentType = response.Source.H();
			ItemList2<string> paths = new ItemList2<string>();
			ArgumentList nameMap = new ArgumentList();
			if (contentType.Contains("json"))
			{
				JsonStream jsonStream = new JsonStream(Context);
				paths.Add("/json");
				paths.Add("/json/value");
				nameMap.S("/json/url", "uri");
				nameMap.S("/json/value/url", "uri");
				nameMap.S("/json/[@odata.id]", "uri");
				nameMap.S("/json/value/[@odata.id]", "uri");
				jsonStream.SetValueCapture(false);
				jsonStream.SetElementMap(nameMap);
				jsonStream.SetContentType(contentType);
				jsonStream.SetPaths(paths);
				jsonStream.WriteString(response.Text);
				jsonStream.FinishWriting();
				return;
			}
			if (contentType.Contains("xml"))
			{
				XmlStream xmlStream = new XmlStream(Context);
				paths.Add("/uri");
				paths.Add("/links/uri");
				paths.Add("/feed/ref");
				paths.Add("/ref");
				nameMap.S("/links/uri", "uri");
				nameMap.S("/uri", "uri");
				nameMap.S("/ref@id", "uri");
				nameMap.S("/feed/ref@id", "uri");
				xmlStream.SetWritingEnabled(false);
				xmlStream.SetAttributeMap(nameMap);
				((XmlStreamBase)xmlStream).SetMarkup(contentType);
				xmlStream.Initialize(paths);
				xmlStream.WriteString(response.Text);
				xmlStream.Finish();
			}
		}

		public void AddLink(string entityUrl, string targetUrl, string navigationName)
		{
			SetCharset(Context.pp("charset"));
			RequestConfig config = new RequestConfig(Context.pe(), HashUtil.WJ(Context));
			// Now we must set the log target for this connection.
			config.SetLogger((ILogger)Context.DV("logger"));
			config.SetContentType("application/xml");
			// Check if it is an odata 4 single association link
			string linkUrl = entityUrl + "$links/" + navigationName;
			if (ODataVersion >= 4)
			{
				linkUrl = entityUrl + navigationName + "/$ref/";
			}
			string method = "POST";
			if (!StringUtil.Nm(Context.pp("method")))
			{
				method = Context.pp("method");
			}
			Format = Context.pp("format").ToLower();
			string body = "";
			if (Format.Contains("json"))
			{
				config.SetContentType("application/json");
				if (ODataVersion < 4)
				{
					body = "{ \"url\": \"" + targetUrl + "\" }";
				}
				else
				{
					body = "{ \"@odata.id\": \"" + targetUrl + "\" }";
				}
			}
			else if (Format.Contains("xml"))
			{
				config.SetContentType("application/xml");
				if (ODataVersion < 4)
				{
					body = "<uri xmlns=\"http://schemas.microsoft.com/ado/2007/08/dataservices\">" + targetUrl + "</uri>";
				}
				else
				{
					body = "<ref xmlns=\"http://docs.oasis-open.org/odata/ns/metadata\" id=\"" + targetUrl + "\"/>";
				}
			}
			this.ExecuteRequest(linkUrl, body, config, null, method, false, "");
		}// end setNavigationLink

		public void DeleteLink(string entityUrl, string navigationName)
		{
			SetCharset(Context.pp("charset"));
			RequestConfig config = new RequestConfig(Context.pe(), HashUtil.WJ(Context));
			// Now we must set the log target for this connection.
			config.SetLogger((ILogger)Context.DV("logger"));
			if (!entityUrl.EndsWith("/"))
			{
				entityUrl += "/";
			}
			string linkUrl = entityUrl + "$links/" + navigationName;
			if (ODataVersion >= 4)
			{
				linkUrl = entityUrl + Context.pp("destinationentityset") + "/$ref" + (StringUtil.Nm(navigationName) ? "" : "?$id=" + navigationName);
			}
			config.SetUrl(linkUrl);
			this.ExecuteRequest(linkUrl, "", config, null, "DELETE", false, "");
		}

		private string ValidateUrl(string url)
		{
			if (StringUtil.Nm(url) || (url.ToLower().IndexOf("https://") == -1 && url.ToLower().IndexOf("http://") == -1))
			{
				throw new HttpRequestException("The url must be a valid http or https url.");
			}
			return url;
		}

		public string BuildUrl(string url, string kind)
		{
			string baseUrl = ValidateUrl(url);
			string fullUrl = "";
			if (!baseUrl.EndsWith("/") && !(kind.Equals("id")) && !(kind.Equals("entityhref")))
			{
				baseUrl += "/";
			}// Means we want the metadata url
			if (kind.Equals("metadata"))
			{
				fullUrl = baseUrl + "$metadata";
				if (!StringUtil.Nm(Context.pp("customurlparams")))
				{
					fullUrl = fullUrl + "?" + Context.pp("customurlparams");
				}
			}
			else if (kind.Equals("insert"))
			{// For insert we only need the base url and the entityset name to figure out where to go.
				if (!StringUtil.Nm(Context.pp("customUrl")))
				{
					fullUrl = Context.pp("customUrl");
				}
				else
				{
					fullUrl = baseUrl + StringUtil.Nw(Context.pp("entityset"));
				}
				if (!StringUtil.Nm(Context.pp("customurlparams")))
				{
					fullUrl = fullUrl + "?" + Context.pp("customurlparams");
				}
			}
			else if (kind.Equals("search") || kind.Equals("id") || kind.Equals("entityhref"))
			{
				// We have the option to specify a directurl which allows us to make a call to a specific URL.
				if (!StringUtil.Nm(Context.pp("directurl")))
				{
					return ValidateUrl(Context.pp("directurl"));
				}
				string query = "";
				string expand = "";
				if (!StringUtil.Nm(Context.pp("expand")))
				{
					expand = Context.pp("expand");
					if (expand.StartsWith("Inline"))
					{
						expand = StringUtil2.d(expand, 6, expand.Length);
						expand = StringUtil.Ty(expand, ",Inline", "");
					}
				}
				// See if they used the count option
				string count = Context.pp("count");
				if (kind.Equals("id"))
				{
					query = baseUrl + "?";
				}
				else
				{
					if (kind.Equals("entityhref"))
					{
						query = baseUrl;
					}
					else
					{
						if (StringUtil.Nm(Context.pp("entityset")))
						{
							throw new HttpRequestException("Either specify a directurl, or enter the entityset and url to the Odata services file.");
						}
						else
						{
							query = baseUrl + StringUtil.Nw(Context.pp("entityset"));
						}
					}
					if (!StringUtil.Nm(count) && count.ToLower().Equals("countonly"))
					{
						query += "/$count?";
					}
					else
					{
						query += "?";
					}
					if (!StringUtil.Nm(count) && count.ToLower().Equals("inlinecount"))
					{
						if (ODataVersion >= 4)
						{
							query += "$count=true&";
						}
						else
						{
							query += "$inlinecount=allpages&";
						}
					}
					// Apply clause of query
					if (!StringUtil.Nm(Context.pp("apply")))
					{
						query = query + "$apply=" + Context.pp("apply") + "&";
					}
					// Support $select URL connection property.
					if (!StringUtil.Nm(Context.pp("select")))
					{
						int maxSelectLength = GetMaxSelectLength();
						if (maxSelectLength == -1 || Context.pp("select").Length < maxSelectLength)
						{
							query = query + "$select=" + StringUtil.Nw(StringUtil.Ty(Context.pp("select"), " ", "")) + "&";
						}
					}
					if (!StringUtil.Nm(Context.pp("filter")))
					{
						query = query + "$filter=" + StringUtil.Nw(Context.pp("filter")) + "&";
					}
					if (!StringUtil.Nm(Context.pp("orderby")) && !(count.ToLower().Equals("countonly")))
					{
						query = query + "$orderby=" + StringUtil.Nw(Context.pp("orderby")) + "&";
					}
					if (!StringUtil.Nm(Context.pp("skip")) && !(count.ToLower().Equals("countonly")))
					{
						query = query + "$skip=" + StringUtil.Nw(StringUtil.Ty(Context.pp("skip"), " ", "")) + "&";
					}
					if (!StringUtil.Nm(Context.pp("top")) && !(count.ToLower().Equals("countonly")))
					{
						query = query + "$top=" + StringUtil.Nw(StringUtil.Ty(Context.pp("top"), " ", "")) + "&";
					}
				}
				if (!StringUtil.Nm(expand) && !(count.ToLower().Equals("countonly")))
				{
					query = query + "$expand=" + StringUtil.Nw(expand) + "&";
				}
				// We have to append the URL params for both cases.
				if (!StringUtil.Nm(Context.pp("customqueryoptions")))
				{
					string options = Context.pp("customqueryoptions");
					if (options.StartsWith("&"))
					{
						options = StringUtil2.d(options, 1, options.Length - 1);
					}
					query += options;
				}
				if (!StringUtil.Nm(Context.pp("customurlparams")))
				{
					query += Context.pp("customurlparams");// Check for the customurlparams
				}
				if (!StringUtil.Nm(Context.pp("skiptoken")))
				{
					query += Context.pp("skiptoken");// The skip token allows us to fetch the next page of results.
				}
				if (query.EndsWith("&"))
				{
					query = StringUtil2.d(query, 0, query.Length - 1);
				}
				fullUrl = query;
			}
			return fullUrl;
		}

		private int GetMaxSelectLength()
		{
			// Check to see if the connection property exists and if it does use that value, if it does not
			// the default of 1000 will be used.
			int maxSelectLength = ((ODataConnection2)Context.DV("connection")).GetIntProperty("maxselectlength", 1000);
			if (maxSelectLength == 1000)
			{
				// Try to get it from the properties-map connection property.
				maxSelectLength = StringUtil.Tk(Context.pp("maxselectlength"), 1000);
			}
			return maxSelectLength;
		}

		private void AddRequestDigest(RequestConfig config, string url)
		{
			if (StringUtil.Tx(Context.pp("usesponlineauth"), false) && url.IndexOf("/_api/") > -1)
			{
				ODataConnection2 connection = (ODataConnection2)Context.DV("connection");
				string digest = connection.GetConnectionProperty("_persist_digestheader");
				// If the digest header is missing or expired, fetch a new one
				if (StringUtil.Nm(digest) || IsDigestExpired(connection))
				{
					connection.SetConnectionProperty("_persist_digestheader_timestamp", "" + Clock.t());

					url = StringUtil2.d(url, 0, url.IndexOf("/_api/") + 6);
					config.SetUrl(url + "contextinfo");
					MetadataRequest request = new MetadataRequest(config);
					string json = new HttpClient().N(request);
					ComponentWrapper wrapper = new ComponentWrapper();
					wrapper.SetValue(json);
					if (wrapper.TryParseValue("/GetContextWebInformation/FormDigestValue"))
					{
						wrapper.SetEndpoint("/GetContextWebInformation");
						digest = wrapper.GetFieldSize(1);
						connection.SetConnectionProperty("_persist_digestheader", digest);
						connection.SetConnectionProperty("_persist_digestheader_expires", StringUtil.Tf(wrapper.GetFieldSize(0), "-1"));
					}
				}
				config.AddHeader("X-RequestDigest", digest);
			}
		}

		private static bool IsDigestExpired(ODataConnection2 connection)
		{
			long expires = (StringUtil.Td(connection.GetConnectionProperty("_persist_digestheader_expires"), -1) * 1000L);
			long timestamp = StringUtil.Td(connection.GetConnectionProperty("_persist_digestheader_timestamp"), -1);
			if (expires < 0 || timestamp < 0) { return false; }
			long elapsed = Clock.t() - timestamp;
			return (elapsed > 0.9 * expires || (expires - elapsed) < 10000);// 10 seconds of
		}

		private ResponsePayload ExecuteRequest(string url, string body, RequestConfig config, IFeedSink sink, string method, bool readText, string queryType)
		{
			ResponsePayload payload = new ResponsePayload();
			MetadataRequest request = null;
			ResponseHandler handler = null;
			try
			{
				if (!StringUtil.Nm(Context.pp("token")) || !StringUtil.Nm(Context.pp("oauthaccesstoken")))
				{
					DataRow2 settingsRow = Context.pI();
					StringUtil.NI(Context.pe(), settingsRow, false);
					AuthHelper.A(settingsRow);
					OAuthSettings oauth = OAuthSettings.FromConfig(settingsRow);
					oauth.SettingsSource(Context);
					config.SetAuthorization(AuthHelper.y(oauth, "POST", url));
					// A GET request sends the bearer token in the header.
					if (method.Equals("GET"))
					{
						bool lowerCaseBearer = StringUtil.Tx(Context.pp("UseLowerCaseForBearerToken"), false);
						string authorization = AuthHelper.y(oauth, "GET", url);
						if (lowerCaseBearer && authorization.StartsWith("Bearer"))
						{
							authorization = "b" + StringUtil2.d(authorization, 1);
						}
						config.SetAuthorization(authorization);
					}
				}
				config.SetUrl(url);
				// Set it now, because if there is an exception we need to read the stream
				// to get the error from the provider.
				payload.Source = request = new MetadataRequest(config);
				// Now we should set the body content if the body parameter has been passed in.
				request.C(body);
				if (sink != null)
				{
					if (StringUtil.Tx(Context.pp("addHeadersToOutput"), false))
					{
						sink.OGG(true);
						sink.OGb(request);
						sink.OGU(url);
					}
					handler = new ResponseHandler(sink, request, Context.pp("requireheader"));
					handler.SetCharset(Charset);
				}

				string count = Context.pp("count");
				if (!StringUtil.Nm(count) && count.ToLower().Equals("countonly"))
				{
					HttpClient client = new HttpClient();
					payload.Data = client.W(request, method);
				}
				else if (readText)
				{
					HttpClient client = new HttpClient();
					payload.Text = client.t(request, method, Context.pp("charset"));
				}
				else
				{
					request.N(method);
				}
			}
			catch (ConnectorException ex)
			{
				// Read the message from the response handler first, since the data
				// has to be read here when an exception is trapped.
				if (((request.H() != null && request.H().Contains("text/plain")) && handler != null && handler.Error != null))
				{
					if (ex is ConstraintViolationException)
					{
						ex = new ConstraintViolationException("" + request.y(), StringUtil.CJ(handler.Error), ex);
					}
					else if (ex is ConcurrencyException)
					{
						ex = new ConcurrencyException(StringUtil.CJ(handler.Error), ex);
					}
					else if (ex is InternalException)
					{
						ex = new InternalException(StringUtil.CJ(handler.Error));
					}
					else if (ex is FilterRule)
					{
						ex = new FilterRule(StringUtil.CJ(handler.Error));
					}
					else
					{
						ex = new ConnectorException("" + request.y(), StringUtil.CJ(handler.Error), ex);
					}
				}
				if (request.y() == 404 && "id".Equals(queryType))
				{
					throw new InternalException(StringUtil.CJ(ex));
				}
				if (!StringUtil.Nm(Context.pp("refreshTokenHeaderName")) && !StringUtil.Nm(Context.pp("refreshTokenHeaderValue")) && request.y() == 401)
				{
					if (StringUtil.TI(StringUtil.NC(request.P().B(Context.pp("refreshTokenHeaderName").ToLower())), Context.pp("refreshTokenHeaderValue"), true))
					{
						throw new ConcurrencyException("401", StringUtil.CJ(ex));
					}
				}
				else
				{
					if (!StringUtil.Nm(Context.pp("retryHeaderTimeToWaitName")) && request.y() == 429)
					{
						ArgumentList headers = request.P();
						FilterRule retryError = new FilterRule("429", StringUtil.CJ(ex));
						int waitTime;
						if (StringUtil.TL(Context.pp("retryHeaderTimeUnit"), "UnixMilliTimeStamp"))
						{
							// Deduct the current Unix time in milliseconds.
							waitTime = (int)(StringUtil.Td(StringUtil.NC(headers.B(Context.pp("retryHeaderTimeToWaitName").ToLower())), 0) - DateTimeParts.i().WF());
							if (waitTime > 0)
							{
								retryError.A(waitTime);
							}
						}
						else if (StringUtil.TL(Context.pp("retryHeaderTimeUnit"), "UnixTimeStamp"))
						{
							// Deduct the current Unix time in seconds.
							waitTime = (int)(StringUtil.Td(StringUtil.NC(headers.B(Context.pp("retryHeaderTimeToWaitName").ToLower())), 0) - DateTimeParts.i().WX());
							if (waitTime > 0)
							{
								retryError.A(waitTime * 1000);
							}
						}
						else
						{
							// Simple seconds or default milliseconds
							waitTime = StringUtil.Tk(StringUtil.NC(headers.B(Context.pp("retryHeaderTimeToWaitName").ToLower())), 0);
							if (waitTime > 0)
							{
								if (StringUtil.Nm(Context.pp("retryHeaderTimeUnit")) || StringUtil.TL(Context.pp("retryHeaderTimeUnit"), "MilliSecond"))
								{
									retryError.A(waitTime);
								}
								else if (StringUtil.TL(Context.pp("retryHeaderTimeUnit"), "Second"))
								{
									retryError.A(waitTime * 1000);
								}
							}
						}
						throw retryError;
					}
					if (request.y() == 403 && StringUtil.TI(StringUtil.CJ(ex), "The security validation for this page is invalid and might be corrupted.", true))
					{
						FilterRule forbidden = new FilterRule("403", StringUtil.CJ(ex));
						((ODataConnection2)Context.DV("connection")).SetConnectionProperty("_persist_digestheader_expires", "0");
						throw forbidden;
					}
					if (readText && request.y() == 0 && StringUtil.TI(StringUtil.CJ(ex), "timeout", true))
					{
						throw LocalizedMessages.CreateError("500", "The operation has Timed Out, try giving a higher value to the connection property Timeout or set it to 0 to wait indefinitely.", System.Array.Empty<object>());
					}
				}

				for (int index = 0; index < Context.pk("keynotfoundmessage"); index++)
				{
					string message = Context.hD("keynotfoundmessage", index);
					if (!StringUtil.Nm(message) && StringUtil.TI(StringUtil.CJ(ex), message, true))
					{
						throw new InternalException(StringUtil.CJ(ex));
					}
				}

				throw ex;
			}
			catch (System.Exception ex)
			{
				string message = StringUtil.CJ(ex);
				if (message.Equals("Interrupted."))
				{
					// ignore
				}
				else
				{
					throw new HttpRequestException(message);
				}
			}
			finally
			{
				if (request != null)
				{
					request.d();
				}
			}
			if (handler != null && handler.Error != null)
			{
				throw handler.Error;
			}
			return payload;
		}

		private void SetCharset(string charset)
		{
			if (!StringUtil.Nm(charset))
			{
				Charset = charset;
			}
		}

		/// <summary>
		/// This method checks to see if the link connection property is set, and
		/// returns it so it can be added to the entry (only applicable for INSERT and UPDATE).
		/// </summary>
		private string GetLinks(IStreamContext context)
		{
			if (!StringUtil.Nm(context.pp("link")))
			{
				return context.pp("link");
			}
			return "";
		}// end addLinksToAttributes

		/// <summary>
		/// This method stores the properties into a map so we can later look them up and apply
		/// the correct enclosing tags in the case that they are complex or simple types.
		/// </summary>
		protected internal void ReadProperties()
		{
			int nameCount = Context.pk("propertyname");
			int valueCount = Context.pk("propertyvalue");
			int typeCount = Context.pk("propertytype");
			if (nameCount == valueCount && valueCount == typeCount)
			{
				for (int index = 0; index < nameCount; index++)
				{
					ColumnMetadata column = new ColumnMetadata();
					string name = Context.hD("propertyname", index);
					string type = Context.hD("propertytype", index);
					column.Qualifier = Context.hD("propertyvalue", index);
					if (StringUtil.TL(column.Qualifier, "null") && StringUtil.Tx(Context.hD("propertyisnull", index), false))
					{
						column.Qualifier = null;
					}
					AddProperty(column, type, name, index);
				}
			}
			else
			{
				throw new HttpRequestException("The number of property names, values, and types are not equal. " + nameCount + valueCount + typeCount);
			}
		}// end checkPropertyMap

		private void AddProperty(ColumnMetadata column, string type, string name, int index)
		{
			if (type.IndexOf("#Collection(") == 0)
			{
				// If the #Collection is not followed by any models, ignore it.
				if (StringUtil.TP(type, true, '|').Length != 1)
				{
					type = StringUtil2.d(type, 12, type.Length - 1);
					AddProperty(column, type, name, index);
					return;
				}
				else
				{
					column.InternalColumnName = name;
					column.InternalDataType = type;
					Properties.N(column.InternalColumnName, column);
					return;
				}
			}
			if (type.IndexOf("Edm.") != 0 && name.IndexOf('.') > 0)
			{
				string[] types = StringUtil.TP(type, true, '|');
				string[] names = StringUtil.TP(name, true, '.');
				int depth = types.Length < names.Length ? types.Length : names.Length;
				ColumnMetadata parent = null;
				int level = 0;
				for (; level < depth - 1; level++)
				{
					string segment = names[level];
					if (parent == null && Properties.ContainsKey(segment))
					{
						parent = Properties.N(segment);
					}
					else if (parent == null)
					{
						parent = new ColumnMetadata();
						parent.InternalColumnName = segment;
						parent.InternalDataType = types[level];
						parent.ColumnsByName = new KeyValueMap<string, ColumnMetadata>();
						Properties.N(parent.InternalColumnName, parent);
					}
					else if (parent.ColumnsByName.ContainsKey(segment))
					{
						parent = parent.ColumnsByName.N(segment);
					}
					else
					{
						ColumnMetadata child = new ColumnMetadata();
						child.InternalColumnName = segment;
						child.InternalDataType = types[level];
						child.ColumnsByName = new KeyValueMap<string, ColumnMetadata>();
						parent.ColumnsByName.N(child.InternalColumnName, child);
						parent = child;
					}
				}
				if (parent != null)
				{
					string leafType = types[level];
					if (leafType.IndexOf("Collection(") == 0)
					{
						int end = leafType.EndsWith(")") ? leafType.Length - 1 : leafType.Length;
						leafType = StringUtil2.d(leafType, 11, end);
						column.IsCollection = true;
					}
					column.InternalColumnName = names[level];
					if (leafType.IndexOf("Edm.") > -1)
					{
						column.InternalDataType = StringUtil2.d(leafType, leafType.IndexOf("Edm."));
					}
					else
					{
						column.InternalDataType = leafType;
					}
					parent.ColumnsByName.N(column.InternalColumnName, column);
					return;
				}
			}
			else
			{
				if (type.IndexOf("Edm.") != 0 && type.IndexOf("Edm.") > -1)
				{
					// This is an enumeration type.
					if (Format.Equals("JSON"))
					{
						column.Qualifier = Context.hD("propertyvalue", index);
					}
					column.InternalColumnName = name;
					column.InternalDataType = StringUtil2.d(type, 0, type.IndexOf(".Edm."));
					column.IsEnumeration = true;
					Properties.N(column.InternalColumnName, column);
					return;
				}
				column.InternalColumnName = Context.hD("propertyname", index);
				column.InternalDataType = Context.hD("propertytype", index);
				Properties.N(column.InternalColumnName, column);
			}
		}// end checkPropertyMap

		private void AddAcceptHeader(RequestConfig config)
		{
			// For odata and multipart formdata encode, the caller may choose not to append the accept header.
			if (StringUtil.Tx(Context.pp("appendAcceptHeader"), true))
			{
				if (Format.Equals("ATOM") || Format.Equals("XML"))
				{
					config.AddHeader("accept", "application/atom+xml,application/atomsvc+xml,application/xml");
				}
				else if (Format.Equals("JSON") && ODataVersion >= 4)
				{
					config.AddHeader("accept", "application/json" + (UseIdUrl ? ";odata.metadata=full" : ""));
				}
				else if (Format.Equals("JSON"))
				{
					config.AddHeader("accept", "application/json" + (UseIdUrl ? ";odata=verbose" : ""));
				}
			}
		}// end addRequestProperties

		private void AddVersionHeaders(RequestConfig config)
		{
			// We need this header added to EVERY request.
			if (ODataVersion >= 4)
			{
				config.AddHeader("OData-MaxVersion", "4.0");
			}
			// If the odata version is provided and is < 4 then we should output these headers
			else if (ODataVersion >= 2 && ODataVersion < 4)
			{
				config.AddHeader("MaxDataServiceVersion", GetVersionString(ODataVersion));
				config.AddHeader("MinDataServiceVersion", GetVersionString(ODataVersion));
			}
		}

		public string GetVersionString(double version)
		{
			string versionString = "4.0";
			if (version >= 4)
			{
				versionString = "4.0";
			}
			else if (ODataVersion >= 3 && ODataVersion < 4)
			{
				versionString = "3.0";
			}
			else if (ODataVersion >= 2 && ODataVersion < 3)
			{
				versionString = "2.0";
			}
			else if (ODataVersion >= 1)
			{
				versionString = "1.0";
			}
			else
			{
				versionString = "auto";
			}
			return versionString;
		}// end writeODataVersion

		public void SetODataVersion(string version)
		{
			if (!StringUtil.Nm(version))
			{
				// If we receive something like 3.0;charset=utf-8
				// then we need to clip off the ';....
				if (version.IndexOf(';') > 0)
				{
					version = StringUtil2.d(version, 0, version.IndexOf(';'));
				}
				if (StringUtil2.f(version, "auto"))
				{
					ODataVersion = -1;
				}
				else
				{
					ODataVersion = StringUtil.A(version, 3.0, System.Globalization.CultureInfo.GetCultureInfo("en-US"));
				}
				Log2(5, "Detected ODataVersion set to: " + (ODataVersion == -1 ? "Auto" : "" + ODataVersion));
			}
		}// end setODataVersion

		public void SetFormat(string format)
		{
			// Only allow JSON or XML as a format, ATOM maps to XML.
			if (format.ToUpper().Equals("JSON") || format.ToUpper().Equals("XML"))
			{
				Format = format;
				return;
			}
			if (format.Equals("ATOM"))
			{
				Format = "XML";
			}
		}// end setOutputFormat

		protected internal void Log2(int level, string message)
		{
			LogMessage(level, message, LogModules.ihb);
		}

		protected internal void LogMessage(int level, string message, LogModules module)
		{
			if ((!StringUtil.Nm(Context.pp("logfile"))) && (!StringUtil.Nm(Context.pp("verbosity"))) && StringUtil.Tk(Context.pp("verbosity"), 1) >= level)
			{
				((ILogger)Context.DV("logger")).Log(StringUtil.Tk(Context.pp("verbosity"), 1), (ILogModule)module, message, System.Array.Empty<object>());
			}
		}

		private bool IsValidWriteStatus(MetadataRequest request)
		{
			string validCodes = Context.pp("validwritestatuscodes");
			if (StringUtil.Nm(validCodes))
			{
				return true;
			}

			string status = "" + request.y();
			foreach (string code in StringUtil.m(validCodes, true, ",", true))
			{
				if (status.Equals(code))
				{
					return true;
				}
			}
			return false;
		}

		private static byte[] Utf8Bom = new byte[] { 239, 187, 191 };
	}
}
