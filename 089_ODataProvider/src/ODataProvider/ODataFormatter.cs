/*
 * Serializes OData property values and whole entries into Atom-style XML or JSON text, and
 * converts values to and from OData URL literals. BuildXmlEntry and BuildJsonEntry walk a property
 * map, FormatXmlElement and FormatJsonElement recurse into nested complex properties, and leaf
 * properties go to FormatXmlValue or FormatJsonValue, which pick a form from the property's
 * InternalDataType and hand date types to FormatDateValue. One EdmTypeRule instance travels
 * through these calls and carries mutable state: the element formatters store the current indent
 * with SetTypeName before each leaf, and the JSON collection path switches IsNullable off and back
 * on. The FormatLiteral chain fills in default patterns before FormatLiteralCore does the work,
 * and ParseLiteral removes the wrappers that chain adds.
 */
using System;
namespace ODataProvider {
	/// <summary>
	/// Some common functions used by multiple OData classes
	/// </summary>
	internal class ODataFormatter  {
	    public static string NormalizeEdmType(string type) {
	        if (type.Equals("Edm.Binary")) {
	            type = "Edm.Binary";
	        } else if (type.Equals("Edm.Boolean")) {
	            type = "Edm.Boolean";
	        } else if (type.Equals("Edm.Byte")) {
	            type = "Edm.Byte";
	        } else if (type.Equals("Edm.Date")) {
	            type = "Edm.Date";
	        } else if (type.Equals("Edm.DateTime")) {
	            type = "Edm.DateTime";
	        } else if (type.Equals("Edm.DateTimeOffset")) {
	            type = "Edm.DateTimeOffset";
	        } else if (type.Equals("Edm.Decimal")) {
	            type = "Edm.Decimal";
	        } else if (type.Equals("Edm.Double")) {
	            type = "Edm.Double";
	        } else if (type.Equals("Edm.Int16")) {
	            type = "Edm.Int16";
	        } else if (type.Equals("Edm.Int32")) {
	            type = "Edm.Int32";
	        } else if (type.Equals("Edm.Int64")) {
	            type = "Edm.Int64";
	        } else if (type.Equals("Edm.SByte")) {
	            type = "Edm.SByte";
	        } else if (type.Equals("Edm.Single")) {
	            type = "Edm.Single";
	        } else if (type.Equals("Edm.String")) {
	            type = "Edm.String";
	        } else if (type.Equals("Edm.Time")) {
	            type = "Edm.Time";
	        } else if (type.Equals("Edm.TimeOfDay")) {
	            type = "Edm.TimeOfDay";
	        }
	        return type;
	    }

        /// <summary>
        /// Picks the output form from the Edm type name, which must match exactly. Each options
        /// getter used here (GetDescription, GetTableName, GetServerType, GetSchemaName,
        /// GetColumnName) supplies the argument for one type. When StringUtil.TL holds for "ODATA"
        /// and that value, Edm.DateTime, Edm.DateTimeOffset and Edm.Date go to ToMsDateString
        /// instead. Any other type name, Edm.TimeOfDay included, falls to the last branch and is
        /// formatted with GetColumnName.
        /// </summary>
        public static string FormatDateValue(string value, string type, EdmTypeRule options) {
            DateTimeParts date = null;
            if (type.Equals("Edm.DateTime")) {
                // The table-name setting alone drives Edm.DateTime output when the Nm check on the
                // description passes. Otherwise the table name and the description both go to C
                // with the invariant culture.
                if (StringUtil.Nm(options.GetDescription())) {
                    date = DateTimeParts.u(value);
                    if (!StringUtil.TL("ODATA", options.GetTableName())) {
                        return date.zF().Oae(options.GetTableName());
                    } else {
                        return ToMsDateString(date);
                    }
                } else {
                    return DateTimeParts.u(value).C(options.GetTableName(), false, System.Globalization.CultureInfo.InvariantCulture, options.GetDescription());
                }
            } else if (type.Equals("Edm.DateTimeOffset")) {
                date = DateTimeParts.u(value);
                if (!StringUtil.TL("ODATA", options.GetServerType())) {
                    return date.Oae(options.GetServerType());
                } else {
                    return ToMsDateString(date);
                }
            } else if (type.Equals("Edm.Date")) {
                date = DateTimeParts.u(value);
                if (!StringUtil.TL("ODATA", options.GetSchemaName())) {
                    return date.Oae(options.GetSchemaName());
                } else {
                    return ToMsDateString(date);
                }
            } else {
                return DateTimeParts.u(value).Oae(options.GetColumnName());
            }
        }

        /// <summary>
        /// Places whatever date.WF() yields between "/Date(" and ")/". FormatDateValue uses this
        /// form when the options select "ODATA".
        /// </summary>
        public static string ToMsDateString(DateTimeParts date) {
            SqlStringBuilder buffer = new SqlStringBuilder(30);
            buffer.OGI("/Date(").OGI(date.WF()).OGI(")/");
            return buffer.ToString();
        }

	    /// <summary>
	    /// Turns SetKey on before building, so non-null leaf values written through FormatXmlValue
	    /// carry an m:type attribute. The caller's options object keeps that setting afterwards.
	    /// includeAll is always false here, so properties come from the map's own enumerator.
	    /// </summary>
	    public static string BuildXmlEntry(string id, string links, string indent, string @namespace, string type, KeyValueMap<string, ColumnMetadata> props, double version, EdmTypeRule options, string action) {
	        options.SetKey(true);
	        return BuildXmlEntryCore(id, links, indent, @namespace, type, props, version, options, action, false);
	    }
	    /// <param name="includeAll">This will include all properties in 'props' even if their value is null</param>
	    public static string BuildXmlEntryCore(string id, string links, string indent, string @namespace, string type, KeyValueMap<string, ColumnMetadata> props, double version, EdmTypeRule options, string action, bool includeAll) {
	        SqlStringBuilder buffer = new SqlStringBuilder();
	        
	        // Both branches write the same per-property markup and differ only in how the names
	        // are listed: StringUtil.TP(props) when includeAll is set, the map's v() enumerator
	        // otherwise. With action "update", key properties are left out of the properties block
	        // in both branches.
	        if (includeAll) {
                foreach (string name in StringUtil.TP(props)) {
                    ColumnMetadata prop = props.N(name);
                    if (!StringUtil.Nm(action) && action.Equals("update") && prop.IsKey) {
                        continue;
                    }
                    // Property indentation is fixed at six spaces here and does not follow the
                    // indent argument.
                    buffer.OGI(FormatXmlElement(prop, "      ", options, version));
                }
	        } else {
	            KeyEnumerator e = props.v();
                while (e.OUI()) {
                    ColumnMetadata prop = props.N((string)e.OUL());
                    if (!StringUtil.Nm(action) && action.Equals("update") && prop.IsKey) {
                        continue;
                    }
                    buffer.OGI(FormatXmlElement(prop, "      ", options, version));
                }
	        }
	        
	        // Versions below 4 use the older data-services namespace. From version 4 on, the d
	        // prefix gets an extra /data segment, while m always gets /metadata appended.
	        string ns = "http://docs.oasis-open.org/odata/ns";
	        if (version < 4) {
	            ns = "http://schemas.microsoft.com/ado/2007/08/dataservices";
	        }
	        // Each optional part is emitted only when its input fails the Nm check: the id, the
	        // category element (its term built from namespace and type), and the links text, which
	        // is inserted unchanged. Every line ends in CRLF except the closing tag, which has no
	        // line break.
	        return indent + "<entry xmlns:d=\"" + ns + (version >= 4 ? "/data" : "") + "\" xmlns:m=\"" + ns + "/metadata\"  xmlns=\"http://www.w3.org/2005/Atom\">\r\n" +
	        (!StringUtil.Nm(id)    ? indent + "  <id>" + id + "</id>\r\n"                                                               : "") +
	        (!StringUtil.Nm(type)  ? indent + "  <category scheme=\"" + ns + "/scheme\" term=\"" + StringUtil.NZ(@namespace + "." + type) + "\" />\r\n" : "") +
	        (!StringUtil.Nm(links) ? links + "\r\n"                                                                                     : "") +
	        indent + "  <content type=\"application/xml\">\r\n" +
	        indent + "    <m:properties>\r\n" +
	        buffer.ToString() +
	        indent + "    </m:properties>\r\n" +
	        indent + "  </content>\r\n" +
	        indent +  "</entry>";
	    }
	    /// <summary>
	    /// Chooses among three shapes. A property with child columns becomes a wrapper element
	    /// typed by InternalDataType (prefixed with # from version 4), and its children recurse two
	    /// spaces deeper, with empty child output dropped. A complex collection, detected by the
	    /// collection flag or a #Collection( type with no Edm. inside, is written as its Qualifier
	    /// text. Everything else, primitive collections included, goes to FormatXmlValue after the
	    /// indent is stored through SetTypeName.
	    /// </summary>
	    private static string FormatXmlElement(ColumnMetadata prop, string indent, EdmTypeRule options, double version) {
	        SqlStringBuilder buffer = new SqlStringBuilder();
	        if (prop.ColumnsByName != null && prop.ColumnsByName.B() > 0) {
	            buffer.OGI(indent + "<d:" + prop.InternalColumnName + " m:type=\"" + (version >= 4 ? "#" : "") + prop.InternalDataType + "\">\r\n");
                KeyEnumerator e = prop.ColumnsByName.v();
                while (e.OUI()) {
                    ColumnMetadata p2 = prop.ColumnsByName.N((string)e.OUL());
                    string value = FormatXmlElement(p2, indent + "  ", options, version);
                    if (!StringUtil.Nm(value)) {
                        buffer.OGI(value);
                    }
                }
	            buffer.OGI(indent + "</d:" + prop.InternalColumnName + ">\r\n");
	        } else if ((prop.IsCollection || prop.InternalDataType.StartsWith("#Collection(")) && prop.InternalDataType.IndexOf("Edm.") == -1) {     // Complex collection
	            // The Qualifier is written as already-formed text on one line at the current
	            // indent, with no element wrapper added here.
	            buffer.OGI(indent + prop.Qualifier + "\r\n");
	        } else {
	            options.SetTypeName(indent);
	            buffer.OGI(FormatXmlValue(prop, options));
            }
	        return buffer.ToString();
	    }

        /// <summary>
        /// Passes includeType as false, so properties keep the map's enumeration order.
        /// </summary>
        public static string BuildJsonEntry(string id, string links, string indent, string @namespace, string type, KeyValueMap<string, ColumnMetadata> props, double version, EdmTypeRule options, bool all, string action) {
            return BuildJsonEntryCore(id, links, indent, @namespace, type, props, version, options, all, action, false);
        }
        public static string BuildJsonEntryCore(string id, string links, string indent, string @namespace, string type, KeyValueMap<string, ColumnMetadata> props, double version, EdmTypeRule options, bool all, string action, bool includeType) {
            SqlStringBuilder buffer = new SqlStringBuilder();
            
            string typeValue = "";
            // No annotation is written when all is set. Otherwise version 4 and up writes
            // "@odata.type" with # before the qualified name, version 3 writes "odata.type"
            // without it, and lower versions write neither.
            if (!all) {
                if (version >= 4 && !StringUtil.Nm(type)) {
                    typeValue = indent + "  \"@odata.type\": " + StringUtil.rC("#" + @namespace + "." + type);
                } else if (version >= 3 && !StringUtil.Nm(type)) {
                    typeValue = indent + "  \"odata.type\": " + StringUtil.rC(@namespace + "." + type);
                }
            }
            buffer.OGI(typeValue);
            
            // @odata.id is written under that name for every version.
            if (!StringUtil.Nm(id)) {
                buffer.OGI((buffer.W() > 0 ? "," : "") + "\r\n" + indent + "  \"@odata.id\": " + StringUtil.rC(id));
            }

            KeyEnumerator e = props.v();
            // includeType only switches on ordering. The names are copied into an array sized by
            // props.B(), ordered through StringUtil.GA, and read in that order; the update-key
            // skip is the same in both branches.
            if (includeType) {
                string[] sortedNames = new string[props.B()];
                int i = 0;
                while (e.OUI()) {
                    sortedNames[i++] = (string) e.OUL();
                }
                sortedNames = StringUtil.GA(sortedNames);

                for (int x = 0; x < sortedNames.Length; x++) {
                    ColumnMetadata prop = props.N(sortedNames[x]);
                    if (!StringUtil.Nm(action) && action.Equals("update") && prop.IsKey) {
                        continue;
                    }
                    buffer.OGI((buffer.W() > 0 ? "," : "") + "\r\n");
                    buffer.OGI(FormatJsonElement(prop, indent + "  ", options, version));
                }
            } else {
                while (e.OUI()) {
                    ColumnMetadata prop = props.N((string) e.OUL());
                    if (!StringUtil.Nm(action) && action.Equals("update") && prop.IsKey) {
                        continue;
                    }
                    buffer.OGI((buffer.W() > 0 ? "," : "") + "\r\n");
                    buffer.OGI(FormatJsonElement(prop, indent + "  ", options, version));
                }
            }

            // A comma before the links appears only when something was already written. The
            // closing brace sits on its own line at the given indent.
            return "{\r\n" + buffer.ToString() + (!StringUtil.Nm(links) && buffer.W() > 0 ? ",\r\n" : "") +
            (StringUtil.Nm(links) ? "" : links) + "\r\n" + indent + "}";
        }
	    /// <summary>
	    /// Mirrors FormatXmlElement. Nested columns become a named JSON object whose children
	    /// recurse with two more spaces of indent. A complex collection writes its Qualifier text
	    /// as the raw value after the quoted name. Any other property goes through FormatJsonValue
	    /// with the indent stored via SetTypeName.
	    /// </summary>
	    private static string FormatJsonElement(ColumnMetadata prop, string indent, EdmTypeRule options, double version) {
	        SqlStringBuilder buffer = new SqlStringBuilder();
	        if (prop.ColumnsByName != null && prop.ColumnsByName.B() > 0) {
	            buffer.OGI(indent + StringUtil.rC(prop.InternalColumnName) + ": {\r\n");
                KeyEnumerator e = prop.ColumnsByName.v();
                int count = 0;
                while (e.OUI()) {
                    ColumnMetadata p2 = prop.ColumnsByName.N((string)e.OUL());
                    string value = FormatJsonElement(p2, indent + "  ", options, version);
                    if (!StringUtil.Nm(value)) {
                        buffer.OGI((count > 0 ? ",\r\n" : "") + value);
                    }
                    count++;
                }
	            buffer.OGI("\r\n" + indent + "}");
	        } else if ((prop.IsCollection || prop.InternalDataType.StartsWith("#Collection(")) && prop.InternalDataType.IndexOf("Edm.") == -1) {     // Complex collection
	            // The collection text in Qualifier is written directly after the name, with no
	            // quoting or array brackets added here.
	            buffer.OGI(indent + StringUtil.rC(prop.InternalColumnName) + ": ");
	            buffer.OGI(prop.Qualifier);
	        } else {
	            options.SetTypeName(indent);
	            string value = FormatJsonValue(prop, options, version);
	            buffer.OGI(value);
            }
	        return buffer.ToString();
	    }
	    /// <summary>
	    /// Builds a fresh rule on every call: IntegerRangeRule up to version 3 and NumericRangeRule
	    /// above, with fixed date, timestamp, time and offset-timestamp patterns. Nullable is set
	    /// so that FormatJsonValue emits the quoted name and colon before the value.
	    /// </summary>
	    public static string FormatJsonProperty(ColumnMetadata prop, string indent, double version) {
	        EdmTypeRule options = null;
            if (version <= 3) {
                options = new IntegerRangeRule();
            } else {
                options = new NumericRangeRule();
            }
            options.SetNames("yyyy-MM-dd", "yyyy-MM-dd'T'HH:mm:ss", "HH:mm:ss", "yyyy-MM-dd'T'HH:mm:ss.fffzzz", null);
            options.SetNullable(true);
            options.SetTypeName(indent);
	        return FormatJsonValue(prop, options, version);
	    }
	    /// <summary>
	    /// Returns one JSON member, or a bare value when options.IsNullable() is false, which is
	    /// how collection elements are built. A null Qualifier yields null and an empty one yields
	    /// "". Either is named by the navigation property when that passes the Nm check, else by
	    /// the column name, and these members always carry the name whatever IsNullable says. Types
	    /// matching no branch raise a localized error.
	    /// </summary>
	    public static string FormatJsonValue(ColumnMetadata prop, EdmTypeRule options, double version) {
	        SqlStringBuilder buffer = new SqlStringBuilder();
	        if (prop.Qualifier == null || prop.Qualifier.Equals("")) {     // Note that empty strings are also considered to be null!
	            if (!StringUtil.Nm(prop.NavigationProperty)) {
	                buffer.OGI(options.GetTypeName() + StringUtil.rC(prop.NavigationProperty) + ": " + (prop.Qualifier == null ? "null" : "\"\""));
	            } else {
	                buffer.OGI(options.GetTypeName() + StringUtil.rC(prop.InternalColumnName) + ": " + (prop.Qualifier == null ? "null" : "\"\""));
	            }
	        } else if (prop.IsCollection || prop.InternalDataType.StartsWith("Collection(") || prop.InternalDataType.StartsWith("#Collection(")) {     // string value is an array?
	            string type = prop.InternalDataType;
	            if (type.IndexOf('(') != -1) {
	                type = StringUtil2.d(type, type.IndexOf('(') + 1, type.IndexOf(')'));
	            }
	            
	            ColumnMetadata temp = new ColumnMetadata();
	            temp.InternalDataType = type;
	            
                string[] split = StringUtil.TP(prop.Qualifier, true, ',');
	            SqlStringBuilder col = new SqlStringBuilder();
	            // IsNullable is switched off during the loop so elements come back without names,
	            // then restored. The caller's setting therefore decides whether the array gets its
	            // name. With no pieces at all, null is written instead of an array.
	            bool oldValue = options.IsNullable();
	            options.SetNullable(false);
	            foreach (string val in split) {
	                temp.Qualifier = val;
	                col.OGI((col.W() > 0 ? "," : "") + FormatJsonValue(temp, options, version));
	            }
	            options.SetNullable(oldValue);

	            buffer.OGI(options.IsNullable() ? options.GetTypeName() + StringUtil.rC(prop.InternalColumnName) + ": " : "");
	            buffer.OGI(col.W() == 0 ? "null" : "[" + col.ToString() + "]");
	        } else if (!StringUtil.Nm(prop.Qualifier) && !prop.InternalDataType.StartsWith("Edm.") || prop.InternalDataType.Equals("Edm.String") || prop.InternalDataType.Equals("Edm.Binary") || prop.InternalDataType.Equals("Edm.Duration") || prop.InternalDataType.Equals("") || prop.InternalDataType.Equals("Edm.Decimal") || prop.InternalDataType.Equals("Edm.Double") || prop.InternalDataType.Equals("Edm.Single") || prop.InternalDataType.Equals("Edm.Guid") || prop.InternalDataType.Equals("Edm.Int16") || prop.InternalDataType.Equals("Edm.Int32") || prop.InternalDataType.Equals("Edm.Int64") || prop.InternalDataType.Equals("Edm.SByte") || prop.InternalDataType.Equals("Edm.Byte")) {
	            bool tempNum = options.IsValidValue(prop.InternalDataType, prop.Qualifier);
	            if (!tempNum && StringUtil.Nm(prop.Qualifier)) {
	                prop.Qualifier = "null";
	            }
	            buffer.OGI((options.IsNullable() ? options.GetTypeName() + StringUtil.rC(prop.InternalColumnName) + ": " : "") + StringUtil.Nk(prop.Qualifier, tempNum));
	        } else if (options.IsBooleanType(prop.InternalDataType)) {
	            buffer.OGI((options.IsNullable() ? options.GetTypeName() + StringUtil.rC(prop.InternalColumnName) + ": " : "") + StringUtil.Nk(StringUtil.Tx(prop.Qualifier, false).ToString().ToLower(), false) ?? "");
	        } else if (options.IsDateType(prop.InternalDataType)) {
	            buffer.OGI((options.IsNullable() ? options.GetTypeName() + StringUtil.rC(prop.InternalColumnName) + ": " : "") + StringUtil.rC(FormatDateValue(prop.Qualifier, prop.InternalDataType, options)));
	        } else {
	            throw LocalizedMessages.CreateError("ADO Core", "The type {0} is not a recognized type. Available types are listed on http://docs.oasis-open.org/odata/odata/v4.0/errata02/os/complete/part3-csdl/odata-v4.0-errata02-os-part3-csdl-complete.html#_Toc406397943", new object[] {prop.InternalDataType});
	        }
	        return buffer.ToString();
	    }

	    /// <summary>
	    /// Like FormatJsonProperty, except that SetKey is turned off, so the element gets no m:type
	    /// attribute, and the nullable setting is left untouched.
	    /// </summary>
	    public static string FormatXmlProperty(ColumnMetadata prop, string indent, double version) {
	        EdmTypeRule options = null;
            if (version <= 3) {
                options = new IntegerRangeRule();
            } else {
                options = new NumericRangeRule();
            }
            options.SetNames("yyyy-MM-dd", "yyyy-MM-dd'T'HH:mm:ss", "HH:mm:ss", "yyyy-MM-dd'T'HH:mm:ss.fffzzz", null);
            options.SetKey(false);
            options.SetTypeName(indent);
	        return FormatXmlValue(prop, options);
	    }
	    /// <summary>
	    /// Returns one or more d: elements, each ending in CRLF. A null Qualifier gives an empty
	    /// element marked m:null. Unlike FormatJsonValue, an empty Qualifier is not treated as null
	    /// here and goes on to the typed branches.
	    /// </summary>
	    public static string FormatXmlValue(ColumnMetadata prop, EdmTypeRule options) { 
	    	string buffer = "";

	        if (prop.Qualifier == null) { 
	            buffer = options.GetTypeName() + "<d:" + prop.InternalColumnName + " m:null=\"true\"/>\r\n";
	        } else if (prop.IsCollection || prop.InternalDataType.StartsWith("Collection(") || prop.InternalDataType.StartsWith("#Collection(")) {     // string value is an array?
	            string type = prop.InternalDataType;
	            if (type.IndexOf('(') != -1) {
	                type = StringUtil2.d(type, type.IndexOf('(') + 1, type.IndexOf(')'));
	            }
	            
	            ColumnMetadata temp = new ColumnMetadata();
	            temp.InternalDataType = type;
	            temp.InternalColumnName = prop.InternalColumnName;
	            
                string[] split = StringUtil.TP(prop.Qualifier, true, ',');
	            SqlStringBuilder col = new SqlStringBuilder();
	            foreach (string val in split) {
	                temp.Qualifier = val;
	                col.OGI((col.W() > 0 ? "," : "") + FormatXmlValue(temp, options));
	            }

	            buffer = col.ToString();
	        } else if (!StringUtil.Nm(prop.Qualifier) && !prop.InternalDataType.StartsWith("Edm.") || prop.InternalDataType.Equals("Edm.String") || prop.InternalDataType.Equals("Edm.Binary") || prop.InternalDataType.Equals("Edm.Duration") || prop.InternalDataType.Equals("") || prop.InternalDataType.Equals("Edm.Decimal") || prop.InternalDataType.Equals("Edm.Double") || prop.InternalDataType.Equals("Edm.Single") || prop.InternalDataType.Equals("Edm.Guid") || prop.InternalDataType.Equals("Edm.Int16") || prop.InternalDataType.Equals("Edm.Int32") || prop.InternalDataType.Equals("Edm.Int64") || prop.InternalDataType.Equals("Edm.SByte") || prop.InternalDataType.Equals("Edm.Byte")) {
	            // With IsKey set, the value carries m:type, prefixed with # when the type does not
	            // start with Edm. Booleans below always state Edm.Boolean, and dates state their
	            // own type name.
	            buffer = options.GetTypeName() + "<d:" + prop.InternalColumnName + (options.IsKey() ? " m:type=\"" + (prop.InternalDataType.StartsWith("Edm") ? "" : "#") + prop.InternalDataType + "\"" : "") + ">" + StringUtil.NZ(prop.Qualifier) + "</d:" + prop.InternalColumnName + ">\r\n";
	        } else if (options.IsBooleanType(prop.InternalDataType)) {
	            buffer = options.GetTypeName() + "<d:" + prop.InternalColumnName + (options.IsKey() ? " m:type=\"Edm.Boolean\"" : "") + ">" + StringUtil.NZ(StringUtil.Tx(prop.Qualifier, false).ToString().ToLower()) + "</d:" + prop.InternalColumnName + ">\r\n";
	        } else if (options.IsDateType(prop.InternalDataType)) {
	            buffer = options.GetTypeName() + "<d:" + prop.InternalColumnName + (options.IsKey() ? " m:type=\"" + prop.InternalDataType + "\"" : "") + ">" + StringUtil.NZ(FormatDateValue(prop.Qualifier, prop.InternalDataType, options)) + "</d:" + prop.InternalColumnName + ">\r\n";
	        } else {
	            throw LocalizedMessages.CreateError("ADO Core", "The type {0} is not a recognized type. Available types are listed on http://docs.oasis-open.org/odata/odata/v4.0/errata02/os/complete/part3-csdl/odata-v4.0-errata02-os-part3-csdl-complete.html#_Toc406397943", new object[] {prop.InternalDataType});
	        }
	        return buffer;
	    }
	    
	    /// <summary>
	    /// Entry point of the literal chain. It supplies date, timestamp and offset-timestamp
	    /// patterns, no regional format, and string encoding on. FormatLiteralWithFormats then sets
	    /// dateOnly to false, and FormatLiteralFull adds the HH:mm:ss time pattern before
	    /// FormatLiteralCore runs.
	    /// </summary>
	    public static string FormatLiteral(string type, string value, double version, string prefix, bool formatDateTime) {
            return FormatLiteralWithFormats(type, value, version, prefix, formatDateTime, "yyyy-MM-dd", "yyyy-MM-dd'T'HH:mm:ss", "yyyy-MM-dd'T'HH:mm:ss.fffzzz", null, true);
	    }
        public static string FormatLiteralWithFormats(string type, string value, double version, string prefix, bool formatDateTime, string dateFormat, string timestampFormat, string timestampzFormat, string regionalDateTimeFormat, bool encodeStrings) {
            return FormatLiteralFull(type, value, version, prefix, formatDateTime, dateFormat, timestampFormat, timestampzFormat, regionalDateTimeFormat, encodeStrings, false);
        }
        public static string FormatLiteralFull(string type, string value, double version, string prefix, bool formatDateTime, string dateFormat, string timestampFormat, string timestampzFormat, string regionalDateTimeFormat, bool encodeStrings, bool dateOnly) {
            return FormatLiteralCore(type, value, version, prefix, formatDateTime, dateFormat, timestampFormat, timestampzFormat, regionalDateTimeFormat, "HH:mm:ss", encodeStrings, dateOnly);
        }
	    /// <summary>
	    /// Types are compared in lowercase after NormalizeEdmTypeName, and a date-like value (see
	    /// IsDateLikeLiteral) forces dateOnly on before any formatting. A null value becomes the
	    /// text null. A prefix that fails the Nm check wraps the value as prefix'value' with no
	    /// further handling.
	    /// </summary>
	    public static string FormatLiteralCore(string type, string value, double version, string prefix, bool formatDateTime, string dateFormat, string timestampFormat, string timestampzFormat, string regionalDateTimeFormat, string regionalTimeFormat, bool encodeStrings, bool dateOnly) { 
	        type = NormalizeEdmTypeName(type);
            if (IsDateLikeLiteral(type, value)) {
                dateOnly = true;
            }
	        if (value == null) {
	            value = "null";
	        } else if (!StringUtil.Nm(prefix)) {
	            value = prefix + "'" + value + "'";
	        } else if (version >= 4) {
	            if (type.Equals("edm.date")) {
	                if (!StringUtil.Nm(value)) {
	                    value = DateTimeParts.d(value, false).A(dateFormat, false);
	                }
	            } else if (type.Equals("edm.datetimeoffset")) {
	                if (!StringUtil.Nm(value)) {
	                    value = DateTimeParts.d(value, dateOnly).A(timestampzFormat, formatDateTime);
	                }
	            } else if (type.Equals("edm.timeofday")) {
	                if (!StringUtil.Nm(value)) {
	                    value = DateTimeParts.u(value).Oae(regionalTimeFormat);
	                }
	            } else if (type.Equals("edm.binary")) {
	                // Version 4 binary wraps the value as given and ignores encodeStrings.
	                value = "binary'" + value + "'";
	            } else if (type.Equals("edm.duration")) {
	                value = "duration'" + value + "'";
	            } else if (type.EndsWith("edm.boolean")) {
	                if (StringUtil.Tx(value, false)) {
	                    value = "true";
	                } else {
	                    value = "false";
	                }
	            } else if (type.Equals("edm.string")) {
	                // Single quotes are doubled before wrapping, so it's becomes 'it''s' when
	                // encodeStrings is off.
	                value = value.Replace("'", "''");
	                value = "'" + (encodeStrings ? StringUtil.Nw(value) : value) + "'";
	            }
	        } else if (type.Equals("edm.datetime")) {
	            if (!StringUtil.Nm(value)) {
	                // When the Nm check on the regional format passes, the value goes through zF
	                // and then A with timestampFormat. Otherwise C receives timestampFormat, the
	                // invariant culture and the regional format.
	                if (StringUtil.Nm(regionalDateTimeFormat)) {
	                    value = "datetime'" + DateTimeParts.d(value, dateOnly).zF().A(timestampFormat, formatDateTime) + "'";
	                } else {
	                    value = "datetime'" + DateTimeParts.d(value, dateOnly).C(timestampFormat, formatDateTime, System.Globalization.CultureInfo.InvariantCulture, regionalDateTimeFormat) + "'";
	                }
	            }
	        } else if (type.Equals("edm.datetimeoffset")) {
	            if (!StringUtil.Nm(value)) {
	                value = "datetimeoffset'" + DateTimeParts.d(value, dateOnly).A(timestampzFormat, formatDateTime) + "'";
	            }
	        } else if (type.Equals("edm.time")) {
	            if (!StringUtil.Nm(value)) {
	                value = "time'" + DateTimeParts.u(value).Oae(regionalTimeFormat) + "'";
	            }
	        } else if (type.Equals("edm.guid")) {
	            value = "guid'" + value + "'";
	        } else if (type.Equals("edm.int64")) {
	            value = value + "L";
	        } else if (type.Equals("edm.decimal")) {
	            value = value + "m";
	        } else if (type.Equals("edm.double")) {
	            value = value + "d";
	        } else if (type.Equals("edm.single") || type.Equals("edm.float")) {
	            value = value + "f";
	        } else if (type.Equals("edm.binary")) {
	            // Binary and geography values are wrapped with their prefix, and with
	            // encodeStrings on they are passed through StringUtil.Nw first. Boolean matching
	            // uses EndsWith, and the output is true or false from StringUtil.Tx's result.
	            value = "binary'" + (encodeStrings ? StringUtil.Nw(value) : value) + "'";
	        } else if (type.EndsWith("edm.boolean")) {
	            if (StringUtil.Tx(value, false)) {
	                value = "true";
	            } else {
	                value = "false";
	            }
	        } else if (type.StartsWith("edm.geography")) {
	            value = "geography'" + (encodeStrings ? StringUtil.Nw(value) : value) + "'";
	        } else if (type.Equals("edm.string")) {
	            value = value.Replace("'", "''");
	            value = "'" + (encodeStrings ? StringUtil.Nw(value) : value) + "'";
	        }
	        return value;
	    }

	    /// <summary>
	    /// Lowercases the name, which is why callers compare against names such as edm.string. When
	    /// edm. occurs past the start, its index goes to StringUtil2.d; a name that begins with
	    /// edm. is left as it is apart from case.
	    /// </summary>
	    public static string NormalizeEdmTypeName(string type) {
	        type = type.ToLower();
	        if (type.IndexOf("edm.") > 0) {
	            type = StringUtil2.d(type, type.IndexOf("edm."));
	        }
	        return type;
	    }

	    /// <summary>
	    /// Expects a lowercase name, as produced by NormalizeEdmTypeName. For the three date types
	    /// it returns true only when the value fails the Nm check, is at most 10 characters long
	    /// and contains no ':'. A value with a time part, or one longer than 10 characters, gives
	    /// false, and so does any other type.
	    /// </summary>
	    public static bool IsDateLikeLiteral(string type, string value) {
            if (type.Equals("edm.datetime") || type.Equals("edm.date") || type.Equals("edm.datetimeoffset")) {
                if (!StringUtil.Nm(value) && value.Length <= 10) {
                    return value.IndexOf(':') == -1;
                }
            }
            return false;
	    }

        /// <summary>
        /// Reverses FormatLiteral by removing the quote wrappers or the single-letter suffix, then
        /// passes the result through StringUtil.NH. Suffix checks are case-sensitive, except the
        /// Int64 suffix, which is removed in either case, e.g. "5L" or "5l".
        /// </summary>
        public static string ParseLiteral(string type, string value, double version, string prefix) {
	        // A null value becomes the text null before any unwrapping.
	        type = NormalizeEdmTypeName(type);
	        
	        if (value == null) {
	            value = "null";
	        }
	        
	        // The prefix form is recognized only when the value starts with the prefix followed
	        // directly by a single quote.
	        if (!StringUtil.Nm(prefix) && value.StartsWith(prefix + "'")) {
	            value = StringUtil2.d(value, value.IndexOf(prefix) + prefix.Length + 1, value.Length - 1);
	        } else if (version >= 4) {
	            if (type.Equals("edm.binary") && value.IndexOf("binary'") == 0 || type.Equals("edm.duration") && value.IndexOf("duration'") == 0 || type.Equals("edm.string") && value.IndexOf("'") == 0) {
	                value = StringUtil2.d(value, value.IndexOf("'") + 1, value.Length - 1);
	            }
	        } else if (type.Equals("edm.datetime") && value.IndexOf("datetime'") == 0 || type.Equals("edm.datetimeoffset") && value.IndexOf("datetimeoffset'") == 0 || type.Equals("edm.time") && value.IndexOf("time'") == 0 || type.Equals("edm.guid") && value.IndexOf("guid'") == 0 || type.Equals("edm.binary") && value.IndexOf("binary'") == 0 || type.Equals("edm.geography") && value.IndexOf("geography'") == 0 || type.Equals("edm.string") && value.IndexOf("'") == 0) { 
	            value = StringUtil2.d(value, value.IndexOf("'") + 1, value.Length - 1);
	        } else if (type.Equals("edm.int64") && (value.EndsWith("l") || value.EndsWith("L")) || type.Equals("edm.decimal") && value.EndsWith("m") || type.Equals("edm.double") && value.EndsWith("d") || type.Equals("edm.single") && value.EndsWith("f") || type.Equals("edm.float") && value.EndsWith("f")) {
	            value = StringUtil2.d(value, 0, value.Length - 1);
	        }
	        value = StringUtil.NH(value);

	        return value;
	    }

	    /// <summary>
	    /// The index just after the first '(' and the last index of keys go to StringUtil2.d, and
	    /// that text is split on commas by StringUtil.TP. With no '(' the start index is 0.
	    /// </summary>
	    public static string[] SplitTypeArguments(string keys) {
	        string temp = StringUtil2.d(keys, keys.IndexOf('(') + 1, keys.Length - 1);
	        string[] split = StringUtil.TP(temp, true, ',');
	        return split;
	    }

	    /// <summary>
	    /// Answers whether the table or any of its columns carries the other:opentype extra-info
	    /// flag. Table info and the column set are loaded through HashUtil only when the caller
	    /// passes null. Columns are read only when the table-level flag is not set. Any exception
	    /// during the lookups yields false instead of propagating.
	    /// </summary>
	    public static bool HasOpenTypeColumns(EvdeFen.Sql.IDataConnection conn, EvdeFen.Sql.TableInfo info, EvdeFen.Sql.SqlTable table, ColumnSet packet) {
	        try {
		        if (info == null) {
	                info = HashUtil.K(conn, table.GetCatalog(), table.GetSchema(), table.GetName(), true, false);
		        }
		        if (StringUtil.Tx(info.GetExtraInfo("other:opentype"), false)) {
		            return true;
		        }
		        if (packet == null) {
		            packet = HashUtil.E(conn, table.GetCatalog(), table.GetSchema(), table.GetName());
		        }
		        foreach (EvdeFen.Sql.ColumnInfo column in packet.N()) {
		            if (StringUtil.Tx(column.GetExtraInfo("other:opentype"), false)) {
		                return true;
		            }
		        }
	        } catch (Exception) {
	            return false;
	        }
	        return false;
	    }

	    /// <summary>
	    /// Reads the FlexibleSchema connection option, with false as the default.
	    /// </summary>
	    public static bool IsFlexibleSchema(ODataConnection2 props) {
	        return props.GetBoolOption(EvdeFen.Sql.DbOptions.FlexibleSchema, false);
	    }

	    /// <summary>
	    /// The '?' check runs before the trailing '/' check. The last step passes the index after
	    /// the final '/' to StringUtil2.d.
	    /// </summary>
	    public static string GetLastSegment(string url) {
	        if (url.Contains("?")) {
	            url = StringUtil2.d(url, 0, url.IndexOf('?'));
	        }
	        if (url.EndsWith("/")) {
	            url = StringUtil2.d(url, 0, url.Length - 1);
	        }
            return StringUtil2.d(url, url.LastIndexOf('/') + 1);        // Just the table name at the end of the endpoint
	    }
	}
}
