/*
 * Builds OCSP requests and checks OCSP responses for certificates from one issuer certificate.
 * Encode turns each certificate added with AddCertId into a CertificateId hashed with
 * hashAlgorithm against issuerCertificate and records those ids in requestedIds. It also writes a
 * requestor name, request extensions and a signature when requestorName, requestExtensions and
 * signerCertificate hold values. ParseResponse relies on a prior Encode on the same instance: it
 * rejects any unsuccessful status, parses the basic response into singleResponses, checks its
 * signer, signature and nonce, and requires the returned ids to match requestedIds one for one.
 */
using System;
using System.Globalization;

namespace DataAccess
{
    internal sealed class OcspRequestBuilder
    {
        /// <summary>
        /// When this stays null, Encode writes an unsigned request.
        /// </summary>
        private CertificateHandle signerCertificate = null;
        /// <summary>
        /// Parsed as a whole certificate: CreateCertId hashes its name and key into each
        /// CertificateId, and ParseBasicResponse uses it to vouch for, or stand in as, the response
        /// signer.
        /// </summary>
        private byte[] issuerCertificate = EmptyBytes.hmj;
        private ObjectList3 certificates = new ObjectList3();
        private ObjectList3 requestExtensions = new ObjectList3();
        /// <summary>
        /// The same name is passed to HashOids.GetHashOid for the id's algorithm OID and to
        /// CryptoFactory.Le for the two issuer hashes.
        /// </summary>
        private string hashAlgorithm = "sha1";
        /// <summary>
        /// Expected as "type:value" and parsed by WriteRequestorName; an empty value writes no
        /// requestor name.
        /// </summary>
        private string requestorName = "";
        private string responderId = "";
        private string producedAt = "";
        private ObjectList3 singleResponses = new ObjectList3();
        private ObjectList3 responseExtensions = new ObjectList3();
        /// <summary>
        /// The CertificateId objects from the last Encode, in request order, which ParseResponse
        /// compares against the response.
        /// </summary>
        private ObjectList3 requestedIds = new ObjectList3();

        public ObjectList3 GetSingleResponses()
        {
            return singleResponses;
        }

        /// <summary>
        /// Replaces the lists rather than clearing them, so a list obtained earlier from
        /// GetSingleResponses keeps the previous results.
        /// </summary>
        private void ClearResponse()
        {
            responderId = "";
            this.producedAt = "";
            singleResponses = new ObjectList3();
            responseExtensions = new ObjectList3();
        }

        /// <summary>
        /// Despite the method name, the stored bytes must be a full certificate, because
        /// CreateCertId and VerifySigner parse them as one.
        /// </summary>
        public void SetIssuerKeyHash(byte[] issuer)
        {
            issuerCertificate = StringUtil2.n(issuer);
        }

        /// <summary>
        /// Only the raw certificate is kept; it is hashed at Encode time, and the order of the
        /// calls sets the order the response must follow.
        /// </summary>
        public void AddCertId(byte[] certificate)
        {
            certificates.Add(certificate);
        }

        public byte[] Encode()
        {
            // Cleared so that ParseResponse compares only against the ids of the request being
            // built now.
            requestedIds.Clear();

            Asn1Reader request = new Asn1Reader();
            request.pl();

            // The requestor name goes under tag 161, the explicit [1] field of the request body.
            if (!StringUtil2.TQ(requestorName))
            {
                request.Gf(161);
                WriteRequestorName(request, requestorName);
                request.pw();
            }

            request.pl();

            // Each certificate becomes one request entry, and the same CertificateId object is
            // recorded in requestedIds for later matching.
            for (int index = 0; index < certificates.Count; index++)
            {
                request.pl();
                CertificateId certId = CreateCertId(hashAlgorithm, issuerCertificate, (byte[])certificates[index]);
                request.z(certId.Encode());
                requestedIds.Add(certId);
                request.pv();
            }

            request.pv();

            // Request extensions go under tag 162, the explicit [2] field.
            if (requestExtensions.Count > 0)
            {
                request.Gf(162);
                WriteExtensions(request, requestExtensions);
                request.pw();
            }

            request.pv();

            // The outer request holds the finished request body and an optional signature under
            // tag 160 ([0]); the signature is computed over exactly the body bytes written here.
            Asn1Reader envelope = new Asn1Reader();
            envelope.pl();
            byte[] tbsRequest = request.pr();
            envelope.z(tbsRequest);

            if (this.signerCertificate != null)
            {
                envelope.Gf(160);
                WriteSignature(envelope, tbsRequest, this.signerCertificate);
                envelope.pw();
            }

            envelope.pv();

            return envelope.pr();
        }

        /// <summary>
        /// Splits at the first colon, lowercases the part before it and matches it by prefix:
        /// "email", "uri", "dns", "rid" and "ip" select GeneralName tags 1, 6, 2, 8 and 7. For
        /// example "DNS:host" gives type "dns", value "host" and tag 2 | 0x80 = 130. A directory
        /// name or any other type throws error 202.
        /// </summary>
        private static void WriteRequestorName(Asn1Reader writer,
            string requestor)
        {
            if (StringUtil2.TQ(requestor))
            {
                return;
            }

            // Input without a colon throws error 202, while an empty value after the colon is
            // accepted.
            int separator = requestor.IndexOf(':');

            if (separator < 0)
            {
                throw new EdiException(202, "Bad format in RequestorName");
            }

            string nameType = StringUtil2.o(requestor, 0, separator).ToLower(CultureInfo.InvariantCulture);
            string nameValue = StringUtil2.GO(requestor, separator + 1);
            int tag = 0;

            GeneralName name = new GeneralName();
            name.NameValue = nameValue;

            if (nameType.StartsWith("email", StringComparison.Ordinal))
            {
                tag = 1;
            }
            else if (nameType.StartsWith("uri", StringComparison.Ordinal))
            {
                tag = 6;
            }
            else if (nameType.StartsWith("dns", StringComparison.Ordinal))
            {
                tag = 2;
            }
            else if (nameType.StartsWith("rid", StringComparison.Ordinal))
            {
                tag = 8;
            }
            else if (nameType.StartsWith("ip", StringComparison.Ordinal))
            {
                tag = 7;
            }
            else if (nameType.StartsWith("dirname", StringComparison.Ordinal))
            {
                tag = 4;
                throw new EdiException(202, nameType +
                    " not supported.");
            }
            else
            {
                throw new EdiException(202, nameType +
                    " not supported.");
            }

            // 0x80 sets the context-specific class bit on the chosen GeneralName tag number.
            name.SetExpectedTag(tag | 0x80);
            writer.z(name.GetEncoded());
        }

        /// <summary>
        /// Signs the request body with SHA1 using the key from the signer's certificate, then
        /// writes the algorithm, the signature under tag 3 (BIT STRING) and the signer's raw
        /// certificate under tag 160. The algorithm object is encoded only after
        /// CertificateHelper.R has run. Any exception other than EdiException is wrapped in an
        /// EdiException.
        /// </summary>
        private static void WriteSignature(Asn1Reader writer, byte[] tbsRequest, CertificateHandle signer)
        {
            try
            {
                AlgorithmIdentifier algorithm = new AlgorithmIdentifier();
                PublicKeyInfo2 key = signer.ExportCertificate().LL();
                byte[] signature = CertificateHelper.R(tbsRequest, "SHA1", key, algorithm);

                writer.pl();
                writer.z(algorithm.GetEncoded());
                writer.vo(signature, 3);
                writer.Gf(160);
                writer.pl();
                writer.z(signer.GetRawCertificate());
                writer.pv();
                writer.pv();
            }
            catch (EdiException error)
            {
                throw error;
            }
            catch (Exception error)
            {
                throw new EdiException(error);
            }
        }

        /// <summary>
        /// Copies each CertificateExtension's OID and its E() value into a
        /// BasicConstraintsExtension entry with PathLength disabled, then writes the whole list.
        /// </summary>
        private static void WriteExtensions(Asn1Reader writer, ObjectList3 extensions)
        {
            if (extensions.Count == 0)
            {
                return;
            }

            BasicConstraintsList list = new BasicConstraintsList();

            for (int index = 0; index < extensions.Count; index++)
            {
                CertificateExtension extension = (CertificateExtension)extensions[index];
                string oid = extension.Y();
                BasicConstraintsExtension entry = new BasicConstraintsExtension();
                entry.IsCertificateAuthority.Y = oid;

                entry.Criticality.Y = extension.E();

                entry.PathLength.Enabled = false;
                list.AddChild(entry);
            }

            writer.z(list.GetEncoded());
        }

        /// <summary>
        /// Hashes two parts of the issuer certificate with the named algorithm and takes the serial
        /// number from the certificate being checked. Because the same name also sets the id's
        /// algorithm OID, a responder must answer with the same hash algorithm for Equals to match.
        /// Any exception other than EdiException is wrapped in an EdiException.
        /// </summary>
        private static CertificateId CreateCertId(string algorithm, byte[] issuer, byte[] certificate)
        {
            CertificateParser issuerParser = new CertificateParser(issuer);
            CertFields issuerFields = issuerParser.X.Y.f;

            CertificateParser certificateParser = new CertificateParser(certificate);
            CertFields certificateFields = certificateParser.X.Y.f;

            AlgorithmIdentifier hashAlgorithmId = new AlgorithmIdentifier();
            hashAlgorithmId.algorithmOid.Y = HashOids.GetHashOid(algorithm);

            byte[] nameHash, keyHash;

            try
            {
                nameHash = CryptoFactory.Le(algorithm, issuerFields.L.h);
                Asn1Reader keyReader = new Asn1Reader(issuerFields.t.f.GetEncoded());
                keyHash = CryptoFactory.Le(algorithm, keyReader.pm());
            }
            catch (EdiException error)
            {
                throw error;
            }
            catch (Exception error)
            {
                throw new EdiException(error);
            }

            return new CertificateId(hashAlgorithmId, nameHash, keyHash, certificateFields.E.Y);
        }

        public void ParseResponse(byte[] response)
        {
            // Clearing first means a failed parse leaves no results from an earlier response.
            ClearResponse();

            Asn1Reader reader = new Asn1Reader(response);
            reader.pO();

            int status = reader.Gj(0).pp();

            // The status is the OCSP response status: 1, 2, 3, 5 and 6 get fixed messages, and
            // other values, such as 4, give "Unknown response status: 4". Every nonzero status
            // throws error 280.
            if (status != 0)
            {

                string message = "Unknown response status: " + status;

                switch (status)
                {
                    case 1:
                        message = "Illegal confirmation request";
                        break;

                    case 2:
                        message = "Internal error in issuer";
                        break;

                    case 3:
                        message = "Try again later";
                        break;

                    case 5:
                        message = "Must sign the request";
                        break;

                    case 6:
                        message = "Request unauthorized";
                        break;
                }

                throw new EdiException(280, message);
            }

            // A successful response must carry its response bytes as a second element.
            if (reader.ph() != 2)
            {
                throw new EdiException(280, "ResponseTypes field is missed");
            }

            reader = reader.Gj(1).Gj(0);

            string responseType = reader.Gj(0).pb();
            reader = reader.Gj(1).ps();

            byte[] basicResponse = reader.buk;

            // Only the basic OCSP response type is accepted.
            if (!responseType.Equals("1.3.6.1.5.5.7.48.1.1"))
            {
                throw new EdiException(280, "Unknown ResponseType: " + responseType);
            }

            ParseBasicResponse(basicResponse);

            // Matching is by index, so if two certificates were requested and the responder
            // returns their answers swapped, the response is rejected as invalid.
            if (singleResponses.Count != requestedIds.Count)
            {
                throw new EdiException(280, "Invalid response");
            }

            for (int index = 0; index < singleResponses.Count; index++)
            {
                if (!((SingleResponse)singleResponses[index]).certId.Equals(requestedIds[index]))
                {
                    throw new EdiException(280, "Invalid response");
                }
            }
        }

        /// <summary>
        /// Splits the basic response into response data, signature algorithm, signature and
        /// optional certificates, reads the responder id, time, single responses and extensions,
        /// then checks the nonce, picks and verifies the signing certificate, and checks the
        /// signature.
        /// </summary>
        private void ParseBasicResponse(byte[] data)
        {
            Asn1Reader reader = new Asn1Reader(data);
            reader.pC();

            byte[] tbsResponse = reader.Gj(0).buk;
            byte[] signatureAlgorithm = reader.Gj(1).buk;
            byte[] signature = reader.Gj(2).buk;
            ObjectList3 responseCertificates = new ObjectList3();

            // Four elements mean the optional certificate list is present.
            if (reader.ph() == 4)
            {
                Asn1Reader certs = new Asn1Reader(reader.Gj(3).buk);
                certs.pO();
                certs = certs.Gj(0);

                for (int index = 0; index < certs.ph(); index++)
                {
                    responseCertificates.Add(certs.Gj(index).buk);
                }
            }

            reader = new Asn1Reader(tbsResponse);
            reader.pO();

            // An optional version field tagged 160 ([0]) may open the response data and, when
            // present, shifts every later field by one.
            int position = 0;

            if (reader.Gh(160) != null)
            {
                position = 1;
            }

            // The values 161 and 162 are the [1] and [2] tags, which select the byName and byKey
            // forms of the responder id.
            if (reader.Gj(position).E() == 161)
            {
                ContentInfoData name = new ContentInfoData();
                name.Decode(reader.Gj(position).Gj(0).buk);

                responderId = CertificateHelper.n(name.segments);
            }
            else if (reader.Gj(position).E() == 162)
            {
                responderId = StringUtil2.xd(reader.Gj(position).Gj(0).pN());
            }
            else
            {
                throw new EdiException(280, "Unknown ResponseID");
            }

            // With a version present, the responder id is at 1, producedAt at 2, the responses at
            // 3 and the extensions at 4; without one, each is one lower.
            this.producedAt = ParseTime(reader.Gj(position = position + 1).buk);

            position++;
            int count = reader.Gj(position).ph();

            for (int index = 0; index < count; index++)
            {
                SingleResponse single = ParseSingleResponse(reader.Gj(position).Gj(index).buk);
                singleResponses.Add(single);
            }

            position++;
            responseExtensions.Clear();

            // Response extensions exist only when more elements follow the responses, and they are
            // wrapped one level deeper.
            if (reader.ph() > position)
            {
                BasicConstraintsList extensions = new BasicConstraintsList();
                extensions.Decode(reader.Gj(position).Gj(0).buk);

                responseExtensions = CertificateHelper.Al(extensions);
            }

            // The nonce is checked only when the request carried one, and the response must then
            // return an equal value.
            CertificateExtension requestNonce = FindExtension(requestExtensions, "1.3.6.1.5.5.7.48.1.2");

            if (requestNonce != null)
            {
                CertificateExtension responseNonce = FindExtension(responseExtensions, "1.3.6.1.5.5.7.48.1.2");

                if (responseNonce == null || !StringUtil2.z(requestNonce.E(), responseNonce.E()))
                {
                    throw new EdiException(280, "Invalid response Nonce");
                }
            }

            // Takes the first response certificate that matches responderId; a certificate that
            // fails to parse is skipped.
            byte[] signerBytes = null;
            
            for (int index = 0; index < responseCertificates.Count; index++)
            {
                try
                {
                    CertificateParser candidate = new CertificateParser((byte[])responseCertificates[index]);

                    // A 40-character responderId is handled as the key form: the candidate's key
                    // is hashed with SHA1 and converted through StringUtil2.xd, the same way the
                    // byKey id was. Any other id is compared with the candidate's subject name.
                    if (responderId.Length == 40)
                    {
                        if (StringUtil2.xd(CryptoFactory.Le("SHA1",
                            candidate.X.Y.f.t.dvq.Y)).Equals(responderId))
                        {
                            signerBytes = (byte[])responseCertificates[index];
                            break;
                        }
                    }
                    else
                    {
                        if (CertificateHelper.bt(CertificateHelper.n(candidate.X.Y.f.L.a), responderId))
                        {
                            signerBytes = (byte[])responseCertificates[index];
                            break;
                        }
                    }
                }
                catch (Exception)
                {
                    // ignore
                }
            }

            // A signer found in the response must itself be vouched for by the issuer; otherwise
            // the issuer certificate is treated as the signer.
            if (signerBytes != null)
            {
                VerifySigner(signerBytes, issuerCertificate);
            }
            else
            {
                signerBytes = issuerCertificate;
            }

            if (signerBytes == null)
            {
                throw new EdiException(280, "No certificate founded to verify the signature of the response");
            }

            // The signature is checked over the raw response-data bytes, and any failure other
            // than EdiException becomes "Invalid signature value".
            AlgorithmIdentifier algorithm = new AlgorithmIdentifier();
            algorithm.Decode(signatureAlgorithm);

            CertificateHandle signer = new CertificateHandle(signerBytes);

            try
            {
                CertificateHelper.Y(signature, tbsResponse, algorithm.algorithmOid.Y, signer);
            }
            catch (EdiException error)
            {
                throw error;
            }
            catch (Exception)
            {
                throw new EdiException(280, "Invalid signature value");
            }
        }

        /// <summary>
        /// Accepts the signer when its bytes equal the issuer's. Otherwise the signer needs the
        /// OCSP signing extended key usage, an issuer name equal to the issuer's subject name, and
        /// a certificate signature that verifies with the issuer. Every failure, including its own
        /// EdiExceptions, becomes "Failed to verify the signing certificate".
        /// </summary>
        private static void VerifySigner(byte[] signerCert, byte[] issuerCert)
        {
            try
            {
                // Both handles are built before the equality check, so unparsable bytes fail even
                // when they are identical.
                CertificateHandle signerHandle = new CertificateHandle(signerCert);
                CertificateHandle issuerHandle = new CertificateHandle(issuerCert);

                if (StringUtil2.z(signerCert, issuerCert))
                {
                    return;
                }

                if (!signerHandle.GetExtendedKeyUsageText().Contains("1.3.6.1.5.5.7.3.9"))
                {
                    throw new EdiException(280, "Untrusted certificate is used to sign the response");
                }

                if (!CertificateHelper.bt(signerHandle.GetIssuerName(), issuerHandle.GetSubjectName()))
                {
                    throw new EdiException(280, "Untrusted certificate is used to sign the response");
                }

                // The certificate's body, signature algorithm and signature value are read at
                // positions 0, 1 and 2.
                Asn1Reader certReader = new Asn1Reader(signerCert);
                certReader.pC();

                AlgorithmIdentifier certAlgorithm = new AlgorithmIdentifier();
                certAlgorithm.Decode(certReader.Gj(1).buk);

                CertificateHelper.Y(certReader.Gj(2).buk, certReader.Gj(0).buk, certAlgorithm.algorithmOid.Y, issuerHandle);
            }
            catch (Exception)
            {
                throw new EdiException(280, "Failed to verify the signing certificate");
            }
        }

        /// <summary>
        /// Reads the certificate id, the status, thisUpdate and then the optional nextUpdate and
        /// extensions.
        /// </summary>
        private static SingleResponse ParseSingleResponse(byte[] data)
        {
            SingleResponse result = new SingleResponse();
            Asn1Reader reader = new Asn1Reader(data);
            reader.pO();

            result.certId = CertificateId.Decode(reader.Gj(0).buk);
            int statusTag = reader.Gj(1).E();

            // Tag 128 ([0]) means good (0), 161 ([1]) means revoked (1) and carries the revocation
            // time, and 130 ([2]) means unknown (2). Any other tag throws error 280.
            switch (statusTag)
            {
                case 128:
                    result.certStatus = 0;
                    break;

                case 161:
                    result.certStatus = 1;
                    Asn1Reader revoked = reader.Gj(1);
                    revoked.pC();
                    result.revocationTime = ParseTime(revoked.Gj(0).buk);

                    // The revocation reason is present only when the revoked element has two
                    // entries; otherwise it stays 0.
                    if (revoked.ph() == 2)
                    {
                        result.revocationReason = revoked.Gj(1).pp();
                    }

                    break;

                case 130:
                    result.certStatus = 2;
                    break;

                default:
                    throw new EdiException(280, "Unknown CertStatus");
            }

            result.thisUpdate = ParseTime(reader.Gj(2).buk);

            // Optional fields from position 3 on are recognised by their tag, so either one may be
            // missing without shifting the other.
            for (int index = 3; index < reader.ph(); index++)
            {
                if (reader.Gj(index).E() == 160)
                {
                    result.nextUpdate = ParseTime(reader.Gj(index).Gj(0).buk);
                }
                else if (reader.Gj(index).E() == 161)
                {
                    result.singleExtensions = new BasicConstraintsList();
                    result.singleExtensions.Decode(reader.Gj(index).Gj(0).buk);
                }
            }

            return result;
        }
        
        private static string ParseTime(byte[] data)
        {
            Asn1Time time = new Asn1Time();
            time.Decode(data);

            return time.GetFullDate();
        }

        /// <summary>
        /// Returns the first extension whose Y() equals the OID, or null when there is none or the
        /// list is empty.
        /// </summary>
        private CertificateExtension FindExtension(ObjectList3 extensions, string oid)
        {
            for (int index = 0; index < extensions.Count; index++)
            {
                CertificateExtension extension = (CertificateExtension)extensions[index];

                if (extension.Y().Equals(oid))
                {
                    return extension;
                }
            }

            return null;
        }
    }
}
