// IRequestBody, the driver's byte stream (a request or response body, a user-defined views file, a
// binary column's value), as 090's BinaryValue is: the file services hand out
// plain streams that callers cast to it and back to Stream, so it is System.IO.Stream under that
// name (its short names are in src/ODataProvider/RequestBodyNames.cs).
// FileRequestBody, the body that RequestConfig.SetAttachFile sends: the file at a path, opened for
// reading (a file that cannot be opened throws, which the caller reports).
global using IRequestBody = System.IO.Stream;

namespace ODataProvider {
    internal sealed class FileRequestBody : System.IO.FileStream {
        public FileRequestBody(string path) : base(path, System.IO.FileMode.Open, System.IO.FileAccess.Read) { }
    }

    // HandlerFactory.S, the trust store of a request's connection settings, as 088's readable twin
    // SslComponentAccessor.ValidatorFor gives it at the same place (HttpRequestConfig's SetTrustStore): the
    // store that holds no certificates (NullTrustStore).
    internal static partial class HandlerFactory {
        public static IParameterBinder S(DataRow2 settings) { return NullTrustStore.Instance; }
    }

    public static partial class StringUtil {
        /// <summary>The texts as a list (088's MO at the same places: the masked URL parameters and response attributes).</summary>
        public static ItemList2<string> GC(params string[] items) { return new ItemList2<string>(items); }
    }
}
