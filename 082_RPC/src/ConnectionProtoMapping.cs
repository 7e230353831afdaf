/// <summary>
/// Conversion des connexions en messages transmis au client.
/// </summary>
internal static class ConnectionProtoMapping
{
}
