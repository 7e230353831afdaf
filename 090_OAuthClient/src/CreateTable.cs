/*
 * Shared setup and dispatch for the format-dispatching operations. Initialize copies the input
 * item, applies connection defaults through ConnectionDefaults and validates the format. Derived
 * operations then read item, format and context and hand the item to an operation built by
 * ResolveOperation.
 */
using System;
using MelmeTro;
using EvdeFen.Sql;
using EvdeFen.Sql.MIROREL;

namespace OAuthClient {
	internal class ConnectionDefaults {
		/// <summary>
		/// For format, xpath and custom_token_type, the connection property is copied onto the item
		/// only when the item's value passes StringUtil2.Tk and the connection's value does not.
		/// </summary>
		public static void ApplyConnectionDefaults(MIRORELContext context, MIRORELItem item) {
			IDataConnection connection = (IDataConnection)context.GetObject("connection");
			if (StringUtil2.Tk(item.GetAttr("format")) && !StringUtil2.Tk(connection.GetConnectionProperty("format"))) {
				item.SetAttr("format", connection.GetConnectionProperty("format"));
			}
			// includefiles is taken from the connection when it can be; otherwise it is derived
			// from the item's format. Because format may have been filled just above, format must
			// be handled first. Example: a CSV format gives CSV,TXT,TAB.
			if (StringUtil2.Tk(item.GetAttr("includefiles"))) {
				if (!StringUtil2.Tk(connection.GetConnectionProperty("includefiles"))) {
					item.SetAttr("includefiles", connection.GetConnectionProperty("includefiles"));
				} else {
					string itemFormat = item.GetAttr("format");
					if (StringUtil2.kC(itemFormat, "CSV")) {
						item.SetAttr("includefiles", "CSV,TXT,TAB");
					} else if (StringUtil2.kC(itemFormat, "XML")) {
						item.SetAttr("includefiles", "XML");
					} else if (StringUtil2.kC(itemFormat, "JSON") || StringUtil2.Tk(itemFormat)) {
						item.SetAttr("includefiles", "JSON");
					}
				}
			}
			if (StringUtil2.Tk(item.GetAttr("xpath")) && !StringUtil2.Tk(connection.GetConnectionProperty("xpath"))) {
				item.SetAttr("xpath", connection.GetConnectionProperty("xpath"));
			}
			// The source property is AuthorizationHeaderPrefix, not a property named
			// custom_token_type.
			if (StringUtil2.Tk(item.GetAttr("custom_token_type")) && !StringUtil2.Tk(connection.GetConnectionProperty("AuthorizationHeaderPrefix"))) {
				item.SetAttr("custom_token_type", connection.GetConnectionProperty("AuthorizationHeaderPrefix"));
			}
		}
	}

	internal class ProviderOperationBase {
		/// <summary>
		/// Initialize sets item, context and format, so derived operations must call it before
		/// reading them.
		/// </summary>
		protected internal MIRORELItem item;
		protected internal MIRORELContext context;
		protected internal string format;
		protected internal void Initialize(MIRORELContext cContext) {
			context = cContext;
			item = cContext.CreateItem();
			// Later SetAttr calls change the item created here, not the object returned by
			// GetInputItem.
			StringUtil2.Ji(cContext.GetInputItem(), item, false);
			ConnectionDefaults.ApplyConnectionDefaults(cContext, item);
			// Defaults are applied first, so a format set only on the connection still counts.
			// After ToUpper a value of xml passes as XML, while anything outside the three formats
			// throws.
			format = StringUtil2.kq(item.GetAttr("format"), "JSON").ToUpper();
			if(!format.Equals("JSON") && !format.Equals("XML") && !format.Equals("CSV")) throw new MIRORELException("REST", "The Format parameter must be set to either XML, JSON or CSV.");
		}

		/// <summary>
		/// Names must match exactly and case-sensitively. Each call builds a new operation, and an
		/// unknown name throws MIRORELException.
		/// </summary>
		public MIRORELOperation ResolveOperation(string operation) {
			MIRORELOperation provider = null;
			if (operation.Equals("xmlproviderCreateSchema")) {
				provider = new XmlSchemaOperation();
			} else if (operation.Equals("jsonproviderCreateSchema")) {
				provider = new JsonSchemaCreator();
			} else if (operation.Equals("csvproviderCreateSchema")) {
				provider = new CreateSchemaOperation();
			} else if (operation.Equals("jsonproviderTestConnection")) {
				provider = new JsonTestConnectionOperation();
			} else if (operation.Equals("xmlproviderTestConnection")) {
				provider = new ConnectionTestOperation();
			} else if (operation.Equals("csvproviderTestConnection")) {
				provider = new TestConnectionOperation();
			} else if (operation.Equals("jsonproviderDisconnect")) {
				provider = new JsonQuietOperation();
			} else if (operation.Equals("xmlproviderDisconnect")) {
				provider = new XmlValidatedOperation();
			} else if (operation.Equals("jsonproviderSysTables")) {
				provider = new JsonSysTablesOperation();
			} else if (operation.Equals("xmlproviderSysTables")) {
				provider = new XmlDiscoveryOperation();
			} else if (operation.Equals("csvproviderSysSchema")) {
				provider = new SysSchemaOperation();
			} else if (operation.Equals("jsonproviderSysTableColumns")) {
				provider = new JsonSysTablesOperation2();
			} else if (operation.Equals("xmlproviderSysTableColumns")) { 
				provider = new XmlTableOperation();
			} else if (operation.Equals("jsonproviderGet")) {
				provider = new JsonGetOperation3();
			} else if (operation.Equals("xmlproviderGet")) { 
				provider = new XmlGetOperation2();
			} else if (operation.Equals("csvproviderCSVOptionsWrapper")) {
				provider = new CsvDispatchOperation();
			} else throw new MIRORELException("ProviderREST", "Unable to resolve an operation for " + operation);
				  
			return provider;
		}

		internal string tag = "";
	}
}
