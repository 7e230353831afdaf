namespace DataAccess
{
	internal static partial class AttributeKeys
	{
		/// <summary>A reader of the text of a stream in the named encoding (ReadLineAction's lines and chunks).</summary>
		public static System.IO.TextReader J(StreamWrapper stream, string encoding)
		{
			return new System.IO.StreamReader((System.IO.Stream)stream, System.Text.Encoding.GetEncoding(encoding));
		}
	}
}
