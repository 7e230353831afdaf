/*
 * Obsolete subclass of LegacyBase whose constructors pass optional callbacks to the base.
 */
using System;

namespace ODataProvider {
    [Obsolete]
    internal class StorageClient : LegacyBase {
        [Obsolete]
        public StorageClient() {
        }
        [Obsolete]
        public StorageClient(IStorageCallbacks callbacks) : base(callbacks) {
        }
    }
}
