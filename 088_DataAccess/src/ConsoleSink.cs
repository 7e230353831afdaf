/*
 * Sink that prints the text of each non-null entry as one console line under the shared sink lock;
 * the sequence and last flag are ignored, and Open and Close do nothing.
 */
namespace DataAccess
{
	internal sealed class ConsoleSink : BackgroundSink
	{
		public ConsoleSink(string name, string target, ObjectList queue) : base(name, target, queue)
		{
		}

		protected internal override void WriteEntry(int sequence, string text, bool last)
		{
			lock (BackgroundSink.SyncRoot)
			{
				if (text != null)
				{
					System.Console.WriteLine(text);
				}
			}
		}

		protected internal override void Close()
		{
		}

		protected internal override void Open()
		{
		}
	}
}
