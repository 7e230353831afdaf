// ValueConverter2 as the engine's value converter (IValueConverter) over one of the connection's two
// ConverterEngines (the formula contexts make one over the reading converter and one over the writing one):
// GetValueAsObject converts through that engine, and dates go to the engine as SqlFunctions.DateValue.
namespace ODataProvider {
    internal partial class ValueConverter2 : EvdeFen.Sql.IValueConverter {
        private readonly ConverterEngine engine;

        public ValueConverter2() {
        }

        public ValueConverter2(ConverterEngine engine) {
            this.engine = engine;
        }

        SqlFunctions.DateValue EvdeFen.Sql.IValueConverter.GetValueAsMIRORELDateTime(object value, SqlFunctions.DateValue defaultValue) {
            return GetValueAsMIRORELDateTime(value, (DateTimeParts)defaultValue);
        }
    }
}
