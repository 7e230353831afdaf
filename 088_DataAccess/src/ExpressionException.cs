/*
 * Exception for parsing and evaluating expressions that carries a character offset into the text;
 * -1 means unknown, and ParseWithFlags replaces it with the tokenizer's offset.
 */
using System;

namespace DataAccess
{
	internal class ExpressionException : Exception
	{
		public ExpressionException(int position, string message) : base(message)
		{
			this.position = position;
		}

		public ExpressionException(int position, string message, Exception inner) : base(message, inner)
		{
			this.position = position;
		}

		public int GetPosition()
		{
			return this.position;
		}

		public void SetPosition(int position)
		{
			this.position = position;
		}

		private int position;
	}
}
