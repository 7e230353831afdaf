/*
 * Lists the entries of a ZIP, TAR, TARGZ, JAR or GZIP archive without extracting them. For each
 * entry it sets filename#, compressedsize#, decompressedsize# and lastmodified#, then pushes one
 * item named after the entry. It validates type the same way as the extract operation and also
 * demands extractto. Its callback methods are all empty, so the readers are used only for their
 * entry tables.
 */
namespace OAuthClient
{
	using System;
	using System.IO;
	using MelmeTro;
	using EvdeFen.Sql;

	internal class ArchiveListOperation : ArchiveHelpers, MIRORELOperation, IArchiveListener, IFlagStore, IJarArchiveHandler, IGzipArchiveHandler {
		public void Exec(MIRORELContext ctx) {
			try {
				// Inputs for which Tk is true skip the type check. After kq and ToUpper, a value
				// that matches none of GZIP, TAR/TARGZ, JAR or ZIP produces no rows.
				if (!StringUtil2.Tk(ctx.GetInput("type")) && !StringUtil2.kC(ctx.GetInput("type"), "ZIP") && !StringUtil2.kC(ctx.GetInput("type"), "TAR") && !StringUtil2.kC(ctx.GetInput("type"), "JAR") && !StringUtil2.kC(ctx.GetInput("type"), "GZIP") && !StringUtil2.kC(ctx.GetInput("type"), "TARGZ")) {
					throw new TimeParseException("type should be set to one of these values: ZIP,TAR,JAR,GZIP,TARGZ");
				}
				if (StringUtil2.Tk(ctx.GetInput("extractto"))) {
					throw new TimeParseException("extractto is required.");
				}

				BinaryValue archivestream = (BinaryValue)StringUtil2.k(ctx, ctx.GetInput("archive"));
				String type = StringUtil2.kq(ctx.GetInput("type"), "ZIP").ToUpper();
				if (type.Equals("GZIP")) {
					GzipArchiveReader gzipper = new GzipArchiveReader(this);
					gzipper.S(archivestream);
					gzipper.dG();
					ctx.SetOutput("filename#", gzipper.D());
					// A GZIP stream has a single entry with no size columns, so both size outputs
					// are empty strings.
					ctx.SetOutput("compressedsize#", "");
					ctx.SetOutput("decompressedsize#", "");
					ctx.SetOutput("lastmodified#", FormatTimestamp(gzipper.F()));
					ctx.PushItem(gzipper.D(), null);
				} else if (type.Equals("TAR") || type.Equals("TARGZ")) {
					TarArchiveReader communistic = new TarArchiveReader(this);
					communistic.N(archivestream);
					if (type.Equals("TARGZ")) {
						communistic.g(true);
					}
					communistic.dG();
					// Each SetOutput call is followed by PushItem, so each entry's four values
					// become one item.
					for (int i = 0; i < communistic.de(); i++) {
						ctx.SetOutput("filename#", communistic.Of(i));
						ctx.SetOutput("compressedsize#", "" + communistic.D(i));
						ctx.SetOutput("decompressedsize#", "" + communistic.Y(i));
						ctx.SetOutput("lastmodified#", FormatTimestamp(communistic.F(i)));
						ctx.PushItem(communistic.Of(i), null);
					}
				} else if (type.Equals("JAR")) {
					JarArchiveReader jarrabite = new JarArchiveReader(this);
					jarrabite.o(archivestream);
					jarrabite.c();
					for (int i = 0; i < jarrabite.S(); i++) {
						ctx.SetOutput("filename#", jarrabite.F(i));
						ctx.SetOutput("compressedsize#", "" + jarrabite.B(i));
						ctx.SetOutput("decompressedsize#", "" + jarrabite.u(i));
						ctx.SetOutput("lastmodified#", FormatTimestamp(jarrabite.Y(i)));
						ctx.PushItem(jarrabite.F(i), null);
					}
				} else if (type.Equals("ZIP")) {
					ArchiveWriter zipralyzer = new ArchiveWriter(this);
					zipralyzer.WriteTo(archivestream);

					zipralyzer.BeginRead();
					// The entry count is read again on each pass. BeginRead has to come before
					// these calls, after the stream is attached with WriteTo.
					for (int i = 0; i < zipralyzer.GetEntryCount(); i++) {
						ctx.SetOutput("filename#", zipralyzer.GetEntryName(i));
						ctx.SetOutput("compressedsize#", "" + zipralyzer.GetEntryOffset(i));
						ctx.SetOutput("decompressedsize#", "" + zipralyzer.GetEntryStamp(i));
						ctx.SetOutput("lastmodified#", FormatTimestamp(zipralyzer.GetEntryLength(i)));
						ctx.PushItem(zipralyzer.GetEntryName(i), null);
					}
				}
				// Called after every branch, including a type that produced no rows.
				archivestream.nyK();
			} catch (IOException exc) {
				throw new TimeParseException(exc);
			}
		}

		public String Info() {
			return "";
		}

		public void StartExchange(int a, String[] atributes) {
		}

		public void SetFlags(int a, bool[] auSkip) {
		}

		public void GetFlag(int a) {
		}

		public void SetNamedFlags(String bag, int a, int c, String path, bool[] auSkip) {
		}

		public void SetFlagList(String[] rg, bool[] bSkip) {
		}

		public void StoreFlagBlock(byte[] rg, String az, long c, int l) {
		}
	}
}
