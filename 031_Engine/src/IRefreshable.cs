/// <summary>
/// Element rafraichissable
/// </summary>
internal interface IRefreshable
{
	/// <summary>
	/// Rafraichit l'element
	/// </summary>
	void Refresh();
}
