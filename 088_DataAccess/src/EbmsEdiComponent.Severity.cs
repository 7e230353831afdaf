namespace DataAccess {
  internal abstract partial class EbmsEdiComponent {
    public static string SeverityName(int severity) {
      {
        switch (severity) {
          case 0: return "WARNING";
          case 1: return "FAILURE";
          default: return "";
        }
      }
    }
  }
}
