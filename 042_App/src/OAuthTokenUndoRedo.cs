/*
 * Swaps the OAuth token of the web service connection that owns a model file, as one undoable
 * step. Do drops the old token from the project's list and installs the new one on the connection;
 * UnDo does the same with the roles switched. Either token may be null: a null incoming token
 * clears the connection's token and id, and a null outgoing token means nothing is removed. Each
 * direction ends by saving the project's tokens through the persistence layer.
 */
using App.Views;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.UndoRedo;
using System.Linq;

#region Class

internal sealed class OAuthTokenUndoRedo : UndoRedoBase
{
   #region Fields

   private readonly ProjetDataDC _ProjetDataDC;

   private readonly TokenOAuth _NewTokenOAuth;

   private readonly TokenOAuth _OldTokenOAuth;

   private readonly ModeleFichier _ModeleFichier;

   #endregion Fields

   #region Constructors

   public OAuthTokenUndoRedo(ProjetDataDC projetDataDC, TokenOAuth newTokenOAuth, TokenOAuth oldTokenOAuth
                             , ModeleFichier modeleFichier)
   {
      _ProjetDataDC = projetDataDC;
      _ModeleFichier = modeleFichier;
      _OldTokenOAuth = oldTokenOAuth;
      _NewTokenOAuth = newTokenOAuth;
   }
   #endregion

   #region Methods

   //*******************************************************************
   protected override void InternalDo()
   {
      _ProjetDataDC.NotifierPropriete(true);

      if (_OldTokenOAuth != null)
      {
         // RemoveAll matches on identifier, so every entry with that identifier is removed, not
         // just the stored instance.
         _ProjetDataDC.ObjetBinded.Tokens.RemoveAll(t => t.Identifiant == _OldTokenOAuth.Identifiant);
      }

      // The owning connection is looked up again on each call rather than kept in a field.
      ConnexionWebService connexionWebService = _ModeleFichier.GetConnexionWebServiceParent();

      if (_NewTokenOAuth != null)
      {
         _ProjetDataDC.ObjetBinded.Tokens.Add(_NewTokenOAuth);
         // The connection keeps its own TokenOAuth object, and the new token is passed to that
         // object's Copy method instead of being assigned to the connection.
         connexionWebService.TokenOAuth.Copy(_NewTokenOAuth, CopyArgs.Defaut);

         connexionWebService.IdTokenOAuth = _NewTokenOAuth.Identifiant;

         // First throws if no connection item in the project is bound to this connection.
         ItemProjetHelper2.EnumererItems(_ProjetDataDC.Liste).OfType<ConnexionItemVM>().First(g => g.ObjetBinded == connexionWebService).IsModified = true;
      }
      else
      {
         connexionWebService.TokenOAuth = new TokenOAuth();
         connexionWebService.IdTokenOAuth = string.Empty;
      }

      _ProjetDataDC.GetManagerProjetClient().PersistanceProjet.GetPersistance().EnregistrerTokensOAuth(_ProjetDataDC.ObjetBinded);
   }

   //*******************************************************************
   protected override void InternalUnDo()
   {
      _ProjetDataDC.NotifierPropriete(true);

      if (_NewTokenOAuth != null)
      {
         _ProjetDataDC.ObjetBinded.Tokens.RemoveAll(t => t.Identifiant == _NewTokenOAuth.Identifiant);
      }

      ConnexionWebService connexionWebService = _ModeleFichier.GetConnexionWebServiceParent();

      if (_OldTokenOAuth != null)
      {
         _ProjetDataDC.ObjetBinded.Tokens.Add(_OldTokenOAuth);
         connexionWebService.TokenOAuth.Copy(_OldTokenOAuth, CopyArgs.Defaut);

         connexionWebService.IdTokenOAuth = _OldTokenOAuth.Identifiant;
      }
      else
      {
         connexionWebService.TokenOAuth = new TokenOAuth();
         connexionWebService.IdTokenOAuth = string.Empty;
      }

      _ProjetDataDC.GetManagerProjetClient().PersistanceProjet.GetPersistance().EnregistrerTokensOAuth(_ProjetDataDC.ObjetBinded);
   }

   //*******************************************************************
   protected override bool InternalIsUtile()
   {
      return true;
   }

   //*******************************************************************
   public override string GetLibelle()
   {
      return MyTranslation.FW.Traduction.rs_ModificationDuCompteOneDrive;
   }

   #endregion Methods
}
#endregion Class
