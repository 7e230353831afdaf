namespace DataAccess
{
	/// <summary>
	/// Byte constants of the protocol components: the command terminator (carriage return) and CR LF.
	/// </summary>
	internal static partial class EmptyBytes
	{
		public static readonly byte[] Terminator = new byte[] { 13 };
		public static readonly byte[] CrLf = new byte[] { 13, 10 };
	}
}
