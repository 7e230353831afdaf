/*
 * Exception that carries a numeric code taken from a wrapped ProtocolException; the code stays -1
 * when there is no such inner exception.
 */
using System;

namespace ODataProvider {
    internal partial class ErrorCodeException : Exception {
        public ErrorCodeException() {
        }
        private int errorCode = -1;
        /// <summary>
        /// Passes error on as the inner exception, so its code is copied by the constructor below.
        /// </summary>
        internal ErrorCodeException(ProtocolException error) : this(error.l(), error) {
        }
        public ErrorCodeException(String message, Exception inner) : base(message, inner) {
            if (inner != null && inner is ProtocolException) {
                this.errorCode = ((ProtocolException) inner).m();
            }
        }
        public int GetErrorCode() {
            return this.errorCode;
        }
    }
}
