/*
 * Holds a service entry: name and protocol strings, a short port, and an int aliases field.
 */
namespace nsoftware.Sys.Internal.Public;

[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal struct servent
{
	public string name;

	public int aliases;

	public short port;

	public string protocol;
}
