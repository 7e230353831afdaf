// The short names that callers use on IRequestBody, the driver's byte stream (System.IO.Stream
// under that name, added/Runtime/RequestBody.cs): d reads into a buffer (the count read, 0 or less at the
// end), S writes from one, W reads what is left, OUV closes.
namespace ODataProvider {
    internal static class RequestBodyNames {
        public static int d(this System.IO.Stream stream, byte[] buffer, int offset, int count) { return stream.Read(buffer, offset, count); }

        public static void S(this System.IO.Stream stream, byte[] buffer, int offset, int count) { stream.Write(buffer, offset, count); }

        public static byte[] W(this System.IO.Stream stream) {
            using (System.IO.MemoryStream copy = new System.IO.MemoryStream()) {
                stream.CopyTo(copy);
                return copy.ToArray();
            }
        }

        public static void OUV(this System.IO.Stream stream) { stream.Close(); }
    }
}
