/*
 * Checks a 32-bit checksum in two places: VerifyCrcTrailer tests the first four bytes of the block
 * returned by L(N) against cli.tI(), and FinishChecksum tests s once, finishes l when p is set,
 * and uses E so repeat calls return early.
 */
namespace SqlFunctions
{
	/// @summary
	/// Checks the GZIP CRC-32 values.
	/// 
	internal sealed class Crc32Stream
        : CrcStreamBase
	{
        /// @summary
		/// Checks the CRC value.
		/// 
		protected internal override void VerifyCrcTrailer() 
		{
            byte[] trailer = L(N);
            // The mask turns a negative int result into its unsigned value, so -1 compares as
            // 4294967295.
            long crc = m(trailer, 0, 4) & 0xffffffffL;
            m(trailer, 4, 4);
            if (crc != cli.tI()) {
                throw new CngException(127, "The CRC-32 checksum is incorrect.");
            }
		}
		
		/// @summary
		/// Validates just the checksums.
		/// 
		public override void FinishChecksum()
		{
			if (E) {
				return;
			}
			
			// A zero s skips the comparison, and the uint cast keeps a negative s from
			// sign-extending.
			if (s != 0 && cli != null && (long)(uint)s != cli.tI()) {
                throw new CngException(127, "The CRC checksum is incorrect.");
            }
			
			if (p) {
				l.FinishChecksum();
			}
			
			E = true;
		}

        static Crc32Stream()
        {
            N = 8;
        }
	}
}
