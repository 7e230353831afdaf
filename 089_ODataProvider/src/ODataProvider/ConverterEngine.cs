// The converter by which CrossApplyResultSet reads an apply's column text (p[column].T.C), like its twin, 087's
// CrossApplyResultSet (converters[index].p.v: ValueConverter2's source converter, ConnectionTypeConverter.ConvertByTypeCode):
// T is the column's converter itself, which in 089 is already the one that reads the source's values (BatchResultSetBase.N);
// C reads the text as Convert does, with the GMT reading of dates given by the caller (ConvertByTypeCode's useTimezone takes
// the place of the converter's reportGmtTime that its three-argument form passes).
namespace ODataProvider {
    internal partial class ConverterEngine {
        public ConverterEngine T { get { return this; } }

        public object C(string text, int dataType, int scale, bool reportsGmt) {
            ConverterEngine converter = reportsGmt == reportsGmtTime ? this : Clone();
            converter.SetReportsGmtTime(reportsGmt);
            return converter.Convert(text, dataType, scale);
        }
    }
}
