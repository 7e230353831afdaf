/*
 * Declares an empty session type that takes all its behavior from ContextHolder.
 */
namespace OAuthClient {
internal class SharePointSession : ContextHolder {
  public SharePointSession () : base () {}
}
}
