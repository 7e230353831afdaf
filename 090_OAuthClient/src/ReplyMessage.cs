/*
 * Holds a reply text and a success flag, both fixed at construction and read back through getters;
 * the parameterless constructor gives an empty text and false.
 */
using MelmeTro;
using System.Runtime.CompilerServices;

namespace OAuthClient {
	internal sealed class ReplyMessage {
		private string message = "";
		private bool success;
		public ReplyMessage() {
		}
		public ReplyMessage(string message, bool success) {
			this.message = message;
			this.success = success;
		}
		
		public string GetMessage() {
			return message;
		}
		
		public bool IsSuccess() {
			return success;
		}
	}
}
