/*
 * Extracts ZIP, TAR, TARGZ, JAR or GZIP archives into a folder. Exec validates the inputs and
 * picks a reader by type. It hands the reader this instance, so entry data comes back through the
 * callback methods. StoreFlagBlock gathers each entry's bytes in OutputBuffer, and GetFlag writes
 * them to a path that ResolveEntryPath has checked. Errors raised while writing are held in
 * PendingError and rethrown by Exec once the reader has finished.
 */
namespace OAuthClient
{
	using System;
	using MelmeTro;
	using EvdeFen.Sql;
	using System.IO;

	internal class ArchiveExtractOperation : ArchiveHelpers, MIRORELOperation, IArchiveListener, IFlagStore, IJarArchiveHandler, IGzipArchiveHandler {

		/// <summary>
		/// Holds the extractto input, with a separator appended when it doesn't already end in one.
		/// ResolveEntryPath prefixes every entry name with it.
		/// </summary>
		internal String ExtractFolder;
		internal MIRORELContext Context;
		internal ArchiveWriter ZipHandler;
		internal GzipArchiveReader GzipHandler;
		internal TarArchiveReader TarHandler;
		internal JarArchiveReader JarHandler;
		/// <summary>
		/// Holds the last MIRORELException caught in GetFlag, so a failed write doesn't throw
		/// inside the reader's callback. Exec throws it after the stream has been handed to nyK.
		/// </summary>
		internal MIRORELException PendingError;

		public void Exec(MIRORELContext ctx) {
			// An input for which Tk is true skips this check, so a missing type gets past it. The
			// ZIP argument given to kq below is then the type used, and any other value that falls
			// through reaches the ZIP branch.
			if (!StringUtil2.Tk(ctx.GetInput("type")) && !StringUtil2.kC(ctx.GetInput("type"), "ZIP") && !StringUtil2.kC(ctx.GetInput("type"), "TAR") && !StringUtil2.kC(ctx.GetInput("type"), "JAR") && !StringUtil2.kC(ctx.GetInput("type"), "GZIP") && !StringUtil2.kC(ctx.GetInput("type"), "TARGZ")) {
				throw new TimeParseException("type should be set to one of these values: ZIP,TAR,JAR,GZIP,TARGZ");
			}
			if (StringUtil2.Tk(ctx.GetInput("extractto"))) {
				throw new TimeParseException("extractto is required.");
			}
			ExtractFolder = ctx.GetInput("extractto");
			// The separator is needed because ResolveEntryPath joins by plain concatenation. For
			// example, out plus a.txt would otherwise give outa.txt.
			if (!StringUtil2.Tk(ExtractFolder) && !ExtractFolder.EndsWith("/") && !ExtractFolder.EndsWith("\\")) {
				ExtractFolder = ExtractFolder + PathSeparatorHolder.q();
			}

			this.Context = ctx;
			try {
				String archive = ctx.GetInput("archive");
				bool fSuppressOverwrite = true;
				fSuppressOverwrite = false;
				if (archive == null || archive == "") {
					throw new TimeParseException("Please specify the path of the archive.");
				}

				BinaryValue archivestream = (BinaryValue)StringUtil2.k(ctx, archive);
				String type = StringUtil2.kq(ctx.GetInput("type"), "ZIP").ToUpper();
				if (type.Equals("GZIP")) {
					GzipArchiveReader ausgip = new GzipArchiveReader(this);
					GzipHandler = ausgip;
					ausgip.S(archivestream);
					ausgip.g("WriteToProgressEvent=true");
					ausgip.g("WriteToFile=" + fSuppressOverwrite);
					ausgip.M();
				} else if (type.Equals("TAR") || type.Equals("TARGZ")) {
					TarArchiveReader austar = new TarArchiveReader(this);
					TarHandler = austar;
					austar.N(archivestream);
					austar.j("WriteToProgressEvent=true");
					austar.j("WriteToFile=" + fSuppressOverwrite);
					String path = "";
					for (int i = 0; i < ctx.GetInputCount("path"); i++) {
						if (!StringUtil2.Tk(path)) {
							path = path + " | ";
						}
						path = path + ctx.GetInput("path", i);
					}
					if (StringUtil2.Tk(path)) {
						path = "*";
					}
					if (type.Equals("TARGZ")) {
						// TARGZ uses the same tar reader with g(true) set. Plain TAR leaves it
						// unset.
						austar.g(true);
					}
					austar.OG(path);
				} else if (type.Equals("JAR")) {
					JarArchiveReader aujar = new JarArchiveReader(this);
					JarHandler = aujar;
					aujar.o(archivestream);
					aujar.a("WriteToProgressEvent=true");
					aujar.a("WriteToFile=" + fSuppressOverwrite);
					String path = "";
					for (int i = 0; i < ctx.GetInputCount("path"); i++) {
						if (!StringUtil2.Tk(path)) {
							path = path + " | ";
						}
						path = path + ctx.GetInput("path", i);
					}
					if (StringUtil2.Tk(path)) {
						path = "*";
					}
					aujar.N(path);
				} else {
					// Every type that isn't GZIP, TAR, TARGZ or JAR lands here. It is also the
					// only branch that applies the exclude list from GetExcludeFiles.
					ArchiveWriter auzip = new ArchiveWriter(this);
					ZipHandler = auzip;
					auzip.WriteTo(archivestream);
					auzip.SetPrefix(ArchiveHelpers.GetExcludeFiles(ctx));
					auzip.Resolve("WriteToProgressEvent=true");
					auzip.Resolve("WriteToFile=" + fSuppressOverwrite);
					String path = "";
					for (int i = 0; i < ctx.GetInputCount("path"); i++) {
						if (!StringUtil2.Tk(path)) {
							path = path + " | ";
						}
						path = path + ctx.GetInput("path", i);
					}
					if (StringUtil2.Tk(path)) {
						path = "*";
					}
					auzip.Extract(path);
				}
				archivestream.nyK();
				// Checked only after the reader has finished, so one failed entry doesn't stop the
				// others. The first error stored is overwritten by any later one.
				if (PendingError != null) {
					throw PendingError;
				}

				ctx.SetOutput("result", "SUCCESS");
				ctx.PushItem("Extracted archive " + archive + " to " + ctx.GetInput("extractto") + ".", null);
			} catch (IOException exc) {
				throw new TimeParseException(exc);
			}
		}

		public String Info() {
			return "";
		}

		public void StartExchange(int a, String[] atributes) {
		}

		/// <summary>
		/// Clears the buffer, so bytes left over from an earlier entry can't be written under the
		/// next entry's name.
		/// </summary>
		public void SetFlags(int a, bool[] auSkip) {
			OutputBuffer.Clear();
		}

		/// <summary>
		/// Writes the buffered bytes to disk under the current entry's name. Only one handler field
		/// is set per Exec, so exactly one branch runs. Names ending in / or \ are directories and
		/// are skipped. GZIP uses D() without the index, because it holds a single entry.
		/// </summary>
		public void GetFlag(int a) {
			byte[] data = (byte[])OutputBuffer.ToArray(typeof(byte));

			try {
				if (GzipHandler != null) {
					if (GzipHandler.D().EndsWith("\\") || GzipHandler.D().EndsWith("/")) {
					} else {
						StringUtil2.M(Context, data, ResolveEntryPath(GzipHandler.D()));
					}
				} else if (JarHandler != null) {
					if (JarHandler.F(a).EndsWith("\\") || JarHandler.F(a).EndsWith("/")) {
						// directory entry will not have the stream data
					} else {
						StringUtil2.M(Context, data, ResolveEntryPath(JarHandler.F(a)));
					}
				} else if (TarHandler != null) {
					if (TarHandler.Of(a).EndsWith("\\") || TarHandler.Of(a).EndsWith("/")) {
					} else {
						StringUtil2.M(Context, data, ResolveEntryPath(TarHandler.Of(a)));
					}
				} else if (ZipHandler != null && !ZipHandler.GetEntryName(a).EndsWith("\\") && !ZipHandler.GetEntryName(a).EndsWith("/")) {
					StringUtil2.M(Context, data, ResolveEntryPath(ZipHandler.GetEntryName(a)));
				}
				// Runs only when the write succeeded. If M or ResolveEntryPath throws, the bytes
				// stay in the buffer until SetFlags clears it.
				OutputBuffer.Clear();
			} catch (MIRORELException exc) {
				PendingError = exc;
			}
		}

		/// <summary>
		/// Resolves both paths to full form, with backslashes in the entry name turned into /, and
		/// requires the entry to stay under the extract folder. For example, with folder out/ and
		/// entry ../x.txt, the full target lies beside out and the call throws. It returns the
		/// unresolved concatenation.
		/// </summary>
		private String ResolveEntryPath(String entryName) {
			String target = ExtractFolder + entryName;
			String baseFull = Path.GetFullPath(ExtractFolder);
			String targetFull = Path.GetFullPath(ExtractFolder + entryName.Replace('\\', '/'));
			if (!targetFull.StartsWith(baseFull, StringComparison.Ordinal)) {
				throw new TimeParseException("Archive entry " + entryName + " is outside of the extract folder.");
			}
			return target;
		}

		public void SetNamedFlags(String bag, int a, int c, String path, bool[] auSkip) {
		}

		public void SetFlagList(String[] rg, bool[] bSkip) {
		}

		/// <summary>
		/// Appends each non-null chunk to OutputBuffer, which keeps growing until GetFlag drains
		/// it. A null chunk adds nothing.
		/// </summary>
		public void StoreFlagBlock(byte[] rg, String az, long c, int l) {
			if (rg != null) {
				for (int i = 0; i < rg.Length; i++) {
					OutputBuffer.Add(rg[i]);
				}
			}
		}

		/// <summary>
		/// Byte buffer shared by SetFlags, StoreFlagBlock and GetFlag. Its contents are per entry.
		/// </summary>
		internal ItemList2 OutputBuffer = new ItemList2();
	}
}
