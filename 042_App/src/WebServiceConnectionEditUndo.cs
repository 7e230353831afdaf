/*
 * Undoable edit of a project connection's settings. The constructor snapshots the web service
 * connection's current values, including new MyURL objects with their parameter lists and a copy
 * of the weekly recurrence days, and also captures the editor's parameter objects and selected
 * weekdays. Do writes the editor's values onto the live connection, Undo writes the snapshot back,
 * and both then refresh the interface through RefreshIHMPostUndoOuRedo. When the bound object is a
 * database connection the constructor stops after creating the three empty parameter lists,
 * leaving the other snapshot fields at their defaults.
 */
using System;
using System.Linq;
using App.Views;
using MyData.RUI.VueModele;
using GalroVik.FW.Authentification;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

   internal sealed partial class WebServiceConnectionEditUndo : UndoRedoBase
   {
      private readonly ProjetDataDC _Projet;
      private readonly ConnexionWebServiceEditionVM	_ConnexionEditeur;
      private readonly ConnexionItemVM			_ConnexionPersonnalisee;

      private readonly string _NomInitial;
      private readonly string _DescriptionInitiale;
      private readonly TimeSpan _TimeOutInitial;
      private readonly MyURL _BaseURLInitial;
      private readonly EnumTypeAuthentification _TypeAuthentificationInitial;
      private readonly EnumMethodeWebService _MethodeOAuthInitial;
      private readonly MyURL _URLAuthentificationInitial;
      private readonly MyURL _URLTokenInitial;
      private readonly string _URLRetourInitial;
      private readonly string _NomClientInitial;
      private readonly int _RecurrenceInitiale;
      private readonly System.Collections.Generic.List<DayOfWeek> _RecurrenceHebdomadaireInitiale;
      /// <summary>
      /// Weekdays selected in the editor at construction time, so every redo reapplies the same
      /// days even if the editor changes later.
      /// </summary>
      private readonly System.Collections.Generic.List<DayOfWeek> _RecurrenceHebdomadaireEditee;
      /// <summary>
      /// These three lists hold the editor's bound parameter objects as of construction and feed
      /// the address copies in Do.
      /// </summary>
      private readonly System.Collections.Generic.List<ParametreWebService> _ParametresURLInitiaux;
      private readonly System.Collections.Generic.List<ParametreWebService> _ParametresURLAuthentificationInitiaux;
      private readonly System.Collections.Generic.List<ParametreWebService> _ParametresURLTokenInitiaux;
      private readonly string _LoginInitial;
      private readonly string _PasswordCryptedInitial;
      private readonly bool _IsOAuth2AuthNavDefautInitial;

      internal WebServiceConnectionEditUndo(ProjetDataDC projet, ConnexionWebServiceEditionVM connexionEditeur, ConnexionItemVM connexionPersonnalisee)
      {
         _Projet                 = projet;
         _ConnexionEditeur       = connexionEditeur;
         _ConnexionPersonnalisee = connexionPersonnalisee;

         // Created before the early return below, so these lists are never null even for a
         // database connection.
         _ParametresURLInitiaux						= new System.Collections.Generic.List<ParametreWebService>();
         _ParametresURLAuthentificationInitiaux		= new System.Collections.Generic.List<ParametreWebService>();
         _ParametresURLTokenInitiaux				= new System.Collections.Generic.List<ParametreWebService>();


         if (_ConnexionPersonnalisee.ObjetBinded.IsConnexionDatabase)
            return;

         ConnexionWebService web = (ConnexionWebService)_ConnexionPersonnalisee.ObjetBinded;

         _NomInitial							= web.Nom;
         _DescriptionInitiale				= web.Description;
         _TimeOutInitial					= web.TimeOut;
         // Address and HTTP method are captured into a new MyURL with its own list, which
         // Cloneur.CopyList then fills from the live parameters, so Undo does not read from the
         // object it is restoring.
         _BaseURLInitial					= new MyURL() { URL = web.BaseURLDonnees.URL, MethodeHttp = web.BaseURLDonnees.MethodeHttp, Parametres = new System.Collections.Generic.List<ParametreWebService>() };
         Cloneur.CopyList(_BaseURLInitial.Parametres, web.BaseURLDonnees.Parametres);

         _URLRetourInitial					= web.URLRetour;
         _TypeAuthentificationInitial		= web.TypeAuthentification;
         _MethodeOAuthInitial				= web.MethodeOAuth;
         // These two get fresh MyURL copies as well, so later edits to the live objects do not
         // reach the undo state.
         _URLAuthentificationInitial		= new MyURL() { URL = web.URLAuthentification.URL, MethodeHttp = web.URLAuthentification.MethodeHttp, Parametres = new System.Collections.Generic.List<ParametreWebService>() };
         Cloneur.CopyList(_URLAuthentificationInitial.Parametres, web.URLAuthentification.Parametres);
         _URLTokenInitial					= new MyURL() { URL = web.URLToken.URL, MethodeHttp = web.URLToken.MethodeHttp, Parametres = new System.Collections.Generic.List<ParametreWebService>() };
         Cloneur.CopyList(_URLTokenInitial.Parametres, web.URLToken.Parametres);

         // _NomClientInitial holds the connection's IdTokenOAuth, restored into that property by
         // Undo.
         _NomClientInitial					= web.IdTokenOAuth;

         _RecurrenceInitiale				= web.Recurrence;
         _RecurrenceHebdomadaireInitiale	= new System.Collections.Generic.List<DayOfWeek>();
         // Copied into a new list because Do and Undo clear the live list before refilling it;
         // keeping a reference would empty the snapshot.
         _RecurrenceHebdomadaireInitiale.AddRange(web.RecurrenceHebdomadaire);
         _RecurrenceHebdomadaireEditee		= _ConnexionEditeur.ListJourSemaine.Where(j => j.IsSelected).Select(j => j.Valeur).ToList();

         // Unlike the URL snapshots, these come from the editor view model, not from the
         // connection.
         foreach (ParametreWebServiceEditionVM p in _ConnexionEditeur.Parametres)
            _ParametresURLInitiaux.Add(p.ObjetBinded);

         foreach (ParametreWebServiceEditionVM p in _ConnexionEditeur.ParametresAuthentification)
            _ParametresURLAuthentificationInitiaux.Add(p.ObjetBinded);

         foreach (ParametreWebServiceEditionVM p in _ConnexionEditeur.ParametresToken)
            _ParametresURLTokenInitiaux.Add(p.ObjetBinded);

         _LoginInitial						= web.Login;
         _PasswordCryptedInitial			= web.PasswordCrypted;
         _IsOAuth2AuthNavDefautInitial		= web.IsOAuth2AuthNavDefaut;


      }

      /// <summary>
		/// Modifie la connexion existante
		/// </summary>
		protected override void InternalDo()
		{
			// The name goes through the view model while the other settings are written to its
			// bound object.
			_ConnexionPersonnalisee.Nom = _ConnexionEditeur.Nom;
			_ConnexionPersonnalisee.ObjetBinded.Description = _ConnexionEditeur.Description;
			_ConnexionPersonnalisee.ObjetBinded.TimeOut		= _ConnexionEditeur.TimeOut;

			ConnexionWebService web							= (ConnexionWebService)_ConnexionPersonnalisee.ObjetBinded;
			// Each CopyMyURL call receives a live address, the editor's value for it, and the
			// parameter list captured at construction.
			this.CopyMyURL(web.BaseURLDonnees,				_ConnexionEditeur.BaseUrlDonnees,		_ParametresURLInitiaux);
			this.CopyMyURL(web.URLAuthentification,			_ConnexionEditeur.URLAuthentification,	_ParametresURLAuthentificationInitiaux);
			this.CopyMyURL(web.URLToken,					_ConnexionEditeur.URLToken,				_ParametresURLTokenInitiaux);

			// Authentication type and OAuth method are read from the editor's Connexion object
			// rather than from editor properties.
			web.TypeAuthentification						= _ConnexionEditeur.Connexion.TypeAuthentification;
			web.MethodeOAuth								= _ConnexionEditeur.Connexion.MethodeOAuth;
			// Set after the address copies, so this HTTP method is the one the base address ends
			// up with.
			web.BaseURLDonnees.MethodeHttp					= _ConnexionEditeur.Connexion.BaseURLDonnees.MethodeHttp;

			web.URLRetour									= _ConnexionEditeur.URLRetour;
			web.IdTokenOAuth								= _ConnexionEditeur.IdTokenOAuth;


			web.Recurrence									= _ConnexionEditeur.Recurrence;

			// Clear then AddRange replaces the days, so repeated redo never accumulates
			// duplicates.
			web.RecurrenceHebdomadaire.Clear();
			web.RecurrenceHebdomadaire.AddRange(_RecurrenceHebdomadaireEditee);

			web.Login										= _ConnexionEditeur.Login;
			// The password is copied in its stored PasswordCrypted form; nothing here encrypts or
			// decrypts it.
			web.PasswordCrypted								= _ConnexionEditeur.PasswordCrypted;
			web.IsOAuth2AuthNavDefaut						= _ConnexionEditeur.IsOAuth2AuthNavDefaut;

		}

		/// <summary>
		/// Annule la modification
		/// </summary>
		protected override void InternalUnDo()
		{
			// Mirrors Do field by field, taking each value from the construction snapshot instead
			// of the editor.
			_ConnexionPersonnalisee.Nom = _NomInitial;
			_ConnexionPersonnalisee.ObjetBinded.Description = _DescriptionInitiale;
			_ConnexionPersonnalisee.ObjetBinded.TimeOut		= _TimeOutInitial;

			ConnexionWebService web							= (ConnexionWebService)_ConnexionPersonnalisee.ObjetBinded;
			// Each address is restored from the copied snapshot taken at construction.
			this.CopyMyURL(web.BaseURLDonnees,				_BaseURLInitial.URL,					_BaseURLInitial.Parametres);
			this.CopyMyURL(web.URLAuthentification,			_URLAuthentificationInitial.URL,		_URLAuthentificationInitial.Parametres);
			this.CopyMyURL(web.URLToken,					_URLTokenInitial.URL,					_URLTokenInitial.Parametres);

			web.URLRetour									= _URLRetourInitial;
			web.TypeAuthentification						= _TypeAuthentificationInitial;
			web.MethodeOAuth								= _MethodeOAuthInitial;
			// Restored after the address copies, so the snapshot's HTTP method is the final value.
			web.BaseURLDonnees.MethodeHttp					= _BaseURLInitial.MethodeHttp;
			
			web.IdTokenOAuth								= _NomClientInitial;

			web.Recurrence									= _RecurrenceInitiale;
			// Same clear-and-refill as Do, from the copy taken at construction.
			web.RecurrenceHebdomadaire.Clear();
			web.RecurrenceHebdomadaire.AddRange(_RecurrenceHebdomadaireInitiale);

			web.Login										= _LoginInitial;
			web.PasswordCrypted								= _PasswordCryptedInitial;
			web.IsOAuth2AuthNavDefaut						= _IsOAuth2AuthNavDefautInitial;

		}

		protected override void InternalPostDo()
		{
			// The base post-step runs before the interface refresh, both after redo and after
			// undo.
			base.InternalPostDo();
			RefreshIHMPostUndoOuRedo();
		}

		protected override void InternalPostUnDo()
		{
			base.InternalPostUnDo();
			RefreshIHMPostUndoOuRedo();
		}

		protected override bool InternalIsUtile()
		{
			// Always kept in the undo history, even when the edit changed nothing.
			return true;
		}

		public override string GetLibelle()
		{
			// Reads the current name, so the label shows whichever name is in place after the last
			// do or undo.
			return String.Format(Traduction.rs_ModificationDeLaConnexion0, _ConnexionPersonnalisee.Nom);
		}
	}
