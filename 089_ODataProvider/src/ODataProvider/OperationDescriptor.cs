/*
 * Holds the description of one service operation, built from markup definitions: its info
 * attributes, declared inputs, outputs, data attributes and namespace declarations. It uses that
 * description to answer metadata requests and to check and assemble request parameters.
 * ReadDefinitions runs a MarkupParser with this object as the event sink, and ReadElement fills
 * Inputs, Outputs, Attributes and the two namespace lists as each element is reported.
 * HandleRequest renders the stored description either as one of several named text formats or as a
 * series of items written to the request context. BuildRequestParameters and PrepareRequest both
 * pass request input through ProcessInputs, which enforces required values, allowed-value lists
 * and the IsSafeInput check.
 */
using System;

namespace ODataProvider
{
	/// <summary>
	/// Acts as the parser's event sink; of the callbacks shown here, only ReadElement does any work
	/// and the rest have empty bodies.
	/// </summary>
	sealed class OperationDescriptor : ParserEventSink
	{
		/// <summary>
		/// HandleRequest compares OutputMode against these values. SummaryMode (0) enables every
		/// section: the summary item, inputs, namespaces and outputs; each other mode enables one
		/// section.
		/// </summary>
		public static int SummaryMode = 0;
		public static int InputsMode = 1;
		/// <summary>
		/// Shares the value 1 with InputsMode, so HandleRequest treats an OutputMode set from
		/// either one as the inputs branch.
		/// </summary>
		public static int ReservedMode = 1;
		public static int NamespacesMode = 3;
		public static int OutputsMode = 2;

		/// <summary>
		/// Resolved once in the constructor through InfoCheckDefinition. It is the first argument
		/// of every exception thrown here and picks the info tag name in BuildInfoDefinition.
		/// </summary>
		String serviceName;

		/// <summary>
		/// Filled by ReadElement in document order with one OperationParameter per input or output
		/// element. ReadDefinitions replaces these lists, together with Attributes, before it
		/// parses.
		/// </summary>
		internal ObjectList Inputs;
		internal ObjectList Outputs;
		/// <summary>
		/// When this list is non-empty, the usage text, item output, meta attributes and info XML
		/// all switch from the input/output layout to the data-attribute layout.
		/// </summary>
		public ObjectList Attributes;
		/// <summary>
		/// NamespacePrefixes and NamespaceUris are parallel lists, and index i of one pairs with
		/// index i of the other. ReadElement appends to both together. ReadDefinitions does not
		/// reset them, so namespaces from repeated calls accumulate.
		/// </summary>
		internal ObjectList NamespacePrefixes;
		internal ObjectList NamespaceUris;
		internal String TreatAs;
		internal String Url;
		/// <summary>
		/// Starts at 0, which equals SummaryMode, so a descriptor whose mode is never set emits
		/// every section.
		/// </summary>
		internal int OutputMode;
		internal bool Strict;
		/// <summary>
		/// Fallback that IsValidationEnabled uses when a Validate value is still -1, meaning no
		/// validate attribute was read.
		/// </summary>
		internal bool ValidateByDefault;

		/// <summary>
		/// Stays null until an info element carries a compileoptions attribute. ParseCompileOptions
		/// lowercases its keys, which is why GetCompileOption lowercases the requested name.
		/// </summary>
		KeyValueMap<String, String> compileOptions;
		/// <summary>
		/// When true, HandleRequest ignores Description and uses the joined defaultDescriptionLines
		/// in its place.
		/// </summary>
		public bool UseDefaultDescription;

		/// <summary>
		/// Created anew on each ReadDefinitions call. ReadElement reads the current element's
		/// attributes from parser.domRoot, so ReadElement depends on this field being set by a
		/// running parse.
		/// </summary>
		MarkupParser parser;
		/// <summary>
		/// Created on the first RegisterOperations call that gets past its guards.
		/// </summary>
		KeyValueMap<String, DomNode> operationInfos;

		/// <summary>
		/// Pattern passed to KeyFactory.MatchesWildcard in HandleRequest; an entry whose name does
		/// not match it is not written.
		/// </summary>
		internal String Wildcard = "*";
		public String Title = "";
		internal String Link = "";
		/// <summary>
		/// GetDisplayName replaces this with Title only when it equals the fixed operation name
		/// tested there.
		/// </summary>
		internal String OperationName = "";
		internal String Keywords = "";
		/// <summary>
		/// Stays empty until PrepareRequest runs with at least one namespace declared; it then
		/// holds the first declared prefix, which GetPrefix returns.
		/// </summary>
		internal String DefaultPrefix = "";
		public String Description = "";
		internal String Style = "";
		internal String Methods = "";
		internal String Properties = "";
		/// <summary>
		/// Three-state flag: -1 means unset and defers to ValidateByDefault, 1 means validate, and
		/// 0 means do not validate.
		/// </summary>
		internal int Validate = -1;
		public String Connection = "";
		public String RestrictUser = "";
		public String RestrictRole = "";

		/// <summary>
		/// HandleRequest joins these lines, each followed by a space, to form the description used
		/// when UseDefaultDescription is set.
		/// </summary>
		static string[] defaultDescriptionLines = new string[] {
      "This service does not define any meta-information (see the keyword mirorel:info in MIRORELScript guide).",
      "Please encourage the administrator of this service to describe the API of this service.",
      "Simple meta-information not only clarifies the usage but also facilitates calling the service using software tools."
    };

		/// <summary>
		/// Used only by the constructor to resolve the service name that is passed in.
		/// </summary>
		internal static KeywordDefinition InfoCheckDefinition = new KeywordDefinition("info_check", "mirorel:info_check", "api:info_check", "arc:info_check", new String[] { });

		/// <summary>
		/// Holds info attributes with the "other" prefix, keyed by lowercased name. They are
		/// emitted as "other:" fields in the summary item and as other: attributes by
		/// BuildInfoDefinition.
		/// </summary>
		public ArgumentList OtherAttributes = new ArgumentList();

		/// <summary>
		/// The lists are created here so that every output method works, giving empty sections,
		/// even if ReadDefinitions is never called or returns early.
		/// </summary>
		public OperationDescriptor(String name, String operationName) : base()
		{
			serviceName = InfoCheckDefinition.Resolve(name);

			Inputs = new ObjectList();
			Outputs = new ObjectList();
			Attributes = new ObjectList();
			NamespacePrefixes = new ObjectList();
			NamespaceUris = new ObjectList();

			OperationName = operationName;
		}

		/// <summary>
		/// A set value wins over the default. For example, value -1 with ValidateByDefault true
		/// gives true, while value 0 gives false whatever the default is.
		/// </summary>
		bool IsValidationEnabled(int value) { if (value != -1) { return value == 1; } return ValidateByDefault; }

		public String GetOperationName() { return OperationName; }

		/// <summary>
		/// Title replaces the operation name only when Title is non-empty and the operation name is
		/// the fixed one. In every other case the operation name is returned, even when a Title
		/// exists.
		/// </summary>
		String GetDisplayName()
		{
			if (!KeyFactory.IsNullOrEmpty(Title) && OperationName.Equals("MIRORELOperation"))
				return Title;
			return OperationName;
		}

		/// <summary>
		/// Builds one worksheet row of two string cells, name then value, and XML-escapes both.
		/// </summary>
		SqlStringBuilder BuildExcelRow(String name, String value)
		{
			SqlStringBuilder row = new SqlStringBuilder();
			row.Append("\n   <Row ss:AutoFitHeight='0'>");
			row.Append("\n    <Cell><Data ss:Type='String'>" + KeyFactory.XmlEscape(name) + "</Data></Cell>");
			row.Append("\n    <Cell><Data ss:Type='String'>" + KeyFactory.XmlEscape(value) + "</Data></Cell>");
			row.Append("\n   </Row>");
			return row;
		}

		/// <summary>
		/// Builds a plain-text usage summary with each label padded by PadLabel. Operations without
		/// data attributes list required inputs, then optional inputs, then outputs. Operations
		/// with data attributes list only the data attributes.
		/// </summary>
		String BuildUsageText()
		{
			String text = ""; bool hasOptional = false; bool hasRequired = false; String required = ""; String optional = "";
			text += "\n\n Usage Info \n"; text += "-------------\n\n";
			text = text + " " + PadLabel("Name") + GetDisplayName() + "\n";
			text = text + " " + PadLabel("Description") + Description + "\n";
			text = text + " " + PadLabel("Methods") + Methods + "\n";
			if (Attributes.Size() == 0)
			{
				// Required and optional inputs go into separate buffers, so all required inputs
				// print before any optional one whatever their declaration order.
				for (int i = 0; i < Inputs.Size(); i++)
				{
					OperationParameter input = (OperationParameter)Inputs.Get(i);
					if (!input.Required)
					{
						optional += FormatParameter(input);
						hasOptional = true;
					}
					else
					{
						hasRequired = true;
						required += FormatParameter(input);
					}
				}

				if (hasRequired)
				{
					text += "\n Required Input Attributes ";
					text += "\n---------------------------\n\n";
					text += required;
				}

				if (hasOptional)
				{
					text += "\n Optional Input Attributes ";
					text += "\n---------------------------\n\n";
					text += optional;
				}

				// The header is written only when i is 0, so an operation with no outputs gets no
				// output heading at all.
				for (int i = 0; i < Outputs.Size(); i++)
				{
					if (i == 0)
					{
						text += "\n Output Attributes ";
						text += "\n-------------------\n\n";
					}
					OperationParameter output = (OperationParameter)Outputs.Get(i);
					text += FormatParameter(output);
				}
			}
			else
			{
				for (int i = 0; i < Attributes.Size(); i++)
				{
					if (i == 0)
					{
						text += "\n Data Attributes ";
						text += "\n-------------------\n\n";
					}
					OperationParameter attribute = (OperationParameter)Attributes.Get(i);
					text += FormatParameter(attribute);
				}
			}
			return text;
		}

		/// <summary>
		/// Produces a spreadsheet XML workbook with a web query table that posts values back to the
		/// service's base URL, using format as the query string. Each input value becomes a row
		/// under an "Input Parameters" header. A named range at resultRow marks where query results
		/// land, and each row's value cell feeds a formula parameter of the query.
		/// </summary>
		String BuildExcelWorkbook(ODataEntryDocument input, String format)
		{
			// names and values are parallel lists, one entry per row. Without declared outputs the
			// result range is 10 columns wide.
			ObjectList names = new ObjectList(); ObjectList values = new ObjectList(); int columnCount = Outputs.Size(); if (columnCount == 0) { columnCount = 10; }
			String url = KeyFactory.GetBaseUrl() + "?" + format; String postString = ""; bool first = true;

			// Every name in the request input is collected first; names that start with "@" are
			// skipped below.
			ObjectList inputNames = input.GetNames("*");

			for (int i = 0; i < inputNames.Size(); i++)
			{
				String name = (String)inputNames.Get(i);
				if (!name.StartsWith("@"))
				{
					ObjectList inputValues = input.GetAll(name, true);
					for (int j = 0; j < inputValues.Size(); j++)
					{
						names.Add(name);
						values.Add((String)inputValues.Get(j));
						String xmlName = KeyFactory.XmlEscape(name);
						// Each value adds a pair to the post string, joined by an escaped
						// ampersand because the string is embedded in XML. For example, city=A and
						// city=B give
						// city=[&quot;city1&quot;,&quot;city&quot;]&amp;city=[&quot;city2&quot;,&quot;city&quot;].
						if (!first) postString += "&amp;"; postString += xmlName + "=[&quot;" + xmlName + (j + 1) + "&quot;,&quot;" + xmlName + "&quot;]";
						first = false;
					}
				}
			}

			// Adds declared inputs that the request did not supply, but only required ones or ones
			// with a default. A missing default gives an empty cell.
			for (int i = 0; i < Inputs.Size(); i++)
			{
				OperationParameter parameter = (OperationParameter)Inputs.Get(i);
				ColumnDescriptor column = KeyFactory.LookupColumn(parameter.Name);
				// Only columns that are neither multi-valued nor wildcard get a row, since each
				// row holds a single value.
				if (column != null && !column.IsMulti && !column.IsWildcard)
				{
					if (parameter.Required || parameter.DefaultValue != null)
					{
						if (!names.Contains(parameter.Name))
						{
							names.Add(parameter.Name);
							values.Add(parameter.DefaultValue == null ? "" : parameter.DefaultValue);
							// The pair added here uses the bare parameter name, with no index
							// suffix, and the name is not escaped.
							if (!first) postString += "&amp;"; postString += parameter.Name + "=[&quot;" + parameter.Name + "&quot;,&quot;" + parameter.Name + "&quot;]";
							first = false;
						}
					}
				}
			}

			// For example, 3 input rows put the result range on row 7, spanning columns 1 to
			// columnCount.
			int resultRow = names.Size() + 4; //The 4 are the titles and info_merged fields.

			// The worksheet and the named range are both titled with GetDisplayName, so the range
			// formula refers to this worksheet by that name.
			SqlStringBuilder workbook = new SqlStringBuilder(); workbook.Append("\n<?xml version='1.0'?>"); workbook.Append("\n<?mso-application progid='Excel.Sheet'?>"); workbook.Append("\n<Workbook xmlns='urn:schemas-microsoft-com:office:spreadsheet'"); workbook.Append("\n xmlns:o='urn:schemas-microsoft-com:office:office'"); workbook.Append("\n xmlns:x='urn:schemas-microsoft-com:office:excel'"); workbook.Append("\n xmlns:ss='urn:schemas-microsoft-com:office:spreadsheet'"); workbook.Append("\n xmlns:html='http://www.w3.org/TR/REC-html40'>"); workbook.Append("\n <DocumentProperties xmlns='urn:schemas-microsoft-com:office:office'>"); workbook.Append("\n  <Author>MelmeTro Excel Generator</Author>"); workbook.Append("\n  <LastAuthor>MelmeTro Excel Generator</LastAuthor>"); workbook.Append("\n  <Created>" + KeyFactory.GetTimestamp() + "</Created>"); workbook.Append("\n  <Company>MelmeTro</Company>"); workbook.Append("\n  <Version>12.00</Version>"); workbook.Append("\n </DocumentProperties>"); workbook.Append("\n <Styles>"); workbook.Append("\n  <Style ss:ID='s82'>"); workbook.Append("\n   <Borders>"); workbook.Append("\n    <Border ss:Position='Bottom' ss:LineStyle='Continuous' ss:Weight='1' />"); workbook.Append("\n   </Borders>"); workbook.Append("\n   <Font ss:FontName='Calibri' x:Family='Swiss' ss:Size='11' ss:Color='#000000' ss:Bold='1'/>"); workbook.Append("\n  </Style>"); workbook.Append("\n  <Style ss:ID='s83'>"); workbook.Append("\n   <Borders>"); workbook.Append("\n    <Border ss:Position='Bottom' ss:LineStyle='Continuous' ss:Weight='1' />"); workbook.Append("\n   </Borders>"); workbook.Append("\n   <Font ss:FontName='Calibri' x:Family='Swiss' ss:Size='11' ss:Color='#000000' ss:Italic='1'/>"); workbook.Append("\n  </Style>"); workbook.Append("\n </Styles>"); workbook.Append("\n"); workbook.Append("\n <Worksheet ss:Name='" + GetDisplayName() + "'>"); workbook.Append("\n  <Names>"); workbook.Append("\n   <NamedRange ss:Name='MelmeTro_Result_Range' ss:RefersTo='=" + GetDisplayName() + "!R" + resultRow + "C1:R" + resultRow + "C" + columnCount + "'/>"); workbook.Append("\n  </Names>"); workbook.Append("\n  <Table ss:ExpandedColumnCount='40' ss:ExpandedRowCount='80' x:FullColumns='1' x:FullRows='1' ss:DefaultRowHeight='15'>");

			// When names is empty, the table has no rows at all, not even the header row.
			for (int i = 0; i < names.Size(); i++)
			{
				if (i == 0)
				{
					// The header row is written once, before the first data row. It has a bold
					// label cell, an italic note cell and 25 empty styled cells.
					workbook.Append("\n   <Row ss:AutoFitHeight='0'>"); workbook.Append("\n    <Cell ss:StyleID='s82'><Data ss:Type='String'>Input Parameters</Data></Cell>"); workbook.Append("\n    <Cell ss:StyleID='s83'><Data ss:Type='String'>(Please enable data connections to retrieve data from the service.)</Data></Cell>"); for (int j = 0; j < 25; j++)
						workbook.Append("\n    <Cell ss:StyleID='s83'/>"); workbook.Append("\n   </Row>");
				}

				// With the header on row 1, the i-th name lands on row i+2 with its value in
				// column 2. The formulas written later rely on that position.
				workbook.Append(BuildExcelRow((String)names.Get(i), (String)values.Get(i)));
			}

			workbook.Append("\n  </Table>");

			// The query table refreshes when the file opens and reads the first HTML table that
			// the posted URL returns.
			workbook.Append("\n  <QueryTable xmlns='urn:schemas-microsoft-com:office:excel'>"); workbook.Append("\n   <RefreshOnFileOpen/>"); workbook.Append("\n   <Name>MelmeTro_Result_Range</Name>"); workbook.Append("\n   <AutoFormatFont/>"); workbook.Append("\n   <AutoFormatPattern/>"); workbook.Append("\n   <QuerySource>"); workbook.Append("\n    <QueryType>Web</QueryType>"); workbook.Append("\n    <EnableRedirections/>"); workbook.Append("\n    <RefreshedInXl9/>"); workbook.Append("\n    <URLString x:HRef='" + url + "'/>"); workbook.Append("\n    <WebPostString>" + postString + "</WebPostString>"); workbook.Append("\n    <HTMLTables>"); workbook.Append("\n     <Number>1</Number>"); workbook.Append("\n    </HTMLTables>"); workbook.Append("\n    <VersionLastEdit>3</VersionLastEdit>"); workbook.Append("\n    <VersionLastRefresh>3</VersionLastRefresh>");
			for (int i = 0; i < names.Size(); i++)
			{
				String name = (String)names.Get(i);
				// Each parameter is named with its escaped input name plus its 1-based row index.
				// Its formula points at column 2 of row i+2 on this worksheet, which is where
				// BuildExcelRow put the value.
				workbook.Append("\n    <Parameter>"); workbook.Append("\n     <Name>" + KeyFactory.XmlEscape(name) + (i + 1) + "</Name>"); workbook.Append("\n     <SQLType>Character</SQLType>"); workbook.Append("\n     <ParameterType>Formula</ParameterType>"); workbook.Append("\n     <Formula>" + GetDisplayName() + "!R" + (i + 2) + "C2</Formula>"); workbook.Append("\n     <NonDefaultName/>"); workbook.Append("\n     <RefreshOnChange/>"); workbook.Append("\n    </Parameter>");
			}

			workbook.Append("\n   </QuerySource>"); workbook.Append("\n  </QueryTable>"); workbook.Append("\n </Worksheet>"); workbook.Append("\n</Workbook>"); return workbook.ToString();
		}

		/// <summary>
		/// Resets Inputs, Outputs and Attributes and parses each non-empty definition in order, so
		/// elements from all of them accumulate. Any exception thrown during parsing is caught and
		/// dropped, which leaves whatever was read before the failure.
		/// </summary>
		public void ReadDefinitions(params String[] definitions)
		{
			// An empty or null first definition returns before anything is reset, which keeps the
			// lists from any earlier call.
			if (definitions != null && definitions.Length != 0 && KeyFactory.IsNullOrEmpty(definitions[0]))
			{
				return;
			}
			Inputs = new ObjectList();
			Outputs = new ObjectList();
			Attributes = new ObjectList();

			try
			{
				// This object is passed twice to the parser. ReadElement later reads the current
				// node's attributes through the parser field.
				parser = new MarkupParser(this, this);
				parser.SetBuildTree(true);
				// Empty entries after the first are skipped rather than parsed.
				for (int i = 0; i < definitions.Length; i++)
				{
					if (!KeyFactory.IsNullOrEmpty(definitions[i]))
					{ parser.ParseText(definitions[i]); }
				}
			}
			catch (Exception)
			{ }
		}

		/// <summary>
		/// Chooses the output by Format.FormatName. The six named formats each set Format.Result to
		/// encoded text and return. Any other name, including null, falls through to the item
		/// output: the summary item, then data attributes, then inputs, then namespaces and
		/// outputs, each gated by OutputMode and by whether data attributes exist.
		/// </summary>
		public void HandleRequest(RequestContext context)
		{
			// Usage text mode: BuildUsageText output is encoded into Format.Result.
			if (context.Format.FormatName != null && context.Format.FormatName.Equals("infocon"))
			{
				String text = BuildUsageText();
				context.Format.Result = TextUtil.Encode(text);
				return;
			}

			if (context.Format.FormatName != null && context.Format.FormatName.Equals("wsdl"))
			{
				// The WSDL text comes from WsdlGenerator, which is given this descriptor and the
				// request's input item.
				String text = new WsdlGenerator().Generate(this, context.GetInputItem());
				context.Format.Result = TextUtil.Encode(text);
				return;
			}

			if (context.Format.FormatName != null && context.Format.FormatName.Equals("googlegadgetinfo"))
			{
				// The Content-Type header is set only when the context returns a response for "".
				// The same guard is used for every header in this method.
				String text = BuildGadgetXml(); if (context.GetResponse("") != null) { context.GetResponse("").Put("Content-Type", "application/xml"); }
				context.Format.Result = TextUtil.Encode(text);
				return;
			}

			if (context.Format.FormatName != null && context.Format.FormatName.Equals("iqy"))
			{
				// The ex_non_rss option switches the query format from @html to @html-x. That
				// format becomes the query string of the workbook's URL.
				String format = "@html"; if (KeyFactory.HasOption("ex_non_rss", context.Format)) { format = "@html-x"; }
				String workbook = BuildExcelWorkbook(context.GetInputItem(), format);
				if (context.GetResponse("") != null)
				{
					context.GetResponse("").Put("Content-Type", "application/vnd.ms-excel");
					// The download name is the display name with ".xml" appended.
					context.GetResponse("").Put("Content-Disposition", "attachment; filename=" + GetDisplayName() + ".xml");
				}

				context.Format.Result = TextUtil.Encode(workbook);
				return;
			}

			if (context.Format.FormatName != null && context.Format.FormatName.Equals("infoxml"))
			{
				String text = BuildInfoXml();
				context.Format.Result = TextUtil.Encode(text);
				return;
			}

			if (context.Format.FormatName != null && context.Format.FormatName.Equals("info-j"))
			{
				if (context.GetResponse("") != null)
				{
					context.GetResponse("").Put("Content-Type", "application/json;charset=utf-8");
				}

				String text = BuildInfoJson();
				context.Format.Result = TextUtil.Encode(text);
				return;
			}

			// The title falls back to the display name, and the description falls back to a
			// generated sentence. UseDefaultDescription then overrides the description in either
			// case.
			String title = "";
			String description = "";
			if (Title == null || Title.Equals(""))
			{
				title = GetDisplayName();
			}
			else
			{
				title = Title;
			}

			if (Description == null || Description.Equals(""))
			{
				description = "Usage information for the operation " + GetDisplayName() + ".";
			}
			else
			{ description = Description; }

			if (UseDefaultDescription)
			{
				description = "";
				foreach (String line in defaultDescriptionLines)
				{
					description = description + line + " ";
				}
			}

			// The service item gets the title, the description and the info fields in every
			// OutputMode.
			ODataEntryDocument serviceItem = context.GetServiceItem();
			serviceItem.Put("rss:title", title);
			serviceItem.Put("rss:description", description);
			serviceItem.Put("info:methods", Methods);
			serviceItem.Put("info:keywords", Keywords);
			serviceItem.Put("info:url", Url);
			serviceItem.Put("info:treatas", TreatAs);
			serviceItem.Put("info:properties", Properties);
			serviceItem.Put("info:connection", Connection);
			serviceItem.Put("info:restrictuser", RestrictUser);
			serviceItem.Put("info:restrictrole", RestrictRole);

			// One output document is reused for every item written below. Each loop iteration
			// calls Reset("*") on it before filling it.
			ODataEntryDocument item = context.GetOutputItem();
			item.AddNamespace("info", "http://www.melmetro.com/ns?MirorelOps/v2/info");

			// Only SummaryMode writes the summary item, which repeats the service-level fields and
			// every "other" attribute.
			if (OutputMode == SummaryMode)
			{
				item.Put("info:type", "summary");
				item.Put("info:name", title);
				item.Put("info:title", title);
				item.Put("info:description", description);
				item.Put("info:methods", Methods);
				item.Put("info:keywords", Keywords);
				item.Put("info:url", Url);
				item.Put("info:treatas", TreatAs);
				item.Put("info:properties", Properties);
				item.Put("info:connection", Connection);
				item.Put("info:restrictuser", RestrictUser);
				item.Put("info:restrictrole", RestrictRole);

				KeyEnumerator keys = OtherAttributes.Keys();
				while (keys.HasNext())
				{
					String key = (String)keys.Next();
					String value = (String)OtherAttributes.Get(key);
					item.Put("other:" + key, value);
				}

				context.WriteItem(item);
			}

			// Records the names written as data attributes, so the inputs loop skips an input that
			// has the same name.
			ObjectList dataNames = new ObjectList();

			// The data attribute loop has no OutputMode check, so it runs in every mode whenever
			// data attributes exist.
			if (Attributes.Size() != 0)
			{
				for (int i = 0; i < Attributes.Size(); i++)
				{
					// Reset is called before the wildcard test, so an entry that does not match
					// still clears the item and then writes nothing.
					item.Reset("*");
					OperationParameter attribute = (OperationParameter)Attributes.Get(i);
					if (KeyFactory.MatchesWildcard(attribute.Name, Wildcard))
					{
						item.Put("info:type", "data");
						item.Put("info:name", attribute.Name);
						dataNames.Add(attribute.Name);
						item.Put("info:datatype", attribute.DataType);
						item.Put("info:description", attribute.Description);
						item.Put("info:required", attribute.Required ? "true" : "false");
						item.Put("info:iskey", attribute.IsKey.ToString());
						item.Put("info:isreadonly", attribute.ReadOnly.ToString());
						item.Put("info:normalized", attribute.Normalized.ToString());
						item.Put("info:isnullable", attribute.Nullable.ToString());
						item.Put("info:properties", attribute.Properties);
						item.Put("info:columnsize", attribute.ColumnSize);
						item.Put("info:precision", attribute.Precision);
						item.Put("info:other", attribute.Other);
						item.Put("info:alias", attribute.Alias);
						item.Put("info:scale", attribute.Scale);
						item.Put("info:references", attribute.References);
						item.Put("info:relationships", attribute.Relationships);

						// The allowed-values list goes in as a multi-valued info:value, and only
						// when it has at least one entry.
						if (attribute.Values != null && attribute.Values.Size() > 0)
						{
							item.Set("info:value", attribute.Values);
						}

						// A missing default is still written, as an explicit null, so info:default
						// is put for every data attribute.
						if (attribute.DefaultValue != null)
						{
							item.Put("info:default", attribute.DefaultValue);
						}
						else
						{
							item.Put("info:default", (String)null);
						}

						KeyEnumerator keys = attribute.OtherAttributes.Keys();
						while (keys.HasNext())
						{
							String key = (String)keys.Next();
							String value = (String)attribute.OtherAttributes.Get(key);
							item.Put("other:" + key, value);
						}

						context.WriteItem(item);
					}
				}
			}

			// Inputs are written in SummaryMode and InputsMode, skipping any name that is not
			// matched by Wildcard or that was already written as a data attribute.
			if (OutputMode == SummaryMode || OutputMode == InputsMode)
			{
				for (int i = 0; i < Inputs.Size(); i++)
				{
					item.Reset("*");
					OperationParameter input = (OperationParameter)Inputs.Get(i);
					if (KeyFactory.MatchesWildcard(input.Name, Wildcard) && !dataNames.Contains(input.Name))
					{
						item.Put("info:type", "input");
						item.Put("info:name", input.Name);
						item.Put("info:datatype", input.DataType);
						item.Put("info:description", input.Description);
						item.Put("info:required", input.Required ? "true" : "false");
						item.Put("info:isnullable", input.Nullable ? "true" : "false");
						// A null group is written as an empty string, while the other string
						// fields are passed as they are.
						item.Put("info:group", input.Group ?? "");
						item.Put("info:source", input.Source);
						item.Put("info:style", input.Style);
						item.Put("info:other", input.Other);
						item.Put("info:alias", input.Alias);
						item.Put("info:streaminput", input.StreamInput ? "true" : "false");
						item.Put("info:streamoutput", input.StreamOutput ? "true" : "false");

						if (input.Values != null && input.Values.Size() > 0)
						{
							item.Set("info:value", input.Values);
						}

						if (input.DefaultValue != null)
						{
							item.Put("info:default", input.DefaultValue);
						}
						else
						{
							item.Put("info:default", (String)null);
						}

						KeyEnumerator keys = input.OtherAttributes.Keys();
						while (keys.HasNext())
						{
							String key = (String)keys.Next();
							String value = (String)input.OtherAttributes.Get(key);
							item.Put("other:" + key, value);
						}

						context.WriteItem(item);
					}
				}
			}

			// Namespaces and outputs are written only for operations without data attributes,
			// whatever OutputMode is.
			if (Attributes.Size() == 0)
			{
				if (OutputMode == SummaryMode || OutputMode == NamespacesMode)
				{
					// Relies on the two namespace lists having the same length, because the URI is
					// read at the prefix's index.
					for (int i = 0; i < NamespacePrefixes.Size(); i++)
					{
						item.Reset("*");
						String prefix = (String)NamespacePrefixes.Get(i);
						String uri = (String)NamespaceUris.Get(i);
						item.Put("info:prefix", prefix);
						item.Put("info:namespace", uri);
						item.Put("info:type", "namespace");
						context.WriteItem(item);
					}
				}

				// Outputs are written in SummaryMode and OutputsMode.
				if (OutputMode == SummaryMode || OutputMode == OutputsMode)
				{
					for (int i = 0; i < Outputs.Size(); i++)
					{
						int colon = 0;
						item.Reset("*");
						OperationParameter output = (OperationParameter)Outputs.Get(i);
						if (KeyFactory.MatchesWildcard(output.Name, Wildcard))
						{
							String prefix = "";
							String localName = output.Name;

							// A qualified name is split at its first colon; for example, geo:lat
							// gives prefix geo and local name lat. An unqualified name takes the
							// first declared prefix, and with none declared it stays unqualified.
							if ((colon = localName.IndexOf(':')) != -1)
							{
								prefix = StringUtil2.Substring(localName, 0, colon);
								localName = StringUtil2.Substring(localName, colon + 1);
							}
							else if (NamespacePrefixes.Size() > 0)
							{
								prefix = (String)NamespacePrefixes.Get(0);
							}

							item.Put("info:type", "output");
							// The prefix and the local name are joined again, so an unqualified
							// output is written qualified when a namespace is declared.
							item.Put("info:name", (prefix.Length == 0 ? "" : prefix + ":") + localName);
							item.Put("info:datatype", output.DataType);
							item.Put("info:description", output.Description);
							item.Put("info:columnsize", output.ColumnSize);
							item.Put("info:precision", output.Precision);
							item.Put("info:other", output.Other);
							item.Put("info:alias", output.Alias);

							// Looks up the namespace URI for the prefix. j equals the list size
							// only when the loop ends without finding a match, and in that case
							// the fixed anonymous namespace is used.
							if (!KeyFactory.IsNullOrEmpty(prefix))
							{
								int j = 0;
								for (j = 0; j < NamespacePrefixes.Size(); j++)
								{
									if (prefix.Equals((String)NamespacePrefixes.Get(j)))
									{
										item.Put("info:ns", (String)NamespaceUris.Get(j));
										break;
									}
								}

								if (j == NamespacePrefixes.Size())
								{
									item.Put("info:ns", "http://www.melmetro.com/ns?MirorelOps/v2/anonymous/");
								}
							}

							KeyEnumerator keys = output.OtherAttributes.Keys();
							while (keys.HasNext())
							{
								String key = (String)keys.Next();
								String value = (String)output.OtherAttributes.Get(key);
								item.Put("other:" + key, value);
							}

							context.WriteItem(item);
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds gadget module XML with fixed size, author and icon settings. Each input becomes a
		/// UserPref: one with allowed values gets datatype enum and one EnumValue child per value,
		/// and any other gets datatype string. The content element points at the base URL. Names,
		/// descriptions and values are inserted without XML escaping.
		/// </summary>
		String BuildGadgetXml()
		{
			String height = "600";
			String width = "800";
			String author = "MelmeTro Gadget Generator";
			String authorEmail = "info@melmetro.com";
			String scrolling = "true";
			String icon = "http://melmetro.com/favicon.ico";
			String titleUrl = "http://www.melmetro.com";
			String xml = "";
			String contentUrl = KeyFactory.GetBaseUrl(); contentUrl += "?@igoogle";
			xml += "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>";
			xml += "\n\t<Module>";
			xml = xml + "\n\t\t<ModulePrefs title=\"" + Title + "\"";
			xml = xml + "\n\t\t\t title_url=\"" + titleUrl + "\"";
			xml = xml + "\n\t\t\t height=\"" + height + "\"";
			xml = xml + "\n\t\t\t width=\"" + width + "\"";
			xml = xml + "\n\t\t\t author=\"" + author + "\"";
			xml = xml + "\n\t\t\t author_email=\"" + authorEmail + "\"";
			xml = xml + "\n\t\t\t scrolling=\"" + scrolling + "\">";
			xml = xml + "\n\t\t\t<Icon>" + icon + "</Icon>";
			xml += "\n\t\t</ModulePrefs>";
			// A null DefaultValue concatenates as an empty string, so such an input gets an empty
			// default_value.
			for (int i = 0; i < Inputs.Size(); i++)
			{
				OperationParameter input = (OperationParameter)Inputs.Get(i);
				String dataType = "string";
				String required = "false";
				String enumValues = "";

				if (input.Required)
				{
					required = "true";
				}
				if (input.Values != null && input.Values.Size() > 0)
				{
					for (int j = 0; j < input.Values.Size(); j++)
					{
						enumValues = enumValues + "\n\t\t\t<EnumValue value=\"" + input.Values.Get(j) + "\"/>";
					}
					dataType = "enum";
				}

				xml = xml + "\n\t\t<UserPref name=\"" + input.Name + "\" display_name=\"" + input.Description + "\"";
				xml = xml + " datatype=\"" + dataType + "\"";
				xml = xml + " default_value=\"" + input.DefaultValue + "\"";
				// The closing quote of the required attribute is added by the branch below,
				// followed either by ">" with the enum children or by "/>".
				xml = xml + " required=\"" + required;

				if (enumValues.Length > 0)
				{
					xml = xml + "\">" + enumValues + "\n\t\t</UserPref>";
				}
				else
				{
					xml += "\"/>";
				}
			}
			xml = xml + "\n\t\t<Content preferred_width=\"" + width + "\" preferred_height=\"" + height + "\" type=\"url\" href=\"" + contentUrl + "\"/>";
			xml += "\n\t</Module>";
			return xml;
		}

		/// <summary>
		/// Section callbacks do nothing; only element content is read.
		/// </summary>
		public void OnSectionBegin(String text)
		{

		}
		public void OnSectionEnd(String text)
		{

		}

		/// <summary>
		/// Handles one parsed element, chosen by its local name: info, input, attr, ns or output.
		/// Attribute names are lowercased and mostly matched by prefix, so desc, descr and
		/// description all set the description, and the first branch that matches wins. Other
		/// element names are ignored.
		/// </summary>
		public void ReadElement(String namespaceUri, String name, String qualifiedName, bool empty)
		{
			DomNode node = parser.domRoot;
			// In this branch the "other" prefix is tested after every name test, whereas the
			// input, attr and output branches test it first. The comparison here is also
			// case-sensitive.
			if (name.Equals("info"))
			{
				for (int i = 0; i < node.Attributes.Size(); i++)
				{
					AttributeInfo attribute = (AttributeInfo)node.Attributes.Get(i);
					String attrName = attribute.GetName().ToLower();
					String value = attribute.GetValue();

					if (attrName.StartsWith("desc"))
					{
						Description = value;
					}
					else if (attrName.StartsWith("url"))
					{
						Url = value;
					}
					else if (attrName.StartsWith("title"))
					{
						Title = value;
					}
					else if (attrName.StartsWith("style"))
					{
						Style = value;
					}
					else if (attrName.Equals("link"))
					{
						Link = value;
					}
					else if (StringUtil2.EqualsIgnoreCase(attrName, "strict"))
					{
						// Only the text "true", in any letter case, sets Strict; every other value
						// clears it.
						Strict = value.ToLower().Equals("true");
					}
					else if (StringUtil2.EqualsIgnoreCase(attrName, "treatas"))
					{
						TreatAs = value;
					}
					else if (StringUtil2.EqualsIgnoreCase(attrName, "keywords"))
					{
						Keywords = value;
					}
					else if (attrName.StartsWith("prop"))
					{
						Properties = value;
					}
					else if (StringUtil2.EqualsIgnoreCase(attrName, "validate"))
					{
						// Any value other than "true" gives 0, so once the attribute is present it
						// always overrides ValidateByDefault.
						Validate = value.ToLower().Equals("true") ? 1 : 0;
					}
					else if (StringUtil2.EqualsIgnoreCase(attrName, "compileoptions"))
					{
						// Replaces any earlier option map completely; the options are not merged.
						compileOptions = ParseCompileOptions(value);
					}
					else if (StringUtil2.EqualsIgnoreCase(attrName, "connection"))
					{
						Connection = value;
					}
					else if (StringUtil2.EqualsIgnoreCase(attrName, "restrictuser"))
					{
						RestrictUser = value;
					}
					else if (StringUtil2.EqualsIgnoreCase(attrName, "restrictrole"))
					{
						RestrictRole = value;
					}
					else if (attribute.GetPrefix().Equals("other"))
					{
						OtherAttributes.Set(attrName, value);
					}
				}
			}
			else if (name.Equals("input"))
			{
				// A new parameter is appended for every input element, even one with no name
				// attribute.
				OperationParameter input = new OperationParameter();
				for (int i = 0; i < node.Attributes.Size(); i++)
				{
					AttributeInfo attribute = (AttributeInfo)node.Attributes.Get(i);
					String attrName = attribute.GetName().ToLower();
					String value = attribute.GetValue();

					// Prefixed "other" attributes are checked first, so other:name lands in
					// OtherAttributes and does not set Name.
					if (attribute.GetPrefix().ToLower().Equals("other"))
					{
						input.OtherAttributes.Set(attrName, value);
					}
					else if (attrName.StartsWith("desc"))
					{
						input.Description = value;
					}
					else if (attrName.StartsWith("nam"))
					{
						input.Name = value;
					}
					else if (attrName.StartsWith("req"))
					{ input.Required = value.ToLower().Equals("true"); }
					else if (attrName.StartsWith("def"))
					{
						input.DefaultValue = value;
					}
					else if (attrName.StartsWith("type"))
					{
						input.DataType = value;
					}
					else if (attrName.StartsWith("streaminput"))
					{
						input.StreamInput = StringUtil2.EqualsIgnoreCase(value, "true");
					}
					else if (attrName.StartsWith("streamoutput"))
					{
						input.StreamOutput = StringUtil2.EqualsIgnoreCase(value, "true");
					}
					else if (attrName.StartsWith("value"))
					{
						// Values are split on commas and each one is trimmed in place; for
						// example, "a, b ,c" becomes a, b and c.
						input.Values = KeyFactory.Split(value, ",");
						for (int j = 0; j < input.Values.Size(); j++)
						{
							String option = (String)input.Values.Get(j);
							input.Values.Set(option.Trim(), j);
						}
					}
					else if (attrName.StartsWith("style"))
					{
						input.Style = value;
					}
					else if (attrName.Equals("source") || attrName.Equals("src"))
					{
						// The source is kept only when it names a single-valued, non-wildcard
						// column, and then it is replaced by that column's canonical name.
						// Otherwise Source becomes null, so ProcessInputs never consults it.
						input.Source = value;
						ColumnDescriptor column = KeyFactory.LookupColumn(input.Source);
						if (column != null && !column.IsMulti && !column.IsWildcard)
						{
							input.Source = column.Name;
						}
						else
						{
							input.Source = null;
						}
					}
					else if (attrName.Equals("group"))
					{
						input.Group = value;
					}
					else if (attrName.StartsWith("key"))
					{
						input.IsKey = value.ToLower().Equals("true");
					}
					else if (attrName.StartsWith("prop"))
					{
						input.Properties = value;
					}
					else if (attrName.StartsWith("other"))
					{
						input.Other = value;
					}
					else if (attrName.StartsWith("alias"))
					{
						input.Alias = value;
					}
					else if (attrName.StartsWith("validate"))
					{
						input.Validate = value.ToLower().Equals("true") ? 1 : 0;
					}
					else if (attrName.StartsWith("isnullable"))
					{ input.Nullable = StringUtil.EqualsIgnoreCase("true", value); }
				}
				// Inputs keep declaration order, which sets the order of the usage text, the item
				// output and the generated XML.
				Inputs.Append(input);
			}
			else if (name.Equals("attr"))
			{
				// nullableSet records an explicit isnullable, so that a key attribute does not
				// override it. key="true" alone gives Nullable false and key="false" alone gives
				// true. key="true" with isnullable="true" gives true in either order.
				OperationParameter attr = new OperationParameter();
				bool nullableSet = false;
				for (int i = 0; i < node.Attributes.Size(); i++)
				{
					AttributeInfo attribute = (AttributeInfo)node.Attributes.Get(i);
					String attrName = attribute.GetName().ToLower();
					String prefix = attribute.GetPrefix().ToLower();
					String value = attribute.GetValue();

					if (prefix.Equals("other"))
					{
						attr.OtherAttributes.Set(attrName, value);
					}
					else if (attrName.StartsWith("desc"))
					{
						attr.Description = value;
					}
					else if (attrName.StartsWith("nam"))
					{
						attr.Name = value;
					}
					else if (attrName.StartsWith("style"))
					{
						attr.Style = value;
					}
					else if (attrName.StartsWith("req"))
					{ attr.Required = value.ToLower().Equals("true"); }
					else if (attrName.StartsWith("def"))
					{
						attr.DefaultValue = value;
					}
					else if (attrName.StartsWith("type"))
					{
						attr.DataType = value;
					}
					else if (attrName.StartsWith("value"))
					{
						attr.Values = KeyFactory.Split(value, ",");
						for (int j = 0; j < attr.Values.Size(); j++)
						{
							String option = (String)attr.Values.Get(j);
							attr.Values.Set(option.Trim(), j);
						}
					}
					else if (attrName.StartsWith("key"))
					{
						attr.IsKey = value.ToLower().Equals("true");
						if (!nullableSet)
						{
							if (attr.IsKey)
							{
								attr.Nullable = false;
							}
							else
							{ attr.Nullable = true; }
						}
					}
					else if (attrName.StartsWith("readonly"))
					{
						attr.ReadOnly = value.ToLower().Equals("true");
					}
					else if (attrName.StartsWith("normalized"))
					{
						attr.Normalized = value.ToLower().Equals("true");
					}
					else if (attrName.StartsWith("isnullable"))
					{
						attr.Nullable = value.ToLower().Equals("true");
						nullableSet = true;
					}
					else if (attrName.StartsWith("prop"))
					{
						attr.Properties = value;
					}
					else if (StringUtil2.EqualsIgnoreCase(attrName, "columnsize"))
					{
						attr.ColumnSize = value;
					}
					else if (StringUtil2.EqualsIgnoreCase(attrName, "precision"))
					{
						attr.Precision = value;
					}
					else if ((StringUtil2.EqualsIgnoreCase(attrName, "decimaldigits")) || (StringUtil2.EqualsIgnoreCase(attrName, "numericscale")) || (StringUtil2.EqualsIgnoreCase(attrName, "scale")))
					{
						attr.Scale = value;
					}
					else if (attrName.StartsWith("other"))
					{
						attr.Other = value;
					}
					else if (attrName.StartsWith("alias"))
					{
						attr.Alias = value;
					}
					else if (attrName.StartsWith("reference"))
					{
						attr.References = value;
					}
					else if (attrName.StartsWith("validate"))
					{
						attr.Validate = value.ToLower().Equals("true") ? 1 : 0;
					}
					else if (attrName.StartsWith("relationships"))
					{
						attr.Relationships = value;
					}
				}
				// Data attributes keep declaration order; BuildRequestParameters processes them in
				// that order.
				Attributes.Append(attr);
			}
			else if (name.Equals("ns"))
			{
				// The prefix comes from an attribute starting with "pref" and the URI from one
				// starting with "name". So both "prefix", as BuildInfoXml writes it, and "pref",
				// as BuildInfoDefinition writes it, are read back.
				NamespaceDeclaration declaration = new NamespaceDeclaration();
				for (int i = 0; i < node.Attributes.Size(); i++)
				{
					AttributeInfo attribute = (AttributeInfo)node.Attributes.Get(i);
					String attrName = attribute.GetName().ToLower();
					String value = attribute.GetValue();

					if (attrName.StartsWith("pref"))
					{
						declaration.Prefix = value;
					}
					else if (attrName.StartsWith("name"))
					{
						declaration.Uri = value;
					}
				}
				declaration.Declare(declaration.Prefix, declaration.Uri);

				// A declaration without a prefix is not recorded. One without a URI is still
				// recorded, with a null URI.
				if (declaration.Prefix != null)
				{
					NamespacePrefixes.Append(declaration.Prefix);
					NamespaceUris.Append(declaration.Uri);
				}
			}
			else if (name.Equals("output"))
			{
				// Unlike input and attr, an output's name is matched only as exactly "name", and
				// its group only as exactly "group".
				OperationParameter output = new OperationParameter();
				for (int i = 0; i < node.Attributes.Size(); i++)
				{
					AttributeInfo attribute = (AttributeInfo)node.Attributes.Get(i);
					String attrName = attribute.GetName().ToLower();
					String prefix = attribute.GetPrefix().ToLower();
					String value = attribute.GetValue();

					if (prefix.Equals("other"))
					{
						output.OtherAttributes.Set(attrName, value);
					}
					else if (attrName.StartsWith("desc"))
					{
						output.Description = value;
					}
					else if (attrName.Equals("name"))
					{
						output.Name = value;
					}
					else if (attrName.StartsWith("type"))
					{
						output.DataType = value;
					}
					else if (attrName.Equals("group"))
					{
						output.Group = value;
					}
					else if (StringUtil2.EqualsIgnoreCase(attrName, "columnsize"))
					{
						output.ColumnSize = value;
					}
					else if (StringUtil2.EqualsIgnoreCase(attrName, "precision"))
					{
						output.Precision = value;
					}
					else if (attrName.StartsWith("other"))
					{
						output.Other = value;
					}
					else if (attrName.StartsWith("alias"))
					{
						output.Alias = value;
					}
				}
				Outputs.Append(output);
			}
		}

		/// <summary>
		/// Text, tag, comment, attribute and namespace callbacks all do nothing; attributes are
		/// read from the parser's tree in ReadElement.
		/// </summary>
		public void OnText(String text)
		{

		}
		public void OnPosition(int position, String text)
		{

		}
		public void OnStartTag(String name, String[] attributes)
		{

		}
		public void OnEndTag(String name)
		{

		}
		public void OnComment(String text)
		{

		}

		public void OnWhitespace(String text)
		{
		}

		public void OnAttribute(String name, String value)
		{

		}

		public void OnElement(String namespaceUri, String name, String qualifiedName, bool empty)
		{

		}

		public void OnNamespace(String prefix, String uri)
		{
		}

		/// <summary>
		/// Formats one parameter as a padded name line, then an allowed-values line when values
		/// exist, then a default line when the default is not null. An empty-string default still
		/// prints.
		/// </summary>
		String FormatParameter(OperationParameter parameter)
		{
			String text = "";
			text = text + " " + PadLabel(parameter.Name) + parameter.Description + "\n";
			if (parameter.Values != null && parameter.Values.Size() > 0)
			{
				text = text + " " + PadLabel("") + " Allowed Values : ";
				for (int i = 0; i < parameter.Values.Size(); i++)
				{
					if (i != 0)
						text += ", ";
					text += (String)parameter.Values.Get(i);
				}
				text += "\n";
			}
			if (parameter.DefaultValue != null)
			{
				text = text + " " + PadLabel("") + " Default : " + parameter.DefaultValue + "\n";
			}
			return text;
		}

		/// <summary>
		/// Left-aligns the label in a 20-character field and appends " : "; for example, "Name"
		/// gets 16 trailing spaces. Longer labels are not truncated, so they push the value to the
		/// right.
		/// </summary>
		String PadLabel(String label)
		{
			return String.Format("{0,-20}", label) + " : ";
		}

		/// <summary>
		/// Returns an empty string until PrepareRequest has set a default prefix.
		/// </summary>
		public String GetPrefix()
		{
			return DefaultPrefix;
		}

		public String GetDescription()
		{
			return Description;
		}

		/// <summary>
		/// Builds the parameters for an operation with data attributes. Each attribute is resolved
		/// to a column. A scalar attribute takes one value, looked up in post data and then in the
		/// input, and checked against its allowed values and IsSafeInput. A multi-valued attribute
		/// takes every input value. Declared inputs are then added by ProcessInputs, and the
		/// service item gets its title, description and link.
		/// </summary>
		public ODataEntryDocument BuildRequestParameters(ODataEntryDocument input, RequestContext context)
		{
			ODataEntryDocument serviceItem = context.GetServiceItem();
			ODataEntryDocument postData = context.GetItem("_postdata");
			postData.SetMode(true);
			ODataEntryDocument pathInfo = new ODataEntryDocument("pathinfo_item");
			// When the service path parses into pathInfo, the FormatAsEntry option is set on the
			// request format.
			if (KeyFactory.ParsePath(serviceItem.Get("odata:path", false), pathInfo)) { KeyFactory.SetOption("FormatAsEntry", context.Format); }

			// keyNames collects the column names of attributes marked as keys, for the single-key
			// path default handled after the loop.
			ODataEntryDocument parameters = new ODataEntryDocument("info_item"); ObjectList keyNames = new ObjectList();
			for (int i = 0; i < Attributes.Size(); i++)
			{
				OperationParameter attribute = (OperationParameter)Attributes.Get(i);

				// Spaces are removed before the lookup, so "First Name" resolves as "FirstName".
				// The error message still shows the name as declared.
				ColumnDescriptor column = KeyFactory.LookupColumn(attribute.Name.Replace(" ", ""));
				if (column == null)
				{
					throw new ConnectorException(serviceName, "Info could not be processed. An invalid attribute name '" + attribute.Name + "' was used.");
				}

				if (attribute.IsKey)
				{
					keyNames.Add(column.Name);
				}

				if (!column.IsMulti && !column.IsWildcard)
				{
					// Lookup order: the post data by alias, or by name when no alias is set, then
					// by column name, then by full column name. Only if all of these are null does
					// the input document get consulted.
					String value = postData.Get(KeyFactory.IsNullOrEmpty(attribute.Alias) ? attribute.Name : attribute.Alias, false);
					if (value == null) { value = postData.Get(column.Name, false); }
					if (value == null) { value = postData.Get(column.FullName, false); }

					// A path value for this column is copied to the service item as
					// odatapath:<column>, separately from the parameter value.
					if (pathInfo.Get(column.Name) != null)
					{
						serviceItem.Set("odatapath:" + column.Name, pathInfo.Get(column.Name));
					}

					// More than one input value is rejected even when post data already supplied
					// the value.
					if (input.CountOf(column.Name, true) > 1)
					{
						throw new ConnectorException(serviceName, "The data table " + StripExtension(GetDisplayName()) + " expects a single value for the attribute '" + attribute.Name + "'. More than one value was provided.");
					}

					// The input is searched by column name first and then by full name.
					if (value == null)
						value = input.Get(column.Name);
					if (value == null)
						value = input.Get(column.FullName);

					if (value != null)
					{
						if (attribute.Values != null && attribute.Values.Size() > 0)
						{
							int j = 0;
							String eligible = "";

							// Builds the eligible list while searching for the value. With values
							// a, b, c and input b, the loop breaks at j=1 and nothing is thrown.
							// With input z, j reaches 3 and the error lists "a, b, c".
							for (j = 0; j < attribute.Values.Size(); j++)
							{
								if (j != 0)
									eligible += ", ";
								eligible += (String)attribute.Values.Get(j);
								if (value.Equals((String)attribute.Values.Get(j)))
									break;
							}

							if (j == attribute.Values.Size())
							{
								throw new ConnectorException(serviceName, "The data table " + StripExtension(GetDisplayName()) + " expects one of the following as a value for the attribute '" + attribute.Name + "'. The eligible values are: " + eligible);
							}
						}

						// Validation runs when it is enabled at the operation level or at the
						// attribute level.
						if (IsValidationEnabled(Validate) || IsValidationEnabled(attribute.Validate))
						{
							if (IsSafeInput(value) == false)
							{
								throw ExceptionFactory2.Create(serviceName, "Invalid input for attribute {0} to operation {1}.", new object[] { attribute.Name, StripExtension(GetDisplayName()) });
							}
						}
					}

					// The column is set even when no value was found, in which case it holds null.
					parameters.Set(column.Name, value);
				}
				else if (column.IsMulti)
				{
					// Multi-valued attributes take every input value under the full column name
					// and ignore post data and path info.
					ObjectList values = input.GetAll(column.FullName, true);
					if (values != null)
					{
						for (int k = 0; k < values.Size(); k++)
						{
							String value = (String)values.ItemAt(k);

							if (attribute.Values != null && attribute.Values.Size() > 0)
							{
								int j = 0;
								String eligible = "";

								for (j = 0; j < attribute.Values.Size(); j++)
								{
									if (j != 0)
										eligible += ", ";
									eligible += (String)attribute.Values.Get(j);
									if (value.Equals((String)attribute.Values.Get(j)))
										break;
								}

								if (j == attribute.Values.Size())
								{
									throw new ConnectorException(serviceName, "The operation " + StripExtension(GetDisplayName()) + " expects one of the following as a value for the attribute '" + attribute.Name + "'. The eligible values are: " + eligible);
								}
							}

							if (IsValidationEnabled(Validate) || IsValidationEnabled(attribute.Validate))
							{
								if (IsSafeInput(value) == false)
								{
									throw ExceptionFactory2.Create(serviceName, "Invalid input for attribute {0} to operation {1}.", new object[] { attribute.Name, StripExtension(GetDisplayName()) });
								}
							}
						}
					}
					// The list is stored under the full column name and may be null when the input
					// has none.
					parameters.Set(column.FullName, values);
				}
				else
				{
					// A wildcard column cannot map to a data attribute, so it is rejected here.
					throw new ConnectorException(serviceName, "Info could not be processed. An invalid attribute name '" + attribute.Name + "' was used.");
				}
			}

			// When exactly one key exists, received no value and the path has a default value,
			// that value is stored as the key's path entry on the service item.
			if (keyNames.Size() == 1 && (parameters.Get((String)keyNames.Get(0)) == null) && pathInfo.Get("_defaultVALUE", false) != null)
			{
				serviceItem.Set("odatapath:" + keyNames.Get(0), pathInfo.Get("_defaultVALUE", false));
			}

			// A null query table means that input Source lookups never run on this path; only
			// input values and defaults apply.
			ProcessInputs(context, parameters, input, null);

			// With context flag 8 set, the rows@next and iterator@key input values are copied
			// across, unless a parameter of that name already exists.
			if (context.HasFlag(8))
			{
				String nextKey = "rows@next";
				String next = input.Get(nextKey, true);
				if (next != null && parameters.Get(nextKey, false) == null)
				{
					parameters.Set(nextKey, next);
				}
				String iteratorKey = "iterator@key";
				String iterator = input.Get(iteratorKey, true);
				if (iterator != null && parameters.Get(iteratorKey, false) == null)
				{
					parameters.Set(iteratorKey, iterator);
				}
			}

			// The service item receives the display name, the title and the description. A link is
			// added only when the service item has none yet: Link if set, otherwise the base URL
			// with "?@html".
			serviceItem.Set("_opname", GetDisplayName());
			if (Title.Length > 0)
			{
				serviceItem.Put("rss:title", Title);
			}
			else
			{
				serviceItem.Put("rss:title", GetDisplayName());
			}

			serviceItem.Put("rss:description", Description);
			if (serviceItem.Count("rss:link") == 0)
			{
				if (Link.Length > 0)
				{
					serviceItem.Put("rss:link", Link);
				}
				else
				{
					String link = KeyFactory.GetBaseUrl() + "?@html";
					if (link.Length > 0)
					{
						serviceItem.Put("rss:link", link);
					}
				}
			}
			return parameters;
		}

		/// <summary>
		/// Adds each declared, non-stream input to target, after CheckStreamInputs has checked the
		/// stream inputs. A scalar takes its single input value, then a query-table source value,
		/// then its default, and is set only when one is found. A multi-valued input takes all its
		/// values. A wildcard input copies every matching input name.
		/// </summary>
		void ProcessInputs(RequestContext context, ODataEntryDocument target, ODataEntryDocument input, String queryTable)
		{
			CheckStreamInputs(context, input);

			for (int i = 0; i < Inputs.Size(); i++)
			{
				OperationParameter parameter = (OperationParameter)Inputs.Get(i);
				// Stream parameters are covered only by CheckStreamInputs and never reach target.
				if (parameter.StreamInput || parameter.StreamOutput)
				{
					continue;
				}

				// Inputs use the same space-stripping lookup as data attributes, and an unknown
				// name throws.
				ColumnDescriptor column = KeyFactory.LookupColumn(parameter.Name.Replace(" ", ""));
				if (column == null)
				{
					throw ExceptionFactory2.Create(serviceName, "The inputs could not be processed. An invalid attribute name '{0}' was used.", new object[] { parameter.Name });
				}

				if (!column.IsMulti && !column.IsWildcard)
				{
					bool found = false;

					String value = null;
					if (value == null)
					{
						// Counts values under the full column name. Exactly one is accepted, more
						// than one throws, and zero falls through to the source and default
						// lookups.
						int count = input.CountOf(column.FullName, true);
						if (count == 1)
						{
							found = true;
							value = input.Get(column.FullName);
							// Only a value taken from the input is checked against the allowed
							// list and IsSafeInput; source and default values are not.
							if (parameter.Values != null && parameter.Values.Size() > 0)
							{
								int j = 0;
								String eligible = "";
								for (j = 0; j < parameter.Values.Size(); j++)
								{
									if (j != 0)
										eligible += ", ";
									eligible += (String)parameter.Values.Get(j);
									if (value.Equals((String)parameter.Values.Get(j)))
										break;
								}
								if (j == parameter.Values.Size())
								{
									throw ExceptionFactory2.Create(serviceName, "The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.", new object[] { StripExtension(GetDisplayName()), parameter.Name, eligible });
								}
							}

							if ((IsValidationEnabled(Validate) || IsValidationEnabled(parameter.Validate)) && (IsSafeInput(value) == false))
							{
								throw ExceptionFactory2.Create(serviceName, "Invalid input for attribute {0} to operation {1}.", new object[] { parameter.Name, StripExtension(GetDisplayName()) });
							}
						}
						else if (count > 1)
						{
							throw ExceptionFactory2.Create(serviceName, "The operation {0} expects a single value for the attribute {1}. More than one value was provided.", new object[] { StripExtension(GetDisplayName()), parameter.Name });
						}
					}

					// A source value is looked up only when a query table was supplied and the
					// input gave no value.
					if (!found && KeyFactory.IsNullOrEmpty(parameter.Source) == false)
					{
						String sourceValue = null;
						if (sourceValue == null && queryTable != null)
						{
							//Try to retrieve the value of this
							//parameter from the querytable.
							ValueLookup lookup = new ValueLookup(queryTable);
							sourceValue = lookup.Get(parameter.Source);
						}

						if (sourceValue != null)
						{
							value = sourceValue;
							found = true;
						}
					}

					// The default applies last, and only when neither the input nor the source
					// supplied a value.
					if (!found && parameter.DefaultValue != null)
					{
						value = parameter.DefaultValue;
						found = true;
					}

					if (parameter.Required && !found)
					{
						//This attribute is required AND none of the "value" sources for it were found.
						throw ExceptionFactory2.Create(serviceName, "The field {0} is required to have a value in order to execute {1}.", new object[] { parameter.Name, StripExtension(GetDisplayName()) });
					}

					// A value that was not found is not set at all, unlike the scalar branch of
					// BuildRequestParameters.
					if (found)
					{
						target.Set(column.FullName, value);
					}
				}
				else if (column.IsMulti)
				{
					// Required multi-valued inputs need at least one value. Each value is checked
					// like a scalar, and the list is stored even when it is null.
					ObjectList values = input.GetAll(column.FullName, true);

					if (parameter.Required)
					{
						//This attribute is required and none of the "value" sources for it were found.
						if (values == null || values.Size() == 0)
						{
							throw ExceptionFactory2.Create(serviceName, "The field {0} is required to have a value in order to execute {1}.", new object[] { parameter.Name, StripExtension(GetDisplayName()) });
						}
					}

					if (values != null)
					{
						for (int k = 0; k < values.Size(); k++)
						{
							String value = (String)values.ItemAt(k);

							if (parameter.Values != null && parameter.Values.Size() > 0)
							{
								int j = 0;
								String eligible = "";

								for (j = 0; j < parameter.Values.Size(); j++)
								{
									if (j != 0)
										eligible += ", ";
									eligible += (String)parameter.Values.Get(j);

									if (value.Equals((String)parameter.Values.Get(j)))
										break;
								}

								if (j == parameter.Values.Size())
								{
									throw ExceptionFactory2.Create(serviceName, "The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.", new object[] { StripExtension(GetDisplayName()), parameter.Name, eligible });
								}
							}

							if ((IsValidationEnabled(Validate) || IsValidationEnabled(parameter.Validate)) && (IsSafeInput(value) == false))
							{
								throw ExceptionFactory2.Create(serviceName, "Invalid input for attribute {0} to operation {1}.", new object[] { parameter.Name, StripExtension(GetDisplayName()) });
							}
						}
					}
					target.Set(column.FullName, values);
				}
				else
				{
					// Wildcard inputs copy every input name that FindNames matches against the
					// parameter name, each with all its values. Here the eligible list is
					// separated by newlines, and the error names the concrete matched name.
					ObjectList names = input.FindNames(parameter.Name, true);

					if (parameter.Required && names.Size() == 0)
					{
						throw ExceptionFactory2.Create(serviceName, "At least one attribute matching {0} is required to call the operation {1}.", new object[] { parameter.Name, StripExtension(GetDisplayName()) });
					}

					for (int n = 0; n < names.Size(); n++)
					{
						String name = (String)names.Get(n);
						ObjectList values = input.GetAll(name, true);

						if (values != null)
						{
							for (int k = 0; k < values.Size(); k++)
							{
								String value = (String)values.ItemAt(k);

								if (parameter.Values != null && parameter.Values.Size() > 0)
								{
									int j = 0;
									String eligible = "";

									for (j = 0; j < parameter.Values.Size(); j++)
									{
										eligible += (String)parameter.Values.Get(j) + "\n";
										if (value.Equals((String)parameter.Values.Get(j)))
											break;
									}

									if (j == parameter.Values.Size())
									{
										throw ExceptionFactory2.Create(serviceName, "The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.", new object[] { StripExtension(GetDisplayName()), parameter.Name, eligible });
									}
								}
								if ((IsValidationEnabled(Validate) || IsValidationEnabled(parameter.Validate)) && (IsSafeInput(value) == false))
								{
									throw ExceptionFactory2.Create(serviceName, "Invalid input for attribute {0} to operation {1}.", new object[] { name, StripExtension(GetDisplayName()) });
								}
							}
						}

						target.Set(name, values);
					}
				}
			}
		}

		/// <summary>
		/// Checks every stream input and stream output parameter. It looks for a context stream
		/// whose name starts with "STREAM:" and matches the parameter name from offset 7, just past
		/// that prefix. The stream found is only tested for null, so only required parameters can
		/// fail here.
		/// </summary>
		void CheckStreamInputs(RequestContext context, ODataEntryDocument input)
		{
			ObjectList streamNames = context.GetStreamNames();

			for (int i = 0; i < Inputs.Size(); i++)
			{
				OperationParameter parameter = (OperationParameter)Inputs.Get(i);
				if (!(parameter.StreamOutput || parameter.StreamInput))
				{
					continue;
				}

				Object stream = null;
				for (int j = 0; j < streamNames.Size(); j++)
				{
					String streamName = (String)streamNames.Get(j);
					if (streamName.StartsWith("STREAM:") && StringUtil.RegionMatches(parameter.Name, 0, streamName, 7))
					{
						stream = context.GetStream(streamName);
						break;
					}
				}

				if (parameter.Required && stream == null)
				{
					throw ExceptionFactory2.Create(serviceName, "The field {0} is required to have a value in order to execute {1}.", new object[] { parameter.Name, StripExtension(GetDisplayName()) });
				}
			}
		}

		/// <summary>
		/// Prepares the parameters for an operation with inputs and outputs. Inputs, including
		/// Source lookups against the format's query table, go through ProcessInputs. The service
		/// item gets the name, title, description, link and treatas fields. The declared namespaces
		/// are registered on the output item.
		/// </summary>
		public ODataEntryDocument PrepareRequest(ODataEntryDocument input, RequestContext context)
		{
			ODataEntryDocument outputItem = context.GetOutputItem();
			ODataEntryDocument serviceItem = context.GetServiceItem();

			String queryTable = context.Format.QueryTable; ODataEntryDocument parameters = new ODataEntryDocument("info_item"); ProcessInputs(context, parameters, input, queryTable);

			serviceItem.Set("_opname", GetDisplayName());
			if (Title.Length > 0)
			{
				serviceItem.Put("rss:title", Title);
			}
			else
			{
				serviceItem.Put("rss:title", GetDisplayName());
			}

			serviceItem.Put("rss:description", Description);
			if (serviceItem.Count("rss:link") == 0)
			{
				if (Link.Length > 0)
				{
					serviceItem.Put("rss:link", Link);
				}
				else
				{
					String link = KeyFactory.GetBaseUrl() + "?@html";
					if (link.Length > 0)
					{
						serviceItem.Put("rss:link", link);
					}
				}
			}

			// treatas is added only when the service item has none and TreatAs was read from the
			// definition.
			if (serviceItem.Count("rss:treatas") == 0 && TreatAs != null)
			{
				serviceItem.Put("rss:treatas", TreatAs);
			}
			// Namespaces are added in reverse order, so the first declared namespace is handled
			// last. Its prefix becomes the output item's prefix and DefaultPrefix.
			for (int i = NamespacePrefixes.Size() - 1; i >= 0; i--)
			{
				String prefix = (String)NamespacePrefixes.Get(i);
				String uri = (String)NamespaceUris.Get(i);
				outputItem.AddNamespace(prefix, uri);

				if (i == 0)
				{ outputItem.SetPrefix(prefix); DefaultPrefix = prefix; }
			}

			return parameters;
		}

		/// <summary>
		/// Writes the description as multi-valued meta fields, where index i of each info:input@...
		/// or info:attr@... list describes the same parameter. Operations without data attributes
		/// get prefix, input and output lists; operations with data attributes get only attr lists.
		/// </summary>
		public void WriteMetaAttributes(ODataEntryDocument item)
		{
			//These will be the same for infoxml, wsdl, edmx, iqy, and googlegadgetinfo.
			item.Set("info:operation", OperationName);
			item.Set("info:operation@title", Title);
			item.Set("info:operation@description", Description);
			item.Set("info:operation@methods", Methods);

			if (Attributes.Size() == 0)
			{
				ObjectList prefixes = new ObjectList();
				ObjectList uris = new ObjectList();
				for (int i = 0; i < NamespacePrefixes.Size(); i++)
				{
					String prefix = (String)NamespacePrefixes.Get(i);
					String uri = (String)NamespaceUris.Get(i);
					prefixes.Add(prefix);
					uris.Add(uri);
				}

				item.Set("info:prefix", prefixes);
				item.Set("info:prefix@ns", uris);

				ObjectList names = new ObjectList();
				ObjectList descriptions = new ObjectList();
				ObjectList defaults = new ObjectList();
				ObjectList sources = new ObjectList();
				ObjectList styles = new ObjectList();
				ObjectList groups = new ObjectList();
				ObjectList types = new ObjectList();
				ObjectList others = new ObjectList();
				ObjectList aliases = new ObjectList();
				ObjectList keys = new ObjectList();
				ObjectList required = new ObjectList();
				ObjectList nullDefaults = new ObjectList();

				for (int i = 0; i < Inputs.Size(); i++)
				{
					OperationParameter input = (OperationParameter)Inputs.Get(i);
					names.Add(input.Name);
					descriptions.Add(input.Description);
					// A null default is written as "" with nulldefault "true", so readers can tell
					// it apart from an empty default, which has nulldefault "false".
					if (input.DefaultValue == null)
					{
						defaults.Add("");
						nullDefaults.Add("true");
					}
					else
					{
						defaults.Add(input.DefaultValue);
						nullDefaults.Add("false");
					}
					sources.Add(input.Source);
					styles.Add(input.Style);
					groups.Add(input.Group);
					types.Add(input.DataType);
					others.Add(input.Other);
					aliases.Add(input.Alias);
					keys.Add(input.IsKey ? "true" : "false");
					// bool.ToString gives "True" or "False", unlike the lowercase strings written
					// for key.
					required.Add(input.Required.ToString());
				}

				item.Set("info:input@name", names);
				item.Set("info:input@description", descriptions);
				item.Set("info:input@default", defaults);
				item.Set("info:input@nulldefault", nullDefaults);
				item.Set("info:input@source", sources);
				item.Set("info:input@style", styles);
				item.Set("info:input@group", groups);
				item.Set("info:input@ds:type", types);
				item.Set("info:input@other", others);
				item.Set("info:input@alias", aliases);
				item.Set("info:input@key", keys);
				item.Set("info:input@required", required);

				names = new ObjectList();
				types = new ObjectList();
				descriptions = new ObjectList();
				others = new ObjectList();
				aliases = new ObjectList();

				for (int i = 0; i < Outputs.Size(); i++)
				{
					OperationParameter output = (OperationParameter)Outputs.Get(i);
					names.Add(output.Name);
					descriptions.Add(output.Description);
					types.Add(output.DataType);
					others.Add(output.Other);
					aliases.Add(output.Alias);
				}

				item.Set("info:output", names);
				item.Set("info:output@description", descriptions);
				item.Set("info:output@datatype", types);
				item.Set("info:output@other", others);
				item.Set("info:output@alias", aliases);
			}
			else
			{
				// Data attribute operations write only the attribute lists, with no namespace,
				// input or output fields.
				ObjectList names = new ObjectList();
				ObjectList descriptions = new ObjectList();
				ObjectList styles = new ObjectList();
				ObjectList types = new ObjectList();
				ObjectList others = new ObjectList();
				ObjectList aliases = new ObjectList();
				ObjectList keys = new ObjectList();
				ObjectList readOnly = new ObjectList();

				for (int i = 0; i < Attributes.Size(); i++)
				{
					OperationParameter attribute = (OperationParameter)Attributes.Get(i);
					names.Add(attribute.Name);
					descriptions.Add(attribute.Description);
					styles.Add(attribute.Style);
					types.Add(attribute.DataType);
					others.Add(attribute.Other);
					aliases.Add(attribute.Alias);
					keys.Add(attribute.IsKey ? "true" : "false");
					readOnly.Add(attribute.ReadOnly ? "true" : "false");
				}

				item.Set("info:attr@name", names);
				item.Set("info:attr@description", descriptions);
				item.Set("info:attr@style", styles);
				item.Set("info:attr@xs:type", types);
				item.Set("info:attr@other", others);
				item.Set("info:attr@alias", aliases);
				item.Set("info:attr@key", keys);
				item.Set("info:attr@readonly", readOnly);
			}
		}

		/// <summary>
		/// Builds the info XML in the same two layouts as the item output. Only some values are
		/// passed through XmlEscape; the others are appended as they are. Optional attributes
		/// appear only when non-empty.
		/// </summary>
		public String BuildInfoXml()
		{
			SqlStringBuilder xml = new SqlStringBuilder();
			xml.Append("<info xmlns:mirorel=\"http://www.melmetro.com/ns?MirorelOps/v2/\" ");
			xml.Append("xmlns:xs=\"http://www.w3.org/2001/XMLSchema-instance\" ");
			xml.Append("title=\"").Append(Title).Append("\"");
			xml.Append(" methods=\"").Append(Methods).Append("\"");
			xml.Append(" description=\"").Append(GetDescription()).Append("\">\n");

			if (Attributes.Size() == 0)
			{
				for (int i = 0; i < NamespacePrefixes.Size(); i++)
				{
					String prefix = (String)NamespacePrefixes.Get(i);
					String uri = (String)NamespaceUris.Get(i);
					// Writes the attribute as "prefix", which ReadElement also accepts because it
					// matches names that start with "pref".
					xml.Append("<ns prefix=\"").Append(prefix).Append("\" name=\"").Append(uri).Append("\"/>\n");
				}

				for (int i = 0; i < Inputs.Size(); i++)
				{
					OperationParameter input = (OperationParameter)Inputs.Get(i);
					xml.Append("<input name=\"").Append(input.Name).Append("\" ");
					xml.Append("description=\"").Append(KeyFactory.XmlEscape(input.Description)).Append("\" ");
					if (!KeyFactory.IsNullOrEmpty(input.DefaultValue))
						xml.Append("default=\"").Append(KeyFactory.XmlEscape(input.DefaultValue)).Append("\" ");
					if (!KeyFactory.IsNullOrEmpty(input.Source))
						xml.Append("source=\"").Append(input.Source).Append("\" ");
					if (!KeyFactory.IsNullOrEmpty(input.Style))
						xml.Append("style=\"").Append(input.Style).Append("\" ");
					if (!KeyFactory.IsNullOrEmpty(input.Group))
						xml.Append("group=\"").Append(input.Group).Append("\" ");
					if (!KeyFactory.IsNullOrEmpty(input.DataType))
						xml.Append("xs:type=\"").Append(input.DataType).Append("\" ");
					if (!KeyFactory.IsNullOrEmpty(input.Other))
						xml.Append("other=\"").Append(input.Other).Append("\" ");
					if (!KeyFactory.IsNullOrEmpty(input.Alias))
						xml.Append("alias=\"").Append(input.Alias).Append("\" ");
					if (input.IsKey)
						xml.Append("key=\"true\" ");
					if (input.Values != null && input.Values.Size() > 0)
					{
						xml.Append("values=\"");
						for (int j = 0; j < input.Values.Size(); j++)
						{
							if (j != 0)
								xml.Append(",");
							xml.Append((String)input.Values.Get(j));
						}
						xml.Append("\" ");
					}
					xml.Append("required=\"");
					// Required is written as "True" or "False" from bool.ToString.
					xml.Append(input.Required.ToString());
					xml.Append("\" ");
					xml.Append("/>\n");
				}

				for (int i = 0; i < Outputs.Size(); i++)
				{
					OperationParameter output = (OperationParameter)Outputs.Get(i);
					xml.Append("<output name=\"").Append(output.Name).Append("\" ");
					if (!KeyFactory.IsNullOrEmpty(output.DataType))
						xml.Append("xs:type=\"").Append(output.DataType).Append("\" ");
					if (!KeyFactory.IsNullOrEmpty(output.Other))
						xml.Append("other=\"").Append(output.Other).Append("\" ");
					if (!KeyFactory.IsNullOrEmpty(output.Alias))
						xml.Append("alias=\"").Append(output.Alias).Append("\" ");
					xml.Append("description=\"").Append(output.Description).Append("\"/>\n");
				}
			}
			else
			{
				for (int i = 0; i < Attributes.Size(); i++)
				{
					OperationParameter attribute = (OperationParameter)Attributes.Get(i);
					xml.Append("<attr name=\"").Append(KeyFactory.XmlEscape(attribute.Name)).Append("\" ");
					xml.Append("description=\"").Append(KeyFactory.XmlEscape(attribute.Description)).Append("\" ");
					if (!KeyFactory.IsNullOrEmpty(attribute.Style))
						xml.Append("style=\"").Append(attribute.Style).Append("\" ");
					if (!KeyFactory.IsNullOrEmpty(attribute.DataType))
						xml.Append("xs:type=\"").Append(attribute.DataType).Append("\" ");
					if (!KeyFactory.IsNullOrEmpty(attribute.ColumnSize))
						xml.Append("columnsize=\"").Append(attribute.ColumnSize).Append("\" ");
					if (!KeyFactory.IsNullOrEmpty(attribute.Precision))
						xml.Append("precision=\"").Append(attribute.Precision).Append("\" ");
					if (!KeyFactory.IsNullOrEmpty(attribute.Other))
						xml.Append("other=\"").Append(attribute.Other).Append("\" ");
					if (!KeyFactory.IsNullOrEmpty(attribute.Alias))
						xml.Append("alias=\"").Append(attribute.Alias).Append("\" ");
					if (attribute.IsKey)
						xml.Append("key=\"true\" ");
					if (attribute.Values != null && attribute.Values.Size() > 0)
					{
						xml.Append("values=\"");
						for (int j = 0; j < attribute.Values.Size(); j++)
						{
							if (j != 0)
								xml.Append(",");
							xml.Append(KeyFactory.XmlEscape((String)attribute.Values.Get(j)));
						}
						xml.Append("\" ");
					}
					xml.Append("/>\n");
				}
			}
			xml.Append("</info>");
			return xml.ToString();
		}

		/// <summary>
		/// Builds the JSON description. The name, description, methods, attrs, inputs and outputs
		/// members are always present, with empty arrays when a list is empty. Strings go through
		/// JsonEscaper. key is a bare boolean, but required is written as a quoted string.
		/// </summary>
		public String BuildInfoJson()
		{
			SqlStringBuilder json = new SqlStringBuilder();
			json.Append("{\"name\":\"").Append(JsonEscaper.Escape(Title)).Append("\",");
			json.Append("\"description\":\"").Append(JsonEscaper.Escape(GetDescription())).Append("\",");
			json.Append("\"methods\":[");
			// Methods are split on commas into a JSON array of strings.
			String[] methods = TextUtil.Split(Methods, ",", true, false);
			for (int i = 0; i < methods.Length; i++)
			{
				if (i > 0) json.Append(",");
				json.Append("\"").Append(JsonEscaper.Escape(methods[i])).Append("\"");
			}
			json.Append("],");

			json.Append("\"attrs\": [");
			for (int i = 0; i < Attributes.Size(); i++)
			{
				if (i > 0) json.Append(",");
				OperationParameter attribute = (OperationParameter)Attributes.Get(i);
				json.Append("{\"name\":\"").Append(JsonEscaper.Escape(attribute.Name)).Append("\"");
				json.Append(",\"description\":\"").Append(JsonEscaper.Escape(attribute.Description)).Append("\"");
				json.Append(",\"alias\":\"").Append(JsonEscaper.Escape(attribute.Alias)).Append("\"");
				json.Append(",\"key\":").Append(attribute.IsKey ? "true" : "false");
				json.Append(",\"type\":\"").Append(JsonEscaper.Escape(attribute.DataType)).Append("\"");
				if (attribute.Values != null && attribute.Values.Size() > 0)
				{
					json.Append(",\"values\": [");
					for (int j = 0; j < attribute.Values.Size(); j++)
					{
						if (j != 0) json.Append(",");
						json.Append("\"").Append(JsonEscaper.Escape((String)attribute.Values.Get(j))).Append("\"");
					}
					json.Append("]");
				}
				json.Append("}");
			}
			json.Append("],");

			json.Append("\"inputs\": [");
			for (int i = 0; i < Inputs.Size(); i++)
			{
				if (i > 0) json.Append(",");
				OperationParameter input = (OperationParameter)Inputs.Get(i);
				json.Append("{\"name\":\"").Append(JsonEscaper.Escape(input.Name)).Append("\"");
				json.Append(",\"description\":\"").Append(JsonEscaper.Escape(input.Description)).Append("\"");
				json.Append(",\"default\":\"").Append(JsonEscaper.Escape(input.DefaultValue)).Append("\"");
				json.Append(",\"source\":\"").Append(JsonEscaper.Escape(input.Source)).Append("\"");
				json.Append(",\"alias\":\"").Append(JsonEscaper.Escape(input.Alias)).Append("\"");
				json.Append(",\"key\":").Append(input.IsKey ? "true" : "false");
				json.Append(",\"required\":\"").Append(input.Required ? "true" : "false").Append("\"");
				json.Append(",\"type\":\"").Append(JsonEscaper.Escape(input.DataType)).Append("\"");
				if (input.Values != null && input.Values.Size() > 0)
				{
					json.Append(",\"values\": [");
					for (int j = 0; j < input.Values.Size(); j++)
					{
						if (j != 0) json.Append(",");
						json.Append("\"").Append(JsonEscaper.Escape((String)input.Values.Get(j))).Append("\"");
					}
					json.Append("]");
				}
				json.Append("}");
			}
			json.Append("],");

			json.Append("\"outputs\": [");
			for (int i = 0; i < Outputs.Size(); i++)
			{
				if (i > 0) json.Append(",");
				OperationParameter output = (OperationParameter)Outputs.Get(i);
				json.Append("{\"name\":\"").Append(JsonEscaper.Escape(output.Name)).Append("\"");
				json.Append(",\"description\":\"").Append(JsonEscaper.Escape(output.Description)).Append("\"");
				json.Append(",\"alias\":\"").Append(JsonEscaper.Escape(output.Alias)).Append("\"");
				json.Append(",\"type\":\"").Append(JsonEscaper.Escape(output.DataType)).Append("\"");
				json.Append("}");
			}
			json.Append("]");
			json.Append("}");
			return json.ToString();
		}

		/// <summary>
		/// Writes the description back as info markup, using the attribute names that ReadElement
		/// recognizes. Unlike BuildInfoXml, it writes namespaces, inputs, data attributes and
		/// outputs all together, plus validate wherever it is set.
		/// </summary>
		public String BuildInfoDefinition()
		{
			//This function takes the info definition, and returns it as xml.
			SqlStringBuilder xml = new SqlStringBuilder();

			// The tag name is derived from the service name, and the closing tag below uses the
			// same call.
			xml.Append("<").Append(KeywordDefinition.GetTagName(serviceName, "info")).Append(" ");
			if (!KeyFactory.IsNullOrEmpty(Title))
				xml.Append("title=\"").Append(Title).Append("\" ");
			if (!KeyFactory.IsNullOrEmpty(Description))
				xml.Append("description=\"").Append(Description).Append("\" ");
			if (!KeyFactory.IsNullOrEmpty(Url))
				xml.Append("url=\"").Append(Url).Append("\" ");
			if (!KeyFactory.IsNullOrEmpty(Style))
				xml.Append("style=\"").Append(Style).Append("\" ");
			if (!KeyFactory.IsNullOrEmpty(Link))
				xml.Append("link=\"").Append(Link).Append("\" ");
			if (Strict)
				xml.Append("strict=\"true\" ");
			if (!KeyFactory.IsNullOrEmpty(TreatAs))
				xml.Append("treatas=\"").Append(TreatAs).Append("\" ");
			if (!KeyFactory.IsNullOrEmpty(Keywords))
				xml.Append("keywords=\"").Append(Keywords).Append("\" ");
			if (!KeyFactory.IsNullOrEmpty(Properties))
				xml.Append("properties=\"").Append(Properties).Append("\" ");
			if (!KeyFactory.IsNullOrEmpty(Connection))
				xml.Append("connection=\"").Append(Connection).Append("\" ");
			if (!KeyFactory.IsNullOrEmpty(RestrictUser))
				xml.Append("restrictuser=\"").Append(RestrictUser).Append("\" ");
			if (!KeyFactory.IsNullOrEmpty(RestrictRole))
				xml.Append("restrictrole=\"").Append(RestrictRole).Append("\" ");
			// Validate is written only when set, so an unset value stays -1 when the markup is
			// read back.
			if (Validate != -1)
				xml.Append("validate=\"").Append(Validate == 1 ? "true" : "false").Append("\" ");

			KeyEnumerator keys = OtherAttributes.Keys();
			while (keys.HasNext())
			{
				String key = (String)keys.Next();
				String value = (String)OtherAttributes.Get(key);
				xml.Append("other:").Append(key).Append("=\"").Append(KeyFactory.XmlEscape(value)).Append("\" ");
			}

			xml.Append(">\n");

			// Namespaces are written as "pref" and "name", which the ns branch of ReadElement
			// reads back.
			for (int i = 0; i < NamespacePrefixes.Size(); i++)
			{
				String prefix = (String)NamespacePrefixes.Get(i);
				String uri = (String)NamespaceUris.Get(i);
				xml.Append("<ns pref=\"").Append(prefix).Append("\" ").Append("name=\"").Append(uri).Append("\"/>\n");
			}

			for (int i = 0; i < Inputs.Size(); i++)
			{
				OperationParameter input = (OperationParameter)Inputs.Get(i);
				xml.Append("<input name=\"").Append(input.Name).Append("\" ");
				xml.Append("description=\"").Append(KeyFactory.XmlEscape(input.Description)).Append("\" ");
				// Any non-null default is written, including an empty one, so an empty default
				// survives a round trip.
				if (input.DefaultValue != null)
					xml.Append("default=\"").Append(KeyFactory.XmlEscape(input.DefaultValue)).Append("\" ");
				if (!KeyFactory.IsNullOrEmpty(input.Source))
					xml.Append("source=\"").Append(input.Source).Append("\" ");
				if (!KeyFactory.IsNullOrEmpty(input.Style))
					xml.Append("style=\"").Append(input.Style).Append("\" ");
				if (!KeyFactory.IsNullOrEmpty(input.Group))
					xml.Append("group=\"").Append(input.Group).Append("\" ");
				if (!KeyFactory.IsNullOrEmpty(input.DataType))
					xml.Append("xs:type=\"").Append(input.DataType).Append("\" ");
				if (!KeyFactory.IsNullOrEmpty(input.Other))
					xml.Append("other=\"").Append(input.Other).Append("\" ");
				if (!KeyFactory.IsNullOrEmpty(input.Alias))
					xml.Append("alias=\"").Append(input.Alias).Append("\" ");
				if (!KeyFactory.IsNullOrEmpty(input.Properties))
					xml.Append("properties=\"").Append(input.Properties).Append("\" ");
				if (input.IsKey)
					xml.Append("key=\"true\" ");
				if (input.Validate != -1)
					xml.Append("validate=\"").Append(input.Validate == 1 ? "true" : "false").Append("\" ");
				if (input.Values != null && input.Values.Size() > 0)
				{
					xml.Append("values=\"");
					for (int j = 0; j < input.Values.Size(); j++)
					{
						if (j != 0)
							xml.Append(",");
						xml.Append((String)input.Values.Get(j));
					}
					xml.Append("\" ");
				}
				// "True" and "False" read back as required, because ReadElement lowercases the
				// value before comparing.
				xml.Append("required=\"").Append(input.Required ? "True" : "False").Append("\" ");
				xml.Append("/>\n");
			}

			// Each data attribute writes required and default, neither of which BuildInfoXml
			// includes for attributes.
			for (int i = 0; i < Attributes.Size(); i++)
			{
				OperationParameter attribute = (OperationParameter)Attributes.Get(i);
				xml.Append("<attr name=\"").Append(KeyFactory.XmlEscape(attribute.Name)).Append("\" ");
				xml.Append("description=\"").Append(KeyFactory.XmlEscape(attribute.Description)).Append("\" ");

				if (!KeyFactory.IsNullOrEmpty(attribute.Style))
					xml.Append("style=\"").Append(attribute.Style).Append("\" ");
				if (!KeyFactory.IsNullOrEmpty(attribute.DataType))
					xml.Append("xs:type=\"").Append(attribute.DataType).Append("\" ");
				if (!KeyFactory.IsNullOrEmpty(attribute.Other))
					xml.Append("other=\"").Append(attribute.Other).Append("\" ");
				if (!KeyFactory.IsNullOrEmpty(attribute.Alias))
					xml.Append("alias=\"").Append(attribute.Alias).Append("\" ");
				if (!KeyFactory.IsNullOrEmpty(attribute.Properties))
					xml.Append("properties=\"").Append(attribute.Properties).Append("\" ");
				if (!KeyFactory.IsNullOrEmpty(attribute.ColumnSize))
					xml.Append("columnsize=\"").Append(attribute.ColumnSize).Append("\" ");
				if (!KeyFactory.IsNullOrEmpty(attribute.Scale))
					xml.Append("scale=\"").Append(attribute.Scale).Append("\" ");
				if (!KeyFactory.IsNullOrEmpty(attribute.Precision))
					xml.Append("precision=\"").Append(attribute.Precision).Append("\" ");
				if (!KeyFactory.IsNullOrEmpty(attribute.References))
					xml.Append("reference=\"").Append(attribute.References).Append("\" ");
				if (!KeyFactory.IsNullOrEmpty(attribute.DefaultValue))
					xml.Append("default=\"").Append(KeyFactory.XmlEscape(attribute.DefaultValue)).Append("\" ");
				if (attribute.IsKey)
					xml.Append("key=\"true\" ");
				if (attribute.ReadOnly)
					xml.Append("readonly=\"true\" ");
				if (attribute.Values != null && attribute.Values.Size() > 0)
				{
					xml.Append("values=\"");
					for (int j = 0; j < attribute.Values.Size(); j++)
					{
						if (j != 0)
							xml.Append(",");
						xml.Append(KeyFactory.XmlEscape((String)attribute.Values.Get(j)));
					}
					xml.Append("\" ");
				}
				xml.Append("required=\"").Append(attribute.Required ? "True" : "False").Append("\" ");
				xml.Append("/>\n");
			}

			for (int i = 0; i < Outputs.Size(); i++)
			{
				OperationParameter output = (OperationParameter)Outputs.Get(i);
				xml.Append("<output name=\"").Append(output.Name).Append("\" ");
				if (!KeyFactory.IsNullOrEmpty(output.DataType))
					xml.Append("xs:type=\"").Append(output.DataType).Append("\" ");
				if (!KeyFactory.IsNullOrEmpty(output.Group))
					xml.Append("group=\"").Append(output.Group).Append("\" ");
				if (!KeyFactory.IsNullOrEmpty(output.ColumnSize))
					xml.Append("columnsize=\"").Append(output.ColumnSize).Append("\" ");
				if (!KeyFactory.IsNullOrEmpty(output.Precision))
					xml.Append("precision=\"").Append(output.Precision).Append("\" ");
				if (!KeyFactory.IsNullOrEmpty(output.Other))
					xml.Append("other=\"").Append(output.Other).Append("\" ");
				if (!KeyFactory.IsNullOrEmpty(output.Alias))
					xml.Append("alias=\"").Append(output.Alias).Append("\" ");

				xml.Append("description=\"").Append(output.Description).Append("\"/>\n");
			}

			xml.Append("</").Append(KeywordDefinition.GetTagName(serviceName, "info")).Append(">");
			return xml.ToString();
		}

		/// <summary>
		/// Splits on ";" and keeps each "key=value" pair, with the key trimmed and lowercased and
		/// the value trimmed. For example, " Mode = fast ;x;Level=" gives mode=fast and level="",
		/// and the entry x without "=" is dropped. A later duplicate key goes through Put again.
		/// </summary>
		KeyValueMap<String, String> ParseCompileOptions(String options)
		{
			if (!KeyFactory.IsNullOrEmpty(options))
			{
				KeyValueMap<String, String> result = new KeyValueMap<String, String>();

				foreach (String option in StringUtil2.Split(options, ";"))
				{
					if (!KeyFactory.IsNullOrEmpty(option))
					{
						String key = "";
						String value = "";

						// Only the first "=" separates key from value, so any later "=" stays in
						// the value.
						int separator = option.IndexOf('=');
						if (separator > -1)
						{
							key = StringUtil2.Substring(option, 0, separator).Trim();
							if ((separator + 1) < option.Length)
								value = StringUtil2.Substring(option, separator + 1).Trim();
							result.Put(key.ToLower(), value);
						}
					}
				}
				return result;
			}
			// Null or empty input yields null, which GetCompileOption treats as no options at all.
			return null;
		}

		/// <summary>
		/// Names are lowercased before lookup, so the lookup ignores case. A null or empty name, or
		/// a missing option map, returns null.
		/// </summary>
		public String GetCompileOption(String name)
		{
			if (compileOptions != null && !KeyFactory.IsNullOrEmpty(name) && compileOptions.ContainsKey(name.ToLower()))
			{
				return compileOptions.Get(name.ToLower());
			}
			return null;
		}

		/// <summary>
		/// Falls back to defaultValue only when the option is absent; an option present with an
		/// empty value returns the empty string.
		/// </summary>
		public String GetCompileOptionOrDefault(String name, String defaultValue)
		{
			String value = GetCompileOption(name);
			if (value != null) return value;
			return defaultValue;
		}

		/// <summary>
		/// A null or empty argument leaves the current Methods unchanged.
		/// </summary>
		public void SetMethods(String methods)
		{
			if (methods != null && !methods.Equals(""))
			{
				Methods = methods;
			}
		}

		/// <summary>
		/// Stores the same info node under each normalized operation name. When a name is already
		/// registered, the first node stored for it is kept.
		/// </summary>
		public void RegisterOperations(String operationNames, DomNode info)
		{
			//If no operation names were specified, or no info was given, don't
			//store this.
			if (StringUtil.IsNullOrEmpty(operationNames) || info == null)
				return;

			String[] names = StringUtil.Split(operationNames, true, ",");

			//If somehow no operation name was left, don't store this.
			if (names.Length == 0)
				return;

			if (operationInfos == null)
			{
				operationInfos = new KeyValueMap<String, DomNode>();
			}

			for (int i = 0; i < names.Length; i++)
			{
				String name = StringUtil.NormalizeName(names[i]);

				if (!operationInfos.ContainsKey(name))
					operationInfos.Put(name, info);
			}
		}

		public String GetMethods()
		{
			return Methods;
		}

		public String GetServiceName()
		{
			return serviceName;
		}

		/// <summary>
		/// Returns false only for values of 7 or more characters that, after KeyFactory.Normalize,
		/// contain "&lt;script" or "&lt;iframe". The contains test is case-sensitive on the
		/// normalized text.
		/// </summary>
		static bool IsSafeInput(String value)
		{
			//We'll let anything less than the length of the
			//<script> tag go through.
			if (value == null || value.Length < 7)
			{
				return true;
			}
			value = KeyFactory.Normalize(value);
			if (value.Contains("<script") || value.Contains("<iframe"))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Removes everything from the last dot onward, so "Orders.xml" becomes "Orders" and
		/// "a.b.c" becomes "a.b". A name without a dot, or a null or empty one, is returned
		/// unchanged.
		/// </summary>
		static String StripExtension(String name)
		{
			if (StringUtil.IsNullOrEmpty(name))
				return name;
			int dot = name.LastIndexOf(".");
			if (dot > -1)
			{ name = StringUtil2.Substring(name, 0, dot); }
			return name;
		}

	}
}
