namespace DataAccess
{
	/// <summary>
	/// The source StreamingXmlWriter reads from and writes to through DigestNameResolver's GetResolveXPathOnSet:
	/// its calls give the shapes (mX/my and mN/mt the two states it checks, Is/Ij the text it sends, Kr(-1, step, done)
	/// the wait until done[0], mr the text read, Ie/Iu the end). No part implements it.
	/// </summary>
	internal partial interface IProcessListener
	{
		bool mX();
		bool my();
		void Is(string text);
		void Kr(int timeout, int step, bool[] done);
		string mr();
		void Ie(bool value);
		bool mN();
		bool mt();
		void Ij(string text);
		void Iu(bool value);
	}

	/// <summary>The sink StreamingXmlWriter tells its level to (Ir) and each text with its level (vt).</summary>
	internal interface IEventSink
	{
		void Ir(int level);
		void vt(int level, string text);
	}

	internal static partial class ArrayUtil
	{
		// a reader of the stream's text in the given encoding (StreamingXmlWriter's ReadStream reads 4096 chars at a time from it)
		public static System.IO.StreamReader V(System.IO.Stream stream, System.Text.Encoding encoding) { return new System.IO.StreamReader(stream, encoding); }
	}
}
