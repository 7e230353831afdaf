/*
 * Builds a SOAP envelope from a stored method name, method URI, namespace prefixes and an ordered
 * parameter list, sends it through an HttpRequestProcessor, and receives the reply through
 * callback methods. Settings must be supplied through SetContext and SetHttpSettings before
 * RunRequest or Post creates the transport; Post then calls BuildEnvelope and Execute("post").
 * Execute and HandleResponse reset the per-transfer state first: a fresh item list, a
 * StreamDecoder that writes back through WriteChars into an XML stream, and an empty response
 * buffer that OnDataChunk fills. Errors raised while data arrives or while the reply is saved to a
 * file are kept in lastError and rethrown as a MIRORELException with code "400" once the transfer
 * call returns. GetParamCount() equal to 1 selects the SOAP 1.2 envelope namespace and
 * Content-Type; any other value selects the SOAP 1.1 forms.
 */
using System;
using System.IO;
using MelmeTro;

namespace OAuthClient
{

    /// <summary>
    /// Builds SOAP requests, sends them over HTTP and passes the response
    /// data on to the XML parser.
    /// </summary>
	internal partial class SoapRequest : IContextReceiver, ICharWriter, IResponseCallback, IOutputStream
	{
		/// <summary>
		/// Read only through GetParamCount; a value of 1 switches GetEnvelopeNamespace and
		/// GetContentTypeHeader to their SOAP 1.2 results.
		/// </summary>
		private int paramCount;

		/// <summary>
		/// Passed to the XML stream by BuildRequest; Execute sets it back to false after each
		/// transfer, so a value holds for one request only.
		/// </summary>
		private bool aggregate;

		/// <summary>
		/// Most setters forward to this object without a null check, so it must be set through
		/// SetHttpSettings before SetSoapAction, the credential setters, Post or RunRequest are
		/// used.
		/// </summary>
		protected internal HttpRequestSettings httpRequest;

		/// <summary>
		/// Supplies inputs such as operationName, localfile and remotefile, and is the context over
		/// which each XML stream is built.
		/// </summary>
		protected internal MIRORELContext context;
		/// <summary>
		/// Created lazily by Post when null and replaced by RunRequest; GetEnvelope, GetResponse
		/// and SetHttpMethod dereference it, so one of those two must run first.
		/// </summary>
		protected internal HttpRequestProcessor transport;
		/// <summary>
		/// Set by SetCallback only for objects implementing IResponseCallback; GetCallback falls
		/// back to this instance while it is null.
		/// </summary>
		protected internal IResponseCallback callback;

		/// <summary>
		/// Rebuilt by BuildRequest for each transfer; WriteChars passes decoded characters here and
		/// drops them while it is null.
		/// </summary>
		protected internal ITextWriter responseSink;

		/**
         * The overriding receiver to use for parsed items
         */
		protected internal IContextReceiver parentRequest;

		/// <summary>
		/// Paths handed to the XML stream by BuildRequest, which swaps in a one-entry list holding
		/// "/" when this is null or parsing is off.
		/// </summary>
		protected internal ItemList<string> paths;

		protected internal MIRORELItem item;

		protected internal BinaryValue requestState;

		protected internal BinaryValue responseState;

        protected internal System.Object target;

        /// <summary>
        /// Created for each transfer from the settings charset with this instance as its character
        /// writer, so decoded text returns through WriteChars.
        /// </summary>
        private StreamDecoder decoder;

        // true to collect output items, false to push them immediately
        private bool vectorOutput;

		// for determining whether to download attachments
		private bool isDownload;
		/// <summary>
		/// When set and no error is pending, Execute writes responseBody to this path after the
		/// transfer, first rebuilding the path from the localfile and remotefile inputs when
		/// StringUtil2.Tk accepts StringUtil2.cn of it.
		/// </summary>
		private String localFile;
		/// <summary>
		/// Filled by OnDataChunk, OnFaultCode and the file save in Execute; Execute and
		/// HandleResponse turn it into a MIRORELException whose code is "400" and whose message
		/// comes from StringUtil2.wZ.
		/// </summary>
		protected internal System.Exception lastError;
 
        /// <summary>
        /// In BuildEnvelope a value of 1 escapes parameter attribute text; 0 writes parameter
        /// content as escaped text from param.l(), and any other value writes parameter content as
        /// raw byte chunks.
        /// </summary>
        private int encodingMode = 1; // SOAP message packer type
        /// <summary>
        /// Written as an encodingStyle attribute on the Envelope element only while it is
        /// non-empty.
        /// </summary>
        private String encodingStyleUri = "http://schemas.xmlsoap.org/soap/encoding/";
        /// <summary>
        /// Inserted as is, without escaping, inside a Header element; no Header element is written
        /// while it is empty.
        /// </summary>
        private String headerXml = "";
        private String methodName = "";
        private String methodUri = "";
        /// <summary>
        /// Recomputed as methodUri + "#" + methodName by SetMethodName and SetMethodUri, and
        /// embedded in the SOAP 1.2 Content-Type; for example URI "urn:calc" and name "Add" give
        /// "urn:calc#Add".
        /// </summary>
        private String soapAction = "";
        /// <summary>
        /// Prefix for the method start and end tags in the Body; an empty value writes both tags
        /// unprefixed.
        /// </summary>
        private String methodPrefix = "m";

        /// <summary>
        /// Local name of the encoding style attribute, so the default gives SOAP-ENV:encodingStyle
        /// on the Envelope.
        /// </summary>
        private String encodingStyleName = "encodingStyle";
		/// <summary>
		/// Appended as is inside the method start tag; BuildEnvelope inserts one space first unless
		/// the text already begins with one.
		/// </summary>
		private String methodAttributes = "";
		
		/// <summary>
		/// SoapParam entries in insertion order; BuildEnvelope writes each as content of the method
		/// element and skips null entries.
		/// </summary>
		private ItemList2 parameters = new ItemList2();
        
        #region Fields

        // true to parse incoming HTTP data
        protected internal bool parseResponse = true;

        /// <summary>
        /// Optional information sent along with SOAP requests.
        /// </summary>
        protected internal HeaderCollection headers = new HeaderCollection();

        /// <summary>
        /// Holder for output items.
        /// </summary>
        public ItemList<MIRORELItem> items = new ItemList<MIRORELItem>();

        /// <summary>
        /// Used to hold the SOAP response.
        /// </summary>
        protected internal ByteBuffer2 responseBody = new ByteBuffer2();

        #endregion Fields

        public SoapRequest(System.Object target)
        {
            paths = new ItemList<string>();
            items = new ItemList<MIRORELItem>();
            // A null target is replaced by a plain object, so the field is non-null after
            // construction.
            this.target = target != null ? target : new System.Object();
        }

        #region Methods

        /// <summary>
        /// Creates the XML stream that parses the response.
        /// </summary>
        public XmlStreamAggregate BuildRequest(bool useSelf)
        {
            // A new stream is built on every call, so paths, predicates and the aggregate flag are
            // read at the moment of the call.
            XmlStreamAggregate stream = new XmlStreamAggregate(context);

            // HandleResponse passes true so items come here; Execute passes false so a parent
            // receiver set with SetParentRequest takes the items when present.
            if (useSelf)
            {
                stream.SetItemSink(this);
            }
            else
                stream.SetItemSink(parentRequest != null ? parentRequest : this);

            stream.SetLimit(1);
            stream.SetAggregate(aggregate);

            // Replacing the list here drops any paths added with AddPath while parsing is off; the
            // "/" entry is then the only path configured.
            if (paths == null || !parseResponse)
            {
                paths = new ItemList<string>();
                paths.Add("/");
            }
            // Header predicates are given to the stream only when headers.c() is positive.
            if (headers.c() > 0)
            {
                stream.SetPredicates(headers);
            }
            stream.Configure(paths);

            return stream;
        }

        public String GetEnvelope()
        {
            // Reads the text from transport.ks(), so the RequestPacket option can only be read
            // once a transport exists.
            return GetResponse();
        }

        
        /// <summary>
        /// Reads or sets a named option of the request.
        /// </summary>
        protected internal virtual string ProcessOption(HeaderParameter option)
        {
            // For these four names nothing is stored: the call returns the current response body
            // as ANSI text whether or not a value was given.
            if (option.NameEquals("IgnoreBadAttributePrefixes") ||
                option.NameEquals("IgnoreBadElementPrefixes") ||
                option.NameEquals("CacheContent") || option.NameEquals("PreserveWhitespace"))
            {
                return responseBody.ToAnsiString();
            }

            // For this and the options below, a name-only option returns the current value and an
            // option with a value stores it and returns "".
            if (option.NameEquals("MethodNamespacePrefix"))
            {
                if (option.IsNameOnly())
                    return methodPrefix;
                methodPrefix = option.GetValueString();
            }
            else if (option.NameEquals("EncodingStyleNamespacePrefix"))
            {
                if (option.IsNameOnly())
                    return encodingStyleName;
                encodingStyleName = option.GetValueString();
            }
            else
            {
                // A RequestPacket option that carries a value matches none of the later names and
                // so reaches the final branch, where its raw text goes to httpRequest.
                if (option.NameEquals("RequestPacket") && option.IsNameOnly())
                    return GetEnvelope();

                if (option.NameEquals("MethodAttributes"))
                {
                    if (option.IsNameOnly())
                        return methodAttributes;
                    methodAttributes = option.GetValueString();
                }
                else if (option.NameEquals("ParseResponse"))
                {
                    if (option.IsNameOnly())
                        return parseResponse.ToString() ?? "";
                    // The stored flag is read by BuildRequest and OnDataChunk, and Execute sets it
                    // back to true after each transfer.
                    parseResponse = option.ValueAsBool();
                }
                else
                {
                    // Unknown names can only be set: reading one throws, while setting one passes
                    // the option's raw text to httpRequest.AddInternalConfig.
                    if (option.IsNameOnly())
                        throw new MIRORELException("ExecuteRequest", "Cannot obtain '" + option.GetName() + "' from HttpSettings");

                    this.httpRequest.AddInternalConfig(option.GetRawText());
                }
            }
            return "";
        }
        
        /// <summary>
        /// Adds a parameter to the SOAP message via a text reference.
        /// </summary>
        public void AddParam(string name, string value)
        {
            // No check for duplicate names is made, so adding the same name twice yields two
            // entries written in order.
            parameters.Add(new SoapParam(name, value));
        }
        
        /// <summary>
        /// Adds a parameter to the SOAP message via a binary reference.
        /// </summary>
        public void AddBinaryParam(string name, byte[] value, int type)
        {
            parameters.Add(new SoapParam(name, value, type));
        }
        
        /// <summary>
        /// Sets the SOAPAction header to use during invocation.
        /// </summary>
        public void SetSoapAction(string action)
        {
            // The header is set on httpRequest at once; a later SetMethodName or SetMethodUri
            // changes the field but not the header already set.
            soapAction = action != null ? action : "";
            this.httpRequest.SetHeader("SOAPAction", soapAction);
        }
        
        ///<summary>
        /// Sets the name of the SOAP method to execute.
        /// </summary>
        public void SetMethodName(string name)
        {
            methodName = name != null ? name : "";

            // Once either part is non-empty the action is rebuilt; for example an empty URI with
            // name "Add" gives "#Add", while two empty parts keep the previous value.
            if (methodUri.Length > 0 || methodName.Length > 0)
                soapAction = methodUri + "#" + methodName;
        }

        /// <summary>
        /// Sets the namespace URI of the SOAP method.
        /// </summary>
        public void SetMethodUri(string uri)
        {
            methodUri = uri != null ? uri : "";

            if (methodUri.Length > 0 || methodName.Length > 0)
                soapAction = methodUri + "#" + methodName;
        }


		public int GetParamCount()
        {
		    return paramCount;
		}
		
        /// <summary>
        /// Sets the size of the parameter list.
        /// </summary>
        /// <param name="count">The total count of parameters</param>
        private void ReserveParams(int count)
        {
            // Negative counts are rejected with error code 202 before the list is touched;
            // RunRequest calls this with 0.
            if (count < 0)
	            throw new SoapException(202, "SOAPParamCount must be greater than or equal to 0.");
            parameters.H(count);
        }

        internal void AddParamItem(SoapParam param)
        {
            parameters.Add(param);
        }

        public string GetSoapActionText()
        {
            // Prefers the response buffer text and falls back to GetResponse when that text is
            // null or empty.
            string cur = GetResultText();
            if (cur == null || cur.Length == 0)
                return GetResponse();
            else
                return cur;
        }

        internal int GetStringLength(string text)
        {
            return text.Length;
        }

        internal int CompareOrdinal(string first, string second)
        {
            return string.Compare(first, second, StringComparison.Ordinal);
        }

        internal int CompareIgnoreCase(string first, string second)
        {
            // Both strings are lowercased with the current culture before the ordinal comparison,
            // and a null argument throws NullReferenceException.
            return CompareOrdinal(first.ToLower(), second.ToLower());
        }

        internal int ParseIntText(string text)
        {
            return StringUtil2.kW(text, 0);
        }

        public string GetResultText()
        {
            return responseBody.TakeUtf8Text();
        }
        
        internal int GetHttpStatus()
        {
            return this.httpRequest.GetTransferDataLimit();
        }
        
        public void SetTimeout(int value)
        {
            this.httpRequest.SetTransferDataLimitBytes(value);
        }
        
        internal void SetAuthScheme(int scheme)
        {
            // The number is mapped first, so an invalid value throws from GetSchemeName before
            // httpRequest is changed.
            string method = GetSchemeName(scheme);
            this.httpRequest.SetAuthScheme(method);
        }
        
        internal string GetSchemeName(int scheme)
        {
            // Maps 0 to 7 onto scheme names in the same order that GetAuthScheme tests them, so
            // the two methods invert each other; for example 4 gives "NTLM" and "NTLM" gives 4.
            switch (scheme)
            {
                case 0:
                    return "BASIC";
                case 1:
                    return "DIGEST";
                case 2:
                    return "PROPRIETARY";
                case 3:
                    return "NONE";
                case 4:
                    return "NTLM";
                case 5:
                    return "NEGOTIATE";
                case 6:
                    return "FORM_BASED";
                case 7:
                    return "SPONLINE";
                default:
                    throw new SoapException("The AuthScheme value '" + scheme + "' is invalid.");
            }
        }
        
        internal int GetAuthScheme()
        {
            // The configured name is tested against each scheme name in turn with StringUtil2.kC;
            // if no test succeeds a SoapException naming the value is thrown.
            string str = this.httpRequest.GetAuthScheme();
            if (StringUtil2.kC(str, "BASIC"))
            {
                return 0;
            } // end if
            if (StringUtil2.kC(str, "DIGEST"))
            {
                return 1;
            } // end if
            if (StringUtil2.kC(str, "PROPRIETARY"))
            {
                return 2;
            } // end if
            if (StringUtil2.kC(str, "NONE"))
            {
                return 3;
            } // end if
            if (StringUtil2.kC(str, "NTLM"))
            {
                return 4;
            } // end if
            if (StringUtil2.kC(str, "NEGOTIATE"))
            {
                return 5;
            } // end if
            if (StringUtil2.kC(str, "FORM_BASED"))
            {
                return 6;
            } // end if
            if (StringUtil2.kC(str, "SPONLINE"))
            {
                return 7;
            } // end if
            throw new SoapException("The AuthScheme value '" + str + "' is invalid.");
        }
        
        internal void SetUserName(string username)
        {
            this.httpRequest.SetUser(username);
        }
        
        internal void SetCredential(string password)
        {
            this.httpRequest.SetPassword(password);
        }
        
        internal void SetUrl(string url)
        {
            this.httpRequest.SetUrl(url);
        }
        
        internal string GetContentType()
        {
            return this.httpRequest.GetContentType();
        }
        
        internal void SetContentType(string contentType)
        {
            this.httpRequest.SetContentType(contentType);
        }
        
        protected internal void SendBytes(byte[] data)
        {
            // A null argument is replaced by the shared empty array, and a MIRORELException raised
            // by transport.q is caught here and not passed to the caller.
            if (data == null)
                data = SoapRequest.emptyBytes;
            try
            {
                transport.q(data);
            }
            catch (MIRORELException)
            {
            }
        }
        
        protected internal System.String GetResponse()
        {
            return transport.ks();
        }

        protected internal void SetCallback(System.Object value)
        {
            // Objects that do not implement IResponseCallback are ignored and the previous
            // callback stays in place.
            if (value is IResponseCallback)
            {
                callback = (IResponseCallback) value;
            }
        }

        // Called by subclasses to check if the callback is being
        // handled by a subclass or by itself
        protected internal IResponseCallback GetCallback()
        {
            if (callback != null)
            {
                return callback;
            }
            else
            {
                IResponseCallback me = this;
                return me;
            }
        }

        public void SetHttpMethod(int type)
        {
            // 1 runs Execute("get") and 2 runs Execute("post"); other values do nothing, and the
            // transport must already exist.
            if (type == 1)
                Execute("get");
            else if (type == 2)
                Execute("post");
        }

        public string GetResponseText()
        {
            return transport.kj();
        }
		
		/// <summary>
		/// Builds the SOAP envelope and posts it.
		/// </summary>
        protected internal void Post()
        {
		
			// Creating the transport here lets Post run without RunRequest, using the current
			// httpRequest settings.
			if( transport == null )
				transport = new HttpRequestProcessor( this.httpRequest );
				
		    // BuildEnvelope throws SoapException for a missing method name or URI, and the handler
		    // below catches only MIRORELException, so those errors reach the caller unchanged.
		    BuildEnvelope();
		    try
		    {	
                Execute("post");
			}
			catch (MIRORELException e)
			{
				// transport.ka() is given to ProcessError as the response code so the error text
				// can be built from the reply.
				ProcessError(e, transport.ka());
			}
		}
		
        public void HandleError(MIRORELException ex)
        {
            // Passes 0 as the response code because no transport status is at hand here.
            ProcessError(ex, 0);
        }
		
		/// <summary>
		/// Turns an exception into an error built from the response,
		/// when the response holds one.
		/// </summary>
		public void ProcessError(MIRORELException ex, int responseCode)
        {
		    // The reply is searched for an error only when StringUtil2.Tk accepts the exception
		    // text or kC pairs it with "SuccessWithError"; otherwise the original exception is
		    // rethrown.
		    if( (StringUtil2.Tk( StringUtil2.wZ(ex) )) || ( StringUtil2.kC("SuccessWithError", StringUtil2.wZ(ex) ) ) ){
		
		        var error = new ErrorHandler(this.httpRequest.GetContentType(), this.httpRequest);
		        error.k(responseCode);
		        error.Y(true);
		        // When parsing is on, responseBody holds only the first part of the reply, so the
		        // error handler sees that part only.
		        error.j(StringUtil2.wk(responseBody.ToAnsiString()));
                var errmsg = error.F();
	            // When no message is found, a "SuccessWithError" exception makes the method return
	            // normally and any other exception is rethrown; a found message becomes a new
	            // MIRORELException with code error.M().
	            if( StringUtil2.Tk(errmsg) ) {
					if (!StringUtil2.kC("SuccessWithError", StringUtil2.wZ(ex)))
						throw ex;
					
				}
	            else
					throw new MIRORELException(error.M(), StringUtil2.JE(errmsg, "\n", ""));
		    }
	        else
	            throw ex;				
		    
		}
       
        /// <summary>
        /// Prepares the transport for the request.
        /// </summary>
        protected internal void RunRequest()
        {
            try
            {
                // The cast to SharePointOnlineClient throws InvalidCastException for other
                // instances, which the MIRORELException handler does not catch.
                RequestDispatcher.j(context, (SharePointOnlineClient)this);
            }
            catch (MIRORELException e)
            {
                // Failures here and below are wrapped with an "Unexpected Http error" message and
                // passed to RequestDispatcher.a together with the context.
                RequestDispatcher.a(context, new MIRORELException("ExecuteRequest", "Unexpected Http error: " + StringUtil2.wZ(e)));
            }
            try
            {
                // A new transport is built from the current settings and replaces any transport
                // from an earlier request.
                transport = new HttpRequestProcessor(this.httpRequest); 
		    }
            catch (MIRORELException e)
            {
                RequestDispatcher.a(context, new MIRORELException("ExecuteRequest", "Unexpected Http error: " + StringUtil2.wZ(e)));
            }

            // Resets the parameter list through ReserveParams(0) after the transport is prepared.
            ReserveParams(0);
        }

        private void Execute(string method)
        {

            // Initialize
            isDownload = (StringUtil2.kC(context.GetInput("operationName"), "spsDownloadDocument") ||
                StringUtil2.kC(context.GetInput("operationName"), "spsDownloadAttachment"));
            // Items, decoder, callback stream, response sink and response buffer are all reset
            // before transport.V(method), so nothing from a previous request carries over into
            // this one.
            items = new ItemList<MIRORELItem>();
            decoder = new StreamDecoder(this.httpRequest.GetCharset(), this);
            transport.B((IOutputStream)GetCallback());
            this.responseSink = this.BuildRequest(false);
            responseBody = new ByteBuffer2();

            transport.V(method);

            try
            {
                // The file is saved only when no error is pending and a local file path is set; an
                // IOException from the save is kept in lastError.
                if (this.lastError == null && !StringUtil2.Tk(localFile))
                {
                    if (StringUtil2.Tk(StringUtil2.cn(localFile)))
                    {
                        localFile = StringUtil2.V(context.GetInput("localfile"), 
                            StringUtil2.c(context.GetInput("remotefile")));
                    }
                    this.SaveResponseToFile(localFile);

                }
            }
            catch (IOException ex)
            {
                this.lastError = ex;
            }

            // Both flags are reset after the transfer, so ParseResponse and the aggregate setting
            // apply to one request only.
            parseResponse = true;
            aggregate = false;
			
            // Any error collected during the transfer or the save is rethrown here with code
            // "400".
            if (lastError != null)
            {
                throw new MIRORELException("400", StringUtil2.wZ(lastError));
            }


        }
        
        public void HandleResponse(string method, HttpRequestProcessor processor, HttpRequestSettings settings)
        {
			// Same reset as in Execute, but using the supplied processor and settings, with
			// BuildRequest(true) so parsed items always come to this instance.
			items = new ItemList<MIRORELItem>();
            decoder = new StreamDecoder(settings.GetCharset(), this);
            processor.B((IOutputStream)GetCallback());
			this.responseSink = this.BuildRequest(true);
			responseBody = new ByteBuffer2();
            processor.V(method);
            parseResponse = true;
			if (lastError != null)
            {
                throw new MIRORELException("400", StringUtil2.wZ(lastError));
            }

            // Because && binds tighter than ||, this reads as (status 200 and an "invalid" match)
            // or an "error" match, so the "error" test applies whatever processor.ka() returns.
            if (processor.ka() == 200 && StringUtil2.En(responseBody.ToAnsiString(), "invalid", true) || StringUtil2.En(responseBody.ToAnsiString(), "error", true))
            {
                // With "SuccessWithError" as the message, ProcessError returns normally when the
                // reply yields no message and throws the built error when it does.
                ProcessError(new MIRORELException("200", "SuccessWithError"), processor.ka());
            }
		}
		
        public HttpRequestSettings CreateHttpSettings()
        {
            // The settings come from the context input item and logger, take the SOAP version's
            // Content-Type, and get their retry rules from the error path map.
            HttpRequestSettings prop = new HttpRequestSettings();
            prop.Initialize(context.GetInputItem(), ProviderUtilities.GetLogger(context));
            prop.SetContentType(this.GetContentTypeHeader());
            prop.ConfigureRetryFromMap(this.CreateErrorPaths());
            return prop;
        }

        public void SetContext(MIRORELContext value)
        {
            context = value;
        }
        
        public MIRORELContext GetContext()
        {
            return context;
        }
		
        public void SetHttpSettings(HttpRequestSettings value)
        {
            this.httpRequest = value;
        }

        public void Abort()
        {
 		    // Abort and Dispose do nothing while no transport exists.
 		    if (transport != null)
			    transport.j();
		}

        public void Dispose()
        {
            if (transport != null)
                transport.kL();
        }
		
        public void SetSslMode(int mode)
        {
		}
		
		
        public void SetHeader(string name, string value)
        {
             this.httpRequest.SetHeader(name, value);
        }

        public int GetTimeoutValue()
        {
            return this.httpRequest.GetFollowRedirects();
        }
        
        internal void SetRetryCount(int value)
        {
            this.httpRequest.SetFollowRedirects(value);
        }

        public virtual void SetBufferSize(int value)
        {
            this.httpRequest.SetTimeoutSeconds(value);
        }

        public int GetRetryCount()
        {
            return this.httpRequest.GetTimeoutSeconds();
        }

        public void SetRequestState(BinaryValue value)
        {
            requestState = value;
        }

        public BinaryValue GetRequestState()
        {
            return requestState;
        }
        
        public void SetKeepAlive(bool value)
        {
            this.httpRequest.SetHasBody(value);
        }
		
        public void SetAccept(string value)
        {
            this.httpRequest.LoadBodyFromFile(value);		
        }

        public void SetRequestBody(BinaryValue value)
        {
		    this.httpRequest.SetRequestBody(value);		 
		}

        public void SetResponseState(BinaryValue value)
        {
            responseState = value;
        }

        public BinaryValue GetResponseState()
        {
            return responseState;
        }
		

        public void SetParseResponse(bool value)
        {
            parseResponse = value;
        }

        public void SetLocalFile(string path)
        {
            // The local file on httpRequest is cleared and the path kept here instead, where
            // Execute uses it to save responseBody after the transfer.
            this.httpRequest.SetLocalFile("");
            localFile = path;
        }

        public void SetSecurityToken(BinaryValue value)
        {
            this.httpRequest.SetFallbackBody(value);
        }

		public void SetEncodingMode(int mode) {
            encodingMode = mode;
        }

        public String GetEnvelopeNamespace()
        {
            int xCurrMode = this.GetParamCount();
            // For example GetParamCount() of 1 gives the SOAP 1.2 namespace, and 0 or 2 give the
            // SOAP 1.1 namespace.
            if (xCurrMode == 1)
            {
                return "http://www.w3.org/2003/05/soap-envelope";
            }
            return "http://schemas.xmlsoap.org/soap/envelope/";
        }

        public String GetContentTypeHeader()
        {
            int xMode = this.GetParamCount();
            if (xMode == 1)
            {
                // The SOAP 1.2 form carries soapAction; for example "urn:calc#Add" gives
                // application/soap+xml; action="urn:calc#Add";charset=UTF-8.
                return "application/soap+xml; action=\"" + soapAction + "\";charset=UTF-8";
            }
            return "text/xml;charset=UTF-8";
        }

        /// <summary>
        /// This method is used to escape values in a SOAP based XML.
        /// </summary>
        /// <param name="strIn">The value to escape.</param>
        /// <param name="escapeQuote">A boolean to indicate whether to escape quotes.</param>
        /// <returns>A string containing the escaped value passed.</returns>
        private static String EscapeXml(String strIn, bool escapeQuote)
        {
            TextBuilder2 sb = new TextBuilder2();
            // Only <, > and & are always replaced, and " only when escapeQuote is true; for
            // example a<b & "c" with escapeQuote true becomes a&lt;b &amp; &quot;c&quot;, and
            // apostrophes pass through unchanged.
            for (int i = 0; i < strIn.Length; i++)
            {
                var ch = strIn[i];
                switch (ch)
                {
                    case '\t':
                    case '\n':
                    case '\r':
                    case ' ':

                        sb.nwd(ch);
                        break;
                    case '<':

                        sb.nwd("&lt;");
                        break;
                    case '>':

                        sb.nwd("&gt;");
                        break;
                    case '&':

                        sb.nwd("&amp;");
                        break;
                    case '"':

                        if (escapeQuote)
                        {
                            sb.nwd("&quot;");
                        }
                        else
                        {
                            sb.nwd(ch);
                        }
                        break;

                    default:

                        sb.nwd(ch);
                        break;
                }
            }
            return sb.ToString();
        }

        private String GetEnvelopePrefix()
        {
            // The prefix is fixed to "SOAP-ENV" whichever namespace applies; the namespace call's
            // result is discarded.
            this.GetEnvelopeNamespace();
            return "SOAP-ENV";
        }

        protected internal void AddNamedParam(string name, string value, string type)
        {
            // The type is passed before the value to the three-string SoapParam constructor.
            this.AddParamItem(new SoapParam(name, type, value));
        }
        
        /// <summary>
        /// Builds the SOAP envelope with its parameters and hands it to the transport.
        /// </summary>
        protected internal void BuildEnvelope()
        {
            // A missing method name throws code 171 and a missing method URI throws code 172,
            // before anything is written.
            if (this.methodName.Length == 0)
                throw new SoapException(171, "No method name. Please specify a valid MethodName.");

            if (this.methodUri.Length == 0) 
                throw new SoapException(172, "No method URI. Please specify a valid MethodURI.");

            // The Content-Type is filled in from the SOAP version only when StringUtil2.Tk accepts
            // the current value, so an explicit setting is kept.
            if (StringUtil2.Tk(GetContentType()))
                SetContentType(GetContentTypeHeader());

            String nsPrefix = GetEnvelopePrefix();
            String envelopeNs = GetEnvelopeNamespace();

            // A new UTF-8 buffer is used for each build and grows through AppendText as each piece
            // is added.
            var bufImpl = new ByteBuffer3();
            bufImpl.SetEncoding("UTF-8");
            bufImpl.AppendText("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            bufImpl.AppendText("<" + nsPrefix + ":Envelope xmlns:" + nsPrefix + "=\"" + envelopeNs + "\"");
            if (encodingStyleUri.Length > 0)
            {
                String encStyleNsAttr = " " + nsPrefix + ":" + encodingStyleName + "=\"" + encodingStyleUri + "\"";
                bufImpl.AppendText(encStyleNsAttr);
            }
            bufImpl.AppendText(">"); //just closes open <.  

            if (headerXml.Length > 0)
            {
                bufImpl.AppendText("<" + nsPrefix + ":Header>" + headerXml + "</" + nsPrefix + ":Header>");
            }

			// The Body start tag and the opening < of the method element are written together, and
			// the method tag is then built from prefix, name and URI.
			bufImpl.AppendText("<" + nsPrefix + ":Body><");

            if (this.methodPrefix.Length > 0)
			{
				bufImpl.AppendText(this.methodPrefix + ":");
			}

			bufImpl.AppendText(this.methodName);

            if (this.methodUri.Length > 0)
			{
				bufImpl.AppendText("");
				if (this.methodPrefix.Length > 0)
				{
					bufImpl.AppendText(":" + this.methodPrefix);
				}
				bufImpl.AppendText("=\"" + this.methodUri + "\"");
			}

            // The attributes go after the name and URI parts and before the closing >, with one
            // space inserted when missing.
            if (this.methodAttributes != null && this.methodAttributes.Length > 0)
			{
				if (!this.methodAttributes.StartsWith(" "))
				{
					bufImpl.AppendText(" ");
				}
				bufImpl.AppendText(this.methodAttributes);
			}
			bufImpl.AppendText(">");

            for (int i = 0; i < this.parameters.D(); i++)
            {
                // Entries are cast to SoapParam and null entries are skipped, so gaps in the list
                // produce no output.
                var param = (SoapParam)this.parameters.i(i);
                if (param != null)
                {
                    // The text from param.S() becomes the element name and param.W() becomes text
                    // placed after it inside the start tag.
                    var key = param.S();
                    if (key == null) key = "";

                    var params2 = param.W();
                    if (params2 == null)
                    {
                        params2 = "";
                    }
                    else if (params2.Length > 0)
                    {
                        // That text is escaped, quotes included, only in mode 1, and in every mode
                        // it gets one leading space.
                        if (this.encodingMode == 1)
                        {
                            params2 = EscapeXml(params2, true);
                        }
                        params2 = " " + params2;
                    }

                    // When StringUtil2.Tk accepts the element name, no start or end tag is written
                    // and only the content goes out.
                    if (!StringUtil2.Tk(key))
                    {
                        bufImpl.AppendText("<" + key + params2 + ">");
                    }

                    int size = param.x();
                    // A size from param.x() of zero writes no content; mode 0 writes escaped text
                    // from param.l(), and other modes write raw bytes from param.hh.
                    if (size == 0)
                    {
                        bufImpl.AppendText("");
                    }
                    else if (this.encodingMode == 0)
                    {
                        String data = param.l();
                        data = EscapeXml(data, false);
                        bufImpl.AppendText(data);
                    }
                    else
                    {
                        var offset = 0;
                        var totalWriteLen = size;
                        while (totalWriteLen > 0)
                        {
                            // Raw content is copied in chunks of at most 65536 bytes; for example
                            // a size of 150000 gives chunks of 65536, 65536 and 18928.
                            var writeLen = totalWriteLen > 65536 ? 65536 : totalWriteLen;
                            bufImpl.AppendBytes(param.hh(offset, writeLen));
                            totalWriteLen -= writeLen;
                            offset += writeLen;
                        }
                    }

                    if (!StringUtil2.Tk(key))
                    {
                        bufImpl.AppendText("</" + key + ">");
                    }
                }
            }

            // The end tag repeats the method prefix, so it matches the start tag written above.
            if (this.methodPrefix.Length > 0)
            {
                bufImpl.AppendText("</" + this.methodPrefix + ":");
            }
            else
            {
                bufImpl.AppendText("</");
            }

            bufImpl.AppendText(this.methodName + "></" + nsPrefix + ":Body>");
            bufImpl.AppendText("</" + nsPrefix + ":Envelope>");

            // ToArray copies exactly the written bytes into a new array before they are sent.
            SendBytes(bufImpl.ToArray());
        }	

		///////////////////////////////////////////////////////////////////////
		///
		///     Callback methods below
		///
		///////////////////////////////////////////////////////////////////////
        public void SinkContext(MIRORELContext ctx)
        {
            // With vectorOutput false each item is pushed at once; otherwise the output item is
            // copied into a new vector item that is kept in items.
            if (vectorOutput == false)
            {
                ctx.PushItem();
            }
            else
            {
                MIRORELItem outputItem = ctx.CreateItem();
                outputItem.UseVectorItem(true);
                StringUtil2.Ji(ctx.GetOutputItem(), outputItem, false);
                items.Add(outputItem);
            }
		}

        public void WriteChars(char[] chars, int start, int end)
        {
		    if (responseSink != null)
            {
                responseSink.WriteCharRange(chars, start, end);
            }
        }

        public void OnStatusInfo(int index, string name)
        {
        }

	    public void OnNamedInfo(string name, int index, string ns)
        {
        }

        public void OnWarning(int index, string value)
        {
        }
 
        public void OnEndElement(int value)
        {
        }

        public void OnAttribute(int index, string ns)
        {
        }

        public void OnFaultCode(string name, string value)
        {            
            // Only for the two download operations does a "sharepointerror" fault with value 0 set
            // lastError; int.Parse is evaluated only when the first two tests pass, and a
            // non-numeric value then throws FormatException.
            if (isDownload && StringUtil2.kC(name, "sharepointerror") && int.Parse(value) == 0)
                lastError = new SoapException("Unable to download the document.");     
        }
        
        public void OnFaultDetail(int index, string name, string value)
        {
        }

        public void OnFlagInfo(string name, bool[] flags)
        {
        }

        public void OnElementInfo(string name, string table, string type, string column, string op, bool isArray)
        {
        }

        public void OnBinaryData(byte[] data, string name, string type, string table, bool[] passed)
        {
            try
            {
                // passed[0] is replaced by the validator's result, and any exception leaves
                // passed[0] unchanged.
                passed[0] = CertificateValidator.ValidateContext(context, data, passed[0]);
            }
            catch (System.Exception)
            {
            }
        }

        public void OnText(string text)
        {
        }
        
        public void OnIndex(int value)
        {
        }

        public void OnNamedValue(string name, int index, string value)
        {
        }

        /// <summary>
        /// Receives a chunk of response data and passes it to the decoder
        /// and the response buffer.
        /// </summary>
        public void OnDataChunk(int locationType, long offset, int length, byte[] data)
        {
            // Only location type 1 is handled; chunks with any other type are ignored.
            if (locationType == 1)
            {
                try
                {
                    if (parseResponse)
                    {
                        // The whole data array is decoded, and the buffer keeps appending while
                        // its length is 4096 or less, so one chunk can take it past 4096; for
                        // example 3000-byte chunks give 3000, then 6000, then no further growth.
                        decoder.Decode(data, 0, data.Length);

                        // Keep only the start of the response for error reporting.
                        if (responseBody.GetLength() <= 4096)
                        {
                            responseBody.AppendRange(data, 0, data.Length);
                        }
                    }
                    else
                    {
                        // With parsing off the whole reply is kept, for GetResultText or for
                        // saving to the local file.
                        responseBody.AppendRange(data, 0, data.Length);
                    }
                }
                catch (System.Exception ex)
                {
                    // The exception is kept rather than thrown so the transfer can finish; Execute
                    // or HandleResponse rethrows it afterwards.
                    lastError = ex;
                }
            }
        }

        public void AddPath(string path)
        {
            // Paths rejected by StringUtil2.Tk are not added.
            if (!StringUtil2.Tk(path))
            {
                paths.Add(path);
            }
        }

        public void ClearPaths()
        {
            // BuildRequest refills the list with "/" when parsing is off, so cleared paths matter
            // only while parsing is on.
            paths.Clear();
        }

        public void SetParentRequest(IContextReceiver receiver)
        {
            parentRequest = receiver;
        }

        public void SetHeaderPair(string name, string value)
        {
            this.headers.t(name, value);
        }

        public void SetVectorOutput(bool value)
        {
            vectorOutput = value;
        }

        #endregion Methods

        private VariableDictionary<string, string[]> CreateErrorPaths()
        {
            // Two keys map to candidate paths: four for error codes and twelve for error messages,
            // covering SOAP 1.1 and 1.2 Fault layouts and the UpdateList and UpdateListItems
            // result elements.
            VariableDictionary<string, string[]> hash = new VariableDictionary<string, string[]>();
            hash.S("errorcodepath", new string[] {
                "/Envelope/Body/Fault/Detail/errorcode",
                "/Envelope/Body/Fault/detail/errorcode",
                "/Envelope/Body/UpdateListResponse/UpdateListResult/Results/NewFields/Method/errorcode",
                "/Envelope/Body/UpdateListItemsResponse/UpdateListItemsResult/Results/Result/ErrorCode"});
            hash.S("errormessagepath", new string[] {
                "/Envelope/Body/Fault/Code/Value",
                "/Envelope/Body/Fault/faultcode",
                "/Envelope/Body/Fault/Reason/Text",
                "/Envelope/Body/Fault/faultstring",
                "/Envelope/Body/Fault/Role",
                "/Envelope/Body/Fault/faultactor",
                "/Envelope/Body/Fault/Detail/error/internalerror/text",
                "/Envelope/Body/Fault/Detail/errorstring",
                "/Envelope/Body/Fault/detail/errorstring",
                "/Envelope/Body/Fault/detail/[1]/errorstring",
                "/Envelope/Body/UpdateListResponse/UpdateListResult/Results/NewFields/Method/errortext",
                "/Envelope/Body/UpdateListItemsResponse/UpdateListItemsResult/Results/Result/ErrorText"
            });

            return hash;
        }

        #region Helper Methods
		private void SaveResponseToFile(string path)
		{
            // Writes the bytes collected in responseBody, passing the context and 2 to
            // FileLoader.D together with the path.
            FileLoader.D(context, responseBody.ToArray(), path, 2);
        }

        /// <summary>
        /// Shared zero-length array that SendBytes sends in place of null input.
        /// </summary>
        public static byte[] emptyBytes = new byte[0];
        #endregion
    }
}
