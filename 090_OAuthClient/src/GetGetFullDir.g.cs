namespace OAuthClient{
  internal class AbsolutePathAlias:AbsolutePathFormatter{ 
  }
}
