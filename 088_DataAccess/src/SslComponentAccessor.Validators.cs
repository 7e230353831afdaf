using System;
using EvdeFen.Sql;

namespace DataAccess {
    internal partial class SslComponentAccessor {
        public static IByteLogger ValidatorFor(ConnectionProperties2 properties) {
            return NullTrustStore.Instance;
        }

        public static IByteLogger ValidatorForConnection(EvdeFen.Sql.IDataConnection connection) {
            return NullTrustStore.Instance;
        }
    }
}
