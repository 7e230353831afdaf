namespace ODataProvider {
	internal class LocalizedErrors : IStringResolver {
		public static LocalizedErrors Instance;
		private KeyValueMap<string, string> messages;
		static LocalizedErrors() {
			Instance = new LocalizedErrors();
		}

		protected internal LocalizedErrors() {
			messages = new KeyValueMap<string, string>();
		}

		/// <summary>
		/// Only error-kind text is looked up, and the input is returned when no message is found.
		/// </summary>
		public string ResolveString(string kind, string text) {
			string i = text;
			if (kind.Equals(ErrorBuilder.T)) {
				string stringbuilder = messages.N(text);
				if (!StringUtil.Nm(stringbuilder)) {
					i = stringbuilder;
				}
			}
			return i;
		}

		public static ConnectorException CreateError(string code, string message, params object[] args) {
			return ErrorBuilder.N((IStringResolver)Instance, code, message, args);
		}
    }
}
