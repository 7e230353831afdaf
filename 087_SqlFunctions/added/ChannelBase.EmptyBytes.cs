namespace SqlFunctions
{
	/// <summary>
	/// The base of the secure-channel layer (held by no part): the empty byte array that
	/// fields start with (N, also named EmptyBytes). Its other members (i, e, what RandomBytesGenerator derives) are not defined here.
	/// </summary>
	internal abstract partial class ChannelBase
	{
		public static readonly byte[] N = new byte[0];

		public static readonly byte[] EmptyBytes = N;
	}
}
