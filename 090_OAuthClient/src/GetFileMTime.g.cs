namespace OAuthClient{
  internal class FileLastWriteTimeAlias:FileLastWriteTimeFormatter{ 
  }
}
