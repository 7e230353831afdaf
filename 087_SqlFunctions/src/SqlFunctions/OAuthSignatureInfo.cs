namespace SqlFunctions
{
	/// <summary>
	/// What OAuthContext.GetSignatureInfo hands out: OAuthHelper tells it a step of the sign-in with the context
	/// (OnAuthStage(context, AuthStage.BeforeAccessToken)); 090's twin OAuthTokenCache.Update(settings, TokenCacheState) and
	/// 088's IMergeHandler.Notify(settings, MergeTarget) at the same step. Nothing in 087 sets one, so nothing implements it.
	/// </summary>
	internal interface OAuthSignatureInfo
	{
		// 090's OAuthTokenCache.Update
		void OnAuthStage(OAuthContext context, AuthStage stage);
	}

	/// <summary>The steps OAuthSignatureInfo is told of (090's TokenCacheState, 088's MergeTarget): the one OAuthHelper names.</summary>
	internal enum AuthStage
	{
		BeforeAccessToken
	}
}
