namespace DataAccess {
    using EvdeFen.Sql;

    /// <summary>
    /// Simple default implementation of the <see cref="EvdeFen.Sql.FunctionEvaluationContext"/> class.
    /// </summary>
    internal sealed class FormulaContext : FunctionEvaluationContext {
        private IConnectionHost dataConnection;
        private ItemList2<IFormula> arguments;
        private IValueComparer comparer;
        private ValueConverterAdapter clientExtendedConverter;
        private ValueConverterAdapter extendedConverter;
        
        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        public FormulaContext(IConnectionHost connection, ItemList2<IFormula> arguments) {
            this.dataConnection = connection;
            this.arguments = arguments;
            // The client converter uses the log sink; the general converter and the comparer use
            // the trace sink.
            this.clientExtendedConverter = new ValueConverterAdapter(connection.GetLogSink());
            this.extendedConverter = new ValueConverterAdapter(connection.GetTraceSink());
            this.comparer = new ValueComparer(connection.GetTraceSink());
        }

		/// <summary>
		/// Gets the <see cref="IDataConnection"/>
		/// </summary>
        public override IDataConnection GetConnection() {
            return dataConnection;
        }

		/// <summary>
		/// Gets the <see cref="IValueComparer"/>
		/// </summary>
        public override IValueComparer GetComparer() {
            return this.comparer;
        }

		/// <summary>
		/// Gets the <see cref="IValueConverter"/>
		/// </summary>
        public override IValueConverter GetConverter() {
            // Formulas use this converter for evaluation; GetClientConverter is for values sent to
            // the client.
            return this.extendedConverter;
        }
        
		/// <summary>
        /// Gets the <see cref="EvdeFen.Sql.IValueConverter"/> that is able to convert data to the client.
		/// </summary>
		public override IValueConverter GetClientConverter() {
			return this.clientExtendedConverter;
		}
    }
}
