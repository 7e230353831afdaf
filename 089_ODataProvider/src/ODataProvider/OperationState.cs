/*
 * Records the arguments of one operation in one of five shapes, tagged by kind: 0 means idle, and
 * the five setters set 1 through 5. Each setter writes only its own fields, so values from an
 * earlier shape stay in the object.
 */
namespace ODataProvider
{
	internal sealed class OperationState
	{
		private AmqpConnection connection;

		private object syncRoot;

		private int kind;

		private string firstArgument;

		private string secondArgument;

		private string thirdArgument;

		private int[] values;

		private int firstCount;

		private int secondCount;

		private int code;

		private string reason;

		internal OperationState(AmqpConnection connection)
		{
			this.connection = connection;
			// The lock object is the s field of the connection cast to Buffers, so every
			// connection passed in must be a Buffers.
			this.syncRoot = ((Buffers)connection).s;
		}

		internal void SetPartsState(string first, string second, string third, int[] parts)
		{
			this.kind = 1;
			this.firstArgument = first;
			this.secondArgument = second;
			this.thirdArgument = third;
			this.values = parts;
		}

		internal void SetCountedState(string first, string second, string third, int count1, int count2)
		{
			this.kind = 2;
			this.firstArgument = first;
			this.secondArgument = second;
			this.thirdArgument = third;
			this.firstCount = count1;
			this.secondCount = count2;
		}

		internal void SetCodedState(int stateCode, string stateReason)
		{
			this.kind = 3;
			this.code = stateCode;
			this.reason = stateReason;
		}

		internal void SetReasonState(string text)
		{
			this.kind = 4;
			// This shape stores its text in secondArgument, the same field the other shapes use
			// for their second string.
			this.secondArgument = text;
		}

		internal void SetAddressedState(string first, string second, string third)
		{
			this.kind = 5;
			this.firstArgument = first;
			this.secondArgument = second;
			this.thirdArgument = third;
		}

		internal bool IsIdle()
		{
			return this.kind == 0;
		}
	}
}
