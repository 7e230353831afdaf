using System;
namespace OAuthClient
{
	// Content progress state
	internal sealed class ChunkProgress : System.ICloneable
	{
		private bool isComplete = false;
		private long position = 0;
		private long length = 0;

		// Initializes all fields to their defaults.
		public ChunkProgress()
		{
			Reset();
		}

		/// <summary>Reset content progress fields to initial state for new content operation.</summary>
		public void Reset()
		{
			isComplete = false;
			position = 0;
			length = 0;
		}

		/// <summary>Returns stored value.</summary>
		public bool IsComplete()
		{
			return isComplete;
		}

		/// <summary>Creates a shallow copy of this object.</summary>
		/// <returns>a copy of this object.</returns>
		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}
