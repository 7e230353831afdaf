/*
 * Holds a virtual file header record and the values derived from it. ReadHeader parses a received
 * record and WriteHeader appends one, with field widths chosen by the level argument.
 * ParseTimestamp turns the stored date and time into formatted text, and ExpandTemplate
 * substitutes header values into a name template. InitDigest, UpdateDigest and FinishDigest,
 * called in that order, hash the file data with the algorithm GetHashAlgorithmName selects from
 * the cipher suite, and the result becomes the description data. Two static fields shared by all
 * instances keep %CurrentTime% values from repeating.
 */
using System;
using System.Globalization;
using System.Text;

namespace DataAccess
{
    sealed class VirtualFileHeader
    {
        string fileName;
        string fileDate;
        string fileTime;
        /// <summary>
        /// Cache for GetFormattedDate, valid only for the format stored in dateFormat; it is
        /// emptied when a different format is requested.
        /// </summary>
        string formattedDate;
        string dateFormat;
        string userData;
        string originator;
        string destination;
        string formatCode;
        string description;
        /// <summary>
        /// Holds the finished digest, exposed as description data; it is empty, never null, after
        /// Reset or FinishDigest.
        /// </summary>
        byte[] fileHash;
        string signedRequest;
        int maxRecordSize;
        int fileSizeKb;
        int originalFileSizeKb;
        int restartPosition;
        int securityLevel;
        int cipherSuite;
        int compressionAlgorithm;
        int envelopingFormat;
        /// <summary>
        /// Live hash state between InitDigest and FinishDigest; null after Reset.
        /// </summary>
        HashComputer digest;
        //-------------------------------------------------------------------------------
        public VirtualFileHeader()
        {
            Reset();
        }
        public void Reset()
        {
            // Reset clears only the fields listed here. Description, maxRecordSize and the size,
            // restart, security, compression and enveloping numbers keep their values until
            // ReadHeader or a setter overwrites them.
            fileName = "";
            fileDate = "";
            fileTime = "";
            formattedDate = "";
            dateFormat = "MM/dd/yyyy HH:mm:ss";
            userData = "";
            originator = "";
            destination = "";
            formatCode = "U";
            fileHash = new byte[0];
            digest = null;
            signedRequest = "";
            cipherSuite = 0;
        }
        //-------------------------------------------------------------------------------
        public string GetFileName()
        {
            return fileName;
        }

        public string GetFileDate()
        {
            return fileDate;
        }

        public string GetFileTime()
        {
            return fileTime;
        }

        public string GetUserData()
        {
            return userData;
        }

        public string GetOriginator()
        {
            return originator;
        }

        public string GetDestination()
        {
            return destination;
        }

        public string GetDescription()
        {
            return description;
        }

        public string GetSignedRequest()
        {
            return signedRequest;
        }

        public byte[] GetDescriptionData()
        {
            return fileHash;
        }

        public string GetDescriptionHex()
        {
            var result = "";
            var flag = fileHash.Length == 0;
            if (flag)
            {
                return result;
            }
            return StringUtil2.ToHex(fileHash);
        }

        public int GetFormatCode()
        {
            // The letters map U to 0, T to 1, F to 2 and V to 3, case-sensitively; any other
            // letter reads as 0, like U.
            var bool_ = formatCode.Equals("U");
            if (bool_)
            {
                return 0;
            }
            var bool_2 = formatCode.Equals("T");
            if (bool_2)
            {
                return 1;
            }
            var bool_3 = formatCode.Equals("V");
            if (bool_3)
            {
                return 3;
            }
            var bool_4 = formatCode.Equals("F");
            if (bool_4)
            {
                return 2;
            }
            return 0;
        }

        public int GetMaxRecordSize()
        {
            return maxRecordSize;
        }

        public int GetFileSizeKb()
        {
            return restartPosition;
        }

        public int GetOriginalFileSizeKb()
        {
            return securityLevel;
        }

        public int GetCipherSuite()
        {
            return cipherSuite;
        }

        public string GetHashAlgorithmName()
        {
            // Suites 1–2 give sha1, 3–4 sha256 and 5–6 sha512; any other value, including 0 after
            // Reset, gives an empty name.
            var flag = cipherSuite == 1 || cipherSuite == 2;
            if (flag)
            {
                return "sha1";
            }
            var flag2 = cipherSuite == 3 || cipherSuite == 4;
            if (flag2)
            {
                return "sha256";
            }
            var flag3 = cipherSuite == 5 || cipherSuite == 6;
            if (flag3)
            {
                return "sha512";
            }

            return "";
        }

        public int GetCompressionAlgorithm()
        {
            return compressionAlgorithm;
        }

        public void SetFileName(string d)
        {
            fileName = d;
        }

        public void SetOriginator(string d)
        {
            originator = d;
        }

        public void SetDestination(string d)
        {
            destination = d;
        }

        public void SetDescription(string d)
        {
            description = d;
        }

        public void SetSignedRequest(string d)
        {
            signedRequest = d;
        }

        public void SetFormatCode(int d)
        {
            // Codes outside 0–3 match no branch and leave formatCode unchanged.
            var flag = d == 0;
            if (flag)
            {
                formatCode = "U";
            }

            var flag2 = d == 1;
            if (flag2)
            {
                formatCode = "T";
            }

            var flag3 = d == 2;
            if (flag3)
            {
                formatCode = "F";
            }

            var flag4 = d == 3;
            if (flag4)
            {
                formatCode = "V";
            }
        }

        public void SetMaxRecordSize(int d)
        {
            maxRecordSize = d;
        }

        public void SetFileSizeKb(int d)
        {
            fileSizeKb = d;
        }

        public void SetOriginalFileSizeKb(int d)
        {
            originalFileSizeKb = d;
        }

        public void SetRestartPosition(int d)
        {
            restartPosition = d;
        }

        public void SetSecurityLevel(int d)
        {
            securityLevel = d;
        }

        public void SetCipherSuite(int d)
        {
            cipherSuite = d;
        }

        public void SetCompressionAlgorithm(int d)
        {
            compressionAlgorithm = d;
        }

        public void SetEnvelopingFormat(int d)
        {
            envelopingFormat = d;
        }

        public string GetFormattedDate(string d)
        {
            // Recomputes only when the format differs from the last one used or nothing is cached;
            // while the format stays the same, a later change to the date or time fields is not
            // reflected.
            var flag = !d.Equals(dateFormat);
            if (flag)
            {
                formattedDate = "";
                dateFormat = d;
            }

            var flag2 = formattedDate.Length == 0;
            if (flag2)
            {
                formattedDate = ParseTimestamp(fileDate, fileTime, d);
            }

            return formattedDate;
        }


        /// <summary>
        /// Keeps letters and digits (char.IsLetterOrDigit, so non-ASCII letters too), '.', '_',
        /// space and the punctuation listed in the second test, and drops everything else, so
        /// "a/b:c?.txt" becomes "abc.txt".
        /// </summary>
        public string GetSanitizedFileName()
        {
            var text = "";
            for (var num = 0; num < fileName.Length; num++)
            {
                var c = fileName[num];
                var flag = c == '.' || c == '_';
                // flag2 is false for the listed punctuation, so !flag2 keeps those characters
                // rather than removing them.
                var flag2 = c != '-' && c != '%' && c != '$' && c != '#' && c != '@' && c != ',' && c != ';' &&
                            c != ' ' && c != '!' && c != '^' && c != '&' && c != '(' && c != ')' && c != '+' &&
                            c != '=' && c != '`' && c != '~' && c != '[' && c != ']' && c != '{' && c != '}' && c != '\'';
                if (flag || !flag2)
                {
                    text += c;
                    continue;
                }

                var flag4 = char.IsLetterOrDigit(c);
                if (flag4)
                {
                    text += c;
                }
            }

            return text;
        }

        //-------------------------------------------------------------------------------
        public string ExpandTemplate(string d)
        {
            // Placeholders are matched ignoring case, and each is replaced at every occurrence;
            // the file name goes in sanitized, and %VirtualFileDate% becomes the raw date followed
            // by the raw time.
            var text = ReplaceIgnoreCase(d, "%VirtualFileName%", GetSanitizedFileName());
            text = ReplaceIgnoreCase(text, "%VirtualFileDate%", fileDate + fileTime);
            text = ReplaceIgnoreCase(text, "%Originator%", originator);
            text = ReplaceIgnoreCase(text, "%Destination%", destination);
            text = ReplaceIgnoreCase(text, "%UserData%", userData);
            var flag = ContainsIgnoreCase(text, "%CurrentTime%");
            if (flag)
            {
                var s = "";
                // Under the shared lock the loop spins until CurrentTimestamp returns something
                // other than the previous value handed out, so two expansions in a row never share
                // a %CurrentTime% value.
                lock (TimestampLock)
                {
                    for (s = CurrentTimestamp(); s.Equals(lastTimestamp); s = CurrentTimestamp())
                    {
                    }

                    lastTimestamp = s;
                }

                text = ReplaceIgnoreCase(text, "%CurrentTime%", s);
            }

            var flag2 = ContainsIgnoreCase(text, "%GUID%");
            if (flag2)
            {
                // One GUID is generated per call, without hyphens and upper-cased, so every %GUID%
                // in the template gets the same value.
                text = ReplaceIgnoreCase(text, "%GUID%", StringUtil2.NewGuid().Replace("-", "").ToUpper(CultureInfo.InvariantCulture));
            }

            // Only the first %VirtualFileDate:format% token is expanded: the text between the
            // colon and the next % is the format passed to ParseTimestamp, so
            // %VirtualFileDate:yyyyMMdd% uses yyyyMMdd. A token with no closing % or an empty
            // format is left as it is.
            var text10 = "%VirtualFileDate:";
            var flag3 = ContainsIgnoreCase(text, text10);
            if (flag3)
            {
                var s2 = text.ToLower(CultureInfo.InvariantCulture).IndexOf(text10.ToLower(CultureInfo.InvariantCulture),
                    StringComparison.Ordinal);
                var num = s2 + text10.Length;
                var u = text.IndexOf("%", num, StringComparison.Ordinal);
                var flag4 = u > num && s2 >= 0;
                if (flag4)
                {
                    var text11 = StringUtil2.Substring(text, num, u);
                    var text12 = ParseTimestamp(fileDate, fileTime, text11);
                    text = StringUtil2.Substring(text, 0, s2) + text12 + StringUtil2.SubstringFrom(text, u + 1);
                }
            }

            return text;
        }
        //-------------------------------------------------------------------------------

        static string CurrentTimestamp()
        {
            var formatter = new DateFormatter();
            return
                formatter.Format("");
        }

        //-------------------------------------------------------------------------------
        static bool ContainsIgnoreCase(string d, string e)
        {
            // Null arguments give false; otherwise both sides are lower-cased with the invariant
            // culture before the search.
            return d != null && e != null &&
                   d.ToLower(CultureInfo.InvariantCulture).Contains(e.ToLower(CultureInfo.InvariantCulture));
        }
        //-------------------------------------------------------------------------------

        static string ReplaceIgnoreCase(string d, string e, string g)
        {
            // Returns d unchanged when it or the token is null or empty, when the replacement is
            // null, or when the token does not occur.
            var flag = d == null || d.Length == 0 || e == null || e.Length == 0 || g == null;
            if (flag)
            {
                return d;
            }

            // Positions are found in lower-cased copies, but text is copied from d, so the case of
            // text outside the tokens is kept.
            var text = d.ToLower(CultureInfo.InvariantCulture);
            var text2 = e.ToLower(CultureInfo.InvariantCulture);
            var num = text.IndexOf(text2, StringComparison.Ordinal);
            var flag2 = num < 0;
            if (flag2)
            {
                return d;
            }

            var stringBuilder = new StringBuilder();
            var num2 = 0;
            while (num >= 0)
            {
                var flag3 = num > num2;
                if (flag3)
                {
                    stringBuilder.Append(StringUtil2.Substring(d, num2, num));
                }

                stringBuilder.Append(g);
                num2 = num + e.Length;
                num = text.IndexOf(text2, num2, StringComparison.Ordinal);
            }

            // The remainder after the last match is appended only when something follows it.
            var flag4 = num2 > 0 && num2 < d.Length;
            if (flag4)
            {
                stringBuilder.Append(StringUtil2.SubstringFrom(d, num2));
            }

            return stringBuilder.ToString();
        }

        public void ParseDatesFromStamp(DateFormatter d, int e)
        {
            // Splits one stamp formatted by d into the date and time fields: at level 2 and up the
            // first 8 characters are the date, below level 2 the first 6, and the rest is the
            // time.
            var flag = e >= 2;
            if (flag)
            {
                var text2 = d.Format("");
                fileDate = StringUtil2.Substring(text2, 0, 8);
                fileTime = StringUtil2.SubstringFrom(text2, 8);
                return;
            }

            var text3 = d.Format("");
            fileDate = StringUtil2.Substring(text3, 0, 6);
            fileTime = StringUtil2.SubstringFrom(text3, 6);
        }

        public void SetDateFields(string d, int e)
        {
            // Same split as ParseDatesFromStamp, applied to a given string: at level 2 and up an
            // 18-character value gives an 8-character date and a 10-character time.
            var flag = e >= 2;
            if (flag)
            {
                fileDate = StringUtil2.Substring(d, 0, 8);
                fileTime = StringUtil2.SubstringFrom(d, 8);
                return;
            }

            fileDate = StringUtil2.Substring(d, 0, 6);
            fileTime = StringUtil2.SubstringFrom(d, 6);
        }

        public void InitDigest()
        {
            // Must run before UpdateDigest, which uses the digest field without a null check; any
            // failure while creating or initializing it is rethrown as EdiException 10220 with the
            // original message.
            try
            {
                digest = new HashComputer(GetHashAlgorithmName());
                digest.Initialize();
            }
            catch (Exception arg)
            {
                throw new EdiException(10220, "Unknown crypto error: " + EdiException.GetMessage(arg));
            }
        }

        public void UpdateDigest(byte[] d)
        {
            digest.Update(d);
        }

        public void FinishDigest()
        {
            // A null result from Finish is stored as an empty array, which keeps fileHash non-null
            // for GetDescriptionHex and the writers.
            fileHash = digest.Finish();
            var flag = fileHash == null;
            if (flag)
            {
                fileHash = new byte[0];
            }
        }
        //-------------------------------------------------------------------------------
        public bool HasNumericCode()
        {
            // ParseCertificateCommand's result of -1 is the only value treated as no code.
            return OftpMessages.ParseCertificateCommand(fileName) != -1;
        }
        //-------------------------------------------------------------------------------
        public int GetNumericCode()
        {
            return OftpMessages.ParseCertificateCommand(fileName);
        }
        public static string ParseTimestamp(string d, string e, string g)
        {
            try
            {
                // Date and time are concatenated. A 12-character result, the 6+6 form, gets 20 in
                // front and four zeros behind to reach the 18 characters of the 8+10 form. Any
                // exception from parsing or formatting is caught and replaced by EdiException 680.
                var text = d + e;
                var flag2 = text.Length == 12;
                if (flag2)
                {
                    text = "20" + text + "0000";
                }

                var formatter =
                    new DateFormatter(DateFormatter.Parse(text, false));
                return
                    formatter.Format(g);
            }
            catch (Exception)
            {
            }

            throw new EdiException(680, "Invalid date timestamp.");
        }
        public void ReadHeader(byte[] d, int e, int g)
        {
            // Parses a header whose marker byte is at d[e], using the offsets WriteHeader
            // produces. The name is at 1. Date and time are at 30/38 (8/10) from level 2, or at
            // 36/42 (6/6) below. User data is at 48, destination at 56, originator at 81, the
            // format letter at 106 and a 5-digit record size at 107.
            Reset();
            fileName = StringUtil2.GetString(d, e + 1, 26).Trim();
            var flag = g < 2;
            if (flag)
            {
                fileDate = StringUtil2.GetString(d, e + 36, 6);
                fileTime = StringUtil2.GetString(d, e + 42, 6);
            }
            else
            {
                fileDate = StringUtil2.GetString(d, e + 30, 8);
                fileTime = StringUtil2.GetString(d, e + 38, 10);
            }

            userData = StringUtil2.GetString(d, e + 48, 8).Trim();
            destination = StringUtil2.GetString(d, e + 56, 25).Trim();
            originator = StringUtil2.GetString(d, e + 81, 25).Trim();
            formatCode = StringUtil2.GetString(d, e + 106, 1);
            maxRecordSize = int.Parse(StringUtil2.GetString(d, e + 107, 5));
            var flag2 = g == 3;
            // Level 3 adds 13-digit sizes at 112 and 125, a 17-digit restart position at 138, a
            // two-digit security level and cipher suite at 155 and 157, and one-digit compression
            // and enveloping codes at 159 and 160. The signed-request letter follows at 161, then
            // a three-digit description length at 162 with the UTF-8 text from 165. Lower levels
            // read a 7-digit size at 112 and a 9-digit restart position at 119.
            if (flag2)
            {
                fileSizeKb = int.Parse(StringUtil2.GetString(d, e + 112, 13));
                originalFileSizeKb = int.Parse(StringUtil2.GetString(d, e + 125, 13));
                restartPosition = int.Parse(StringUtil2.GetString(d, e + 138, 17));
                securityLevel = int.Parse(StringUtil2.GetString(d, e + 155, 2));
                cipherSuite = int.Parse(StringUtil2.GetString(d, e + 157, 2));
                compressionAlgorithm = int.Parse(StringUtil2.GetString(d, e + 159, 1));
                envelopingFormat = int.Parse(StringUtil2.GetString(d, e + 160, 1));
                signedRequest = StringUtil2.GetString(d, e + 161, 1);
                var num = int.Parse(StringUtil2.GetString(d, e + 162, 3));
                var flag3 = num > 0;
                if (flag3)
                {
                    description = StringUtil2.GetUtf8String(d, e + 165, num);
                    return;
                }

                description = "";
                return;
            }

            fileSizeKb = int.Parse(StringUtil2.GetString(d, e + 112, 7));
            restartPosition = int.Parse(StringUtil2.GetString(d, e + 119, 9));
        }
        public void WriteHeader(PacketBuffer d, int e)
        {
            // Writes marker H and the fields in ReadHeader's order; the reserved padding (3 bytes
            // from level 2, 9 below) keeps the date at offset 30 or 36. Every field is
            // width-checked, so a value too long for its field throws EdiException 202 partway
            // through, with the earlier fields already written to d.
            d.WriteString("H");
            d.WriteFixedString(fileName, 26, "Virtual Filename");
            var flag = e >= 2;
            if (flag)
            {
                d.WriteFixedString("", 3, "Reserved");
                d.WriteFixedString(fileDate, 8, "Viatual File Date");
                d.WriteFixedString(fileTime, 10, "Viatual File Time");
            }
            else
            {
                d.WriteFixedString("", 9, "Reserved");
                d.WriteFixedString(fileDate, 6, "Viatual File Date");
                d.WriteFixedString(fileTime, 6, "Viatual File Time");
            }

            d.WriteFixedString(userData, 8, "User Data");
            d.WriteFixedString(destination, 25, "Destination");
            d.WriteFixedString(originator, 25, "Originator");
            d.WriteFixedString(formatCode, 1, "File Format");
            d.WriteFixedNumber(maxRecordSize, 5, "Maximum Record Size");
            var flag2 = e < 3;
            if (flag2)
            {
                d.WriteFixedNumber(fileSizeKb, 7, "File Size, 1K blocks");
                d.WriteFixedNumber(restartPosition, 9, "Restart Position");
                return;
            }

            d.WriteFixedNumber(fileSizeKb, 13, "File Size, 1K blocks");
            d.WriteFixedNumber(originalFileSizeKb, 13, "Original File Size, 1K blocks");
            d.WriteFixedNumber(restartPosition, 17, "Restart Position");
            d.WriteFixedNumber(securityLevel, 2, "Security Level");
            d.WriteFixedNumber(cipherSuite, 2, "Cipher Suite Selection");
            d.WriteFixedNumber(compressionAlgorithm, 1, "File compression algorithm");
            d.WriteFixedNumber(envelopingFormat, 1, "File enveloping format.");
            d.WriteFixedString(signedRequest, 1, "Signed EERP request.");
            // The length field counts UTF-8 bytes, so a description over 999 bytes throws.
            var array = StringUtil2.GetUtf8Bytes(description);
            d.WriteFixedNumber(array.Length, 3, "Virtual File Description Length");
            d.WriteBytes(array);
        }
        /// <summary>
        /// Shared by every instance: the lock and the last value handed out keep %CurrentTime% in
        /// ExpandTemplate from repeating across instances and threads.
        /// </summary>
        static object TimestampLock = new object();
        static string lastTimestamp = "";
    }
}
