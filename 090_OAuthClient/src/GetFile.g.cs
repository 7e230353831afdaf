namespace OAuthClient{
  internal class FileCreationTimeAlias:FileCreationTimeFormatter{ 
  }
}
