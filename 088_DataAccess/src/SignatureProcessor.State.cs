namespace DataAccess
{
	internal sealed partial class SignatureProcessor
	{
		private int state;

		// Reset's IG(2) after it clears the processor's parts (no twin; the call shows only an int setter): the processor's
		// state number, which nothing reads, as its mode field.
		public void IG(int value) { state = value; }
	}
}
