namespace OAuthClient{
  internal class FileSizeAlias:FileSizeFormatter2{ 
  }
}
