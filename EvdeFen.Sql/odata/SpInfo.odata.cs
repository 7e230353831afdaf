// The later forms of the engine's procedure metadata and date formats that 089's connection (ODataConnection2) calls,
// like 088's twins (088_DataAccess/src/EvdeFen/Sql): a procedure and a parameter made from another one with a specific
// name, which 087's form holds as the "SpecificName" item of its extra information (089's GetSpecificName reads it there),
// and the date-time format of query parameters beside the source's formats (QueryParameter.DEFAULTDATETIMEFORMATS:
// "yyyy-MM-dd HH:mm:ss", the others unset, as 088's).
using System.Collections;

namespace EvdeFen.Sql {
	public sealed partial class SpInfo {
		public static SpInfo CreateFrom(SpInfo baseInfo, string catalogName, string schemaName, string procedureName, string specificName, string procedureType, bool isHidden, string description)
		{
			SpInfo info = CreateFrom(baseInfo, catalogName, schemaName, procedureName, procedureType, isHidden, description);
			return specificName == null ? info : CreateFrom(info, new Hashtable { { "SpecificName", specificName } });
		}
	}

	public sealed partial class SpParameterInfo {
		public static SpParameterInfo CreateFrom(SpParameterInfo baseInfo, int ordinal, string id, string catalogName, string schemaName, string procedureName, string specificName, string parameterName, int paramType, int dataType, int columnSize, int precision, int scale, bool isNullable, bool isRequired, string dataTypeName, string description)
		{
			SpParameterInfo info = CreateFrom(baseInfo, ordinal, id, catalogName, schemaName, procedureName, parameterName, paramType, dataType, columnSize, precision, scale, isNullable, isRequired, dataTypeName, description);
			return specificName == null ? info : CreateFrom(info, new Hashtable { { "SpecificName", specificName } });
		}
	}

	public partial class SourceDataTimeFormats {
		public readonly string DateTimeFormatForQueryParameter;

		public SourceDataTimeFormats(string dateTimeFormat, string dateTimeFormatForQP, string dateFormat, string timeFormat)
			: this(dateTimeFormat, dateFormat, timeFormat)
		{
			DateTimeFormatForQueryParameter = dateTimeFormatForQP;
		}
	}

	public partial class QueryParameter {
		public static SourceDataTimeFormats DEFAULTDATETIMEFORMATS = new SourceDataTimeFormats(null, DEFAULT_SOURCE_TIMESTAMP_FORMAT, null, null);
	}
}
