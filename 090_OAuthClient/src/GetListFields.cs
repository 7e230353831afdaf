/*
 * Reads column metadata for a named list over the SharePoint REST API and emits one output row per
 * field. Exec stores the context and sends a GET to the list's Fields collection. The ODataParser
 * then calls Visit for each entry, and Visit copies the recognised properties into outputs before
 * pushing the row. Any error held by the parser is thrown only after SendRequest returns.
 */
using System;
using MelmeTro;


namespace OAuthClient
{
	/// <summary>
	/// Returns metadata for the specified list's columns
	/// </summary>
	internal class GetListFields : MIRORELOperation, IVisitor {

        /// <summary>
        /// Exec sets this before sending the request, and Visit writes every output through it, so
        /// Visit depends on Exec having run first.
        /// </summary>
        private MIRORELContext currentContext;

		public void Exec(MIRORELContext context) {
            currentContext = context;

            ODataParser parser = new ODataParser(this, false);
            SharePointConnection connection = new SharePointConnection(context, parser);

            connection.Configure();

            string listName = context.GetInput("list");
            // An exception is thrown before any connection request is sent when StringUtil2.Tk
            // holds for the list name.
            if (StringUtil2.Tk(listName))
            {
                throw ResourceStrings.CreateException("SharePointException", "A list name must be specified.", new Object[] { });
            }
            // The list name passes through EncodeNames and is supplied as the argument for the
            // getbytitle('{0}') segment of the Fields URL.
            String requestUrl = StringUtil2.ut(connection.GetApiUrl() + "/lists/getbytitle('{0}')/Fields", connection.EncodeNames(new string[] { listName }));

            connection.SendRequest(context, requestUrl, "GET", null);
            if (parser.GetError() != null)
            {
                throw parser.GetError();
            }
		} // End Exec();

		public string Info() {
			return "";
		} // End method

		        public void Visit(ODataEntry entry)
        {
            // These four values are gathered across the whole property loop and used only after
            // it. The taxonomy and calculated-type outputs need the field's type, and TypeAsString
            // may come at any position among the properties.
            string termStoreId = null;
            string termSetId = null;
            string anchorId = null;
            string typeName = null;
            string outputType = null;
            // Each property name is compared with StringUtil2.kC against fixed names. Only the
            // first matching branch runs for a property, and properties with other names are
            // skipped.
            for (int i = 0; i < entry.PropertyNames.D(); i++)
            {
                if (StringUtil2.kC("TypeAsString", (String)entry.PropertyNames.q(i)))
                {
                    typeName = (String)entry.PropertyValues.q(i);
                    currentContext.SetOutput("type", (String)entry.PropertyValues.q(i));
                }
                else if (StringUtil2.kC("MaxLength", (String)entry.PropertyNames.q(i)))
                {
                    currentContext.SetOutput("columnsize", (String)entry.PropertyValues.q(i));
                }
                else if (StringUtil2.kC("Title", (String)entry.PropertyNames.q(i)))
                {
                    currentContext.SetOutput("displayname", (String)entry.PropertyValues.q(i));
                }
                else if (StringUtil2.kC("InternalName", (String)entry.PropertyNames.q(i)))
                {
                    String internalName = (String)entry.PropertyValues.q(i);
                    currentContext.SetOutput("name", internalName);
                    // iskey is set to true only for the column whose internal name matches id
                    // under StringUtil2.kC; every other column gets false.
                    if (StringUtil2.kC("id", internalName))
                    {
                        currentContext.SetOutput("iskey", "true");
                    }
                    else
                    {
                        currentContext.SetOutput("iskey", "false");
                    }
                }
                else if (StringUtil2.kC("Required", (String)entry.PropertyNames.q(i)))
                {
                    currentContext.SetOutput("isrequired", (String)entry.PropertyValues.q(i));
                }
                else if (StringUtil2.kC("Hidden", (String)entry.PropertyNames.q(i)))
                {
                    currentContext.SetOutput("hidden", (String)entry.PropertyValues.q(i));
                }
                else if (StringUtil2.kC("ReadOnlyField", (String)entry.PropertyNames.q(i)))
                {
                    currentContext.SetOutput("readonly", (String)entry.PropertyValues.q(i));
                }
                else if (StringUtil2.kC("FromBaseType", (String)entry.PropertyNames.q(i)))
                {
                    currentContext.SetOutput("frombasetype", (String)entry.PropertyValues.q(i));
                }
                else if (StringUtil2.kC("SspId", (String)entry.PropertyNames.q(i)))
                {
                    termStoreId = (String)entry.PropertyValues.q(i);
                }
                else if (StringUtil2.kC("TermSetId", (String)entry.PropertyNames.q(i)))
                {
                    termSetId = (String)entry.PropertyValues.q(i);
                }
                else if (StringUtil2.kC("AnchorId", (String)entry.PropertyNames.q(i)))
                {
                    anchorId = (String)entry.PropertyValues.q(i);
                }
                else if (StringUtil2.kC("OutputType", (String)entry.PropertyNames.q(i)))
                {
                    outputType = (String)entry.PropertyValues.q(i);
                }
            }

            // Only taxonomy fields get termstoreid, termsetid and anchorid. Each stays null if the
            // entry lacked SspId, TermSetId or AnchorId.
            if (StringUtil2.kC(typeName, "TaxonomyFieldType"))
            {
                currentContext.SetOutput("termstoreid", termStoreId);
                currentContext.SetOutput("termsetid", termSetId);
                currentContext.SetOutput("anchorid", anchorId);
            }
            else if (StringUtil2.kC(typeName, "Calculated"))
            {
                // For calculated columns, this replaces the type output written in the loop with
                // the type name followed by the result type in parentheses.
                // FieldTypeNames.GetFieldTypeName receives OutputType as read through
                // StringUtil2.kW.
                currentContext.SetOutput("type", typeName + "(" + FieldTypeNames.GetFieldTypeName(StringUtil2.kW(outputType, 2)) + ")");
            }

            // This is pushed once per entry, after all of its properties, so the outputs of one
            // field form one row.
            currentContext.PushItem();
        }
	} // End of class GetListFields
} // End of namespace
