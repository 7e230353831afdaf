using System.Collections.Generic;

namespace DataAccess
{
	internal static partial class CertificateHelper
	{
		// PfxCertificateStore.GetPrivateKey's EC and EdDSA keys: the key U read from the PKCS#8 bytes, as the key model's private
		// key object (R); the second argument is the store's ScratchBuffer, which PfxCertificateStore declares and no one fills
		public static StoreKeyReader bo(PublicKeyInfo2 key, byte[] scratch) { return new StoreKeyReader(key); }

		// PfxCertificateStore.FindCertificate, which takes the last entry that matches ("*" the last of all): the entries put in
		// chain order, each after its issuer, so the end-entity certificate comes last
		public static void jT(ObjectList3 entries)
		{
			List<StoreCertificateEntry> pending = new List<StoreCertificateEntry>();
			for (int i = 0; i < entries.Count; i++)
			{
				pending.Add((StoreCertificateEntry)entries[i]);
			}
			entries.Clear();
			while (pending.Count > 0)
			{
				int next = 0;
				for (int i = 0; i < pending.Count; i++)
				{
					if (!pending.Exists(other => other != pending[i] && other.doj.Certificate.Subject == pending[i].doj.Certificate.Issuer))
					{
						next = i;
						break;
					}
				}
				entries.Add(pending[next]);
				pending.RemoveAt(next);
			}
		}
	}

	/// <summary>A store key read into the key model (CertificateHelper.bo): R its private key object.</summary>
	internal sealed class StoreKeyReader
	{
		private readonly PublicKeyInfo2 key;

		public StoreKeyReader(PublicKeyInfo2 key) { this.key = key; }

		public PublicKeyInfo R() { return CertificateHelper.ToPrivateKey(key.PrivateKey); }
	}
}
