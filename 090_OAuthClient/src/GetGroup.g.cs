namespace OAuthClient{
  internal class UnnamedFormatterAlias:IsGreaterFormatter{ 
  }
}
