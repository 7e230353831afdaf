using System;
using System.Collections;

namespace DataAccess
{
	/// <summary>
	/// A certificate store as CertificateHandle and CertificateManager use it, which no part declares (its implementers
	/// TokenStoreProvider, PfxCertificateStore, SystemStoreProvider and FileStoreProvider; PfxCertificateStore's overrides give the
	/// readable members' shapes): LoadStore opens it, tP and WH find a certificate's record (ClientInfo) by subject and
	/// data or by thumbprint, Wc its chain, sN the store's attributes, st its native handle, the private key's PEM, key
	/// object and type, the key's presence, the certificate data, ListCertificates writes its certificates to a manager;
	/// sX, Dispose and Close release it (CertificateHandle.Dispose calls sX then Dispose).
	/// </summary>
	internal interface IStoreProvider
	{
		void LoadStore(int dataType, byte[] store, string pass);
		ClientInfo tP(string subjectName, byte[] certData);
		ClientInfo tP(string subjectName, string certData);
		ClientInfo WH(string thumbprint);
		CertificateHandle[] Wc(string resource);
		Hashtable sN();
		IntPtr st();
		string GetPrivateKeyPem(string name);
		string GetCertificateData(string name, byte[] keyID);
		int GetKeyType();
		PublicKeyInfo GetPrivateKey(string name);
		AsymmetricKey FindCertificate(string name, byte[] keyID);
		bool ContainsKey(string name);
		void ListCertificates(CertificateManager list);
		void sX();
		void Dispose();
		void Close();
	}

	/// <summary>A store's private key object (IStoreProvider.GetPrivateKey): its callers cast it to the RSA, DSA, ECDSA and EdDSA private keys and call nothing on it.</summary>
	internal interface PublicKeyInfo
	{
	}

	/// <summary>A store's public key object (IStoreProvider.FindCertificate): its callers cast it to RsaKey, DsaKey, EcKey and EdKey and call nothing on it.</summary>
	internal interface AsymmetricKey
	{
	}
}
