/*
 * Decodes a streamed CMS message until the recipient list of its enveloped data is fully parsed,
 * then reports each recipient to the protocol context. DecryptStream reads 4096-byte blocks and
 * lets headerScanner strip any header section and pick Base64 decoding. Each block then goes
 * through AppendAndDecode into the shared builder, and reading stops once the recipient set is
 * complete. ReadRecipientInfos renders each issuer name with the oidNames labels and pairs it with
 * the key material and algorithm name. Bytes the builder has not yet consumed stay in pending
 * between reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlTypes;
namespace DataAccess
{
internal sealed class CmsDecryptor2
{
	private IProtocolContext context;

	private CertBundleBuilder builder;

	private bool useRawNames;

	private byte[] pending = new byte[0];

	/// <summary>
	/// Maps attribute-type OIDs to the short labels used when issuer names are rendered; unlisted
	/// OIDs keep their dotted form.
	/// </summary>
	protected internal Hashtable oidNames = new Hashtable();

	private MimeHeaderScanner headerScanner = new MimeHeaderScanner();

	internal CmsDecryptor2(IProtocolContext d)
	{
		context = d;
		builder = new CertBundleBuilder();
		DictionaryUtil.h((IDictionary)oidNames, (object)"1.2.840.113549.1.9.1", (object)"E");
		DictionaryUtil.h((IDictionary)oidNames, (object)"2.5.4.3", (object)"CN");
		DictionaryUtil.h((IDictionary)oidNames, (object)"2.5.4.6", (object)"C");
		DictionaryUtil.h((IDictionary)oidNames, (object)"2.5.4.7", (object)"L");
		DictionaryUtil.h((IDictionary)oidNames, (object)"2.5.4.8", (object)"S");
		DictionaryUtil.h((IDictionary)oidNames, (object)"2.5.4.9", (object)"STREET");
		DictionaryUtil.h((IDictionary)oidNames, (object)"2.5.4.10", (object)"O");
		DictionaryUtil.h((IDictionary)oidNames, (object)"2.5.4.11", (object)"OU");
		DictionaryUtil.h((IDictionary)oidNames, (object)"2.5.4.12", (object)"T");
		DictionaryUtil.h((IDictionary)oidNames, (object)"2.5.4.17", (object)"PostalCode");
	}

	/// <summary>
	/// When true, the algorithm OID is reported as-is instead of being mapped through
	/// CmsStreamFilter.Y.
	/// </summary>
	public void SetUseRawNames(bool d)
	{
		useRawNames = d;
	}

	public void DecryptStream(string d, DataStream e)
	{
		Base64Decoder decoder = null;
		// flag stays true only until the first block is examined, when CmsStreamFilter.U decides
		// whether unheadered data needs Base64 decoding.
		bool flag = true;
		int num = 0;
		int num2 = 0;
		byte[] array = new byte[4096];
		try
		{
			while ((num = e.Read(array)) > 0)
			{
				if (headerScanner.C(array, 0, num))
				{
					array = headerScanner.f();
					num2 = headerScanner.n();
					num = headerScanner.i();
					// A header section found before any decoder exists can switch Base64 on, and
					// it clears flag so the content check is skipped.
					if (decoder == null && headerScanner.C())
					{
						flag = false;
						decoder = new Base64Decoder();
					}
				}
				if (flag)
				{
					if (CmsStreamFilter.U(array, num2, num))
					{
						decoder = new Base64Decoder();
					}
					flag = false;
				}
				if (decoder != null)
				{
					array = decoder.Y(array, num2, num);
					num = array.Length;
					num2 = 0;
				}
				AppendAndDecode(array, num2, num);
				num2 = 0;
				// Reading stops as soon as the recipient set is parsed, so the encrypted content
				// after it is not read here.
				if (builder.T.A is EnvelopedDataStructure envelopedData && envelopedData.r.Complete)
				{
					ReadRecipientInfos();
					break;
				}
			}
		}
		catch (System.IO.IOException ex)
		{
			throw new EdiException(ex);
		}
	}

	private void ReadRecipientInfos()
	{
		try
		{
			EnvelopedDataStructure envelopedData = (EnvelopedDataStructure)builder.T.A;
			// Only the PKCS#7 data content type is accepted.
			if (!envelopedData.B.o.Y.Equals("1.2.840.113549.1.7.1"))
			{
				throw new EdiException(10193, "Unrecognized encrypted content type.");
			}
			if (envelopedData.r.ChildCount() == 0)
			{
				throw new EdiException(10192, "No RecipientInfos specified!");
			}
			for (int i = 0; i < envelopedData.r.ChildCount(); i++)
			{
				byte[] y = ((RecipientInfoStructure)envelopedData.r.GetChild(i)).R.Content;
				string text = StringUtil2.xd(((RecipientInfoStructure)envelopedData.r.GetChild(i)).G.c.Content).ToUpper(System.Globalization.CultureInfo.InvariantCulture);
				ObjectList3 rdnSets = ((RecipientInfoStructure)envelopedData.r.GetChild(i)).G.J.a.Children;
				string text2 = "";
				string text3;
				for (int j = 0; j < rdnSets.Count; j++)
				{
					ObjectList3 rdns = ((RdnSequenceSet)rdnSets[j]).Children;
					for (int k = 0; k < rdns.Count; k++)
					{
						RelativeDistinguishedName rdn = (RelativeDistinguishedName)rdns[k];
						string text4 = rdn.attributeType.Y;
						string text5 = "";
						// Tag 30 (BMPString) is decoded as UTF-16BE, tag 12 (UTF8String) via xE,
						// and any other tag via xh.
						text5 = ((rdn.attributeValues.ExpectedTag != 30) ? ((rdn.attributeValues.ExpectedTag == 12) ? StringUtil2.xE(rdn.attributeValues.Content) : StringUtil2.xh(rdn.attributeValues.Content)) : StringUtil2.Gh(rdn.attributeValues.Content, "UTF-16BE"));
						if (DictionaryUtil.Y((IDictionary)oidNames, (object)text4) != null)
						{
							text4 = (string)DictionaryUtil.Y((IDictionary)oidNames, (object)text4);
						}
						// Each RDN is prepended, so the name comes out reversed: issuer C, O, CN
						// gives CN=..., O=..., C=..., separated by CRLF.
						text2 = text4 + "=" + text5 + ((text2.Length > 0) ? ("\r\n" + text2) : text2);
					}
				}
				text3 = envelopedData.B.q.B.Y;
				if (!useRawNames)
				{
					Asn1Element q = envelopedData.B.q.f;
					int num = 0;
					// For RC2 the key size from its parameters is passed on; other algorithms pass
					// 0.
					if (q.IsEnabled() && q is Rc2Params rc2Params)
					{
						num = rc2Params.GetKeySize();
					}
					text3 = CmsStreamFilter.Y(envelopedData.B.q.B.Y, num);
				}
				context.NA(text2, text, StringUtil2.xd(y).ToUpper(System.Globalization.CultureInfo.InvariantCulture), text3);
			}
		}
		catch (Exception ex)
		{
			// Any failure, including the checks above, is rethrown as ScpSessionException 10192,
			// with the original code appended when it is an EdiException.
			string text6 = "Unable to decrypt message: get recipient info - " + EdiException.J(ex);
			if (ex is EdiException ediException)
			{
				text6 = text6 + " (Code " + ediException.n() + ")";
			}
			throw new ScpSessionException(10192, text6);
		}
	}

	/// <summary>
	/// Joins the pending bytes with the new slice, decodes from the start, and keeps the unconsumed
	/// tail: 10 pending plus 4096 new with 4000 consumed leaves 106 in pending.
	/// </summary>
	private int AppendAndDecode(byte[] d, int e, int g)
	{
		byte[] array = new byte[pending.Length + g];
		ArrayUtil.C(pending, 0, array, 0, pending.Length);
		ArrayUtil.C(d, e, array, pending.Length, g);
		int num = builder.DecodeFrom(array, 0);
		pending = new byte[array.Length - num];
		ArrayUtil.C(array, num, pending, 0, array.Length - num);
		return num;
	}
}
}
