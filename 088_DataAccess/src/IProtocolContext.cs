namespace DataAccess
{
	/// <summary>
	/// The side of an S/MIME component that the CMS decryptors report to (CmsDecryptor, CmsDecryptor2; OftpSession2 and As2Sender
	/// hand it to their CmsStreamFilter): yv the error event with its code and text (CmsDecryptor: "Check the error event for more
	/// detailed information"), NA a recipient of the message (issuer, serial number, key id, content cipher). The members are those
	/// the decryptors call; each implementer gives them to its own event of that shape.
	/// </summary>
	internal interface IProtocolContext
	{
		void yv(int code, string description);
		void NA(string issuer, string serialNumber, string keyId, string algorithm);
	}
}
