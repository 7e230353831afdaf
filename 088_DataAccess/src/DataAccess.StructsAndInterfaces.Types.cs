namespace DataAccess
{
	// Types that only the interfaces of DataAccess.StructsAndInterfaces.cs name. No file calls a member of them or of the interfaces
	// that name them (IPathNavigator.LocateField, IFieldResolver.ResolveField, IPathRoot.GetRootInfo,
	// IMergeHandler.MergeRows), and no part or twin holds them, so they hold none.

	/// <summary>The place of a named field (IPathNavigator.LocateField, IFieldResolver.ResolveField); no caller reads it.</summary>
	internal partial class FieldLocation
	{
	}

	/// <summary>The field index of a path's root (IPathRoot.GetRootInfo); no caller reads it.</summary>
	internal partial interface IFieldIndex
	{
	}

	/// <summary>
	/// What IMergeHandler.MergeRows(OAuthSettings, MergeTarget) is told of with the settings (OAuthSettings.TokenProvider
	/// hands the handler out): 090's twin OAuthTokenCache.Update(OAuthSettings, TokenCacheState) takes an enum of the moment
	/// there (090's src/OAuthSupport.cs); OAuthFlow tells it of Authorized (through IMergeHandler.Notify, OAuthEvent
	/// its alias; 087's AuthStage.BeforeAccessToken at the same step).
	/// </summary>
	internal enum MergeTarget
	{
		Authorized
	}
}
