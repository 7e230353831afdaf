/*
 * Adds up counts from merged results; MergeFrom keeps the incoming Error only when non-null, so
 * the last non-null error stays.
 */
using System;

namespace SqlFunctions {
    internal class ValidationResult {
        public int Count;
        public Exception Error;

        public ValidationResult() {
            Count = 0;
        }

        public void MergeFrom(ValidationResult teststock) {
            this.Count += teststock.Count;
            if (teststock.Error != null) {
                Error = teststock.Error;
            }
        }
    }
}
