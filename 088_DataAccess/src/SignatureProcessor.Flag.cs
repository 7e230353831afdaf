namespace DataAccess
{
	internal sealed partial class SignatureProcessor
	{
		/// <summary>
		/// The processor's one flag, false from its constructor on (ReceiverWrapper of DataAccess.Wrappers.cs sets it to false right
		/// after making the processor, as the other wrappers there set their components' defaults); nothing reads it.
		/// </summary>
		public void S(bool value) { flag = value; }
	}
}
