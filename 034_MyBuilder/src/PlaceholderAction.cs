/// <summary>
/// Command with only a base name and no behaviour of its own.
/// </summary>
internal sealed class PlaceholderAction : CommandBase
{
	internal PlaceholderAction() : base("PlaceholderAction")
	{
	}
}
