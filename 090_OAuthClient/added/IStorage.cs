namespace OAuthClient
{
	/// <summary>
	/// What the provider keeps in a context or connection state: the storages (StorageBase subclasses) and the
	/// operations' saved states (IteratorHolder, TokenListState, XmlIndexState, ...). Each state frees itself under
	/// its own name (Release, Reset, ClearValue, ...), and no caller names a member of IStorage.
	/// </summary>
	internal interface IStorage
	{
	}
}
