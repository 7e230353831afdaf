namespace OAuthClient{
  internal class FileExtensionAlias:FileExtensionFormatter{ 
  }
}
