/*
 * Builds FTP directory listing text in the LIST, NLST, MLSD and MLST layouts, and maps client
 * paths onto a local base directory. WriteListing reads entries through TempFile and takes
 * permissions, user and group from a FileEntry. BuildListing formats a flat caller-supplied list
 * of six strings per entry. Both use the same wildcard rule, the same recent-date cutoff and
 * GetMaxLength column widths. ResolvePath, IsWithinDirectory, IsPathUnder and NormalizePath handle
 * path mapping, and the remaining helpers cover timestamps, numbered file names, permission text
 * and attribute parsing. WriteListing returns nothing; its results come back through one-element
 * arrays.
 */
using System.IO;

namespace DataAccess {
    /// <summary>
    /// This class defines utility methods for building FTP directory listings.
    /// </summary>
    internal sealed class ListFormatter {
        /// <summary>
        /// Get the file list of a file path name.
        /// </summary>
        /// <param name="path">specify the local file path</param>
        /// <param name="name">specify file name, which can contain wildcard "*", "?"</param>
        /// <param name="type">specify the file list type: "LIST", "NLST", "MLSD","MLST"</param>
        /// <param name="eol">specify the end of line</param>
        /// <param name="fileList">the returned file list string</param>
        /// <param name="entry">the file entry supplying permissions, user and group</param>
        /// <param name="recentDays">the number of days within which the list time shows the hour instead of the year</param>
        /// <param name="code">return the reply code</param>
        /// <param name="message">return the reply message</param>
        public static void WriteListing(string path, string name, string type, string eol, string[] fileList, FileEntry entry, int recentDays, int[] code, string[] message) {
            // Only a name containing '/' can carry a trailing wildcard segment; a name with none
            // keeps filter empty and lists path as given.
            int sep = name.LastIndexOf("/", System.StringComparison.Ordinal);
            string filter = "";
            if (sep >= 0) {
                // The wildcard split applies only to LIST and MLSD; NLST and MLST never filter
                // here.
                if (type.Equals("LIST") || type.Equals("MLSD")) {
                    string baseDir = StringUtil2.o(name, 0, sep);
                    string pathBaseDir = StringUtil2.o(path, 0, path.Length - (name.Length - baseDir.Length));
                    string fileNameFilter = StringUtil2.GO(name, sep + 1);
                    // A segment counts as a pattern if it has '*' or '?', or a '[' followed
                    // somewhere later by a ']'; "a[1]" qualifies, "a]b[" does not.
                    if (fileNameFilter.Contains("*") || fileNameFilter.Contains("?") || (fileNameFilter.IndexOf ("[", System.StringComparison.Ordinal) >= 0 && fileNameFilter.IndexOf ("]", System.StringComparison.Ordinal) > fileNameFilter.IndexOf ("[", System.StringComparison.Ordinal))) {
                        // The split happens only when path fails the w() check and pathBaseDir
                        // passes it, so a path that passes w() is used as given even if its last
                        // segment looks like a pattern.
                        if (!new TempFile(path).w() && new TempFile(pathBaseDir).w()) {
                            path = pathBaseDir;
                            name = baseDir;
                            filter = fileNameFilter;
                            // An empty base becomes "/" so the following TempFile and the reply
                            // text never get an empty path.
                            if (path.Length == 0) {
                                path = "/";
                            }

                            if (name.Length == 0) {
                                name = "/";
                            }
                        }
                    }
                }
            }

            TempFile dir = new TempFile(path);
            // Errors go back as code 303 through code[0] and message[0], leaving fileList
            // untouched.
            if (!dir.w()) {
                code[0] = 303;
                message[0] = "The directory \"" + path + "\" does not exist.";
                return;
            }

            // MLST may describe a single file, so only the other types reject a path for which
            // PM() is true.
            if (dir.PM() && !type.Equals("MLST")) {
                code[0] = 303;
                message[0] = "The \"" + path + "\" is a file, not a directory.";
                return;
            }

            TextBuffer2 sb = new TextBuffer2();
            // MLST reports on path itself rather than its children, as a reply opened by
            // "250-Listing" and closed by "250 End"; the name echoed is the client's name, not the
            // local path.
            if (type.Equals("MLST")) {
                DateFormatter fm = new DateFormatter(dir.E());
                string fmt = fm.a("");
                sb.Py("250-Listing " + name + eol);
                // Pt() true gives type=dir without a size; otherwise the size comes from a().
                if (dir.Pt()) {
                    sb.Py(" type=dir;modify=" + fmt + "; " + name + eol);
                } else {
                    sb.Py(" type=file;size=" + dir.a() + ";modify=" + fmt + "; " + name + eol);
                }

                sb.Py("250 End");
                fileList[0] = sb.S();
                return;
            }

            TempFile[] em = dir.Ps();
            // NLST writes one bare name per line for every item from Ps(), with no filter applied.
            if (type.Equals("NLST")) {
                for (int ii = 0; ii < em.Length; ii++) {
                    sb.Py(em[ii].Y());
                    sb.Py(eol);
                }

                fileList[0] = sb.S();
                return;
            }

            if (type.Equals("MLSD")) {
                for (int ii = 0; ii < em.Length; ii++) {
                    // An empty filter lets every entry through; otherwise WildcardMatcher2.S
                    // decides per name.
                    if (filter.Length <= 0 || WildcardMatcher2.S(em[ii].Y(), filter)) {
                        sb.Py("type=");
                        // Entries with PM() true get type=file and a size; all others are written
                        // as dir.
                        if (em[ii].PM()) {
                            sb.Py("file;");
                            sb.Py("size=" + em[ii].a() + ";");
                        } else {
                            sb.Py("dir;");
                        }

                        sb.Py("modify=");
                        DateFormatter dm = new DateFormatter(em[ii].E());
                        sb.Py(dm.a(""));
                        sb.Py("; " + em[ii].Y());
                        sb.Py(eol);
                    }
                }

                fileList[0] = sb.S();
                return;
            }

            if (type.Equals("LIST")) {
                // dt is the recent window in milliseconds: recentDays times 86400000, so 7 days
                // gives 604800000; a negative recentDays falls back to 2592000000, which is 30
                // days.
                long dt = recentDays >= 0 ? (long) recentDays * 86400000L : 2592000000L;
                // Six parallel lists hold one column each (permissions, user, group, size, date,
                // name), and every matching entry adds exactly one value to each, so index ii
                // refers to the same entry in all of them.
                ObjectList3 ct = new ObjectList3();
                ObjectList3 ct1 = new ObjectList3();
                ObjectList3 ct2 = new ObjectList3();
                ObjectList3 ct3 = new ObjectList3();
                ObjectList3 ct4 = new ObjectList3();
                ObjectList3 ct5 = new ObjectList3();
                ByteBuffer2 bt = new ByteBuffer2();
                for (int ii = 0; ii < em.Length; ii++) {
                    if (filter.Length <= 0 || WildcardMatcher2.S(em[ii].Y(), filter)) {
                        AddEntryAttributes(em[ii], entry, ct, ct1, ct2);
                        // Entries for which PM() is false show a size of 0.
                        ct3.Add("" + (em[ii].PM() ? em[ii].a() : 0L));
                        string df = "MMM dd  yyyy";
                        // Entries whose time is within dt of ArrayUtil.o() show hour and minute;
                        // older ones show the year, with two spaces so both patterns are twelve
                        // characters wide.
                        if ((ArrayUtil.o() - em[ii].E()) < dt) {
                            df = "MMM dd HH:mm";
                        }

                        DateFormatter ft = new DateFormatter(em[ii].E());
                        ct4.Add(ft.a(df));
                        ct5.Add(em[ii].Y());
                    }
                }

                // The user and group width numbers are the longest values collected, spliced into
                // the pattern as "%<n>s"; the link count is fixed at 1 and the size is given width
                // 20.
                int plen = GetMaxLength(ct1);
                int olen = GetMaxLength(ct2);
                string fstr = "%s 1 %" + plen + "s %" + olen + "s %20s %s %s" + eol;
                for (int ii = 0; ii < ct.Count; ii++) {
                    bt.l(fstr, (string) ct[ii], (string) ct1[ii], (string) ct2[ii], (string) ct3[ii], (string) ct4[ii], (string) ct5[ii]);
                }

                fileList[0] = bt.f();
            }
        }

        /// <summary>
        /// The generic method to build the file list based on the input parameters
        /// </summary>
        public static string BuildListing(string type, string name, string eol, FileEntry entry, ObjectList3 entries, int recentDays, ResponseSink2 sink) {
            // Each entry occupies fld consecutive strings: name, size, modified time, a
            // "true"/"false" file flag, a numeric permission and an attribute string; the loops
            // step by fld and expect the count to be a multiple of it.
            int fld = 6;
            int sep = name.LastIndexOf("/", System.StringComparison.Ordinal);
            string fileNameFilter = "";
            // Same wildcard rule as WriteListing, but no directory is checked: any pattern-like
            // last segment of a LIST or MLSD name becomes the filter.
            if (sep >= 0) {
                if (type.Equals("LIST") || type.Equals("MLSD")) {
                    string fileNameFilter0 = StringUtil2.GO(name, sep + 1);
                    if (fileNameFilter0.Contains("*") || fileNameFilter0.Contains("?") || (fileNameFilter0.IndexOf ("[", System.StringComparison.Ordinal) >= 0 && fileNameFilter0.IndexOf ("]", System.StringComparison.Ordinal) > fileNameFilter0.IndexOf ("[", System.StringComparison.Ordinal))) {
                        fileNameFilter = fileNameFilter0;
                    }
                }
            }

            TextBuffer2 sb = new TextBuffer2();
            if (type.Equals("MLST")) {
                // MLST looks up the last segment of name among the entry names and answers for the
                // first exact match; with no match it returns a 550 reply instead of a listing.
                string s0 = name;
                if (sep >= 0) {
                    s0 = StringUtil2.GO(s0, sep + 1);
                }

                for (int i0 = 0; i0 < entries.Count; i0 += fld) {
                    string nam = (string) entries[i0];
                    string len = (string) entries[i0 + 1];
                    string smd = (string) entries[i0 + 2];
                    // The flag is lowered with the invariant culture, so "True" and "TRUE" mark
                    // files and any other text marks a directory.
                    bool bIsFile = "true".Equals(((string) entries[i0 + 3]).ToLower(System.Globalization.CultureInfo.InvariantCulture));
                    if (nam.Equals(s0)) {
                        sb.Py("250-Listing " + name + eol);
                        if (!bIsFile) {
                            sb.Py(" type=dir;modify=" + smd + "; " + name + eol);
                        } else {
                            sb.Py(" type=file;size=" + len + ";modify=" + smd + "; " + name + eol);
                        }

                        sb.Py("250 End");
                        return sb.S();
                    }
                }

                return "550 File or directory not found.";
            }

            // NLST lists every entry name and ignores the filter.
            if (type.Equals("NLST")) {
                for (int i0 = 0; i0 < entries.Count; i0 += fld) {
                    string nam = (string) entries[i0];
                    sb.Py(nam);
                    sb.Py(eol);
                }

                return sb.S();
            }

            if (type.Equals("MLSD")) {
                for (int i0 = 0; i0 < entries.Count; i0 += fld) {
                    string nam = (string) entries[i0];
                    string len = (string) entries[i0 + 1];
                    string smd = (string) entries[i0 + 2];
                    bool bIsFile = "true".Equals(((string) entries[i0 + 3]).ToLower(System.Globalization.CultureInfo.InvariantCulture));
                    if (fileNameFilter.Length <= 0 || WildcardMatcher2.S(nam, fileNameFilter)) {
                        sb.Py("type=");
                        if (bIsFile) {
                            sb.Py("file;");
                            sb.Py("size=" + len + ";");
                        } else {
                            sb.Py("dir;");
                        }

                        sb.Py("modify=");
                        sb.Py(smd);
                        sb.Py("; " + nam + eol);
                    }
                }

                return sb.S();
            }
            else if (type.Equals("LIST")) {
                long dt = recentDays >= 0 ? (long) recentDays * 86400000L : 2592000000L;
                ObjectList3 ct1 = new ObjectList3();
                ObjectList3 ct2 = new ObjectList3();
                ObjectList3 ct3 = new ObjectList3();
                ObjectList3 ct4 = new ObjectList3();
                ObjectList3 ct5 = new ObjectList3();
                ObjectList3 ct6 = new ObjectList3();
                ObjectList3 ct7 = new ObjectList3();
                ByteBuffer2 bt = new ByteBuffer2();
                for (int i0 = 0; i0 < entries.Count; i0 += fld) {
                    string nam = (string) entries[i0];
                    string len = (string) entries[i0 + 1];
                    string smd = (string) entries[i0 + 2];
                    bool bIsFile = "true".Equals(((string) entries[i0 + 3]).ToLower(System.Globalization.CultureInfo.InvariantCulture));
                    // The permission field is a decimal-written number such as 755;
                    // FormatPermissions returns null for anything it cannot map.
                    int perm = (int) StringUtil2.xK((string) entries[i0 + 4]);
                    string group = (string) entries[i0 + 5];
                    string pms = FormatPermissions(perm);
                    // Entries with a bad permission or modified time are reported through sink.yv
                    // with code 202 and skipped; these checks run before the filter, so even
                    // entries the filter would drop are reported.
                    if (pms == null) {
                        sink.yv(202, "The DirEntry \"" + nam + "\" has an invalid permission value \"" + perm + "\", ignore it.");
                        continue;
                    }

                    DateFormatter fm = ParseModifiedTime(smd);
                    if (fm == null) {
                        sink.yv(202, "The DirEntry \"" + nam + "\" has an invalid modified time string \"" + smd + "\", ignore it.");
                        continue;
                    }

                    if (fileNameFilter.Length <= 0 || WildcardMatcher2.S(nam, fileNameFilter)) {
                        // Defaults are the entry's own flag, link count 1, user from GetName and
                        // group from GetDisplayName, which both return the FileEntry key;
                        // ParseListAttributes may override any of them from the attribute string.
                        char[] typ = new char[] {bIsFile ? '-' : 'd'};
                        int[] nlinkOut = new int[1] {1};
                        string[] userOut = new string[1] {entry.GetName()};
                        string[] groupOut = new string[1] {entry.GetDisplayName()};
                        string[] lnOut = new string[1] {""};
                        ParseListAttributes(group, typ, nlinkOut, userOut, groupOut, lnOut);
                        ct2.Add("" + nlinkOut[0]);
                        ct3.Add(userOut[0]);
                        ct4.Add(groupOut[0]);
                        ct5.Add(bIsFile ? len : "0");
                        ct1.Add(typ[0].ToString() + pms);
                        // A non-empty link target is appended as "name -> target", the usual ls
                        // form for symbolic links.
                        if (lnOut[0].Length > 0) {
                            nam = nam + " -> " + lnOut[0];
                        }

                        // Same recent-window rule as WriteListing, measured against the parsed
                        // modified time.
                        string df = "MMM dd  yyyy";
                        if ((ArrayUtil.o() - fm.E()) < dt) {
                            df = "MMM dd HH:mm";
                        }

                        ct6.Add(fm.U(df));
                        ct7.Add(nam);
                    }
                }

                // Link count, user and group widths come from their longest values; users "ftp"
                // and "admin" give olen 5 and the pattern segment "%5s".
                int plen = GetMaxLength(ct2), olen = GetMaxLength(ct3), slen = GetMaxLength(ct4);
                string fstr = "%s %" + plen + "s %" + olen + "s %" + slen + "s %20s %s %s" + eol;
                for (int ii = 0; ii < ct1.Count; ii++) {
                    bt.l(fstr, (string) ct1[ii], (string) ct2[ii], (string) ct3[ii], (string) ct4[ii], (string) ct5[ii], (string) ct6[ii], (string) ct7[ii]);
                }

                return bt.f();
            }

            // A type other than the four handled ones yields an empty string.
            return "";
        }

        /// <summary>
        /// Get the local transfer path
        /// </summary>
        /// <param name="dir">The base directory</param>
        /// <param name="serverPath">The virtual base directory</param>
        /// <param name="file">The transfer file path</param>
        public static string ResolvePath(string dir, string serverPath, string file) {
            // A file outside serverPath, or an empty serverPath, maps to "", so callers get no
            // local path for it.
            if (serverPath.Length > 0 && file.StartsWith(serverPath, System.StringComparison.Ordinal)) {
                file = StringUtil2.GO(file, serverPath.Length).Trim();
                // One leading separator is dropped because Path.Combine returns its second
                // argument unchanged when that argument is rooted, which would discard dir; a lone
                // "/" becomes "" and resolves to dir itself.
                if (file.StartsWith("/", System.StringComparison.Ordinal) || file.StartsWith("\\", System.StringComparison.Ordinal)) {
                    if (file.Length == 1) {
                        file = "";
                    } else {
                        file = StringUtil2.GO(file, 1);
                    }
                }
            } else {
                return "";
            }

            TempFile hm = new TempFile(dir);
            dir = hm.Pw();
            // The combined path is kept only if it still normalizes inside dir, so a remainder
            // like "../x" gives "" instead of a path above the base.
            string combined = Path.Combine(dir, file);
            if (!IsWithinDirectory(dir, combined)) {
                return "";
            }

            return combined;
        }

        /// <summary>
        /// Check whether a path stays inside the base directory after normalization.
        /// </summary>
        private static bool IsWithinDirectory(string dir, string path) {
            string root;
            string full;
            try {
                // Path.GetFullPath resolves "." and ".." segments. Empty strings become "."
                // because GetFullPath rejects them, and any exception it throws counts as outside.
                root = Path.GetFullPath(dir.Length == 0 ? "." : dir);
                full = Path.GetFullPath(path.Length == 0 ? "." : path);
            } catch (System.Exception) {
                return false;
            }

            // Trailing separators are trimmed from both, so "base/" and "base" compare equal.
            root = root.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            full = full.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            if (full.Equals(root, System.StringComparison.Ordinal)) {
                return true;
            }

            // Requiring a separator after root stops a sibling such as "base2" from matching root
            // "base"; the comparison is ordinal and so case-sensitive.
            return full.StartsWith(root + Path.DirectorySeparatorChar, System.StringComparison.Ordinal)
                || full.StartsWith(root + Path.AltDirectorySeparatorChar, System.StringComparison.Ordinal);
        }

        /// <summary>
        /// Check whether a path is a sub-path of another.
        /// </summary>
        public static bool IsPathUnder(string dir, string serverPath, string file) {
            // file must start with serverPath; when TQ(dir) is true no local check is made,
            // otherwise the resolved local path must pass Pt().
            if (!file.StartsWith(serverPath, System.StringComparison.Ordinal)) {
                return false;
            }

            if (StringUtil2.TQ(dir)) {
                return true;
            }

            return new TempFile(ResolvePath(dir, serverPath, file)).Pt();
        }

        /// <summary>
        /// Get the full path
        /// </summary>
        public static string NormalizePath(string baseDir, string fileName) {
            string path = "";
            // An absolute fileName is returned as is, without any '.' or '..' processing.
            if (fileName.StartsWith("/", System.StringComparison.Ordinal)) {
                return fileName;
            }

            if (baseDir.EndsWith("/", System.StringComparison.Ordinal)) {
                path = baseDir + fileName;
            } else {
                path = baseDir + "/" + fileName;
            }

            string[] filenames = StringUtil2.E(path, "/", true, false);

            bool bHasDot = false;
            // '.' entries are dropped, and each '..' cancels itself together with the nearest
            // earlier kept entry that is not '..'. For entries a, b, .., c this leaves a and c,
            // giving "/a/c" from "/a/b/../c". A '..' with nothing before it to cancel stays in
            // place.
            for (int ii = 0; ii < filenames.Length; ii++) {
                if (filenames[ii].Equals(".")) {
                    filenames[ii] = null;
                    bHasDot = true;
                }

                if (filenames[ii] != null && filenames[ii].Equals("..")) {
                    for (int i0 = ii - 1; i0 >= 0; i0--) {
                        if (filenames[i0] != null && !filenames[i0].Equals("..")) {
                            filenames[i0] = null;
                            filenames[ii] = null;
                            bHasDot = true;
                            break;
                        }
                    }
                }
            }

            // When nothing was removed, the joined path is returned without rebuilding.
            if (!bHasDot) {
                return path;
            }

            // Rebuilding restores the leading '/' of path and writes each kept entry followed by
            // '/'; the final '/' is then cut unless path itself ended with one.
            TextBuffer2 sb = new TextBuffer2();
            if (path.StartsWith("/", System.StringComparison.Ordinal)) {
                sb.Py("/");
            }

            for (int ii = 0; ii < filenames.Length; ii++) {
                if (filenames[ii] != null) {
                    sb.Py(filenames[ii]);
                    sb.Py("/");
                }
            }

            string result = sb.S();
            if (!path.EndsWith("/", System.StringComparison.Ordinal)) {
                result = StringUtil2.o(result, 0, result.Length - 1);
            }

            return result;
        }

        /// <summary>
        /// Update the time of file.
        /// </summary>
        /// <param name="file">specify the file path</param>
        /// <param name="time">specify the time value in the format of "yyyyMMddHHmmss"</param>
        /// <param name="message">return the error message</param>
        public static bool SetLastWriteTime(string file, string time, string[] message) {
            TempFile sfile = new TempFile(file);
            // The target must pass PM() before the time is parsed; each failure returns false with
            // the reason in message[0].
            if (!sfile.PM()) {
                message[0] = "The file \"" + file + "\" does not exist.";
                return false;
            }

            // Only 14 characters ("yyyyMMddHHmmss") or 18 characters ("yyyyMMddHHmmss.fff") are
            // accepted, matching the two patterns handed to DateFormatter.f.
            if (time.Length != 14 && time.Length != 18) {
                message[0] = "Invalid time value \"" + time + "\"; it should be in the format of 'yyyyMMddHHmmss' or 'yyyyMMddHHmmss.fff'.";
                return false;
            }

            try {
                System.DateTime dm = DateFormatter.f(time, new string[] {"yyyyMMddHHmmss", "yyyyMMddHHmmss.fff"}, false);
                // The parsed time reaches sfile.M as milliseconds from ToUnixMilliseconds; any
                // exception is turned into message[0] through EdiException.J.
                sfile.M(ToUnixMilliseconds(dm));
            } catch (System.Exception exp) {
                message[0] = EdiException.J(exp);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Generate the file name base on the naming policy.
        /// </summary>
        public static TempFile CreateUniqueFile(string fileName, string[] extension, string[] index) {
            string aname = fileName;
            string ext = "";
            int findex = fileName.LastIndexOf(".", System.StringComparison.Ordinal);
            // The name is split at its last '.', but only when that dot is not the first
            // character, so ".profile" has no extension and gets its counter at the end.
            if (findex > 0) {
                aname = StringUtil2.o(fileName, 0, findex);
                ext = StringUtil2.GO(fileName, findex);
            }

            // The counter starts at 0 and rises while w() is true: for "report.txt" the candidates
            // are "report0.txt", "report1.txt" and so on; the extension and chosen number also go
            // back through extension[0] and index[0].
            int ii = 0;
            while (new TempFile(aname + ii + ext).w()) {
                ii++;
            }

            extension[0] = ext;
            index[0] = "" + ii;
            return new TempFile(aname + ii + ext);
        }

        /// <summary>
        /// Get the system time.
        /// </summary>
        public static long ToUnixMilliseconds(System.DateTime time) {
            // The result is the milliseconds between time and the epoch built here; the cast
            // truncates fractions, so one day after it gives 86400000. DateTime subtraction
            // ignores Kind.
            System.DateTime sdate = new System.DateTime(1970, 1, 1, 0, 0, 0);
            return (long) (time - sdate).TotalMilliseconds;
        }

        /// <summary>
        /// Get the string permission representation of file from the permission value.
        /// </summary>
        /// <param name="perm">the input permission value</param>
        public static string FormatPermissions(int perm) {
            // Negative values are rejected before any digit is read.
            if (perm < 0) {
                return null;
            }

            // perm is read as three decimal digits (ones, tens, hundreds) that become the last,
            // middle and first triplet; 755 gives x=7, w=5, r=5 and "rwxr-xr-x".
            int r = perm % 10;
            perm /= 10;
            int w = perm % 10;
            perm /= 10;
            int x = perm % 10;
            perm /= 10;
            // Anything left after three digits (1000 or more) or any digit of 8 or 9 returns null,
            // so 789 is rejected.
            if (perm != 0 || r < 0 || w < 0 || x < 0 || r > 7 || w > 7 || x > 7) {
                return null;
            }

            return PermissionStrings[x] + PermissionStrings[w] + PermissionStrings[r];
        }

        /// <summary>
        /// Parse the modified time of file. If it is invalid, return null.
        /// </summary>
        /// <param name="lastModifiedTime">the input modified time string</param>
        public static DateFormatter ParseModifiedTime(string lastModifiedTime) {
            // Only exactly 14 ASCII digits reach the parser; other lengths or any non-digit return
            // null, as does any exception from DateFormatter, such as a month of 13.
            if (lastModifiedTime.Length != 14) {
                return null;
            }

            for (int ii = 0; ii < lastModifiedTime.Length; ii++) {
                if (lastModifiedTime[ii] < '0' || lastModifiedTime[ii] > '9') {
                    return null;
                }
            }

            try {
                return new DateFormatter(lastModifiedTime, "yyyyMMddHHmmss");
            } catch (System.Exception) {
                return null;
            }
        }

        /// <summary>
        /// Get the max digital length of all list items.
        /// </summary>
        private static int GetMaxLength(ObjectList3 list) {
            // Returns 0 for an empty list; lengths come from ToString, so items are measured as
            // text.
            int mLen = 0;
            for (int ii = 0; ii < list.Count; ii++) {
                if (list[ii].ToString().Length > mLen) {
                    mLen = list[ii].ToString().Length;
                }
            }

            return mLen;
        }

        /// <summary>
        /// Add the permission, user and group of one list item to the given lists.
        /// </summary>
        private static void AddEntryAttributes(TempFile file, FileEntry entry, ObjectList3 perms, ObjectList3 users, ObjectList3 groups) {
            // Permission text depends on PM(): true takes GetFilePermissions, otherwise
            // GetDirectoryPermissions; user and group both come from the FileEntry key.
            string perm = file.PM() ? entry.GetFilePermissions() : entry.GetDirectoryPermissions();
            string user = entry.GetName();
            string group = entry.GetDisplayName();
            // Exactly one value goes into each list, so the caller's parallel columns stay
            // aligned.
            perms.Add(perm);
            users.Add(user);
            groups.Add(group);
        }

        /// <summary>
        /// Parse the list attributes with the format of 'filetype=-;nlink=1;owner=user1;'.
        /// </summary>
        /// <param name="attributes">The input attribute string</param>
        /// <param name="fileType">the file type output</param>
        /// <param name="linkCount">the file link number output</param>
        /// <param name="owner">the file owner</param>
        /// <param name="ownerGroup">the file group</param>
        /// <param name="linkName">the link target name</param>
        private static void ParseListAttributes(string attributes, char[] fileType, int[] linkCount, string[] owner, string[] ownerGroup, string[] linkName) {
            // Parts that do not split into exactly two pieces on '=', or that have an empty value,
            // are skipped; keys are matched case-insensitively.
            string[] args = StringUtil2.E(attributes, ";", true, false);

            bool bLink = false;
            bool bFileType = false;
            for (int ii = 0; ii < args.Length; ii++) {
                string[] vals = StringUtil2.E(args[ii], "=", true, false);
                if (vals.Length != 2 || vals[1].Length <= 0) {
                    continue;
                }

                string name = vals[0].ToLower(System.Globalization.CultureInfo.InvariantCulture);
                // filetype takes effect only when its value is one character, but any filetype
                // key, even one with a longer value, stops the link default below.
                if (name.Equals("filetype")) {
                    if (vals[1].Length == 1) {
                        fileType[0] = vals[1][0];
                    }

                    bFileType = true;
                } else if (name.Equals("nlink")) {
                    try {
                        // An nlink value that fails to parse leaves the caller's default count.
                        linkCount[0] = (int) StringUtil2.xK(vals[1]);
                    } catch (System.Exception) {
                    }
                } else if (name.Equals("owner")) {
                    owner[0] = vals[1];
                } else if (name.Equals("ownergroup")) {
                    ownerGroup[0] = vals[1];
                } else if (name.Equals("linkname")) {
                    linkName[0] = vals[1];
                    bLink = true;
                }
            }

            // A linkname without a filetype marks the entry with 'l'; "linkname=target;nlink=2"
            // yields type 'l' and link target "target".
            if (bLink && !bFileType) {
                fileType[0] = 'l';
            }
        }

        /// <summary>
        /// Indexed by one digit, where 4 adds r, 2 adds w and 1 adds x, so index 6 is "rw-";
        /// FormatPermissions only passes digits 0 to 7.
        /// </summary>
        private static string[] PermissionStrings = new string[] {"---", "--x", "-w-", "-wx", "r--", "r-x", "rw-", "rwx", "---", "--x"};
    }
}
