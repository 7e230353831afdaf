/*
 * Holds the fields of a per-file envelope or receipt record and moves them between fixed-width
 * byte layouts and typed fields. ReadEnvelope and ReadEnvelopeV2 parse a received record starting
 * at its marker byte, CopyFromHeader fills the record from a VirtualFileHeader, and WriteEnvelope
 * and WriteReceipt append the record to a PacketBuffer. At level 3 both writers append a hash and
 * a signature, each behind a two-byte length. They can produce the signature by signing the bytes
 * BuildHeaderBytes returns, and they keep it in the signature field for reuse. The level argument
 * also chooses between 6/6 and 8/10 character date and time widths.
 */
namespace DataAccess
{
    sealed class EnvelopeRecord
    {
        string fileName;
        string fileDate;
        string fileTime;
        string userData;
        string destination;
        string originator;
        /// <summary>
        /// Raw hash bytes carried after the fixed fields; they are reset to an empty array rather
        /// than null, so length checks need no null test.
        /// </summary>
        byte[] fileHash;
        /// <summary>
        /// Signature bytes stored after a parse or after WriteEnvelope or WriteReceipt signs; empty
        /// when there is none.
        /// </summary>
        byte[] signature;
        string creator;
        string reasonText;
        int reasonCode;
        /// <summary>
        /// Starts true in Clear; BuildHeaderBytes adds the creator field only when this is true and
        /// the reason code is nonzero.
        /// </summary>
        bool creatorIncluded;
        //-------------------------------------------------------------------------------
        public EnvelopeRecord()
        {
            Clear();
        }

        /// <summary>
        /// Sets every field to its empty default; both readers call this first, so fields their
        /// layout lacks, such as creator in ReadEnvelope, never keep values from an earlier parse.
        /// </summary>
        void Clear()
        {
            fileName = "";
            fileDate = "";
            fileTime = "";
            userData = "";
            destination = "";
            originator = "";
            fileHash = new byte[0];
            signature = new byte[0];
            creator = "";
            reasonText = "";
            reasonCode = 0;
            creatorIncluded = true;
        }
        //-------------------------------------------------------------------------------
        public string GetFileName()
        {
            return fileName;
        }

        /// <summary>
        /// Formats the stored date and time with format b through VirtualFileHeader.ParseTimestamp
        /// on each call, with no caching; an unparseable pair throws EdiException 680.
        /// </summary>
        public string GetFormattedDate(string b)
        {
            return VirtualFileHeader.ParseTimestamp(fileDate, fileTime, b);
        }

        public string GetDestination()
        {
            return destination;
        }

        public string GetOriginator()
        {
            return originator;
        }

        public byte[] GetEnvelopeData()
        {
            return fileHash;
        }

        /// <summary>
        /// Returns an empty string for an empty hash instead of calling ToHex.
        /// </summary>
        public string GetEnvelopeDataHex()
        {
            var result = "";
            var flag = fileHash.Length == 0;
            if (flag)
            {
                return result;
            }

            return StringUtil2.ToHex(fileHash);
        }

        public byte[] GetSignedData()
        {
            return signature;
        }

        public string GetSignedDataHex()
        {
            var result = "";
            var flag = signature.Length == 0;
            if (flag)
            {
                return result;
            }

            return StringUtil2.ToHex(signature);
        }

        public string GetCreator()
        {
            return creator;
        }

        public string GetReasonText()
        {
            return reasonText;
        }

        public int GetReasonCode()
        {
            return reasonCode;
        }

        public bool IsCreatorIncluded()
        {
            return creatorIncluded;
        }

        /// <summary>
        /// Keeps an existing text: only a null or empty reasonText is replaced, so the first reason
        /// set wins over later defaults.
        /// </summary>
        public void SetReasonTextIfEmpty(string b)
        {
            var flag = reasonText == null || reasonText.Length == 0;
            if (flag)
            {
                reasonText = b;
            }
        }

        public void SetReasonText(string b)
        {
            reasonText = b;
        }

        /// <summary>
        /// Zero counts as unset here, so a nonzero code already stored is never replaced.
        /// </summary>
        public void SetReasonCodeIfEmpty(int b)
        {
            bool flag = reasonCode == 0;
            if (flag)
            {
                reasonCode = b;
            }
        }

        public void SetReasonCode(int b)
        {
            reasonCode = b;
        }

        public void SetCreatorIncluded(bool b)
        {
            creatorIncluded = b;
        }
        //-------------------------------------------------------------------------------
        public byte[] BuildHeaderBytes(int b)
        {
            // Builds the bytes that WriteEnvelope and WriteReceipt sign: no marker, no reserved or
            // user-data field and no length prefix, because PacketBuffer(false) reserves nothing.
            // The fields are name, date, time, destination, originator, an optional creator and
            // the raw hash. At level 2 and up the date and time take 8 and 10 characters,
            // otherwise 6 and 6. With no creator the fixed part at level 2 and up is 26+8+10+25+25
            // = 94 bytes, followed by the hash. A field longer than its width throws EdiException
            // 202.
            var text = new PacketBuffer(false);
            text.WriteFixedString(fileName, 26, "Virtual File Name");
            if (b >= 2)
            {
                text.WriteFixedString(fileDate, 8, "Virtual File Date");
                text.WriteFixedString(fileTime, 10, "Virtual File Time");
            }
            else
            {
                text.WriteFixedString(fileDate, 6, "Virtual File Date");
                text.WriteFixedString(fileTime, 6, "Virtual File Time");
            }

            text.WriteFixedString(destination, 25, "Destination");
            text.WriteFixedString(originator, 25, "Originator");
            // The creator is signed only for records with a nonzero reason code and
            // creatorIncluded set.
            var flag = reasonCode != 0 && creatorIncluded;
            if (flag)
            {
                text.WriteFixedString(creator, 25, "Creator");
            }

            text.WriteBytes(fileHash);

            return text.ToArray();
        }
        //-------------------------------------------------------------------------------
        public void ReadEnvelope(byte[] b, int d, int e)
        {
            // Parses a record whose marker byte is at b[d], with e as the level, using the offsets
            // WriteEnvelope produces. The name is at 1–26. At level 2 and up, three reserved bytes
            // are followed by the date at 30 (8) and the time at 38 (10). Below level 2, nine
            // reserved bytes are followed by the date at 36 (6) and the time at 42 (6). Both forms
            // end at 48, so user data, destination and originator share offsets 48, 56 and 81.
            Clear();
            fileName = StringUtil2.GetString(b, d + 1, 26).Trim();
            var flag = e < 2;
            if (flag)
            {
                fileDate = StringUtil2.GetString(b, d + 36, 6);
                fileTime = StringUtil2.GetString(b, d + 42, 6);
            }
            else
            {
                fileDate = StringUtil2.GetString(b, d + 30, 8);
                fileTime = StringUtil2.GetString(b, d + 38, 10);
            }

            userData = StringUtil2.GetString(b, d + 48, 8).Trim();
            destination = StringUtil2.GetString(b, d + 56, 25).Trim();
            originator = StringUtil2.GetString(b, d + 81, 25).Trim();
            // The trailer is read only at level 3, and only when the byte at offset 107 is
            // nonzero. It is a big-endian length in bytes 106–107, the hash, then a second
            // two-byte length and the signature. For example, 0x00 0x14 gives a 20-byte hash at
            // 108–127, with the signature length at 128–129 and the signature from 130.
            var flag2 = e == 3 && b[d + 107] != 0;
            if (flag2)
            {
                var num = PacketBuffer.JoinBytes(b[d + 106], b[d + 107]);
                fileHash = StringUtil2.CopyRange(b, d + 108, num);
                var num2 = d + 108 + num;
                var num3 = PacketBuffer.JoinBytes(b[num2], b[num2 + 1]);
                signature = StringUtil2.CopyRange(b, num2 + 2, num3);
            }
        }

        public void ReadEnvelopeV2(byte[] b, int d, int e)
        {
            // Parses the layout WriteReceipt writes at level 2 and up, with the marker at b[d].
            // The fields are name 1–26, six reserved bytes, date at 33 (8), time at 41 (10),
            // destination 51, originator 76, creator 101, a two-digit reason code at 126 and a
            // three-digit text length at 128, with the reason text from 131. The e argument only
            // gates the level-3 trailer; the date offsets do not change with it.
            Clear();
            fileName = StringUtil2.GetString(b, d + 1, 26).Trim();
            fileDate = StringUtil2.GetString(b, d + 33, 8);
            fileTime = StringUtil2.GetString(b, d + 41, 10);
            destination = StringUtil2.GetString(b, d + 51, 25).Trim();
            originator = StringUtil2.GetString(b, d + 76, 25).Trim();
            creator = StringUtil2.GetString(b, d + 101, 25).Trim();
            // int.Parse throws on a non-numeric reason code or length field, so a malformed record
            // fails here before any trailer is read.
            reasonCode = int.Parse(StringUtil2.GetString(b, d + 126, 2));
            var num = int.Parse(StringUtil2.GetString(b, d + 128, 3));
            reasonText = StringUtil2.GetString(b, d + 131, num);
            var flag = e == 3 && b[d + 131 + num + 1] != 0;
            if (flag)
            {
                // The trailer begins right after the reason text. With a 10-character text the
                // hash length sits at offsets 141–142 and the hash starts at 143.
                var num2 = d + 131 + num;
                var num3 = PacketBuffer.JoinBytes(b[num2], b[num2 + 1]);
                fileHash = StringUtil2.CopyRange(b, num2 + 2, num3);
                num2 += 2 + num3;
                var num4 = PacketBuffer.JoinBytes(b[num2], b[num2 + 1]);
                signature = StringUtil2.CopyRange(b, num2 + 2, num4);
            }
        }
        //-------------------------------------------------------------------------------
        public void CopyFromHeader(VirtualFileHeader b)
        {
            // Copies the header's name, date, time, user data and hash (GetDescriptionData) and
            // crosses the parties over: the header's originator becomes this record's destination,
            // and the header's destination becomes its originator. Creator, reason and signature
            // are left as they were.
            fileName = b.GetFileName();
            fileDate = b.GetFileDate();
            fileTime = b.GetFileTime();
            userData = b.GetUserData();
            destination = b.GetOriginator();
            originator = b.GetDestination();
            fileHash = b.GetDescriptionData();
        }
        /// <summary>
        /// Appends an envelope record to b at level d: marker E, name, reserved padding (3 bytes at
        /// level 2 and up, 9 below), date and time, eight blank user-data bytes, destination and
        /// originator. Parameter e is the signing certificate, f is handed to CmsMessage, and g
        /// reuses the stored hash and signature instead of signing again.
        /// </summary>
        public void WriteEnvelope(PacketBuffer b, int d, CertificateHandle e, object f, bool g)
        {
            b.WriteString("E");
            b.WriteFixedString(fileName, 26, "Virtual File Name");
            var flag = d >= 2;
            if (flag)
            {
                b.WriteFixedString("", 3, "Reserved");
                b.WriteFixedString(fileDate, 8, "Virtual File Date");
                b.WriteFixedString(fileTime, 10, "Virtual File Time");
            }
            else
            {
                b.WriteFixedString("", 9, "Reserved");
                b.WriteFixedString(fileDate, 6, "Virtual File Date");
                b.WriteFixedString(fileTime, 6, "Virtual File Time");
            }

            b.WriteFixedString("", 8, "User Data");
            b.WriteFixedString(destination, 25, "Destination");
            b.WriteFixedString(originator, 25, "Originator");
            // Below level 3 no trailer is written and both stored arrays are emptied, so a later
            // level-3 call with g set writes two zero lengths.
            var flag2 = d == 3;
            if (flag2)
            {
                var flag3 = g;
                if (flag3)
                {
                    var array = fileHash;
                    var array2 = signature;
                    // Each length is written as two bytes, high byte first: a 300-byte array
                    // writes 0x01 then 0x2C before its data.
                    b.WriteByteAsInt(array.Length >> 8 & 255);
                    b.WriteByteAsInt(array.Length & 255);
                    b.WriteBytes(array);
                    b.WriteByteAsInt(array2.Length >> 8 & 255);
                    b.WriteByteAsInt(array2.Length & 255);
                    b.WriteBytes(array2);
                }
                else
                {
                    var flag4 = e != null;
                    if (flag4)
                    {
                        var array3 = fileHash;
                        // Signs the BuildHeaderBytes(d) output with SetIncludeCertificate(false),
                        // both header options switched off and SetDetachedSignature(false). The
                        // resulting bytes become the signature trailer and replace the stored
                        // signature, while the stored hash is written unchanged ahead of it.
                        var cms = new CmsMessage(null, f);
                        cms.SetIncludeCertificate(false);
                        cms.Config("IncludeHeaders=false");
                        cms.Config("IncludeInternalHeaders=false");
                        cms.SetCertificate(e);
                        cms.SetInputData(BuildHeaderBytes(d));
                        cms.SetDetachedSignature(false);
                        cms.Sign();
                        var array4 = cms.GetOutputData();
                        b.WriteByteAsInt(array3.Length >> 8 & 255);
                        b.WriteByteAsInt(array3.Length & 255);
                        b.WriteBytes(array3);
                        b.WriteByteAsInt(array4.Length >> 8 & 255);
                        b.WriteByteAsInt(array4.Length & 255);
                        b.WriteBytes(array4);
                        signature = array4;
                    }
                    else
                    {
                        // Without a certificate the trailer is four zero bytes, a zero hash length
                        // and a zero signature length, and the stored arrays are emptied to match.
                        b.WriteBytes(new byte[4]);
                        fileHash = new byte[0];
                        signature = new byte[0];
                    }
                }
            }
            else
            {
                fileHash = new byte[0];
                signature = new byte[0];
            }
        }
        //-------------------------------------------------------------------------------
        public void WriteReceipt(PacketBuffer b, int d, CertificateHandle e, object f, bool g)
        {
            // Appends a receipt record: marker N, then the same name, date and time fields as
            // WriteEnvelope but with six reserved bytes at level 2 and up. Destination,
            // originator, creator, a two-digit reason code, a three-digit byte count and the UTF-8
            // reason text follow. An empty creator is first replaced by the originator and a null
            // reasonText by an empty string, and both changes stay in the record.
            var flag = creator.Length == 0;
            if (flag)
            {
                creator = originator;
            }

            var flag2 = reasonText == null;
            if (flag2)
            {
                reasonText = "";
            }

            var array = StringUtil2.GetUtf8Bytes(reasonText);
            b.WriteString("N");
            b.WriteFixedString(fileName, 26, "Virtual File Name");
            var flag3 = d >= 2;
            if (flag3)
            {
                b.WriteFixedString("", 6, "Reserved");
                b.WriteFixedString(fileDate, 8, "Virtual File Date");
                b.WriteFixedString(fileTime, 10, "Virtual File Time");
            }
            else
            {
                b.WriteFixedString("", 9, "Reserved");
                b.WriteFixedString(fileDate, 6, "Virtual File Date");
                b.WriteFixedString(fileTime, 6, "Virtual File Time");
            }

            b.WriteFixedString(destination, 25, "Destination");
            b.WriteFixedString(originator, 25, "Originator");
            b.WriteFixedString(creator, 25, "Creator");
            b.WriteFixedNumber(reasonCode, 2, "Reason code");
            // The count is of UTF-8 bytes, not characters, so text over 999 bytes makes
            // WriteFixedNumber throw EdiException 202; a reason code above 99 fails the same way.
            b.WriteFixedNumber(array.Length, 3, "Reason text length");
            b.WriteBytes(array);
            // The level-3 trailer takes the same three paths as in WriteEnvelope: reuse the stored
            // arrays when g is set, sign with e, or write four zero bytes.
            var flag4 = d == 3;
            if (flag4)
            {
                var flag5 = g;
                if (flag5)
                {
                    var array2 = fileHash;
                    var array3 = signature;
                    b.WriteByteAsInt(array2.Length >> 8 & 255);
                    b.WriteByteAsInt(array2.Length & 255);
                    b.WriteBytes(array2);
                    b.WriteByteAsInt(array3.Length >> 8 & 255);
                    b.WriteByteAsInt(array3.Length & 255);
                    b.WriteBytes(array3);
                }
                else
                {
                    var flag6 = e != null;
                    if (flag6)
                    {
                        var array4 = fileHash;
                        var cms = new CmsMessage(null, f);
                        cms.SetIncludeCertificate(false);
                        cms.Config("IncludeHeaders=false");
                        cms.Config("IncludeInternalHeaders=false");
                        cms.SetCertificate(e);
                        cms.SetInputData(BuildHeaderBytes(d));
                        cms.SetDetachedSignature(false);
                        cms.Sign();
                        var array5 = cms.GetOutputData();
                        b.WriteByteAsInt(array4.Length >> 8 & 255);
                        b.WriteByteAsInt(array4.Length & 255);
                        b.WriteBytes(array4);
                        b.WriteByteAsInt(array5.Length >> 8 & 255);
                        b.WriteByteAsInt(array5.Length & 255);
                        b.WriteBytes(array5);
                        signature = array5;
                    }
                    else
                    {
                        b.WriteBytes(new byte[4]);
                        fileHash = new byte[0];
                        signature = new byte[0];
                    }
                }
            }
            else
            {
                fileHash = new byte[0];
                signature = new byte[0];
            }
        }
    }
}
