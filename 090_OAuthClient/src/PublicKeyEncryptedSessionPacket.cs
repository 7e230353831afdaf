/*
 * Builds and reads a session-key packet whose session key is encrypted to a recipient's public
 * key, for ElGamal (algorithm 16), a family of algorithms picked by PgpUtilities.Ep that uses
 * RSAParameters, and algorithm 18, which wraps the key after an EC key agreement. Encrypt frames
 * the plaintext in sessionKey as one algorithm byte, the key bytes and a two-byte check value,
 * encrypts it with the key object passed in, and stores the result in encryptedValue1 and
 * encryptedValue2. Decrypt reverses this, verifies the check value and refills sessionKey and
 * symmetricAlgorithm. WriteBody and ReadBody serialize the values in the same per-algorithm
 * layout, so the EC value 2 keeps its one-byte length prefix on both paths. ProcessSessionKey is
 * the EC step that both directions share.
 */
using System;
using System.Security.Cryptography;

namespace OAuthClient
{
    internal sealed class PublicKeyEncryptedSessionPacket : PacketPrinter
    {
        /// <summary>
        /// Written and read as one byte; ReadBody accepts only 3, the value the constructor sets.
        /// </summary>
        private int version;
        private int publicKeyAlgorithm;
        /// <summary>
        /// First byte of the framed session data; Encrypt puts it ahead of the key bytes, and
        /// Decrypt reads it back from there.
        /// </summary>
        private byte symmetricAlgorithm;
        private ByteBuffer keyId = new ByteBuffer();
        /// <summary>
        /// For the RSA family this is the single ciphertext, for ElGamal the first of two parts,
        /// and for algorithm 18 the sender's ephemeral public point.
        /// </summary>
        private ByteBuffer encryptedValue1 = new ByteBuffer();
        /// <summary>
        /// For ElGamal this is the second part, and for algorithm 18 one length byte followed by
        /// the wrapped key; Encrypt sets it to zero length for the RSA family.
        /// </summary>
        private ByteBuffer encryptedValue2 = new ByteBuffer();
        /// <summary>
        /// Plaintext session key, without the algorithm byte or the check value; Encrypt reads it
        /// and Decrypt fills it.
        /// </summary>
        private ByteQueue sessionKey = new ByteQueue();

        /// <summary>
        /// Defaults are version 3, public-key algorithm 1 and symmetric algorithm 3, set after 1 is
        /// passed to base.Y.
        /// </summary>
        public PublicKeyEncryptedSessionPacket() : base()
        {
            base.Y(1);
            this.version = 3;
            this.publicKeyAlgorithm = 1;
            this.symmetricAlgorithm = 3;
        }

        public int GetVersion()
        {
            base.E();
            return this.version;
        }

        public byte[] GetKeyId()
        {
            base.E();
            return this.keyId.u();
        }

        /// <summary>
        /// The value is stored and base.P() called only when keyId.c(value, length) returns false.
        /// </summary>
        public void SetKeyId(byte[] value, int length)
        {
            if (!this.keyId.c(value, length))
            {
                this.keyId.P(value, length);
                base.P();
            }
        }

        public int GetPublicKeyAlgorithm()
        {
            base.E();
            return this.publicKeyAlgorithm;
        }

        public void SetPublicKeyAlgorithm(int value)
        {
            if (this.publicKeyAlgorithm != value)
            {
                this.publicKeyAlgorithm = value;
                base.P();
            }
        }

        public byte[] GetEncryptedValue1()
        {
            base.E();
            return this.encryptedValue1.u();
        }

        public int GetEncryptedValue1Length()
        {
            base.E();
            return this.encryptedValue1.N();
        }

        /// <summary>
        /// Unlike SetKeyId, this stores the value and calls base.P() on every call, with no
        /// comparison.
        /// </summary>
        public void SetEncryptedValue1(byte[] value, int length)
        {
            this.encryptedValue1.P(value, length);
            base.P();
        }

        public byte[] GetEncryptedValue2()
        {
            base.E();
            return this.encryptedValue2.u();
        }

        public int GetEncryptedValue2Length()
        {
            base.E();
            return this.encryptedValue2.N();
        }

        public void SetEncryptedValue2(byte[] value, int length)
        {
            this.encryptedValue2.P(value, length);
            base.P();
        }

        /// <summary>
        /// Unlike most getters here, this skips the base.E() call.
        /// </summary>
        public byte GetSymmetricAlgorithm()
        {
            return this.symmetricAlgorithm;
        }

        public void SetSymmetricAlgorithm(byte value)
        {
            if (this.symmetricAlgorithm != value)
            {
                this.symmetricAlgorithm = value;
                base.P();
            }
        }

        /// <summary>
        /// Like GetSymmetricAlgorithm, neither session-key getter calls base.E().
        /// </summary>
        public byte[] GetSessionKey()
        {
            return this.sessionKey.g();
        }

        public int GetSessionKeyLength()
        {
            return this.sessionKey.q();
        }

        public void SetSessionKey(byte[] value, int length)
        {
            if (!this.sessionKey.M(value, length))
            {
                this.sessionKey.g(value, length);
                base.P();
            }
        }

        /// <summary>
        /// Recovers the framed session data with the key object that matches the algorithm, splits
        /// it into algorithm byte, key bytes and two check bytes, recomputes the check with
        /// PgpUtilities.l, and stores the key only on a match. fingerprint and kdfParameters are
        /// used only on the algorithm 18 path. A key of the wrong runtime type throws 508.
        /// </summary>
        public void Decrypt( object key, ByteBuffer fingerprint, ByteBuffer kdfParameters )
        {
            ByteBuffer sessionData = new ByteBuffer();

            int algorithm = this.GetPublicKeyAlgorithm();
            if ( algorithm == 16 )
            {
                // ElGamal is refused when either PgpUtilities.i() or ConfigBase.gwl is true,
                // before the key type is checked.
                if ( PgpUtilities.i() || ConfigBase.gwl )
                {
                    throw new CryptoException( 109, "ElGamal is not a FIPS compliant algorithm." );
                }
                if ( !( key is ElGamalParameters ) )
                {
                    throw new CryptoException( 508, "Mismatch key and algorithm." );
                }
                ElGamalEngine elGamal = ( ElGamalEngine ) CryptoUtil.kk( "ElGamal" );
                elGamal.Uh( ( ElGamalParameters ) key );
                // Both ElGamal parts go in as one two-element array, in the order Encrypt stored
                // them.
                sessionData.H( elGamal.Us( new byte[][] { this.GetEncryptedValue1(), this.GetEncryptedValue2() } ) );
            }
            else if ( PgpUtilities.Ep( algorithm ) )
            {
                if ( !( key is RSAParameters ) )
                {
                    throw new CryptoException( 508, "Mismatch key and algorithm." );
                }
                CryptoAlgorithm rsa = new CryptoAlgorithm();
                rsa.S( ( RSAParameters ) key );
                // Only value 1 is used; value 2 plays no part for this family.
                sessionData.H( rsa.q( this.GetEncryptedValue1() ) );
            }
            else if ( algorithm == 18 )
            {
                if ( !( key is EcKeyParameters ) )
                {
                    throw new CryptoException( 508, "Mismatch key and algorithm." );
                }
                EcKeyParameters privateKey = ( EcKeyParameters ) key;
                // The point is rebuilt on the private key's curve: into d through PgpUtilities.S
                // when F() holds, otherwise through t. These are the two forms Encrypt writes.
                EcKeyParameters ephemeralKey = new EcKeyParameters();
                ephemeralKey.bii = privateKey.bii;
                if ( ephemeralKey.F() )
                {
                    ephemeralKey.d = PgpUtilities.S( this.GetEncryptedValue1() );
                }
                else
                {
                    ephemeralKey.t( this.GetEncryptedValue1() );
                }
                // The roles are the reverse of Encrypt: here the recipient's private key meets the
                // sender's ephemeral point.
                // Value 2 begins with its one-byte length prefix, which is not part of the wrapped key.
                byte[] storedValue = this.GetEncryptedValue2();
                // For example, a 41-byte stored value gives offset 1 and 40 bytes, while an empty
                // value gives offset 0 and 0 bytes instead of a negative count.
                byte[] wrappedKey = StringUtil.P( storedValue, Math.Min( 1, storedValue.Length ), Math.Max( storedValue.Length - 1, 0 ) );
                ProcessSessionKey( sessionData, false, wrappedKey, privateKey, ephemeralKey, fingerprint, kdfParameters );
            }
            else
            {
                throw new CryptoException( 508, "Unsupported asymmetric algorithm." );
            }

            // Three bytes is the least that holds the algorithm byte plus two check bytes; with
            // exactly 3 the key is empty.
            if ( sessionData.N() < 3 )
            {
                throw new CryptoException( 508, "Invalid session key data." );
            }

            // Assigned directly, so the base.P() call that SetSymmetricAlgorithm makes does not
            // happen here.
            this.symmetricAlgorithm = sessionData.u()[0];

            ByteQueue checksum = new ByteQueue();
            ByteQueue keyData = new ByteQueue();
            ByteBuffer computedChecksum = new ByteBuffer();

            // Layout example: 35 bytes of session data hold the algorithm at index 0, 32 key bytes
            // from offset 1 (35 - 3), and the check value in the 2 bytes from offset 33 (35 - 2).
            checksum.g( sessionData.SK( sessionData.N() - 2 ), 2 );
            keyData.g( sessionData.SK( 1 ), sessionData.N() - 3 );

            PgpUtilities.l( keyData.g(), keyData.q(), computedChecksum );

            /* Public key session key is invalid. */
            if ( !computedChecksum.c( checksum.g(), checksum.q() ) )
            {
                throw new CryptoException( 130, "Invalid public key session key." );
            }

            // Reached only on a match, so a failed check leaves sessionKey unchanged, although
            // symmetricAlgorithm has already been overwritten above.
            this.sessionKey.Ij( keyData );
        }

        /// <summary>
        /// Inverse of Decrypt: frames sessionKey, encrypts it under the public key object and sets
        /// value 1 and value 2. Algorithm 18 also needs the recipient fingerprint and the KDF
        /// parameter bytes.
        /// </summary>
        public void Encrypt( object key, ByteBuffer fingerprint, ByteBuffer kdfParameters )
        {
            // Framed as the algorithm byte, the session key, then the output of PgpUtilities.l
            // over the key, which is the layout Decrypt splits and checks; a 32-byte key gives 35
            // bytes.
            ByteBuffer decsk = new ByteBuffer();
            decsk.F( this.GetSymmetricAlgorithm() );
            decsk.r( this.sessionKey.g(), this.sessionKey.q() );
            PgpUtilities.l( this.sessionKey.g(), this.sessionKey.q(), decsk );

            if ( this.GetPublicKeyAlgorithm() == 16 )
            {
                if ( PgpUtilities.i() || ConfigBase.gwl )
                {
                    throw new CryptoException( 109, "ElGamal is not a FIPS compliant algorithm." );
                }
                if ( !( key is ElGamalParameters ) )
                {
                    throw new CryptoException( 508, "Mismatch key and algorithm." );
                }
                ElGamalEngine elGamal = ( ElGamalEngine ) CryptoUtil.kk( "ElGamal" );
                elGamal.Uh( ( ElGamalParameters ) key );

                // The two ElGamal parts are stored as value 1 and value 2 in this order, which is
                // the order Decrypt passes them back.
                byte[][] epk = elGamal.Uf( decsk.u() );
                this.SetEncryptedValue1( epk[ 0 ], epk[ 0 ].Length );
                this.SetEncryptedValue2( epk[ 1 ], epk[ 1 ].Length );
            }
            else if ( PgpUtilities.Ep( this.GetPublicKeyAlgorithm() ) )
            {
                if ( !( key is RSAParameters ) )
                {
                    throw new CryptoException( 508, "Mismatch key and algorithm." );
                }
                CryptoAlgorithm rsa = new CryptoAlgorithm();
                rsa.S( ( RSAParameters ) key );
                ByteBuffer encrypted = new ByteBuffer();
                encrypted.H( rsa.i( decsk.u() ) );
                this.SetEncryptedValue1( encrypted.u(), encrypted.N() );
                // Stored with length 0, since value 1 alone carries the ciphertext for this
                // family.
                this.SetEncryptedValue2( ByteDefaults.n, 0 );
            }
            else if ( this.GetPublicKeyAlgorithm() == 18 )
            {
                if ( !( key is EcKeyParameters ) )
                {
                    throw new CryptoException( 508, "Mismatch key and algorithm." );
                }
                /* Ephemeral session key, see RFC6637 Session-key Generation. */
                EcKeyParameters recipientKey = ( EcKeyParameters ) key;
                EcKeyParameters ephemeralKey;
                ByteBuffer wrapped = new ByteBuffer();
                // A key pair is obtained from CryptoAlgorithm.yg on the recipient's curve on each
                // call, so value 1 is taken from this call's key.
                ephemeralKey = CryptoAlgorithm.yg( recipientKey.bii );
                ProcessSessionKey( wrapped, true, decsk.u(), ephemeralKey, recipientKey, fingerprint, kdfParameters );

                byte[] ephemeralPoint;
                // Encoded through PgpUtilities.Z when F() holds, otherwise through P(false),
                // matching the two decodings in Decrypt.
                if ( ephemeralKey.F() )
                {
                    ephemeralPoint = PgpUtilities.Z( ephemeralKey.d );
                }
                else
                {
                    ephemeralPoint = ephemeralKey.P( false );
                }

                this.SetEncryptedValue1( ephemeralPoint, ephemeralPoint.Length );

                // After decsk.o(), decsk is reused to build value 2 as one length byte holding the
                // wrapped size, then the wrapped bytes; a 40-byte wrapped key gives a 41-byte
                // value 2.
                decsk.o();
                PacketPrinter.H( decsk, wrapped.N(), 1 );
                decsk.r( wrapped.u(), wrapped.N() );

                this.SetEncryptedValue2( decsk.u(), decsk.N() );
            }
            else
            {
                throw new CryptoException( 508, "Unsupported asymmetric algorithm." );
            }
        }

        /// <summary>
        /// Writes the version byte, the key ID and the algorithm byte, then the encrypted values in
        /// the layout ReadBody expects. An empty value 1 throws 113 before any algorithm branch is
        /// chosen, even for an unsupported algorithm.
        /// </summary>
        protected internal override void WriteBody( ByteBuffer p )
        {
            PacketPrinter.H( p, this.version, 1 );
            PacketPrinter.i( p, this.keyId.u(), this.keyId.N() );
            PacketPrinter.H( p, this.publicKeyAlgorithm, 1 );
            if ( this.encryptedValue1.N() <= 0 )
            {
                throw new CryptoException( 113, PgpUtilities.Ek( 113 ) );
            }
            // The Ep test comes before 16 and 18, the same order ReadBody uses, so both sides
            // choose the same layout.
            if ( PgpUtilities.Ep( this.publicKeyAlgorithm ) )
            {
                PacketPrinter.S( p, this.encryptedValue1.u(), this.encryptedValue1.N() );
            }
            else if ( this.publicKeyAlgorithm == 16 )
            {
                PacketPrinter.S( p, this.encryptedValue1.u(), this.encryptedValue1.N() );
                PacketPrinter.S( p, this.encryptedValue2.u(), this.encryptedValue2.N() );
            }
            else if ( this.publicKeyAlgorithm == 18 )
            {
                PacketPrinter.S( p, this.encryptedValue1.u(), this.encryptedValue1.N() );
                // Written raw with p.r instead of PacketPrinter.S, because value 2 already begins
                // with its own length byte.
                p.r( this.encryptedValue2.u(), this.encryptedValue2.N() );
            }
            else
            {
                ByteBuffer e = new ByteBuffer();
                e.B( "Unsupport public-key algorithms: " );
                e.S( PgpUtilities.Jt( this.publicKeyAlgorithm ) );
                throw new CryptoException( 109, e.P() );
            }
        }

        /// <summary>
        /// Reads the fields in WriteBody's order and accepts only version 3. For an algorithm
        /// outside the three branches nothing more is read and nothing is thrown; WriteBody throws
        /// 109 for it later.
        /// </summary>
        protected internal override void ReadBody()
        {
            this.version = this.P( 1 );
            if ( this.version != 3 )
            {
                throw new CryptoException( 108, "Unsupport version of Public-Key Encrypted Session Key Packet." );
            }
            this.keyId.o();
            this.M( this.keyId );
            this.publicKeyAlgorithm = this.P( 1 );
            this.encryptedValue1.o();
            this.encryptedValue2.o();
            if ( PgpUtilities.Ep( this.publicKeyAlgorithm ) )
            {
                /* MPI encoded integer. */
                this.E( this.encryptedValue1 );
            }
            else if ( this.publicKeyAlgorithm == 16 )
            {
                this.E( this.encryptedValue1 );
                this.E( this.encryptedValue2 );
            }
            else if ( this.publicKeyAlgorithm == 18 )
            {
                this.E( this.encryptedValue1 );
                // Value 2 is read using the count given by its one-byte length prefix, and the
                // prefix is kept in front of it as Encrypt stores it.
                int wrappedLength = this.P( 1 );
                ByteBuffer wrapped = new ByteBuffer();
                this.E( wrapped, wrappedLength );
                // For example, a prefix of 40 reads 40 bytes and value 2 ends up 41 bytes long.
                PacketPrinter.H( this.encryptedValue2, wrappedLength, 1 );
                this.encryptedValue2.r( wrapped.u(), wrapped.N() );
            }
        }

        /// <summary>
        /// Text is added through base.e after base.ToString() and returned by base.e.P();
        /// algorithms 16 and 18 print both fields, and the Ep family prints only Field1.
        /// </summary>
        public override string ToString()
        {
            base.ToString();
            base.e.S( "\r\n\tVersion: " );
            base.e.Y( this.GetVersion() );
            base.e.S( "\r\n\tKeyId: " );
            // The key ID is printed with a fixed count of 8 bytes.
            PgpUtilities.P( this.GetKeyId(), 8, base.e );
            base.e.S( "\r\n\tPublic-key algorithm: " );
            base.e.S( PgpUtilities.Jt( this.GetPublicKeyAlgorithm() ) );
            base.e.S( "\r\n\tSymmetric algorithm: " );
            base.e.S( PgpUtilities.Jk( this.GetSymmetricAlgorithm() ) );
            if ( PgpUtilities.Ep( this.GetPublicKeyAlgorithm() ) )
            {
                base.e.S( "\r\n\tField1: " );
                PgpUtilities.P( this.GetEncryptedValue1(), this.GetEncryptedValue1Length(), base.e );
            }
            else if ( this.GetPublicKeyAlgorithm() == 16 || this.GetPublicKeyAlgorithm() == 18 )
            {
                base.e.S( "\r\n\tField1: " );
                PgpUtilities.P( this.GetEncryptedValue1(), this.GetEncryptedValue1Length(), base.e );
                base.e.S( "\r\n\tField2: " );
                PgpUtilities.P( this.GetEncryptedValue2(), this.GetEncryptedValue2Length(), base.e );
            }
            else
            {
                base.e.S( "\r\nUnsupported public-key algorithm" );
            }
            return base.e.P();
        }

        /// <summary>
        /// The EC step shared by both directions. It derives a key-encryption key from privateKey
        /// and publicKey, then either pads and wraps data (wrap true) or unwraps and unpads it
        /// (wrap false), and writes the result to output. Errors carry 123 when wrapping and 130
        /// when unwrapping, except bad padding, which throws 508.
        /// </summary>
        public static void ProcessSessionKey( ByteBuffer output, bool wrap, byte[] data, EcKeyParameters privateKey, EcKeyParameters publicKey, ByteBuffer fingerprint, ByteBuffer kdfParameters )
        {
            ByteBuffer param = new ByteBuffer();

            int dataLength = data.Length;
            int errorCode = wrap ? 123 : 130;
            // With PublicKeyPacket's default KDF bytes 3, 1, 8, 9, index 2 holds 8 and index 3
            // holds 9, and both pass the checks below.
            int hashAlgorithm = kdfParameters.SH( 2 );
            int kdfSymmetricAlgorithm = kdfParameters.SH( 3 );
            if ( kdfSymmetricAlgorithm != 7 && kdfSymmetricAlgorithm != 8 && kdfSymmetricAlgorithm != 9 )
            {
                throw new CryptoException( errorCode, "Unsupported KDF symmetric algorithm." );
            }
            if ( hashAlgorithm != 8 && hashAlgorithm != 9 && hashAlgorithm != 10 )
            {
                throw new CryptoException( errorCode, "Unsupported KDF Hash algorithm." );
            }

            // The public key's curve OID goes into param. The agreement call below also takes the
            // fixed algorithm ID 18, the KDF bytes, a 20-character sender string and the
            // fingerprint, so both sides must supply the same values to arrive at the same key.
            byte[] curveOid = PgpUtilities.Ew( publicKey.bii );

            PacketPrinter.H( param, curveOid );
            byte[] algorithmId = new byte[] { 18 };
            byte[] sender = StringUtil.aa( "Anonymous Sender    " );
            string hashName = PgpUtilities.JD( hashAlgorithm );

            ByteBuffer kek = new ByteBuffer();
            CryptoAlgorithm agreement = new CryptoAlgorithm();
            agreement.P( privateKey );
            kek.H( agreement.g( publicKey, hashName, param.u(), algorithmId, kdfParameters.u(), sender, fingerprint.u() ) );
            // The size comes from PgpUtilities.Em for the KDF symmetric algorithm, divided by 8;
            // for example, a value of 256 gives 32.
            kek.Sn( PgpUtilities.Em( kdfSymmetricAlgorithm ) / 8 );

            if ( wrap )
            {
                // append pkcs5 padding
                int blockSize = 8;
                // Example: 35 bytes gives 35 % 8 = 3, so 5 bytes of value 5 are added (40 in
                // total). A 40-byte input still gets eight bytes of value 8 (48 in total), so
                // unpadding always finds a pad byte.
                int padding = blockSize - ( dataLength % blockSize );
                param.P( data, dataLength );
                for ( int i = 0; i < padding; i++ )
                {
                    // Padding is a number from 1 to 8
                    param.u( (char) padding );
                }
                data = param.u();
                dataLength = param.N();
            }

            AesKeyWrapper keyWrapper = new AesKeyWrapper();

            ByteBuffer result = new ByteBuffer();
            try
            {
                if ( wrap )
                {
                    // wrap
                    result.H( keyWrapper.P( kek.u(), data, 0, dataLength ) );
                }
                else
                {
                    // unwrap
                    result.H( keyWrapper.t( kek.u(), data, 0, dataLength ) );
                }
            }
            catch ( Exception )
            {
                // Any exception from the wrapper becomes a CryptoException with errorCode and a
                // message naming the direction; the original exception is not kept.
                param.o();
                param.H( "Failed to %s AES cipher", new object[] { wrap ? "wrap" : "unwrap" } );
                throw new CryptoException( errorCode, param.P() );
            }

            int resultLength = result.N();

            if ( !wrap )
            {
                // unappend pkcs5 padding
                if ( resultLength <= 8 || result.SH( resultLength - 1 ) > 16 || result.SH( resultLength - 1 ) > resultLength )
                {
                    throw new CryptoException( 508, "Invalid padded session key." );
                }
                // The check above rejects results of 8 bytes or fewer, and last-byte values above
                // 16 or above the length. Here that value is cut off, so 40 bytes ending in 5
                // leave 35.
                resultLength -= result.SH( resultLength - 1 );
            }
            output.P( result.u(), resultLength );
        }

    }
}
