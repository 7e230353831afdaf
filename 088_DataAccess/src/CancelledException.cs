/*
 * Message-less exception that ThrowIfCancelled throws once a token has been cancelled.
 */
using System;

namespace DataAccess {
	internal class CancelledException : Exception {
		public CancelledException() {
		}
	}
}
