namespace ODataProvider {
    internal static partial class HashUtil {
        /// <summary>The name/value pairs of a connection string, by name (AdoConnection gives them to its detached session).</summary>
        public static ArgumentList S(string connectionString) {
            ArgumentList arguments = new ArgumentList();
            ConnectionStringParser parser = new ConnectionStringParser(connectionString);
            ConnectionStringPair pair;
            while ((pair = parser.Next()) != null) {
                if (pair.Name != null)
                    arguments.S(pair.Name, pair.Value);
            }
            return arguments;
        }
    }
}
