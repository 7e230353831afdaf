/*
 * Static helpers that turn numeric protocol codes into display text or two-character strings, map
 * certificate command names to small integers, pick a buffer size from a mode, and set up or
 * remove temporary files. The lookup methods are independent switch tables with no shared state.
 * Each table has its own fallback for unknown codes: a fixed message, an empty string, the code
 * echoed back, or the code embedded in a message. ResolveReasonText parses a string code and feeds
 * it to GetFileReasonText. ReserveTempFile is the one method that takes a lock, and it locks the
 * caller's object, so callers passing the same object run one at a time.
 */
namespace DataAccess {
    using System;

    internal sealed class OftpMessages {
        /// <summary>
        /// Formats codes 1–12 as two characters: 1–9 get a leading zero (7 → "07") and 10–12 are
        /// used as they are (11 → "11"). Zero, negatives and anything above 12 all collapse to
        /// "99".
        /// </summary>
        public static string FormatTwoDigit(int code) {
            if (code >= 1 && code <= 9) {
                return "0" + code;
            }
            if (code >= 10 && code <= 12) {
                return "" + code;
            } else {
                return "99";
            }
        }

        /// <summary>
        /// A non-empty caller text always wins over the table, so the code is only consulted when
        /// text is null or "". Example: (4, null) gives "Invalid password.", while (4, "Bad login")
        /// gives "Bad login".
        /// </summary>
        public static string ResolveAbortText(int code, string text) {
            if ((text != null) && (text.Length > 0)) {
                return text;
            }
            // Codes 1–12 and 99 have entries; 99 and every unmatched code end with the same
            // "Unspecified Abort code." text.
            switch (code) {
                case (1): {
                        return "Command not recognised.";
                    }

                case (2): {
                        return "Protocol violation.";
                    }

                case (3): {
                        return "User code not known.";
                    }

                case (4): {
                        return "Invalid password.";
                    }

                case (5): {
                        return "Local site emergency close down.";
                    }

                case (6): {
                        return "Command contained invalid data.";
                    }

                case (7): {
                        return "Exchange Buffer size error.";
                    }

                case (8): {
                        return "Resources not available.";
                    }

                case (9): {
                        return "Time out.";
                    }

                case (10): {
                        return "Mode or capabilities incompatible.";
                    }

                case (11): {
                        return "Invalid challenge response.";
                    }

                case (12): {
                        return "Secure authentication requirements incompatible.";
                    }

                case (99): {
                        return "Unspecified Abort code.";
                    }
            }

            return "Unspecified Abort code.";
        }

        /// <summary>
        /// Same shape as FormatTwoDigit but with a different accepted set. Codes 1–6 gain a leading
        /// zero and 10–20 stay as they are, so 7, 8 and 9 fall into the gap and become "99", as do
        /// 0, negatives and 21 and up. Example: 5 → "05", 15 → "15", 8 → "99".
        /// </summary>
        public static string FormatCodeChecked(int code) {
            try {
                if (code >= 1 && code <= 6) {
                    return "0" + code;
                }
                if (code >= 10 && code <= 20) {
                    return "" + code;
                }
                return "99";
            } catch (Exception) {
                return "99";
            }
        }

        /// <summary>
        /// A null or empty code is treated as "99", which maps to "Unspecified reason.". Any other
        /// string is parsed as an integer and looked up in GetFileReasonText.
        /// </summary>
        public static string ResolveReasonText(string code) {
            if (code == null || code.Length == 0) {
                code = "99";
            }
            try {
                // Int32.Parse throws on text that isn't an integer or is outside the int range,
                // and the catch then returns the input unchanged, so "abc" comes back as "abc". A
                // code that parses but has no entry, such as "7", gives the empty string from
                // GetFileReasonText rather than the code.
                return GetFileReasonText(Int32.Parse(code));
            } catch (Exception) {
                return code;
            }
        }

        /// <summary>
        /// Table for codes 1–6, 10–20 and 99. The numbering skips 7–9, matching the ranges
        /// FormatCodeChecked keeps.
        /// </summary>
        public static string GetFileReasonText(int code) {
            switch (code) {
                case (1): {
                        return "Invalid filename.";
                    }

                case (2): {
                        return "Invalid destination.";
                    }

                case (3): {
                        return "Invalid origin.";
                    }

                case (4): {
                        return "Storage record format not supported.";
                    }

                case (5): {
                        return "Maximum record length not supported.";
                    }

                case (6): {
                        return "File size is too big.";
                    }

                case (10): {
                        return "Invalid record count.";
                    }

                case (11): {
                        return "Invalid byte count.";
                    }

                case (12): {
                        return "Access method failure.";
                    }

                case (13): {
                        return "Duplicate file.";
                    }

                case (14): {
                        return "File direction refused.";
                    }

                case (15): {
                        return "Cipher suite not supported.";
                    }

                case (16): {
                        return "Encrypted file not allowed.";
                    }

                case (17): {
                        return "Unencrypted file not allowed.";
                    }

                case (18): {
                        return "Compression not allowed.";
                    }

                case (19): {
                        return "Signed file not allowed.";
                    }

                case (20): {
                        return "Unsigned file not allowed.";
                    }

                case (99): {
                        return "Unspecified reason.";
                    }
            }

            // Unknown codes yield an empty string rather than a fallback message, and
            // ResolveReasonText passes that through unchanged.
            return "";
        }

        /// <summary>
        /// Same entries as GetFileReasonText plus 21–23 (signature, decryption and decompression
        /// failures); unknown codes also give "".
        /// </summary>
        public static string GetExtendedFileReasonText(int code) {
            switch (code) {
                case (1): {
                        return "Invalid filename.";
                    }

                case (2): {
                        return "Invalid destination.";
                    }

                case (3): {
                        return "Invalid origin.";
                    }

                case (4): {
                        return "Storage record format not supported.";
                    }

                case (5): {
                        return "Maximum record length not supported.";
                    }

                case (6): {
                        return "File size is too big.";
                    }

                case (10): {
                        return "Invalid record count.";
                    }

                case (11): {
                        return "Invalid byte count.";
                    }

                case (12): {
                        return "Access method failure.";
                    }

                case (13): {
                        return "Duplicate file.";
                    }

                case (14): {
                        return "File direction refused.";
                    }

                case (15): {
                        return "Cipher suite not supported.";
                    }

                case (16): {
                        return "Encrypted file not allowed.";
                    }

                case (17): {
                        return "Unencrypted file not allowed.";
                    }

                case (18): {
                        return "Compression not allowed.";
                    }

                case (19): {
                        return "Signed file not allowed.";
                    }

                case (20): {
                        return "Unsigned file not allowed.";
                    }

                case (21): {
                        return "Invalid file signature.";
                    }

                case (22): {
                        return "File decryption failure.";
                    }

                case (23): {
                        return "File decompression failure.";
                    }

                case (99): {
                        return "Unspecified reason.";
                    }
            }

            return "";
        }

        /// <summary>
        /// Uses its own numbering, separate from the file reason tables: 11 here is "Invalid file
        /// name", while 11 in GetFileReasonText is "Invalid byte count". A code must therefore go
        /// to the table that matches where it came from.
        /// </summary>
        public static string GetDeliveryReasonText(int code) {
            switch (code) {
                case (3): {
                        return "User code not known";
                    }

                case (4): {
                        return "Invalid password";
                    }

                case (9): {
                        return "Unspecified reason";
                    }

                case (11): {
                        return "Invalid file name";
                    }

                case (12): {
                        return "Invalid destination";
                    }

                case (13): {
                        return "Invalid origin";
                    }

                case (14): {
                        return "Invalid storage record format.";
                    }

                case (15): {
                        return "Maximum record length not supported.";
                    }

                case (16): {
                        return "File size too big.";
                    }

                case (20): {
                        return "Invalid record count.";
                    }

                case (21): {
                        return "Invalid byte count.";
                    }

                case (22): {
                        return "Access method failure.";
                    }

                case (23): {
                        return "Duplicate file.";
                    }

                case (24): {
                        return "File direction refused.";
                    }

                case (25): {
                        return "Cipher suite not supported.";
                    }

                case (26): {
                        return "Encrypted file not allowed.";
                    }

                case (27): {
                        return "Unencrypted file not allowed.";
                    }

                case (28): {
                        return "Compression not allowed.";
                    }

                case (29): {
                        return "Signed file not allowed.";
                    }

                case (30): {
                        return "Unsigned file not allowed";
                    }

                case (31): {
                        return "File signature not valid.";
                    }

                case (32): {
                        return "File decompression failed.";
                    }

                case (33): {
                        return "File decryption failed.";
                    }

                case (34): {
                        return "File processing failed.";
                    }

                case (35): {
                        return "Not delivered to recipient.";
                    }

                case (36): {
                        return "Not acknowledged by recipient.";
                    }

                case (50): {
                        return "Transmission stopped by the operator.";
                    }

                case (90): {
                        return "File size incompatible with recipient\'s protocol version.";
                    }

                case (99): {
                        return "Unspecified reason.";
                    }
            }

            // Unlisted codes produce a message that embeds the number, e.g. 7 → "Unknown
            // reason(7)", so the value is never lost.
            return "Unknown reason(" + code + ")";
        }

        /// <summary>
        /// Maps the three certificate command names to 0, 1 and 2, and everything else to -1. The
        /// comparison is ordinal and case-sensitive, and a null command throws
        /// NullReferenceException because Equals is called on it.
        /// </summary>
        public static int ParseCertificateCommand(string command) {
            if (command.Equals("ODETTE_CERTIFICATE_REQUEST")) {
                return 0;
            }
            if (command.Equals("ODETTE_CERTIFICATE_REPLACE")) {
                return 1;
            }
            if (command.Equals("ODETTE_CERTIFICATE_DELIVER")) {
                return 2;
            }
            return -1;
        }

        /// <summary>
        /// Starts with the decimal text of the code, so an unknown value comes back as digits (e.g.
        /// 99 → "99"). A matching case overwrites it with the command's short name and description.
        /// </summary>
        public static string GetCommandName(int command) {
            string name = "" + command;
            switch (command) {
                case (73): {
                        name = "SSRM (Start Session Ready Message)";
                    }
                    break;

                case (88): {
                        name = "SSID (Start Session)";
                    }
                    break;

                case (72): {
                        name = "SFID (Start File)";
                    }
                    break;

                case (50): {
                        name = "SFPA (Start File Positive Answer)";
                    }
                    break;

                case (51): {
                        name = "SFNA (Start File Negative Answer)";
                    }
                    break;

                case (68): {
                        name = "DATA (Data Exchange Buffer)";
                    }
                    break;

                case (67): {
                        name = "CDT (Set Credit)";
                    }
                    break;

                case (84): {
                        name = "EFID (End File)";
                    }
                    break;

                case (52): {
                        name = "EFPA (End File Positive Answer)";
                    }
                    break;

                case (53): {
                        name = "EFNA (End File Negative Answer)";
                    }
                    break;

                case (70): {
                        name = "ESID (End Session)";
                    }
                    break;

                case (82): {
                        name = "CD (Change Direction)";
                    }
                    break;

                case (69): {
                        name = "EERP (End to End Response)";
                    }
                    break;

                case (78): {
                        name = "NERP (Negative End Response)";
                    }
                    break;

                case (80): {
                        name = "RTR (Ready To Receive)";
                    }
                    break;

                case (74): {
                        name = "SECD (Security Change Direction)";
                    }
                    break;

                case (65): {
                        name = "AUCH (Authentication Challenge)";
                    }
                    break;

                case (83): {
                        name = "AURP (Authentication Response)";
                    }
                    break;
            }
            return name;
        }

        /// <summary>
        /// Every step runs inside a lock on the caller-supplied syncLock, so callers that pass the
        /// same object cannot interleave. When a DictionaryUtil.a check returns false, M() is
        /// called on the current TempFile and EdiException 304 is thrown.
        /// </summary>
        public static string ReserveTempFile(string directory, string fileName, object syncLock) {
            lock (syncLock) {
                // Starting object. The later steps may replace it, first with a TempFile built in
                // the given directory and then with one built from the given file name.
                TempFile tempFile = TempFile.p("ipw", "tmp");
                string path;
                // A non-empty directory builds a TempFile from that directory combined with
                // tempFile.Y(). movedFile replaces tempFile only when DictionaryUtil.a(tempFile,
                // movedFile) returns true.
                if (directory.Length > 0) {
                    TempFile movedFile = new TempFile(System.IO.Path.Combine(directory,tempFile.Y()));
                    if (!DictionaryUtil.a(tempFile, movedFile)) {
                        tempFile.M();
                        throw new EdiException(304, "Failed to create the temporary file \"" + movedFile.Y() +
                                      "\" in the directory \"" + directory + "\".");
                    }
                    tempFile = movedFile;
                }
                // A non-empty fileName is first run through a TempFile and its Y() value, and the
                // result is combined with tempFile.h() to form the next candidate.
                if (fileName.Length > 0) {
                    fileName = new TempFile(fileName).Y();
                    TempFile namedFile = new TempFile(System.IO.Path.Combine(tempFile.h(),fileName));
                    // M() is called on namedFile first only when no directory was given and
                    // namedFile.w() is true. Any exception from that call is swallowed, so the
                    // DictionaryUtil.a check still runs.
                    if (directory.Length == 0 && namedFile.w()) {
                        try {
                            namedFile.M();
                        } catch (Exception) {}
                    }
                    if (!DictionaryUtil.a(tempFile, namedFile)) {
                        tempFile.M();
                        throw new EdiException(304, "Failed to create the temporary file \"" + namedFile.Y() +
                                      "\" in the directory \"" + directory + "\".");
                    }
                    tempFile = namedFile;
                }
                // The path is read before M() is called on the final TempFile, and that path is
                // the method's result.
                path = tempFile.Pw();
                tempFile.M();
                // With a file name the path is returned as it is; without one, ArrayUtil.o() is
                // appended to it.
                return (fileName.Length > 0) ? path : (path + ArrayUtil.o());
            }
        }

        /// <summary>
        /// Modes 0 and 1, or useDefault, always give 0 whatever the size. Modes 2 and 3 turn a size
        /// of 0 into 4096. Any other mode, or a non-zero size, passes size through. Examples: (2,
        /// false, 0) → 4096, (5, false, 0) → 0, (3, false, 512) → 512, (2, true, 512) → 0.
        /// </summary>
        public static int ResolveBufferSize(int mode, bool useDefault, int size) {
            if (mode == 0 ||
                        mode == 1) {
                return 0;
            }
            if (useDefault) {
                return 0;
            }
            if (mode == 2 ||
                        mode == 3) {
                if (size == 0) {
                    return 4096;
                }
            }
            return size;
        }

        /// <summary>
        /// The whole body sits in the try, so any exception from building the TempFile or from M()
        /// is discarded and the caller never sees it.
        /// </summary>
        public static void DeleteFileQuietly(string path) {
            try {
                new TempFile(path).M();
            } catch (Exception) {}
        }
    }
}
