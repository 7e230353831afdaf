using System;
using System.Net.Http;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Ocsp;
using Org.BouncyCastle.X509;

namespace DataAccess
{
	/// <summary>
	/// CertificateManager's CheckOCSP and CheckCRL settings, over BouncyCastle: the certificate's revocation status at
	/// the time point (its CertValidateTimePoint, now when empty), asked of its OCSP responder or read from its CRLs. The
	/// issuer is the second certificate when it issued the first, else the chain's certificate whose subject is the issuer.
	/// A revoked certificate is an error; so is one whose status cannot be had when strict (CertificateManager passes true).
	/// </summary>
	internal static partial class CertificateHelper
	{
		// CertificateManager's CheckOCSP: the status from the responder at url, else at the certificate's AIA OCSP address
		public static void CheckOcsp(CertificateHandle certificate, CertificateHandle issuer, ObjectList3 chain, string url, bool strict, string timePoint)
		{
			X509Certificate target = ReadCertificate(certificate);
			X509Certificate issuing = FindIssuer(target, issuer, chain);
			if (string.IsNullOrEmpty(url))
			{
				url = AccessLocation(target, X509ObjectIdentifiers.OcspAccessMethod);
			}
			if (issuing == null || string.IsNullOrEmpty(url))
			{
				Unchecked(strict, "OCSP", issuing == null ? "the issuer certificate was not found" : "no OCSP responder is named");
				return;
			}
			CertificateID id = new CertificateID(CertificateID.HashSha1, issuing, target.SerialNumber);
			OcspReqGenerator generator = new OcspReqGenerator();
			generator.AddRequest(id);
			byte[] answer;
			try
			{
				using (HttpClient client = new HttpClient())
				{
					ByteArrayContent content = new ByteArrayContent(generator.Generate().GetEncoded());
					content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/ocsp-request");
					HttpResponseMessage response = client.PostAsync(url, content).GetAwaiter().GetResult();
					answer = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
				}
			}
			catch (Exception e)
			{
				Unchecked(strict, "OCSP", e.Message);
				return;
			}
			OcspResp ocsp = new OcspResp(answer);
			BasicOcspResp basic = ocsp.Status == OcspRespStatus.Successful ? ocsp.GetResponseObject() as BasicOcspResp : null;
			if (basic == null)
			{
				Unchecked(strict, "OCSP", "the responder answered with status " + ocsp.Status);
				return;
			}
			DateTime when = TimePoint(timePoint);
			foreach (SingleResp single in basic.Responses)
			{
				if (!single.GetCertID().Equals(id))
				{
					continue;
				}
				object status = single.GetCertStatus();
				if (status is RevokedStatus && ((RevokedStatus)status).RevocationTime <= when)
				{
					throw new EdiException("The certificate was revoked on " + ((RevokedStatus)status).RevocationTime.ToString("u") + " (OCSP).");
				}
				if (status is UnknownStatus)
				{
					Unchecked(strict, "OCSP", "the responder does not know the certificate");
				}
				return;
			}
			Unchecked(strict, "OCSP", "the responder gave no status of the certificate");
		}

		// CertificateManager's CheckCRL: the certificate looked up in the CRL at url, else at its CRL distribution points; the
		// second argument is 0 at CertificateManager's only call and no caller tells another value
		public static void CheckCrl(CertificateHandle certificate, int flags, CertificateHandle issuer, ObjectList3 chain, string url, bool strict, string timePoint)
		{
			X509Certificate target = ReadCertificate(certificate);
			X509Certificate issuing = FindIssuer(target, issuer, chain);
			System.Collections.Generic.List<string> locations = new System.Collections.Generic.List<string>();
			if (!string.IsNullOrEmpty(url))
			{
				locations.Add(url);
			}
			else
			{
				foreach (object point in certificate.GetCrlDistributionPoints())
				{
					locations.Add((string)point);
				}
			}
			DateTime when = TimePoint(timePoint);
			bool read = false;
			foreach (string location in locations)
			{
				X509Crl crl;
				try
				{
					using (HttpClient client = new HttpClient())
					{
						crl = new X509CrlParser().ReadCrl(client.GetByteArrayAsync(location).GetAwaiter().GetResult());
					}
					if (issuing != null)
					{
						crl.Verify(issuing.GetPublicKey());
					}
				}
				catch (Exception)
				{
					continue;
				}
				read = true;
				X509CrlEntry entry = crl.GetRevokedCertificate(target.SerialNumber);
				if (entry != null && entry.RevocationDate <= when)
				{
					throw new EdiException("The certificate was revoked on " + entry.RevocationDate.ToString("u") + " (CRL).");
				}
			}
			if (!read)
			{
				Unchecked(strict, "CRL", "no CRL could be read");
			}
		}

		// The certificate of a handle (its DER, PEM when the store gives PEM)
		private static X509Certificate ReadCertificate(CertificateHandle handle)
		{
			return new X509CertificateParser().ReadCertificate(handle.GetCertificateBytes());
		}

		private static X509Certificate FindIssuer(X509Certificate target, CertificateHandle issuer, ObjectList3 chain)
		{
			System.Collections.Generic.List<CertificateHandle> candidates = new System.Collections.Generic.List<CertificateHandle>();
			candidates.Add(issuer);
			foreach (object item in chain)
			{
				candidates.Add((CertificateHandle)item);
			}
			foreach (CertificateHandle candidate in candidates)
			{
				if (candidate == null || candidate.GetCertificateBytes().Length == 0)
				{
					continue;
				}
				X509Certificate certificate = ReadCertificate(candidate);
				if (certificate.SubjectDN.Equivalent(target.IssuerDN) && !(certificate.Equals(target) && !target.SubjectDN.Equivalent(target.IssuerDN)))
				{
					return certificate;
				}
			}
			return null;
		}

		// The URI of an access method (OCSP) in the certificate's Authority Information Access
		private static string AccessLocation(X509Certificate certificate, DerObjectIdentifier method)
		{
			Org.BouncyCastle.Asn1.Asn1OctetString value = certificate.GetExtensionValue(X509Extensions.AuthorityInfoAccess);
			if (value == null)
			{
				return null;
			}
			foreach (Org.BouncyCastle.Asn1.X509.AccessDescription description in Org.BouncyCastle.Asn1.X509.AuthorityInformationAccess.GetInstance(Asn1Object.FromByteArray(value.GetOctets())).GetAccessDescriptions())
			{
				if (description.AccessMethod.Equals(method) && description.AccessLocation.TagNo == Org.BouncyCastle.Asn1.X509.GeneralName.UniformResourceIdentifier)
				{
					return description.AccessLocation.Name.ToString();
				}
			}
			return null;
		}

		private static DateTime TimePoint(string timePoint)
		{
			return string.IsNullOrEmpty(timePoint) ? DateTime.UtcNow : DateFormatter.w(timePoint).ToUniversalTime();
		}

		private static void Unchecked(bool strict, string method, string reason)
		{
			if (strict)
			{
				throw new EdiException("The certificate's revocation status could not be checked (" + method + "): " + reason + ".");
			}
		}
	}
}
