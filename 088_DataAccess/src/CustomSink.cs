/*
 * Sink that forwards each entry's sequence and text to a WriteLogProxy, dropping entries when no
 * proxy was given; Open and Close do nothing.
 */
namespace DataAccess
{
	internal sealed class CustomSink : BackgroundSink
	{
		public CustomSink(string name, string target, ObjectList queue, WriteLogProxy writer) : base(name, target, queue)
		{
			int nameLength = StringSlicer.T(target, "CUSTOM://".Length).Length;
			this.writer = writer;
		}

		protected internal override void WriteEntry(int sequence, string text, bool last)
		{
			if (this.writer != null)
			{
				this.writer.WriteLog(sequence, text);
			}
		}

		protected internal override void Close()
		{
		}

		protected internal override void Open()
		{
		}

		private WriteLogProxy writer;
	}
}
