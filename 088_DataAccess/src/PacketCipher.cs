/*
 * Assembles SSH binary packets from incoming bytes and encrypts or decrypts them with AES-GCM or
 * ChaCha20-Poly1305. The caller calls TransformPacket repeatedly as bytes arrive. Once the four
 * length bytes are present, it sizes a buffer of length, body and tag. When the full packet is
 * there, CryptPacket writes the length, the transformed body and, when encrypting, the tag to the
 * output. In ChaCha mode, ProcessBlock also runs the length field through a separate cipher keyed
 * by the second half of the key.
 */
using System;
using System.Security.Cryptography;
using DataAccess;


namespace DataAccess {
    /// <summary>
    /// Implementation of AES-GCM and ChaCha20-Poly1305 packet encryption/decryption.
    /// </summary>
    internal sealed class PacketCipher : ICryptoTransform {
        /// <summary>
        /// The ChaCha engine is also cast to this type, so both modes share one field and the same
        /// SetKey, SetNonce and SetTag calls.
        /// </summary>
        private AesGcmTransformer cipher;
        private bool encrypting;
        /// <summary>
        /// Holds the packet being assembled; it is null between packets, and non-null means the
        /// length has been read and the size is fixed.
        /// </summary>
        private byte[] packet;
        private bool useChaPoly;
        private ChaCha20LengthCipher lengthCipher;
        private byte[] lengthKey;
        private bool disposed;

        public PacketCipher(byte[] key, byte[] iv, int AEAD_TAG_SIZE, bool encryptionMode, bool useChaPoly) {
            try {
                this.useChaPoly = useChaPoly;

                // In ChaCha mode the key needs 64 bytes: bytes 0–31 key the payload and bytes
                // 32–63 key the length. lengthKey is sliced before key is reassigned, because
                // afterwards key holds only 32 bytes.
                if (useChaPoly == true) {
                    if (EmptyBytes.FipsMode) {
                        throw new EdiException("Chacha is not supported in FIPS compliance mode.");
                    }

                    cipher = (AesGcmTransformer)(CryptoFactory.Create("CHACHA20-POLY1305"));
                    ((ChaChaPolyTransformer)cipher).SetSshMode(true);

                    lengthKey = StringUtil2.Slice(key, 32, 32);
                    key = StringUtil2.Slice(key, 0, 32);
                    this.lengthCipher = new ChaCha20LengthCipher();
                } else {
                    cipher = (AesGcmTransformer)(CryptoFactory.Create("aes-gcm"));
                }

                cipher.SetKey(key);
                cipher.SetNonce(iv);
                // Tag size is later divided by 8 to get bytes, so it is given in bits; for
                // example, 128 gives a 16-byte tag.
                cipher.SetTagSize(AEAD_TAG_SIZE);
            } catch (System.Security.Cryptography.CryptographicException) {
                // NOP
            }

            encrypting = encryptionMode;
        }

        /// <summary>
        /// Encrypts or decrypts the four-byte packet length with the header key.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="dataOffset"></param>
        /// <param name="header"></param>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        public int ProcessBlock(byte[] data, int dataOffset, byte[] header, byte[] buffer, int offset) {
            if (EmptyBytes.FipsMode) {
                throw new EdiException("Chacha is not supported in FIPS compliance mode.");
            }

            // The length cipher is reset and keyed with the header as nonce on each call, so each
            // packet's length uses that packet's sequence value.
            lengthCipher.Reset();
            lengthCipher.Initialize(lengthKey, header, 0);

            byte[] blankByte = StringUtil2.Slice(data, dataOffset, 4);
            lengthCipher.Process(blankByte);

            // With an output buffer, the processed four bytes are written there and 0 is returned;
            // without one, they are read back as the packet length.
            if (buffer != null) {
                ArrayUtil.Copy(blankByte, 0, buffer, offset, 4);

                return 0;
            } else {
                return StringUtil2.ToInt32(blankByte, 0, 4);
            }
        }

        /// <summary>
        /// Encrypts or decrypts a packet once it has been received whole.
        /// </summary>
        /// <param name="header"></param>
        /// <param name="buffer"></param>
        /// <param name="lengthOffset"></param>
        /// <param name="payloadOffset"></param>
        /// <param name="packetBuffer"></param>
        /// <param name="packetOffset"></param>
        public int TransformPacket(byte[] header, byte[] buffer, int lengthOffset, int payloadOffset, byte[] packetBuffer, int packetOffset) {
            // payloadOffset counts the bytes received so far. Below 4, the length is not yet
            // readable and 0 asks for more.
            if (this.packet == null) {
                if (payloadOffset < 4) {
                    return 0;
                } else {
                    int packetLength;
                    // Only a decrypting ChaCha cipher sees an encrypted length. In every other
                    // case the four bytes are read as they stand.
                    if (this.useChaPoly == true && encrypting == false) {
                        packetLength = ProcessBlock(buffer, lengthOffset, header, null, 0);
                    } else {
                        packetLength = StringUtil2.ToInt32(buffer, lengthOffset, 4);
                    }

                    int tagLength = cipher.GetTagSize() / 8;
                    // Keeps the buffer size within int range. With a 16-byte tag, the length may
                    // be at most int.MaxValue − 20.
                    if (packetLength < 0 || tagLength < 0 || packetLength > int.MaxValue - 4 - tagLength) {
                        throw new EdiException(1014, "Invalid packet.");
                    }

                    this.packet = new byte[4 + packetLength + tagLength];
                }
            }

            // Until every byte of 4 + length + tag has arrived, the method returns 0 and keeps the
            // sized buffer for the next call.
            if (payloadOffset >= this.packet.Length) {
                try {
                    // The AES-GCM body must fill whole 16-byte blocks. For example, a 52-byte
                    // packet with a 16-byte tag leaves 32, which passes.
                    if (this.useChaPoly == false && (GetBufferLength() - 4 - cipher.GetTagSize() / 8) % 16 != 0) {
                        throw new EdiException(1014, "Invalid packet.");
                    }

                    // Encrypting ChaCha encrypts the length in place first, so the copied packet
                    // carries the encrypted length into CryptPacket.
                    if (this.useChaPoly == true && encrypting == true) {
                        ProcessBlock(buffer, lengthOffset, header, buffer, lengthOffset);
                    }

                    ArrayUtil.Copy(buffer, lengthOffset, this.packet, 0, this.packet.Length);
                    CryptPacket(header, this.packet, packetBuffer, packetOffset);
                } catch (Exception e) {
                    var result = new string[] { "Packet ", ((encrypting == true)? "encryption" : "decryption"), " failed: ", EdiException.GetMessage(e) };
                    string message = string.Concat(result);
                    throw new EdiException(1015, message);
                }

                int len = this.packet.Length;
                // Clearing the buffer makes the next call start a new packet; the return value is
                // the full packet size.
                this.packet = null;

                return len;
            }

            return 0;
        }


        /// <summary>
        /// Encrypts or decrypts a packet into the packet buffer.
        /// </summary>
        /// <returns></returns>
        private void CryptPacket(byte[] header, byte[] buffer, byte[] packetBuffer, int packetOffset) {
            int mPtLen = buffer.Length;

            byte[] mLength = new byte[4];
            // The first four bytes serve as associated data and are copied unchanged to the
            // output.
            ArrayUtil.Copy(buffer, 0, mLength, 0, mLength.Length);

            ArrayUtil.Copy(buffer, 0, packetBuffer, packetOffset, 4);
            packetOffset += 4;

            int macLen = cipher.GetTagSize() / 8;
            AeadTransform cf = null;
            if (encrypting == true) {
                cipher.SetAssociatedData(mLength);
                // The header is the per-packet nonce; it is incremented at the end, so the next
                // packet gets a new nonce.
                cipher.SetNonce(header);
                cf = (AeadTransform)(cipher.CreateEncryptor());
            } else {
                cipher.SetAssociatedData(mLength);
                cipher.SetNonce(header);

                // On decryption the tag is the last macLen bytes and must be set before
                // CreateDecryptor.
                byte[] mac = new byte[macLen];
                ArrayUtil.Copy(buffer, mPtLen - macLen, mac, 0, macLen);
                cipher.SetTag(mac);
                cf = (AeadTransform)(cipher.CreateDecryptor());
            }

            // Transforms only the body between length and tag; for a 52-byte packet with a 16-byte
            // tag, that is offset 4, count 32.
            byte[] result = cf.TransformFinalBlock(buffer, 4, mPtLen - 4 - macLen);

            ArrayUtil.Copy(result, 0, packetBuffer, packetOffset, result.Length);

            // Encryption appends the tag after the ciphertext, so the output totals 4 + body +
            // tag.
            if (encrypting == true) {
                byte[] temp = cf.GetTag();
                ArrayUtil.Copy(temp, 0, packetBuffer, packetOffset + result.Length, temp.Length);
            }

            SshTransport.IncrementCounter(header);
        }

        /// <summary>
        /// Returns 0 when no packet is in progress.
        /// </summary>
        public int GetBufferLength() {
            return (this.packet != null) ? this.packet.Length : 0;
        }

        public bool IsReusable() {
            return true;
        }

        public bool SupportsMultipleBlocks() {
            return true;
        }

        public int GetInputBlockSize() {
            return 16;
        }

        public int GetOutputBlockSize() {
            return 16;
        }

        public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset) {
            return 0;
        }

        public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount) {
            return null;
        }

        public bool CanReuseTransform {
            get {
                return IsReusable();
            }
        }

        public bool CanTransformMultipleBlocks {
            get {
                return SupportsMultipleBlocks();
            }
        }

        public int InputBlockSize {
            get {
                return GetInputBlockSize();
            }
        }

        public int OutputBlockSize {
            get {
                return GetOutputBlockSize();
            }
        }

        /// <summary>
        /// Only marks the object disposed; repeat calls return at once.
        /// </summary>
        protected void ReleaseResources(bool disposing) {
            if (this.disposed) {
                return;
            }

            this.disposed = true;
        }

        ~PacketCipher() {
            this.ReleaseResources(false);
        }

        public void Dispose() {
            this.ReleaseResources(true);
        }
    }
}
