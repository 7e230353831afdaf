/*
 * Maps stored-procedure parameter metadata to and from a flat fifteen-column row. Each static
 * descriptor fixes a column's name and position, and AllDescriptors lists them in position order.
 * ToValues emits values in that order for writing, and ReadRow reads each one back by its
 * descriptor's index. The IsRequired flag has no column of its own: AppendExtraInfo writes it as
 * XML, and ReadRow recovers it from the ExtraInfo text.
 */
namespace SqlFunctions
{
    using System;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    using EvdeFen.Sql;
    
    internal sealed class SpParameterInfoSerializer : RecordMapper<EvdeFen.Sql.SpParameterInfo>
    {
        public override FieldDescriptor[] GetFieldMap()
        {
            // This returns the shared static array itself, not a copy.
            return AllDescriptors;
        }
    
        public override ObjectList ToValues(object a)
        {
            EvdeFen.Sql.SpParameterInfo c = (EvdeFen.Sql.SpParameterInfo)a;
            // The position of each value must match its descriptor's Index; the extra-info XML
            // goes last, at index 14.
            return new ObjectList() { c.GetOrdinal(), c.GetId(), c.GetCatalogName(), c.GetSchemaName(), c.GetProcedureName(), c.GetParameterName(), c.GetParamType(), c.GetDataType(), c.GetColumnSize(), c.GetPrecision(), c.GetScale(), c.GetIsNullable(), c.GetDataTypeName(), c.GetDescription(), BuildExtraInfoXml(c) };
        }
        
        public override EvdeFen.Sql.SpParameterInfo ReadRow(EvdeFen.Sql.IResultSet a)
        {
            // The third argument is the fallback handed to the reader helper, for example 0 for
            // ordinal, 16 for data type, 255 for column size and precision, and true for nullable.
            int ae = GetIntValue(a, OrdinalDescriptor.Index, 0);
            string c = GetStringOrDefault(a, IdDescriptor.Index, null);
            string d = GetStringOrDefault(a, CatalogNameDescriptor.Index, null);
            string e = GetStringOrDefault(a, SchemaNameDescriptor.Index, null);
            string g = GetStringOrDefault(a, ProcedureNameDescriptor.Index, null);
            string j = GetStringOrDefault(a, ParameterNameDescriptor.Index, null);
            int k = GetIntValue(a, ParamTypeDescriptor.Index, 0);
            int l = GetIntValue(a, DataTypeDescriptor.Index, 16);
            int p = GetIntValue(a, ColumnSizeDescriptor.Index, 255);
            int r = GetIntValue(a, PrecisionDescriptor.Index, 255);
            int s = GetIntValue(a, ScaleDescriptor.Index, 0);
            bool u = GetBoolValue(a, IsNullableDescriptor.Index, true);
            string z = GetStringOrDefault(a, DataTypeNameDescriptor.Index, null);
            string aa = GetStringOrDefault(a, DescriptionDescriptor.Index, null);
            string ab = GetStringOrDefault(a, ExtraInfoDescriptor.Index, null);
            // IsRequired is looked up by name in the parsed extra-info text, with false passed as
            // the fallback to the conversion.
            bool ac = StringUtil2.cS((string)ParseAdvancedExtraInfo(ab).GetValue("IsRequired"), false);
            // The same extra-info text is parsed a second time into a list of strings for the
            // constructor.
            ItemList<string> ad = ParseExtraInfoList(ab);
            // The constructor order differs from the column order, because the required flag ac
            // comes between nullable and the data type name.
            return new EvdeFen.Sql.SpParameterInfo(ae, c, d, e, g, j, k, l, p, r, s, u, ac, z, aa, ad);
        }
        protected internal override void AppendExtraInfo(EvdeFen.Sql.SpParameterInfo a, TextBuilder c)
        {
            // This produces, for example, <AdvancedInfo name="IsRequired">True</AdvancedInfo>, an
            // element whose name attribute carries the key and whose text carries the value.
            c.oS("<AdvancedInfo name=\"").oS("IsRequired").oS("\">");
            // The flag is written as the literal text "True" or "False".
            c.oS(a.GetIsRequired() ? "True" : "False");
            c.oS("</AdvancedInfo>");
        }
        public SpParameterInfoSerializer()
        {
        }
        /// <summary>
        /// Indexes 0 to 14 are the positions read in ReadRow; descriptors built with two arguments
        /// get the 16/2000 sizes.
        /// </summary>
        public static FieldDescriptor OrdinalDescriptor = new FieldDescriptor("Ordinal", 0);
        public static FieldDescriptor IdDescriptor = new FieldDescriptor("Id", 1);
        public static FieldDescriptor CatalogNameDescriptor = new FieldDescriptor("CatalogName", 2);
        public static FieldDescriptor SchemaNameDescriptor = new FieldDescriptor("SchemaName", 3);
        public static FieldDescriptor ProcedureNameDescriptor = new FieldDescriptor("ProcedureName", 4);
        public static FieldDescriptor ParameterNameDescriptor = new FieldDescriptor("ParameterName", 5);
        public static FieldDescriptor ParamTypeDescriptor = new FieldDescriptor("ParamType", 6);
        public static FieldDescriptor DataTypeDescriptor = new FieldDescriptor("DataType", 7);
        public static FieldDescriptor ColumnSizeDescriptor = new FieldDescriptor("ColumnSize", 8);
        public static FieldDescriptor PrecisionDescriptor = new FieldDescriptor("Precision", 9);
        public static FieldDescriptor ScaleDescriptor = new FieldDescriptor("Scale", 10);
        public static FieldDescriptor IsNullableDescriptor = new FieldDescriptor("IsNullable", 11);
        public static FieldDescriptor DataTypeNameDescriptor = new FieldDescriptor("DataTypeName", 12);
        public static FieldDescriptor DescriptionDescriptor = new FieldDescriptor("Description", 13);
        /// <summary>
        /// ExtraInfo is given a maximum size of 65535 because it holds a whole XML fragment rather
        /// than a short value.
        /// </summary>
        public static FieldDescriptor ExtraInfoDescriptor = new FieldDescriptor("ExtraInfo", 14, 16, 65535);
        /// <summary>
        /// The array order must follow the Index values, since GetFieldMap exposes it as the column
        /// layout.
        /// </summary>
        public static FieldDescriptor[] AllDescriptors = new FieldDescriptor[] { OrdinalDescriptor, IdDescriptor, CatalogNameDescriptor, SchemaNameDescriptor, ProcedureNameDescriptor, ParameterNameDescriptor, ParamTypeDescriptor, DataTypeDescriptor, ColumnSizeDescriptor, PrecisionDescriptor, ScaleDescriptor, IsNullableDescriptor, DataTypeNameDescriptor, DescriptionDescriptor, ExtraInfoDescriptor };
    }
}
