namespace OAuthClient{
  internal class DirectoryNameAlias:DirectoryNameFormatter{ 
  }
}
