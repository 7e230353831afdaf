/*
 * Writes JAR archives by making sure the entry list holds a META-INF/ folder entry and a
 * META-INF/MANIFEST.MF entry before the base writer runs. EnsureManifestEntries searches
 * case-insensitively, with or without a leading slash, inserts missing entries at the front and
 * sets two flags. WriteEntry reads those flags to emit the folder entry and, when the manifest
 * entry has no source file, a default manifest text, clearing each flag after use. WriteEntryData
 * copies the manifest from _headerManifestFile when one is set.
 */
using System;

namespace ODataProvider
{
	/// <summary>
	/// Writes JAR archives, adding the META-INF folder and manifest entries.
	/// </summary>
	internal sealed class JarFile : ZipComponentWriter
	{
		/// <summary>
		/// Four bytes handed to the folder entry's filter in WriteEntry.
		/// </summary>
		private byte[] ManifestMagic;
        /// <summary>
        /// Set by EnsureManifestEntries and cleared once the folder entry is written, so only the
        /// first matching entry is generated.
        /// </summary>
        private bool _haveManifest;
        /// <summary>
        /// True when the manifest entry has no source file, which makes WriteEntry write the
        /// default manifest.
        /// </summary>
        private bool _writevmark;

		private void InitMagic()
		{
			ManifestMagic = new byte[4];
			ManifestMagic[0] = (byte) 0XFE;
			ManifestMagic[1] = (byte) 0xCA;
			ManifestMagic[2] = 0x00;
			ManifestMagic[3] = 0x00;
		}

        /// <summary>
        /// Path of the manifest source file; empty means none.
        /// </summary>
        private string _headerManifestFile = "";

		/// <summary>
		/// JarFile Constructor.
		/// </summary>
        public JarFile(object n, object z) : base(n, z)
        {
            InitMagic();
            // UTF-8 is the default, and ResetManifest applies it again.
            SetEncodingName("UTF-8");
            if (n is IJarEventSink)
                callbacks = (IJarEventSink)n;
        }

		private byte[] InitialManifest(){
            // Default manifest: the version line followed by an empty line.
            return StringHelper.WM("Manifest-Version: 1.0\n\n");
		}

		/// <summary>
		/// Gets the manifest file's contents.
		/// </summary>
		public string GetManifestText()
		{
			return _headerManifestFile;
		}

		/// <summary>
		/// Sets the manifest file contents.
		/// </summary>
		public void SetManifestText(string value)
		{
			if (state == 2){
				Fail(125, "Component is busy.");
			}
            _headerManifestFile = ToArchiveSeparators(value);
		}

		/// <summary>
		/// Sets up an add/replace action.
		/// </summary>
		protected internal override void AddNewEntry(){
			O.Add(new JarEntry());
		}

		/// <summary>
		/// Adds the META-INF folder and manifest entries if missing, then writes the archive.
		/// </summary>
		public override void EnsureManifestEntries()
		{
			if (IsBusy()){
				Fail(125, "Component is busy.");
			}
			int metafolder = -1;
			int metamanifestfile = -1;

			// Stops early once both entries are found.
			for (int i = 0; i < O.Count && (metafolder == -1 || metamanifestfile == -1); i++){
				string filename = ((JarEntry)O[i]).GetLinkName();
				if (filename.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("META-INF/")){
					metafolder = i;
				} else if (filename.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("/META-INF/")){
					metafolder = i;
				} else if (filename.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("META-INF/MANIFEST.MF") || filename.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("/META-INF/MANIFEST.MF")){
					metamanifestfile = i;
				}
			}

			//////////////////
			// REQUIRED HEADERS
			//
			if (metamanifestfile == -1){
				// The manifest is inserted at index 0 first and the folder after it, also at 0, so
				// the order ends as folder, manifest.
				O.Insert(0, new JarEntry());
				((JarEntry)O[0]).SetLinkName("META-INF/MANIFEST.MF");
				((JarEntry)O[0]).SetFileName(_headerManifestFile);
				((JarEntry)O[0]).SetUserId(32);
				((JarEntry)O[0]).SetUserName("");
				metamanifestfile = 0;
			}

			if (metafolder == -1){
				O.Insert(0, new JarEntry());
				((JarEntry)O[0]).SetLinkName("META-INF/");
				((JarEntry)O[0]).SetFileName("");
				((JarEntry)O[0]).SetUserId(16);
				((JarEntry)O[0]).SetUserName("");
				// Keeps the manifest index right after the folder insert: 0 becomes 1.
				metamanifestfile++;
			}

			//////////////////
			// MANIFEST HEADER
			//
			if (!_headerManifestFile.Equals("")){
				((JarEntry)O[metamanifestfile]).SetFileName(_headerManifestFile);
			}

			_haveManifest = true;
			// The default manifest is used only when the manifest entry's file name is empty.
			_writevmark = ((JarEntry)O[metamanifestfile]).GetFileName().Equals("");
			base.EnsureManifestEntries();
		}

		/// <summary>
		/// Opens the archive and reads the manifest file name.
		/// </summary>
        public override void LoadManifestText()
        {
            base.LoadManifestText();
			// Stays empty when no manifest entry exists.
			_headerManifestFile = "";
            for (int i=0; i<O.Count; i++)
			{
				string filename = ((JarEntry)O[i]).GetLinkName().ToUpper(System.Globalization.CultureInfo.InvariantCulture);
				if (filename.Equals("META-INF/MANIFEST.MF") || filename.Equals("/META-INF/MANIFEST.MF")){
					_headerManifestFile = ((JarEntry) O[i]).GetFileName();
					return;
				}
			}
        }

		/// <summary>
		/// Writes an entry, generating the META-INF folder and a default manifest where needed.
		/// </summary>
        protected internal override void WriteEntry(int entryIndex, IStreamController a)
        {
			String filename = ((JarEntry)O[entryIndex]).GetLinkName().ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			// Only the exact upper-cased name "META-INF/" matches here, without a leading slash.
			if (_haveManifest && filename.Equals("META-INF/"))
			{
				RequestEntryDecision(entryIndex, new bool[1]);
				_haveManifest = false;
				IStreamFilter ent = new IStreamFilter("META-INF/");
				ent.AU(ManifestMagic);
				ent.A(8);
				ent.JQ();
				ent.AQ(16);
				a.SetFilter(ent);
				a.Begin();
				NotifyEntryStarted(entryIndex);
				return;
			}

			if (_writevmark && (filename.Equals("META-INF/MANIFEST.MF")))
			{
				RequestEntryDecision(entryIndex, new bool[1]);
				_writevmark = false;
				IStreamFilter ent = new IStreamFilter("META-INF/MANIFEST.MF");

				ent.A(8);
				ent.JQ();
				a.SetFilter(ent);

				byte[] manifestBytes = InitialManifest();
				// The default manifest bytes are written before Begin.
				a.WriteBuffer(manifestBytes, 0, manifestBytes.Length);

				a.Begin();
				NotifyEntryStarted(entryIndex);
				return;
			}
			base.WriteEntry(entryIndex, a);
		}
		
		/// <summary>
		/// Writes the data of an entry; the manifest is taken from the manifest file when one is set.
		/// </summary>
        protected internal override void WriteEntryData(int i)
        {         
			String fileentryname = ((JarEntry)O[i]).GetLinkName().ToUpper(System.Globalization.CultureInfo.InvariantCulture);
            if (fileentryname.Equals("META-INF/MANIFEST.MF") || fileentryname.Equals("/META-INF/MANIFEST.MF")){
                // Skipped when cancelled or when no manifest file is set; the base class then
                // writes the data.
                if (!_headerManifestFile.Equals("") && !cancelled){
                    try{
                        string manifestfilename = ((JarEntry)O[i]).GetFileName();						
                        S(manifestfilename, _headerManifestFile, H.o(i), H.H(i).mB(), i, ((JarEntry)O[i]).GetSourceStream());
                    }catch(System.IO.IOException ex){
                        RethrowError(ex);
                    }
                    return;
                }
            }
			base.WriteEntryData(i);
        }

		/// <summary>
		/// Reinitialize archive properties to their default values.
		/// </summary>
        public override void ResetManifest()
        {
            base.ResetManifest();
            SetManifestText("");
            SetEncodingName("UTF-8");
        }
	}
}
