/*
 * Holds the Cloud Storage JSON API bucket base URL in a mutable static field.
 */
namespace OAuthClient
{
  internal class GoogleStorageEndpoints
  {
    public static string BaseUrl = "https://storage.googleapis.com/storage/v1/b";
  }
}
