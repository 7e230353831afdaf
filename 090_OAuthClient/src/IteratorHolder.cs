/*
 * Holds one MIRORELIterator and, on Release, ends it and clears the reference.
 */
using MelmeTro;

namespace OAuthClient
{
	internal class IteratorHolder : IStorage
	{
		public void Release()
		{
			if (this.Iterator != null)
			{
				this.Iterator.End();
				this.Iterator = null;
			}
		}

		public MIRORELIterator Iterator;
	}
}
