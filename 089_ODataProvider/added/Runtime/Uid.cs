// The OFTP helper Uid, with what ErrorReport calls: N(code), the end-session reason code as the two
// digits of an ESID command; N(code, text), its reason text: the text given, else the meaning of the
// code as the session reads an ESID it receives (OftpSession2.HandleEndSession).
namespace ODataProvider {
    internal static partial class Uid {
        public static string N(int code) { return code.ToString("00"); }

        public static string N(int code, string text) {
            if (!string.IsNullOrEmpty(text)) return text;
            switch (code) {
                case 1: return "Command not recognized.";
                case 2: return "Protocol violation.";
                case 3: return "Invalid client SSID code.";
                case 4: return "Invalid client password.";
                case 5: return "Local site emergency close down.";
                case 6: return "Command contained invalid data.";
                case 7: return "Exchange Buffer size error.";
                case 8: return "Resources not available.";
                case 9: return "Timeout.";
                case 10: return "Mode or capabilities incompatible.";
                case 11: return "Invalid challenge response.";
                case 12: return "Secure authentication requirements incompatible";
                default: return "Unspecified OFTP protocol error.";
            }
        }
    }
}
