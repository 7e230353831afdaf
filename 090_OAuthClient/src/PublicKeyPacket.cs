/*
 * Holds a public key packet's version, creation time, expiry days (versions 2 and 3 only),
 * algorithm and per-algorithm key material, and converts them to and from bytes in WriteBody and
 * ReadBody. GetPublicKeyParameters and SetPublicKeyParameters translate between these fields and
 * key objects: RSAParameters for algorithms 1 to 3, DSAParameters for 17, ElGamalParameters for 16
 * and EcKeyParameters for 18, 19 and 22. The fingerprint is cached; EncodeFingerprint fills it
 * from the serialized body for version 4, or from the RSA modulus and exponent for versions 2 and
 * 3, and WriteKeyId and ToString build on it. CopyFrom and CopyFromPacket duplicate every field,
 * the cache included, from another packet.
 */
using System.Security.Cryptography;

namespace OAuthClient
{
    internal class PublicKeyPacket : PacketPrinter
    {

        /// <summary>
        /// Only 2, 3 and 4 pass CheckVersion; the constructor sets 4, and the fingerprint and key
        /// ID rules depend on this value.
        /// </summary>
        private int version;
        private long creationTime;
        /// <summary>
        /// Serialized as two bytes, and only for versions 2 and 3.
        /// </summary>
        private int expireDays;

        /// <summary>
        /// Selects which key-material fields below are written, read, converted and printed;
        /// defaults to 1.
        /// </summary>
        protected internal byte PublicKeyAlgorithm;
        /// <summary>
        /// Stays -1 until it is set from a key object or read from an OID through PgpUtilities.EL.
        /// </summary>
        protected internal int CurveId;

        /// <summary>
        /// EncodeFingerprint fills this cache when it is empty or when lw() is true; the copy
        /// methods carry it over unchanged.
        /// </summary>
        private ByteQueue fingerprint = new ByteQueue();
        protected internal ByteBuffer RsaModulus = new ByteBuffer();
        protected internal ByteBuffer RsaExponent = new ByteBuffer();
        /// <summary>
        /// PrimeP, GeneratorG and PublicY serve both DSA (17) and ElGamal (16); OrderQ is used only
        /// by DSA.
        /// </summary>
        protected internal ByteBuffer PrimeP = new ByteBuffer();
        protected internal ByteBuffer OrderQ = new ByteBuffer();
        protected internal ByteBuffer GeneratorG = new ByteBuffer();
        protected internal ByteBuffer PublicY = new ByteBuffer();
        /// <summary>
        /// Used by algorithms 18, 19 and 22, together with CurveId.
        /// </summary>
        protected internal ByteBuffer EcPoint = new ByteBuffer();
        /// <summary>
        /// Used only for algorithm 18: a length byte followed by its bytes, 4 bytes in total as
        /// ReadBody checks, in the shape ProcessSessionKey reads at index 2 and 3.
        /// </summary>
        protected internal ByteBuffer KdfParameters = new ByteBuffer();

        /// <summary>
        /// Defaults are version 4, the time from PgpUtilities.P(), algorithm 1, zero expiry days
        /// and no curve, after 6 is passed to base.Y.
        /// </summary>
        public PublicKeyPacket() : base()
        {
            base.Y( 6 );
            this.version = 4;
            this.creationTime = PgpUtilities.P();
            this.PublicKeyAlgorithm = 1;
            this.expireDays = 0;
            this.CurveId = -1;
        }

        public int GetVersion()
        {
            base.E();
            return this.version;
        }

        public long GetCreationTime()
        {
            base.E();
            return this.creationTime;
        }

        public int GetExpireDays()
        {
            base.E();
            return this.expireDays;
        }

        public byte GetPublicKeyAlgorithm()
        {
            base.E();
            return this.PublicKeyAlgorithm;
        }

        /// <summary>
        /// Calls base.P() only when the value changes; SetCurveId calls it on every call.
        /// </summary>
        public void SetPublicKeyAlgorithm( byte value )
        {
            if ( this.PublicKeyAlgorithm != value )
            {
                this.PublicKeyAlgorithm = value;
                base.P();
            }
        }

        public byte[] GetRsaModulus()
        {
            base.E();
            return this.RsaModulus.u();
        }

        public int GetRsaModulusLength()
        {
            base.E();
            return this.RsaModulus.N();
        }

        /// <summary>
        /// Each key-material setter stores the bytes and always calls base.P(), with no comparison.
        /// </summary>
        public void SetRsaModulus( byte[] value, int length )
        {
            this.RsaModulus.P( value, length );
            base.P();
        }

        public byte[] GetRsaExponent()
        {
            base.E();
            return this.RsaExponent.u();
        }

        public int GetRsaExponentLength()
        {
            base.E();
            return this.RsaExponent.N();
        }

        public void SetRsaExponent( byte[] value, int length )
        {
            this.RsaExponent.P( value, length );
            base.P();
        }

        public byte[] GetPrimeP()
        {
            base.E();
            return this.PrimeP.u();
        }

        public int GetPrimePLength()
        {
            base.E();
            return this.PrimeP.N();
        }

        public void SetPrimeP( byte[] value, int length )
        {
            this.PrimeP.P( value, length );
            base.P();
        }

        public byte[] GetOrderQ()
        {
            base.E();
            return this.OrderQ.u();
        }

        public int GetOrderQLength()
        {
            base.E();
            return this.OrderQ.N();
        }

        public void SetOrderQ( byte[] value, int length )
        {
            this.OrderQ.P( value, length );
            base.P();
        }

        public byte[] GetGeneratorG()
        {
            base.E();
            return this.GeneratorG.u();
        }

        public int GetGeneratorGLength()
        {
            base.E();
            return this.GeneratorG.N();
        }

        public void SetGeneratorG( byte[] value, int length )
        {
            this.GeneratorG.P( value, length );
            base.P();
        }

        public byte[] GetPublicY()
        {
            base.E();
            return this.PublicY.u();
        }

        public int GetPublicYLength()
        {
            base.E();
            return this.PublicY.N();
        }

        public void SetPublicY( byte[] value, int length )
        {
            this.PublicY.P( value, length );
            base.P();
        }

        public int GetCurveId()
        {
            base.E();
            return this.CurveId;
        }

        public void SetCurveId( int value )
        {
            this.CurveId = value;
            base.P();
        }

        public byte[] GetEcPoint()
        {
            base.E();
            return this.EcPoint.u();
        }

        public int GetEcPointLength()
        {
            base.E();
            return this.EcPoint.N();
        }

        public void SetEcPoint( byte[] value, int length )
        {
            this.EcPoint.P( value, length );
            base.P();
        }

        public byte[] GetKdfParameters()
        {
            base.E();
            return this.KdfParameters.u();
        }

        public int GetKdfParametersLength()
        {
            base.E();
            return this.KdfParameters.N();
        }

        /// <summary>
        /// Being virtual, an override changes the length that EncodeFingerprint, WriteKeyId and
        /// CopyFrom rely on.
        /// </summary>
        public virtual int GetBodyLength()
        {
            return base.S();
        }

        /// <summary>
        /// Builds a key object from the stored fields for the current algorithm. A version other
        /// than 2 to 4 throws 108, and an unknown algorithm throws 109.
        /// </summary>
        public object GetPublicKeyParameters()
        {
            this.CheckVersion( this.GetVersion() );
            byte algorithm = this.GetPublicKeyAlgorithm();
            if ( algorithm == 1 || algorithm == 2 || algorithm == 3 )
            {
                return new RSAParameters()
                {
                    Modulus = this.GetRsaModulus(),
                    Exponent = this.GetRsaExponent()
                };
            }

            else if ( algorithm == 17 )
            {
                return new System.Security.Cryptography.DSAParameters()
                {
                    Y = this.GetPublicY(),
                    P = this.GetPrimeP(),
                    G = this.GetGeneratorG(),
                    Q = this.GetOrderQ()
                };
            }
            else if ( algorithm == 16 )
            {
                // Only ConfigBase.gwl is checked here, while the session packet also refuses
                // ElGamal when PgpUtilities.i() is true.
                if ( ConfigBase.gwl )
                {
                    throw new CryptoException( 109, "ElGamal is not a FIPS compliant algorithm." );
                }
                return new ElGamalParameters()
                {
                    d = this.GetPrimeP(),
                    S = this.GetGeneratorG(),
                    O = this.GetPublicY()
                };
            }
            else if ( algorithm == 18 || algorithm == 19 || algorithm == 22 )
            {
                EcKeyParameters ecKey = new EcKeyParameters();
                ecKey.bii = this.GetCurveId();
                // M() on the curve decides whether the point is decoded into d through
                // PgpUtilities.S or passed to t.
                if ( ecKey.M() )
                {
                    ecKey.d = PgpUtilities.S( this.GetEcPoint() );
                }
                else
                {
                    ecKey.t( this.GetEcPoint() );
                }
                return ecKey;
            }
            else
            {
                ByteBuffer message = new ByteBuffer();
                message.B( "Unsupport public-key algorithms: " );
                message.S( PgpUtilities.Jt( this.GetPublicKeyAlgorithm() ) );
                throw new CryptoException( 109, message.P() );
            }
        }

        public virtual void SetPublicKeyParameters( object p )
        {
            if ( p is RSAParameters )
            {
                RSAParameters rsa = ( RSAParameters ) p;
                // RSAParameters is a struct, so the trimming changes only this local copy and the
                // caller keeps its leading zeros. Example: a modulus that starts 0, 0 and then a
                // nonzero byte loses two bytes.
                while ( rsa.Modulus[ 0 ] == 0 )
                {
                    byte[] trimmed = new byte[ rsa.Modulus.Length - 1 ];
                    ArrayHelper.V( rsa.Modulus, 1, trimmed, 0, trimmed.Length );
                    rsa.Modulus = trimmed;
                }
                this.SetRsaModulus( rsa.Modulus, rsa.Modulus.Length );
                this.SetRsaExponent( rsa.Exponent, rsa.Exponent.Length );
                // Every RSA key is stored as algorithm 1, even if 2 or 3 was set before.
                this.SetPublicKeyAlgorithm( 1 );
            }
            else if ( p is System.Security.Cryptography.DSAParameters )
            {
                System.Security.Cryptography.DSAParameters dsa = ( System.Security.Cryptography.DSAParameters ) p;

                this.SetPublicY( dsa.Y, dsa.Y.Length );
                this.SetPrimeP( dsa.P, dsa.P.Length );
                this.SetGeneratorG( dsa.G, dsa.G.Length );
                this.SetOrderQ( dsa.Q, dsa.Q.Length );
                this.SetPublicKeyAlgorithm( 17 );
            }
            else if ( p is ElGamalParameters )
            {
                if ( ConfigBase.gwl )
                {
                    throw new CryptoException( 109, "ElGamal is not a FIPS compliant algorithm." );
                }
                ElGamalParameters elGamal = ( ElGamalParameters ) p;
                this.SetPrimeP( elGamal.d, elGamal.d.Length );
                this.SetGeneratorG( elGamal.S, elGamal.S.Length );
                this.SetPublicY( elGamal.O, elGamal.O.Length );
                this.SetPublicKeyAlgorithm( 16 );
            }
            else if ( p is EcKeyParameters )
            {
                EcKeyParameters ecKey = ( EcKeyParameters ) p;
                // When B() or F() is true, the point comes from d through PgpUtilities.Z and the
                // algorithm becomes 18 if F() holds, otherwise 22. In the other case, the encoding
                // from P(false) is stored as algorithm 19.
                if ( ecKey.B() || ecKey.F() )
                {
                    byte[] point;
                    point = PgpUtilities.Z( ecKey.d );
                    this.SetCurveId( ecKey.bii );
                    this.SetEcPoint( point, point.Length );
                    this.SetPublicKeyAlgorithm( ecKey.F() ? ( byte ) 18 : ( byte ) 22 );
                }
                else
                {
                    this.SetCurveId( ecKey.bii );
                    byte[] encodedPoint = ecKey.P( false );
                    this.SetEcPoint( encodedPoint, encodedPoint.Length );
                    this.SetPublicKeyAlgorithm( 19 );
                }
            }
            else
            {
                ByteBuffer message = new ByteBuffer();
                message.B( "Unsupport public-key algorithms: " );
                message.S( PgpUtilities.Jt( this.GetPublicKeyAlgorithm() ) );
                throw new CryptoException( 109, message.P() );
            }
        }

        /// <summary>
        /// Always writes 8 bytes. Version 4 takes them from the fingerprint after digest.SM(N - 8),
        /// which is 12 for a 20-byte fingerprint, matching the OpenPGP rule of using the
        /// fingerprint's low-order 64 bits. Versions 2 and 3 take the last 8 bytes of RsaModulus.
        /// </summary>
        public void WriteKeyId( ByteBuffer p )
        {
            this.CheckVersion( this.GetVersion() );
            ByteBuffer digest = new ByteBuffer();
            if ( this.GetVersion() == 4 )
            {
                this.EncodeFingerprint( digest );
                digest.SM( digest.N() - 8 );
                p.r( digest.u(), 8 );
            }
            else
            {
                this.E();
                p.r( this.RsaModulus.SK( this.RsaModulus.N() - 8 ), 8 );
            }
        }

        /// <summary>
        /// The encoded key and the .key suffix share one buffer, and its string form is passed with
        /// p and w to PgpUtilities.r.
        /// </summary>
        public void ExportKeyFile( string p, ByteBuffer w )
        {
            ByteBuffer encoded = new ByteBuffer();
            this.EncodePublicKey( encoded );

            encoded.S( ".key" );

            PgpUtilities.r( p, encoded.P(), w );
        }

        public void EncodePublicKey( ByteBuffer p )
        {
            KeyEncoder.W( this.GetPublicKeyParameters(), p );
        }

        public void EncodeFingerprint( ByteBuffer p )
        {
            this.CheckVersion( this.GetVersion() );

            // Recomputes only when nothing is cached or lw() is true; otherwise the cached bytes,
            // including ones copied by CopyFrom, are returned.
            if ( this.fingerprint.q() <= 0 || this.lw() )
            {
                ByteBuffer pub_body = new ByteBuffer();

                if ( this.GetVersion() == 4 )
                {
                    // For version 4 the digest input is byte 153, the body length in two bytes,
                    // then exactly GetBodyLength() bytes from l().
                    pub_body.F( ( byte ) 153 );
                    PacketPrinter.H( pub_body, this.GetBodyLength(), 2 );
                }

                // Selector 2 is used for version 4, and 1 for versions 2 and 3.
                CryptoAlgorithm digest = PgpUtilities.N( this.GetVersion() == 4 ? 2 : 1 );

                try
                {
                    if ( this.GetVersion() == 4 )
                    {
                        pub_body.r( this.l(), this.GetBodyLength() );
                    }
                    else if ( this.GetVersion() == 2 || this.GetVersion() == 3 )
                    {
                        // Versions 2 and 3 hash only the modulus and exponent bytes, with no
                        // length prefixes, whatever algorithm is stored.
                        pub_body.r( this.GetRsaModulus(), this.GetRsaModulusLength() );
                        pub_body.r( this.GetRsaExponent(), this.GetRsaExponentLength() );
                    }

                    PgpUtilities.B( digest, pub_body.u(), pub_body.N() );
                    PgpUtilities.q( digest, this.fingerprint );
                }
                catch ( CryptographicException e )
                {
                    // Digest errors come out as a CryptoException that wraps the
                    // CryptographicException.
                    throw new CryptoException( e );
                }
            }
            // Every path ends by appending the cached bytes, whether they were just computed or
            // not.
            p.r( this.fingerprint.g(), this.fingerprint.q() );
        }

        private void CheckVersion( int p )
        {
            if ( p != 2 && p != 3 && p != 4 )
            {
                ByteBuffer pStr = new ByteBuffer();
                pStr.B( "Do not support version " );
                pStr.Y( p );
                pStr.S( " public key or public-subkey packet" );
                throw new CryptoException( 108, pStr.P() );
            }
        }

        /// <summary>
        /// Writes the version byte, the creation time, two expiry bytes for versions 2 and 3 only,
        /// the algorithm byte, then that algorithm's MPIs. An unknown algorithm throws 109 only
        /// after the header has already been written to p.
        /// </summary>
        protected internal override void WriteBody( ByteBuffer p )
        {
            this.CheckVersion( this.version );
            PacketPrinter.H( p, this.version, 1 );
            PacketPrinter.a( p, this.creationTime );
            if ( this.version == 2 || this.version == 3 )
            {
                PacketPrinter.H( p, this.expireDays, 2 );
            }
            PacketPrinter.H( p, ( int ) this.PublicKeyAlgorithm, 1 );
            if ( this.PublicKeyAlgorithm == 1 || this.PublicKeyAlgorithm == 2 || this.PublicKeyAlgorithm == 3 )
            {
                PacketPrinter.S( p, this.RsaModulus.u(), this.RsaModulus.N() );
                PacketPrinter.S( p, this.RsaExponent.u(), this.RsaExponent.N() );
            }
            else if ( this.PublicKeyAlgorithm == 17 )
            {
                // DSA writes p, q, g, y and ElGamal below writes p, g, y, the same orders ReadBody
                // reads.
                PacketPrinter.S( p, this.PrimeP.u(), this.PrimeP.N() );
                PacketPrinter.S( p, this.OrderQ.u(), this.OrderQ.N() );
                PacketPrinter.S( p, this.GeneratorG.u(), this.GeneratorG.N() );
                PacketPrinter.S( p, this.PublicY.u(), this.PublicY.N() );
            }
            else if ( this.PublicKeyAlgorithm == 16 )
            {
                PacketPrinter.S( p, this.PrimeP.u(), this.PrimeP.N() );
                PacketPrinter.S( p, this.GeneratorG.u(), this.GeneratorG.N() );
                PacketPrinter.S( p, this.PublicY.u(), this.PublicY.N() );
            }
            else if ( this.PublicKeyAlgorithm == 18 || this.PublicKeyAlgorithm == 19 || this.PublicKeyAlgorithm == 22 )
            {
                byte[] curveOid = PgpUtilities.Ew( this.GetCurveId() );
                PacketPrinter.H( p, curveOid );
                PacketPrinter.S( p, this.EcPoint.u(), this.EcPoint.N() );
                if ( this.PublicKeyAlgorithm == 18 )
                {
                    // A stored KDF block of exactly 4 bytes is written as it is; any other size is
                    // replaced by the default 3, 1, 8, 9, whose first byte of 3 matches the length
                    // byte ReadBody keeps.
                    if ( this.KdfParameters.N() == 4 )
                    {
                        p.r( this.KdfParameters.u(), 4 );
                    }
                    else
                    {
                        byte[] kdf = { 3, 1, 8, 9 };
                        p.r( kdf, 4 );
                    }
                }
            }
            else
            {
                ByteBuffer e = new ByteBuffer();
                e.S( "Unsupport public-key algorithms: " );
                e.S( PgpUtilities.Jt( this.PublicKeyAlgorithm ) );
                throw new CryptoException( 109, e.P() );
            }
        }

        /// <summary>
        /// Mirrors WriteBody. An algorithm outside the listed values reads no key material and
        /// throws nothing here, so earlier field contents stay; WriteBody and
        /// GetPublicKeyParameters throw 109 for it later.
        /// </summary>
        protected internal override void ReadBody()
        {
            this.version = this.P( 1 );
            this.CheckVersion( this.version );
            this.creationTime = this.lr();
            if ( this.version == 2 || this.version == 3 )
            {
                this.expireDays = this.P( 2 );
            }
            this.PublicKeyAlgorithm = ( byte ) this.P( 1 );

            if ( this.PublicKeyAlgorithm == 1 || this.PublicKeyAlgorithm == 2 || this.PublicKeyAlgorithm == 3 )
            {
                this.RsaModulus.o();
                this.RsaExponent.o();
                this.E( this.RsaModulus );
                this.E( this.RsaExponent );
            }
            else if ( this.PublicKeyAlgorithm == 17 )
            {
                this.PrimeP.o();
                this.OrderQ.o();
                this.GeneratorG.o();
                this.PublicY.o();
                this.E( this.PrimeP );
                this.E( this.OrderQ );
                this.E( this.GeneratorG );
                this.E( this.PublicY );
            }
            else if ( this.PublicKeyAlgorithm == 16 )
            {
                this.PrimeP.o();
                this.GeneratorG.o();
                this.PublicY.o();
                this.E( this.PrimeP );
                this.E( this.GeneratorG );
                this.E( this.PublicY );
            }
            else if ( this.PublicKeyAlgorithm == 18 || this.PublicKeyAlgorithm == 19 || this.PublicKeyAlgorithm == 22 )
            {
                ByteBuffer oid = new ByteBuffer();
                this.EcPoint.o();
                // The OID is read before the point, in the order WriteBody writes them, and is
                // then mapped to CurveId.
                this.t( oid );
                this.E( this.EcPoint );
                this.CurveId = PgpUtilities.EL( oid.u() );
                if ( this.PublicKeyAlgorithm == 18 )
                {
                    // The length byte is kept as the first KDF byte, so the 4-byte total is met by
                    // a length of 3 followed by three bytes, for example 3, 1, 8, 9.
                    int kdf_len = this.P( 1 );
                    this.KdfParameters.o();
                    this.KdfParameters.u( ( char ) kdf_len );
                    this.E( this.KdfParameters, kdf_len );
                    if ( this.KdfParameters.N() != 4 )
                    {
                        throw new CryptoException( 145, "Invalid KDF parameters." );
                    }
                }
            }
        }

        /// <summary>
        /// Calls WriteKeyId and EncodeFingerprint, so printing may compute and cache the
        /// fingerprint; each algorithm branch returns the accumulated text.
        /// </summary>
        public override string ToString()
        {
            base.ToString();
            this.e.S( "\r\n\tKeyId: " );
            ByteBuffer f = new ByteBuffer();
            this.WriteKeyId( f );
            PgpUtilities.P( f.u(), f.N(), this.e );

            this.e.S( "\r\n\tFingerPrint: " );
            // f is reused for the fingerprint after f.o(), once the key ID has been printed from
            // it.
            f.o();
            this.EncodeFingerprint( f );
            PgpUtilities.P( f.u(), f.N(), this.e );
            this.e.S( "\r\n\tVersion: " );
            this.e.Y( this.GetVersion() );
            this.e.S( "\r\n\tCreated Time: " );
            // The creation time is printed as day, abbreviated month, year and 24-hour time.
            PgpUtilities.x( this.GetCreationTime(), "dd-MMM-yyyy HH:mm:ss", this.e );
            if ( this.GetVersion() == 2 || this.GetVersion() == 3 )
            {
                this.e.S( "\r\n\tExpire Days: " );
                this.e.Y( this.GetExpireDays() );
            }

            this.e.S( "\r\n\tAlgorithm: " );
            this.e.S( PgpUtilities.Jt( this.GetPublicKeyAlgorithm() ) );
            if ( this.GetPublicKeyAlgorithm() == 1 || this.GetPublicKeyAlgorithm() == 2 || this.GetPublicKeyAlgorithm() == 3 )
            {
                this.e.S( "\r\n\tn: " );
                PgpUtilities.P( this.GetRsaModulus(), this.GetRsaModulusLength(), this.e );
                this.e.S( "\r\n\te: " );
                PgpUtilities.P( this.GetRsaExponent(), this.GetRsaExponentLength(), this.e );
                return this.e.P();
            }
            else if ( this.GetPublicKeyAlgorithm() == 17 )
            {
                this.e.S( "\r\n\tp: " );
                PgpUtilities.P( this.GetPrimeP(), this.GetPrimePLength(), this.e );
                this.e.S( "\r\n\tq: " );
                PgpUtilities.P( this.GetOrderQ(), this.GetOrderQLength(), this.e );
                this.e.S( "\r\n\tg: " );
                PgpUtilities.P( this.GetGeneratorG(), this.GetGeneratorGLength(), this.e );
                this.e.S( "\r\n\ty: " );
                PgpUtilities.P( this.GetPublicY(), this.GetPublicYLength(), this.e );
                return this.e.P();
            }
            else if ( this.GetPublicKeyAlgorithm() == 16 )
            {
                this.e.S( "\r\n\tp: " );
                PgpUtilities.P( this.GetPrimeP(), this.GetPrimePLength(), this.e );
                this.e.S( "\r\n\tg: " );
                PgpUtilities.P( this.GetGeneratorG(), this.GetGeneratorGLength(), this.e );
                this.e.S( "\r\n\ty: " );
                PgpUtilities.P( this.GetPublicY(), this.GetPublicYLength(), this.e );
                return this.e.P();
            }
            else if ( this.GetPublicKeyAlgorithm() == 18 || this.GetPublicKeyAlgorithm() == 19 || this.GetPublicKeyAlgorithm() == 22 )
            {
                this.e.S( "\r\n\tCurve name: " );
                this.e.S( PgpUtilities.ER( this.GetCurveId() ) );
                this.e.S( "\r\n\tEC point: " );
                PgpUtilities.P( this.GetEcPoint(), this.GetEcPointLength(), this.e );
                return this.e.P();
            }
            else
            {
                this.e.S( "\r\n\tUnsupported public-key algorithm" );
                return this.e.P();
            }
        }

        /// <summary>
        /// When p.D() is 7 or 5, the base copy is limited to p.GetBodyLength(); otherwise -1 is
        /// passed. All fields and the cached fingerprint follow, so EncodeFingerprint can return
        /// the copied cache.
        /// </summary>
        public void CopyFrom( PublicKeyPacket p )
        {
            if ( p.D() == 7 || p.D() == 5 )
            {
                this.W( p, p.GetBodyLength() );
            }
            else
            {
                this.W( p, -1 );
            }
            this.version = p.version;
            this.creationTime = p.creationTime;
            this.expireDays = p.expireDays;
            this.PublicKeyAlgorithm = p.PublicKeyAlgorithm;
            this.fingerprint.Ij( p.fingerprint );
            this.RsaModulus.SL( p.RsaModulus );
            this.RsaExponent.SL( p.RsaExponent );
            this.PrimeP.SL( p.PrimeP );
            this.OrderQ.SL( p.OrderQ );
            this.GeneratorG.SL( p.GeneratorG );
            this.PublicY.SL( p.PublicY );
            this.CurveId = p.CurveId;
            this.EcPoint.SL( p.EcPoint );
            this.KdfParameters.SL( p.KdfParameters );
        }

        /// <summary>
        /// Copies the same fields as CopyFrom, but the base part goes through H(p) with no D()
        /// test; being virtual, an override can extend it.
        /// </summary>
        public virtual void CopyFromPacket( PublicKeyPacket p )
        {
            this.H( p );
            this.version = p.version;
            this.creationTime = p.creationTime;
            this.expireDays = p.expireDays;
            this.PublicKeyAlgorithm = p.PublicKeyAlgorithm;
            this.fingerprint.Ij( p.fingerprint );
            this.RsaModulus.SL( p.RsaModulus );
            this.RsaExponent.SL( p.RsaExponent );
            this.PrimeP.SL( p.PrimeP );
            this.OrderQ.SL( p.OrderQ );
            this.GeneratorG.SL( p.GeneratorG );
            this.PublicY.SL( p.PublicY );
            this.CurveId = p.CurveId;
            this.EcPoint.SL( p.EcPoint );
            this.KdfParameters.SL( p.KdfParameters );
        }
    }
}
