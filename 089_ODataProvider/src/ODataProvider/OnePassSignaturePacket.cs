/*
 * Holds a one-pass signature packet's fields: version, signature type, hash and public-key
 * algorithms, key id and a nested flag. Every getter calls base.H() before reading, and every
 * setter calls base.E() only when the value really changes. WriteBody and ReadBody handle the
 * fields in the same order, with the four numeric fields taking one byte each.
 */
using ODataProvider;
using System;
namespace ODataProvider {
  internal sealed class OnePassSignaturePacket : Packet2 {
    private int version;
    private int signatureType;
    private int publicKeyAlgorithm;
    private int hashAlgorithm;
    private bool nested;
    private ByteBuffer2 keyId = new ByteBuffer2();
    /// <summary>
    /// Defaults are version 3, signature type 0, public-key algorithm 1, hash algorithm 2 and not
    /// nested.
    /// </summary>
    public OnePassSignaturePacket () {
      this.l(4);
      version = 3;
      signatureType = 0;
      this.publicKeyAlgorithm = 1;
      this.hashAlgorithm = 2;
      nested = false;
    }
    public int GetVersion() {// getVersion
      base.H();
      return version;
    }
    public int GetSignatureType() {// getSigType
      base.H();
      return signatureType;
    }
    public void SetSignatureType(int b) {// SetSigType
      if (signatureType != b) {
        signatureType = b;
        base.E();
      }
    }
    public int GetPublicKeyAlgorithm() {// getKeyAlgorithm
      base.H();
      return this.publicKeyAlgorithm;
    }
    public void SetPublicKeyAlgorithm(int b) {// setKeyAlgorithm
      if (this.publicKeyAlgorithm != b) {
        this.publicKeyAlgorithm = b;
        base.E();
      }
    }
    public int GetHashAlgorithm() {// getHashAlgorithm
      base.H();
      return this.hashAlgorithm;
    }
    public void SetHashAlgorithm(int b) {// setHashAlgorithm
      if (this.hashAlgorithm != b) {
        this.hashAlgorithm = b;
        base.E();
      }
    }
    public byte[] GetKeyId() {// getKeyID
      base.H();
      return keyId.C();
    }
    public void SetKeyId(byte[] b, int e) {// setKeyID
      // When keyId.Z(b, e) is true, nothing is copied and E is not called.
      if (!keyId.Z(b, e)) {
        keyId.y(b, e);
        base.E();
      }
    }
    public bool IsNested() {// isNested
      base.H();
      return nested;
    }
    public void SetNested(bool b) {// setNested
      if (nested != b) {
        nested = b;
        base.E();
      }
    }
    protected internal override void WriteBody(ByteBuffer2 b) {
      Packet2.bx(b, version, 1);
      Packet2.bx(b, signatureType, 1);
      // The hash algorithm goes before the public-key algorithm, matching ReadBody; changing
      // either order alone would swap the two values on a round trip.
      Packet2.bx(b, this.hashAlgorithm, 1);
      Packet2.bx(b, this.publicKeyAlgorithm, 1);
      // Writing stops with ProtocolException 114 whenever keyId.f() is zero or negative.
      if (keyId.f() <= 0) {
        throw new ProtocolException(114, PgpNames.Vg(114));
      }
      Packet2.bD(b, keyId.C(), keyId.f());
      // The flag is inverted: nested true writes 0 and false writes 1, and ReadBody maps 0 back to
      // true.
      Packet2.bx(b, nested ? 0 : 1, 1);
    }
    protected internal override void ReadBody()
    {
      version = K(1);
      // Any version other than 3 ends reading with error 108 before any later field is read.
      if (version != 3) {
        throw new ProtocolException(108, "Unsupport version of One-Pass Signature Packet.");
      }
      signatureType = K(1);
      this.hashAlgorithm = K(1);
      this.publicKeyAlgorithm = K(1);
      keyId.d();
      H(keyId);
      nested = K(1) == 0;
    }
    public override string ToString() {
      // The base call's return value is discarded; the returned text comes from ftp.N().
      base.ToString();
      ftp.N("\r\n\tVersion: ");
      ftp.d(GetVersion());
      ftp.N("\r\n\tSignature Type: ");
      ftp.d(GetSignatureType());
      ftp.N(", ");
      ftp.N(PgpNames.Ut(GetSignatureType()));
      ftp.N("\r\n\tHash Algorithm: ");
      ftp.N(PgpNames.US(GetHashAlgorithm()));
      ftp.N("\r\n\tPublic-key Algorithm: ");
      ftp.N(PgpNames.UW(this.GetPublicKeyAlgorithm()));
      ftp.N("\r\n\tKeyId: ");
      PgpNames.X(GetKeyId(), 8, ftp);
      ftp.N("\r\n\tNested: ");
      ftp.N(IsNested() ? "True" : "False");
      return ftp.N();
    }
  }
}
