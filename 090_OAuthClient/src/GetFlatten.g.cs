namespace OAuthClient{
  internal class GenericFormatterAlias:IndexOfFormatter2{ 
  }
}
