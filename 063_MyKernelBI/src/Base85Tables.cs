/// <summary>
/// Holds the powers of 85, from 85^4 down to 1, in descending order.
/// </summary>
internal static class Base85Tables
{
   static readonly uint[] _rc = new[]
   {
      52200625u, 614125u, 7225u, 85u, 1u
   };
}
