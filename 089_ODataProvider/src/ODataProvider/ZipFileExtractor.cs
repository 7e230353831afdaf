using System;

namespace ODataProvider
{		
	/// <summary>
	/// Extracts files from an archive.
	/// </summary>
	internal sealed class ZipFileExtractor : 
            ArchiveProcessor,
            IBlockWriter2
	{
        private bool _mergeExtractedData = false;
        private OutputWriter curOut;
        private int _readLimit;
		/// <summary>
		/// The extraction path.
		/// </summary>
		private string _extractPath = "";
		/// <summary>
		/// The folder to extract to.
		/// </summary>
        private string _tempPath = "";

		/// <summary>
		/// ZipFileExtractor Constructor.
		/// </summary>
        public ZipFileExtractor(object n, object x) : base(x)
        {
            if (n is IExtractorEvents)
                callbacks = (IExtractorEvents)n;
        }

		public void SetReadLimit(int value)
		{
			_readLimit = value;
		}

		/// <summary>
		/// Gets or sets the value of the specified setting.
		/// </summary>
		protected internal override string ProcessProperty(ArgumentReader n)
        {
            if (n.pa("writetoprogressevent")){
				if (n.pM()){
					return IsStreamEnabled() + "";
				}
                SetStreamEnabled(n.pe());
                return "";
            }

            if (n.pa("MergeExtractedData"))
            {
                if (n.pM())
                {
                    return _mergeExtractedData + "";
                }
                _mergeExtractedData = n.pe();
                return "";
            }
            return base.ProcessProperty(n);
		}

        public void SetExtractPath(string source)
        {
            if (state == 2){
                Fail(125, "Component is busy.");
            }
            _extractPath = ToNativeSeparators(source);
        }

        public override void SetArchiveName(string y)
        {
            base.SetArchiveName(y);
            this.ReleaseResources();
        }

        public override void SetArchiveStream(ByteSink nfile)
        {
			archiveStream = nfile;
            this.ReleaseResources();
        }

		public override void SetOutputStream(ByteSink f)
		{
			outputStream = f;
		}

		/// <summary>
		/// Sets the folder to extract to, with a trailing separator.
		/// </summary>
		public void SetExtractFolder(string value)
		{
			_tempPath = ToNativeSeparators(value);

			// A trailing separator is added so file names can be appended directly; an empty value
			// stays empty.
			if (!value.Equals("") && !EndsWithSeparator(value)){
				_tempPath += ArchiveProcessor.directorySeparator.ToString();
			}
		}

		/// <summary>
		/// Closes the archive.
		/// </summary>
		protected internal override void ReleaseResources(){
			if (curOut != null)
			{
				try
				{
					curOut.hV();
				}
				catch (System.Exception ex)
				{
					throw new ProtocolException(ex);
				}
				finally
				{
					curOut = null;
				}
			}
        }

        public void WriteBlock(byte[] n, int x, int z)
        {
            byte[] block = x != 0 ? StringHelper.FD(n, x, z) : n;
            ReportProgress(block, z, archiveName, bytesProcessed);
        }

		/// <summary>
		/// Tests if the path contains a trailing "/" or "\" character to indicate a directory reference.
		/// </summary>
		/// <param name="path">The path to test.</param>
		/// <returns>
		/// True if the path has a trailing separator character.
		/// </returns>
		private bool EndsWithSeparator(string path)
		{
			if (path.Length == 0){
				return false;
			}
            char c = path[path.Length - 1];
            return ((c == '/') || (c == '\\'));
		}
	}
}
