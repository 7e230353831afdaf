namespace DataAccess
{
	/// <summary>The listener of the JWT signers: JwtAssertionBuilder passes RsaJwsSigner a null of this type as its first argument (the listener, which RsaJwsSigner takes as an object) and calls nothing on it.</summary>
	internal interface SigningKey
	{
	}
}
