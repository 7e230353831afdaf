namespace OAuthClient{
  internal class FileNameAlias:FileNameFormatter{ 
  }
}
