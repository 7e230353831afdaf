internal static class ItemTableCaches
{
}
