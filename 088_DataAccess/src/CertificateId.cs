/*
 * Holds the four fields that identify one certificate in an OCSP exchange: hash algorithm, issuer
 * name hash, issuer key hash and serial number. Encode writes them in that order and Decode reads
 * them back at positions 0 to 3, so the two must keep the same order. OcspRequestBuilder builds
 * ids for its requests and compares the ids decoded from responses through Equals.
 */
using System;

namespace DataAccess
{
    internal sealed class CertificateId
    {
        internal AlgorithmIdentifier algorithmId = new AlgorithmIdentifier();
        internal byte[] issuerNameHash = EmptyBytes.hmj;
        internal byte[] issuerKeyHash = EmptyBytes.hmj;
        internal byte[] serialNumber = EmptyBytes.hmj;

        public CertificateId()
        {
        }

        public CertificateId(AlgorithmIdentifier algorithm, byte[] nameHash, byte[] keyHash, byte[] serial)
        {
            this.algorithmId = algorithm;
            issuerNameHash = nameHash;
            issuerKeyHash = keyHash;
            serialNumber = serial;
        }

        public byte[] Encode()
        {
            Asn1Reader writer = new Asn1Reader();
            writer.pl();
            writer.z(this.algorithmId.GetEncoded());
            writer.i(issuerNameHash, 4);
            writer.i(issuerKeyHash, 4);
            writer.GO(serialNumber);
            writer.pv();

            return writer.pr();
        }

        public static CertificateId Decode(byte[] encoded)
        {
            Asn1Reader reader = new Asn1Reader(encoded);
            reader.pO();

            AlgorithmIdentifier algorithm = new AlgorithmIdentifier();
            // The algorithm identifier is taken as its whole encoded element and decoded
            // separately into the new AlgorithmIdentifier.
            byte[] algorithmBytes = reader.Gj(0).buk;
            algorithm.DecodeFrom(algorithmBytes, 0);

            byte[] nameHash = reader.Gj(1).pN();
            byte[] keyHash = reader.Gj(2).pN();
            byte[] serial = reader.Gj(3).ps().buk;

            return new CertificateId(algorithm, nameHash, keyHash, serial);
        }

        /// <summary>
        /// Two ids are equal when their algorithmOid values match and StringUtil2.z holds for each
        /// of the three byte-array pairs; other parts of the algorithm identifier are not compared.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (obj == (object)this)
            {
                return true;
            }

            if (!(obj is CertificateId))
            {
                return false;
            }

            CertificateId other = (CertificateId)obj;

            return (this.algorithmId.algorithmOid.Y.Equals(other.algorithmId.algorithmOid.Y)) &&
                StringUtil2.z(issuerNameHash, other.issuerNameHash) &&
                StringUtil2.z(issuerKeyHash, other.issuerKeyHash) &&
                StringUtil2.z(serialNumber, other.serialNumber);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
