// Stand-in of the licence client's string hider: c.da(int) returns the error texts of the licence persistence client
// (ServicePersistanceLicenceGRPC) under numbers that can't be read off the code; it returns "" (see README, hidden strings).
internal static class c
{
    internal static string da(int id) => string.Empty;
}
