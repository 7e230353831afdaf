namespace EvdeFen.Sql {
	/// <summary>
	/// Abstract class that specifies the contract for user's function evaluation context. The context is used by function evaluator for
	/// keeping track of the state and binding with outside environment. 
	/// </summary>
	public abstract class FunctionEvaluationContext {

		/// <summary>
		/// Holds the default value of ResultDataType until SetFunctionResultDataType is called; no
		/// constructor sets it.
		/// </summary>
		private ResultDataType _resultDataType;

        /// <summary>
        /// Returns a connection with the underlying data store.
        /// </summary>
        /// <returns></returns>
        public abstract IDataConnection GetConnection();

        /// <summary>
        /// Returns a value comparer implementation that is consistent with the data storage's current local setting.
        /// </summary>
        /// <returns></returns>
        public abstract IValueComparer GetComparer();

		/// <summary>
		/// Returns a value converter that converts string to SqlDataType based on the data storage's default timezone and localization setting. 
		/// </summary>
		/// <returns>The converter.</returns>
		public abstract IValueConverter GetConverter();

		/// <summary>
		/// Returns a value converter that converts string to SqlDataType based on the client's native timezone and localization setting.
		/// </summary>
		/// <returns>The converter.</returns>
		public abstract IValueConverter GetClientConverter();

		/// <summary>
		/// Interface to get the function result type
		/// </summary>
		/// <returns></returns>
		public ResultDataType GetFunctionResultDataType() {
			// Returns the last value set, or the default if no value was ever set.
			return _resultDataType;
		}

		/// <summary>
		/// Interface to set the function result type
		/// </summary>
		/// <param name="dataType"></param>
	 	public void SetFunctionResultDataType(ResultDataType dataType) {
			// Overwrites any earlier value without checking it, so the last caller wins.
			_resultDataType = dataType;
		}
	} /* class FunctionEvaluationContext */
} /* namespace EvdeFen.Sql */
