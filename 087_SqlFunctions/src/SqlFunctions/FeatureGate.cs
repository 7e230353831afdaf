/*
 * Answers feature checks by integer code. Most known codes are always enabled, while two depend on
 * whether the current host reports itself as the desktop server.
 */
using System;
using SqlFunctions;
namespace SqlFunctions {
    internal sealed class FeatureGate
	{ 
		/// <summary>
		/// Codes 6 and 11 have no constant and fall to the default case in IsFeatureEnabled.
		/// </summary>
		internal const int mirorel_product_MelmeTro = 1;
		internal const int mirorel_product_MelmeTroConnect = 2;
		internal const int mirorel_product_ArcKeyWord = 3;
		internal const int mirorel_codebase_MelmeTroMobile = 4;
		internal const int mirorel_codebase_MelmeTroServiceBus = 5;
		internal const int mirorel_codebase_MelmeTroService = 7;
		internal const int mirorel_codebase_MelmeTroServer = 8;
		internal const int mirorel_type_server_has_dlp_support = 9;
		internal const int mirorel_codebase_MelmeTroGeneric = 10;
		internal const int mirorel_codebase_MelmeTroDesktop = 12;

		/// <summary>
		/// True only when a current host exists and the string it yields for SERVER_SOFTWARE starts
		/// with the desktop server prefix; with no host the answer is false.
		/// </summary>
		internal static bool IsDesktopServer()
		{
			HttpContext _cd = HostLocator.GetCurrentHost();
			if(_cd != null)
			{
				if(_cd.F().P("SERVER_SOFTWARE").StartsWith("MelmeTro Desktop Server"))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 1 if this is MelmeTro
		/// 2 if this is MelmeTro Connect
		/// </summary>
		internal static bool IsFeatureEnabled(int type)
		{
			// Code 1 is the inverse of IsDesktopServer and code 9 equals it. The other listed
			// codes are always true, and unlisted codes such as 6 or 11 are false.
			bool _val = false;
			switch(type)
			{
				case mirorel_product_MelmeTro:
					if(IsDesktopServer())
					{
						_val = false;
					}
					else
					{
						_val = true;
					}
					break;

				case mirorel_product_MelmeTroConnect:
					_val = true;
					break;
				
				case mirorel_codebase_MelmeTroServer:
					_val = true;
					break;

				case mirorel_product_ArcKeyWord:
					_val = true;
					break;

				case mirorel_codebase_MelmeTroMobile:
					_val = true;
					break;

				case mirorel_codebase_MelmeTroServiceBus:
					_val = true;
					break;

				case mirorel_codebase_MelmeTroService:
					_val = true;
					break;
				
				case mirorel_codebase_MelmeTroGeneric:
					_val = true;
					break;

				case mirorel_codebase_MelmeTroDesktop:
					_val = true;
					break;

				case mirorel_type_server_has_dlp_support:
					if(IsDesktopServer())
					{
						_val = true;
					}
					else
					{
						_val = false;
					}
					break;
				default:
					_val = false;
					break;
			}

			return _val;
		}

	}//End of class
}//End of namespace
