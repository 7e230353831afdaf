namespace DataAccess {
    /// <summary>Stores the connection info. </summary>
    internal class ConnectionHolder2 {
        /// <summary>A stored connection instance. </summary>
        public System.Data.Common.DbConnection Connection;

        /// <summary>Initializes a new instance of the class.</summary>
        /// <param name="conn">A database connection instance to store</param>
        public ConnectionHolder2(System.Data.Common.DbConnection conn) : this(conn, true) {
        }

        /// <summary>True if the connection isn't opened but restored from the connection cache. </summary>
        public bool ReuseConnection = true;

        /// <summary>
        /// Field is initialized to true and no constructor shown here changes it, so every holder
        /// starts enabled.
        /// </summary>
        public bool IsEnabled = true;

        /// <summary>Initializes a new instance of the class. </summary>
        /// <param name="conn">A database connection instance to store</param>
        /// <param name="restored">The value indicating the connection isn't opened but restored from the connection cache</param>
        public ConnectionHolder2(System.Data.Common.DbConnection conn, bool restored) {
            // The two-argument constructor is the one that sets the fields; the one-argument form
            // delegates here with restored set to true.
            Connection = conn;
            ReuseConnection = restored;
        }
    }
}
