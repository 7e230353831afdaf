using System;

namespace ODataProvider
{
#pragma warning disable 1591
	/// <summary>
	/// An entry of a ZIP archive being updated.
	/// </summary>
	internal sealed class UpdateEntry : TarEntry
	{
		internal static int[] ShiftTable;

		private int _fileIndex = -1;

		public UpdateEntry()
		{
		}

        /// <summary>
        /// Hides the base name accessor and returns an index that starts at -1.
        /// </summary>
        public new int GetFileName()
        {
			return _fileIndex;
        }

		public override System.Object Clone()
		{
            return MemberwiseClone();
		}
	}
}
