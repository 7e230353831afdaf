// The OFTP texts and helpers OftpSession and OftpSession2 call on Uid, whose twin is 088's OftpMessages
// (src/OftpMessages.cs) under 089's names: C (FormatCodeChecked), d (ResolveReasonText), f (GetFileReasonText),
// P (GetExtendedFileReasonText), A (GetDeliveryReasonText), H (GetCommandName), N (ReserveTempFile), C (ResolveBufferSize)
// and E (DeleteFileQuietly).
using System.IO;

namespace ODataProvider {
    internal static partial class Uid {
        /// <summary>
        /// Uses a different valid range from FormatTwoDigit: 1 to 6 is padded, 10 to 20 passes
        /// through, and 7 to 9 becomes "99". For example, 5 gives "05" and 15 gives "15".
        /// </summary>
        public static string C(int code) {
            try {
                if (code >= 1 && code <= 6) {
                    return "0" + code;
                }
                if (code >= 10 && code <= 20) {
                    return "" + code;
                }
                return "99";
            } catch (System.Exception) {
                return "99";
            }
        }

        /// <summary>
        /// Null or empty input is treated as "99". Input that does not parse as an integer is
        /// returned unchanged instead of raising, and a number with no table entry yields "".
        /// </summary>
        public static string d(string code) {
            if (code == null || code.Length == 0) {
                code = "99";
            }
            try {
                return f(int.Parse(code));
            } catch (System.Exception) {
                return code;
            }
        }

        /// <summary>
        /// Returns an empty string for unknown codes, so callers can tell a missing entry apart
        /// from code 99.
        /// </summary>
        public static string f(int code) {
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

            return "";
        }

        /// <summary>
        /// Same table as GetFileReasonText (f), extended with codes 21 to 23. Unknown codes also yield
        /// "".
        /// </summary>
        public static string P(int code) {
            switch (code) {
                case (21): {
                        return "Invalid file signature.";
                    }

                case (22): {
                        return "File decryption failure.";
                    }

                case (23): {
                        return "File decompression failure.";
                    }
            }

            return f(code);
        }

        /// <summary>
        /// This table uses its own numbering, so the same number can mean something different here
        /// than in the file reason tables; 12 is "Invalid destination" here but "Access method
        /// failure" there. Unknown codes echo the number, so 7 gives "Unknown reason(7)".
        /// </summary>
        public static string A(int code) {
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

            return "Unknown reason(" + code + ")";
        }

        /// <summary>
        /// Codes without a name fall back to their decimal text, so 99 gives "99".
        /// </summary>
        public static string H(int command) {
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
        /// ReserveTempFile: a unique temporary file path, reserved under the shared lock so that concurrent sessions never take
        /// the same name: a new temporary file, moved into the directory when one is given and renamed to the file name's last
        /// segment when one is given (with no directory, a leftover of that name in the temporary folder is deleted first);
        /// the file itself is deleted, only its path is kept. Without a file name the path gets a unique suffix (a GUID here;
        /// 088 appends ArrayUtil.o(), which no part holds).
        /// </summary>
        public static string N(string directory, string fileName, object syncLock) {
            lock (syncLock) {
                string path = Path.GetTempFileName();
                if (directory.Length > 0) {
                    path = MoveTemp(path, Path.Combine(directory, Path.GetFileName(path)), directory);
                }
                if (fileName.Length > 0) {
                    string named = Path.Combine(Path.GetDirectoryName(path), Path.GetFileName(fileName));
                    if (directory.Length == 0 && File.Exists(named)) {
                        try {
                            File.Delete(named);
                        } catch (System.Exception) {}
                    }
                    path = MoveTemp(path, named, directory);
                }
                File.Delete(path);
                return (fileName.Length > 0) ? path : (path + System.Guid.NewGuid().ToString("N"));
            }
        }

        private static string MoveTemp(string from, string to, string directory) {
            try {
                File.Move(from, to);
                return to;
            } catch (System.Exception) {
                File.Delete(from);
                throw new ProtocolException(304, "Failed to create the temporary file \"" + to + "\" in the directory \"" + directory + "\".");
            }
        }

        /// <summary>
        /// ResolveBufferSize: modes 0 and 1, and any call with useDefault set, return 0 regardless of size. Modes 2 and 3 turn
        /// a size of 0 into 4096, and every other case passes the size through.
        /// </summary>
        public static int C(int mode, bool useDefault, int size) {
            if (mode == 0 || mode == 1 || useDefault) {
                return 0;
            }
            if ((mode == 2 || mode == 3) && size == 0) {
                return 4096;
            }
            return size;
        }

        /// <summary>DeleteFileQuietly: any failure while deleting is swallowed, so this cannot abort cleanup paths.</summary>
        public static void E(string path) {
            try {
                File.Delete(path);
            } catch (System.Exception) {}
        }
    }
}
