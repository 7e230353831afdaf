using System;
using MelmeTro;


namespace OAuthClient
{
	/// <summary>
	/// Returns a collection of list items for a SharePoint list.
	/// </summary>
	internal class ListItemsBase : MIRORELOperation, IContextReceiver {     
        /// <summary>
        /// The context is kept so the internalname mapping can run after the request completes.
        /// </summary>
        private MIRORELContext currentContext;

		/// <summary>
		/// Each Exec clears this, and it stays null until that run's first row arrives; only that
		/// first row's key index is kept.
		/// </summary>
		private HeaderCollection keyIndex;

		/// <summary>
		/// A value of -1 means no RowLimit setting is sent.
		/// </summary>
		private int rowLimit = -1;

		/// <summary>
		/// When false, ApplyCommonAttributes sets the attributes but does not push the row.
		/// </summary>
		public bool emitItems = true;
		public void Exec(MIRORELContext context) {
            currentContext = context;
            keyIndex = null;

			// Start constructing Web service request from base class
			ListItemsClient wsRequest = new ListItemsClient(this);
	        
            RequestDispatcher.j(context, wsRequest);

			// Set platform HTTP client if using GAE
			if (StringUtil2.V()){
				StringUtil2.Eh(context, null);
				wsRequest.GetSetting("UsePlatformHTTPClient=true");
			}

			// Set main web method specific information
			if (StringUtil2.Tk(context.GetInput("list"))) {
				wsRequest.SetListName(context.GetInput("library"));
			} else {
				wsRequest.SetListName(context.GetInput("list"));
			}

			String fields = context.GetInput("fields");

			if (!StringUtil2.Tk(fields)) {
				// "*" becomes an empty list, which requests all fields, and otherwise spaces
				// become underscores, so "Due Date" becomes "Due_Date".
				fields = fields.Equals("*") ? "" : context.GetInput("fields").Replace(" ", "_");
			}

			if(!StringUtil2.Tk(context.GetInput("viewid"))) {
				wsRequest.GetSetting("ViewId=" + context.GetInput("viewid"));
			}
			
			if(!StringUtil2.Tk(context.GetInput("queryoptions"))) {
				wsRequest.GetSetting("QueryOptions=" + context.GetInput("queryoptions"));
			}

			if(!StringUtil2.Tk(context.GetInput("subfolder"))) {
				wsRequest.GetSetting("Subfolder=" + context.GetInput("subfolder"));
			}

			if(!StringUtil2.Tk(context.GetInput("expandrecurrence"))) {
                wsRequest.GetSetting("ExpandRecurrence=" + StringUtil2.kd(context.GetInput("expandrecurrence"), false).ToString());
			}

			if (!StringUtil2.Tk(context.GetInput("itemmarker"))) {
				wsRequest.SetPagingPosition(StringUtil2.EU(context.GetInput("itemmarker")));
			}

			if(!StringUtil2.Tk(context.GetInput("filter"))) {
				wsRequest.SetQuery(context.GetInput("filter"));
			}
			
			// This is reset on each call so that an earlier maxresults does not carry over.
			rowLimit = -1;
			
			// maxresults is applied only when no viewid is given.
			if (!StringUtil2.Tk(context.GetInput("maxresults")) 
					&& StringUtil2.Tk(context.GetInput("viewid"))) {
                rowLimit = StringUtil2.nc(context.GetInput("maxresults"));
			}

			if (rowLimit != -1) {
				wsRequest.GetSetting("RowLimit=" + rowLimit);
			}
			// Only set the Http Cookies if needed
			String cookies = wsRequest.GetSetting("HttpCookies");

			wsRequest.GetSetting("IncludedFields=" + fields);

			// folderoption is compared in lower case, and "filesandfolders" or any unrecognized
			// value adds no Scope setting.
			if(!StringUtil2.Tk(context.GetInput("folderoption"))) {
				String folderOption = RequestDispatcher.V("folderoption", context, "RecursiveAll");
				folderOption = folderOption.ToLower();
				if (folderOption.Equals("filesonly")) {
					wsRequest.GetSetting("Scope=FilesOnly");
				} else if (folderOption.Equals("filesandfolders")) {	
					// no scope gives similar result
				} else if (folderOption.Equals("recursive")) {	
					wsRequest.GetSetting("Scope=Recursive");
				} else if (folderOption.Equals("recursiveall")) {	
					wsRequest.GetSetting("Scope=RecursiveAll");
				}
			}
			
			
			// Make web service request and process results

			try {
			   if (!StringUtil2.Tk(cookies)) {
					wsRequest.GetSetting("HttpCookies=" + cookies);
				}
				wsRequest.SetParentRequest(this);

				// Support paging
				wsRequest.SetHeaderPair("/Envelope/Body/GetListItemsResponse/GetListItemsResult/listitems/data@ListItemCollectionPositionNext", "itemmarker");

				wsRequest.GetCallback();

				// Finish execution and cleanup resources
				RequestDispatcher.k(context, wsRequest);
			} 
			catch (SoapException wsex) {
				RequestDispatcher.a(context, wsRequest, wsex);
				RequestDispatcher.o(context, wsex);
			} 
			catch (MIRORELException ex) {
				RequestDispatcher.a(context, wsRequest, ex);
				// Re-throw exception
				throw;
			}

			// After the rows are received, each internalname input is mapped to the key of its
			// "ows_" attribute so either name resolves to the same entry. This applies only when a
			// key index was captured and that attribute exists.
			int internalNameCount = this.currentContext.GetInputCount("internalname");
			if (keyIndex != null) {
				for (int idx = 0; idx < internalNameCount; idx++) {
					string attributeName = "ows_" + this.currentContext.GetInput("internalname", idx);
					if (!StringUtil2.Tk(this.currentContext.GetInput("internalname", idx)) && keyIndex.ContainsKey(attributeName.ToLower())) {
						keyIndex.t(this.currentContext.GetInput("internalname", idx).ToLower(), keyIndex.k(attributeName.ToLower()));
					}
				}
			}
		} // End Exec();

		/// <summary>
		/// Returns the description of the operation.
		/// </summary>
		public string Info() {
			return "";
		}
		
	/// <summary>
	/// Called to return default set of fields in web service request.
	/// 
	/// Overrides this method to suppress return of all data fields.
	/// </summary>
	/// <returns></returns>
	protected internal virtual string GetSelectPrefix()
	 { return ""; }

	/// <summary>
	/// Special list fields to return in the web method request.
	/// 
	/// Overrides this method to specify additional special data fields to return.
	/// </summary>
	/// <returns></returns>
         protected internal virtual string GetExtraSelectFields() {
            return "";
        }

        /// <summary>
        /// This returns the text after the first ";#", or the value unchanged if there is none, so
        /// "3;#Smith" gives "Smith" and "a;#b;#c" gives "b;#c". A value that fails the
        /// StringUtil2.Tk check is returned as is.
        /// </summary>
        internal static string StripVersionPrefix(string value) {
            if (StringUtil2.Tk(value)) {
                return value;
            }
            int v = value.IndexOf(";#");
            if (v >= 0) {
                value = StringHelper.S(value, v + 2);
            }
            return value;
        }

    /// <summary>
    /// Called for each result item; records the key index of the output item.
    /// </summary>
    /// <param name="context"></param>
    public void SinkContext(MIRORELContext context)
    {
        ApplyCommonAttributes(context);

        // Only the first row's key index is stored.
        if (keyIndex == null)
        {
            keyIndex = (HeaderCollection)context.GetOutputItem().GetKeyIndex();
        }
    }

    /// <summary>
    /// Copies the webmethod query item into the MelmeTro output context.
    ///
    /// Renames output attributes from the webmethod query.
    /// </summary>
    /// <param name="context"></param>
    public virtual void ApplyCommonAttributes(MIRORELContext context)
    {
        MIRORELItem output = context.GetOutputItem();
        output.SetAttr("modifiedby", output.GetAttr("ows_editor"));
        output.SetAttr("createdby", output.GetAttr("ows_author"));
        output.SetAttr("version", output.GetAttr("ows__uiversionstring"));
        output.SetAttr("absurl", output.GetAttr("ows_encodedabsurl"));
        output.SetAttr("id", output.GetAttr("ows_id"));

        if (!StringUtil2.Tk(output.GetAttr("ows__moderationstatus")))
        {
            // An unparsable status becomes -1, and only codes 0, 1 and 2 set moderationstatus, so
            // any other code leaves it unset.
            int moderationStatus = StringUtil2.kW(output.GetAttr("ows__moderationstatus"), -1);
            if (moderationStatus == 0)
            {
                output.SetAttr("moderationstatus", "Approved");
            }
            else if (moderationStatus == 1)
            {
                output.SetAttr("moderationstatus", "Rejected");
            }
            else if (moderationStatus == 2)
            {
                output.SetAttr("moderationstatus", "Pending");
            }
        }

        if (emitItems)
        {
            context.PushItem();
        }
    } // End of ApplyCommonAttributes()
	} // End of class

} // End of namespace
