using System;
using MyException.FW.Classe;
using MyTranslation.FW;

namespace MyActiveDirectory.FW.Classe
{
	/// <summary>
	/// Reste de la classe (écrit d'après IIdentityProvider) : test de connexion au domaine
	/// </summary>
	public sealed partial class IdentityProviderActiveDirectory
	{
		/// <inheritdoc/>
		public override RetourAvecErreur TesterConnexion()
		{
			try
			{
				if( !GetPrincipal().TryGetRetour( out var principalContext ) )
					return new RetourAvecErreur( Traduction.rs_ProblemeConnexionIdentityProvider );
				using( principalContext )
					_ = principalContext.ConnectedServer;
				return RetourAvecErreur.OperationReussie;
			}
			// le domaine n'a pas pu être joint (ou la plateforme ne le permet pas)
			catch( Exception ex )
			{
				return new RetourAvecErreur( ex, false, Traduction.rs_ProblemeConnexionAuDomaine );
			}
		}
	}
}
