#region Usings

using App.Views;
using MyCore.FW.Helper;
using MyData.RUI.VueModele;
using GalroVik.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

#endregion Usings

/// <summary>
/// Classe para las acciones de DESHACER/REBOGRAR en las conexiones a base de datos
/// </summary>
internal sealed partial class ConnexionEditUndoRedo : UndoRedoBase
{
    #region Variables locales

    private readonly ProjetDataDC moProjetData;

    private readonly ConnexionEditorVM moConnexionEditorVM;

    private readonly ConnexionItemVM moConnexionItemVM;

    private readonly string msDescription;
    private readonly TimeSpan moTimeOut;
    private readonly bool mbIsAliasChamp;
    private readonly bool mbIsActualiserTablesAutomatiquement;
    private readonly int miDelaiApresFermeture;
    private readonly MyDatabase.Interface.MyEnum.EnumConnexion meConnexionType;
    private readonly EnumCasseTablesChamps meCasseChampsTables;
    private readonly Dictionary<EnumSyntaxeSQL, string> mcSyntaxeSQL;
    private readonly List<BaseDeDonnee> mlBaseDeDonnees;

    #endregion Variables locales

    #region Undo

    protected override void InternalDo()
    {
        // maneja todas las propiedades que son comunes a todos los tipos de conexión
        this.moConnexionItemVM.ObjetBinded.Description = this.moConnexionEditorVM.Description;
        // A null timeout in the editor leaves the stored timeout as it is. InternalIsUtile still
        // counts a null as a change, though, because it compares the stored value with a nullable.
        if (this.moConnexionEditorVM.TimeOut != null)
        {
            this.moConnexionItemVM.ObjetBinded.TimeOut = this.moConnexionEditorVM.TimeOut.Value;
        }

        // maneja todas las propiedades que son de conexiones a base de datos
        if (this.moConnexionItemVM.ObjetBinded is not ConnexionBaseDeDonnee oConnexion)
        {
            // Anything that is not a database connection only gets its description and timeout
            // applied. The debugger stops here so the case is noticed during development.
            Debugger.Break();
            return;
        }

        oConnexion.IsAliasChamp = this.moConnexionEditorVM.GetDataVM().IsAliasChamp;
        oConnexion.IsActualiserTablesAutomatiquement = this.moConnexionEditorVM.IsActualiserTablesAutomatiquement;
        oConnexion.DelaiApresFermeture = this.moConnexionEditorVM.DelaiApresFermeture;
        oConnexion.CasseChampsTables = this.moConnexionEditorVM.GetDataVM().SelectedCasseChampsTables.Valeur;

        // si estamos agregando una conexión, guardamos la lista de bases de datos
        if (this.moConnexionEditorVM.Connexion != null)
        {
            // guardo las propiedades propias del tipo de conexión de la forma en las del objeto que se está modificando
            oConnexion.ConnexionType = this.moConnexionEditorVM.Connexion.Valeur;

            oConnexion.BaseDeDonnees.Clear();
            // Rebuilds the list from scratch in ordinal name order, so the stored order does not
            // depend on the order of the editor rows. InternalIsUtile compares databases by index,
            // so this ordering is what those index comparisons are made against.
            foreach (DatabaseSettingsVM oBaseDeDonneeVue in this.moConnexionEditorVM.BaseDeDonnees.OrderBy(pParam => pParam.Nom, StringComparer.Ordinal))
            {
                BaseDeDonnee oBaseDeDonnee;
                // CData databases are the editor's own objects, updated in place and added back,
                // so their identity survives. Every other kind is built again from its name and
                // parameters.
                if (oBaseDeDonneeVue.BaseDeDonnee is BaseDeDonneeCDataBase oBaseDeDonneeCData)
                {
                    oBaseDeDonneeCData.Nom = oBaseDeDonneeVue.Nom;

                    if (oBaseDeDonneeCData is BaseDeDonneeCDataRest oBaseDeDonneeRest)
                    {
                        oBaseDeDonneeRest.URI = oBaseDeDonneeVue.URI;
                        oBaseDeDonneeRest.ComplementURL = oBaseDeDonneeVue.ComplementURL;
                    }
                    if (oBaseDeDonneeCData is BaseDeDonneeCDataOdata oBaseDeDonneeOdata)
                    {
                        // OData keeps its address in URL, but the editor holds it in URI, the same
                        // field used for REST.
                        oBaseDeDonneeOdata.URL = oBaseDeDonneeVue.URI;
                    }
                    if (oBaseDeDonneeCData is BaseDeDonneeCDataConnectCloud oBaseDeDonneeConnectCloud)
                    {
                        // ToList takes a snapshot of the observable list, so later edits in the
                        // editor do not reach the stored list.
                        oBaseDeDonneeConnectCloud.DataSourceListe = oBaseDeDonneeVue.ListeNomConnexionConnectCloudObservable.ToList();
                        oBaseDeDonneeConnectCloud.NomDataSource = oBaseDeDonneeVue.SelectedSourceDonneesConnectCloud;
                    }

                    // se ocupa de las propiedades específicas a las conexiones CData

                    // limpia la lista de parámetros
                    oBaseDeDonneeCData.ParametreSupplementaireConnecString.Clear();
                    foreach (ParametreSupplementaireCDataVM ItemVM in oBaseDeDonneeVue.ParametreSupplementaireConnecString)
                    {
                        // agrega a la lista los que sean válidos
                        if (!StringHelper.IsStringNullOrEmpty(ItemVM.ObjetBinded.Libelle))
                        {
                            // Rows with an empty label are dropped, so a blank row in the grid
                            // never becomes a connection-string parameter.
                            oBaseDeDonneeCData.ParametreSupplementaireConnecString.Add(ItemVM.ObjetBinded);
                        }
                    }

                    oBaseDeDonneeCData.TypeAuthentification = oBaseDeDonneeVue.AuthentificationCDataVM.SelectedTypeAuthentification.Item;
                    oBaseDeDonneeCData.OAuthClientId = oBaseDeDonneeVue.AuthentificationCDataVM.ClientId;
                    oBaseDeDonneeCData.OAuthClientSecret = oBaseDeDonneeVue.AuthentificationCDataVM.ClientSecret;
                    oBaseDeDonneeCData.OAuthAccessTokenUrl = oBaseDeDonneeVue.AuthentificationCDataVM.URLAccessToken;
                    oBaseDeDonneeCData.OAuthRefreshTokenURL = oBaseDeDonneeVue.AuthentificationCDataVM.URLRefreshToken;
                    oBaseDeDonneeCData.CallbackUrl = oBaseDeDonneeVue.AuthentificationCDataVM.URLRetour;
                    oBaseDeDonneeCData.OAuthAuthorizationURL = oBaseDeDonneeVue.AuthentificationCDataVM.URLAuthentification;
                    oBaseDeDonneeCData.RecurrenceHebdomadaire.Clear();
                    // Only the checked weekdays are kept, in the order the editor lists them.
                    // InternalIsUtile compares them with SequenceEqual, so that order matters.
                    oBaseDeDonneeCData.RecurrenceHebdomadaire.AddRange(oBaseDeDonneeVue.AuthentificationCDataVM.ListJourSemaine.Where(pParam => pParam.IsSelected).Select(pParam => pParam.Valeur).ToList());
                    oBaseDeDonneeCData.Recurrence = oBaseDeDonneeVue.AuthentificationCDataVM.Recurrence;
                    oBaseDeDonneeCData.Login = oBaseDeDonneeVue.AuthentificationCDataVM.Login;
                    oBaseDeDonneeCData.PasswordCrypted = oBaseDeDonneeVue.AuthentificationCDataVM.PasswordCrypted;
                    // The token is stored as a clone, so later changes to the editor's token do
                    // not change the saved connection.
                    oBaseDeDonneeCData.SetToken(Cloneur.Cloner(oBaseDeDonneeVue.TokenOAuth));
                    oBaseDeDonneeCData.OAuthSettingsLocation = oBaseDeDonneeVue.OAuthSettingsLocation;

                    //limpia la lista de parámetros
                    oBaseDeDonneeCData.ParametreSupplementaireOAuthParams.Clear();

                    foreach (ParametreSupplementaireCDataVM ItemVM in oBaseDeDonneeVue.AuthentificationCDataVM.ParametreSupplementaireOAuthParams)
                    {
                        //agrega a la lista los que sean válidos
                        if (!StringHelper.IsStringNullOrEmpty(ItemVM.ObjetBinded.Libelle))
                        {
                            oBaseDeDonneeCData.ParametreSupplementaireOAuthParams.Add(ItemVM.ObjetBinded);
                        }
                    }

                    oBaseDeDonnee = oBaseDeDonneeCData;
                }
                else
                {
                    // A plain database takes the connection type that was just set above, so the
                    // type has to be assigned before this loop runs.
                    oBaseDeDonnee = new BaseDeDonnee(oBaseDeDonneeVue.Nom, oConnexion.ConnexionType);
                    if (oBaseDeDonneeVue.Parametres != null)
                    {
                        foreach (ConnectionParameterViewModel oItemParam in oBaseDeDonneeVue.Parametres)
                        {
                            // Dictionary-style Add, so a duplicate key among the editor parameters
                            // would throw here.
                            oBaseDeDonnee.Parametre.Add(oItemParam.Cle, oItemParam.Valeur);
                        }
                    }
                }

                if (oBaseDeDonneeVue.Variables != null)
                {
                    foreach (MyItemAvecUneRegleVM oItemVariable in oBaseDeDonneeVue.Variables.Where(pParam => pParam.IsValid))
                    {
                        // TryAdd keeps the first valid variable when a key repeats, and later
                        // duplicates are dropped without an error.
                        oBaseDeDonnee.Variables.TryAdd(oItemVariable.Clef, oItemVariable.Valeur);
                    }
                }

                oConnexion.BaseDeDonnees.Add(oBaseDeDonnee);
            }
        }

        // limpio los parámetros de la conexíon
        oConnexion.SyntaxeSQL.Clear();

        // guardo los parámetros actuales de la conexión
        if (this.moConnexionEditorVM.GetDataVM().SyntaxeSQL != null)
        {
            foreach (MyTypedItemVM<EnumSyntaxeSQL> oItemParam in this.moConnexionEditorVM.GetDataVM().SyntaxeSQL)
            {
                oConnexion.SyntaxeSQL.Add(oItemParam.Clef, oItemParam.Valeur);
            }
        }

        // Datawarehouse connections skip the driver and URL check and the connection refresh.
        if (!this.moConnexionItemVM.IsDatawarehouse)
        {
            // Fire-and-forget. The check runs in the background and can show its popup after this
            // method has already returned.
            this.GestionnaireURLNonTrouvéEPURE();
            this.MettreAJourLaConnexion(true);
        }
    }

    /// <summary>
    /// Restores the values captured in the fields. The restored databases are the same saved
    /// instances, so any changes made to them in place are not reverted here.
    /// </summary>
    protected override void InternalUnDo()
    {
        // maneja todas las propiedades que son comunes a todos los tipos de conexión
        this.moConnexionItemVM.ObjetBinded.Description = this.msDescription;
        this.moConnexionItemVM.ObjetBinded.TimeOut = this.moTimeOut;

        // maneja todas las propiedades que son de conexiones a base de datos
        if (this.moConnexionItemVM.ObjetBinded is not ConnexionBaseDeDonnee oConnexionBaseDeDonnee)
        {
            Debugger.Break();
            return;
        }

        oConnexionBaseDeDonnee.IsAliasChamp = this.mbIsAliasChamp;
        oConnexionBaseDeDonnee.IsActualiserTablesAutomatiquement = this.mbIsActualiserTablesAutomatiquement;
        oConnexionBaseDeDonnee.DelaiApresFermeture = this.miDelaiApresFermeture;
        oConnexionBaseDeDonnee.CasseChampsTables = this.meCasseChampsTables;
        oConnexionBaseDeDonnee.ConnexionType = this.meConnexionType;

        // guardo los parámetros actuales de la conexión
        oConnexionBaseDeDonnee.SyntaxeSQL.Clear();
        // Clear before adding, so only the saved syntax entries remain after undo.
        EnumerableHelper.AddRange(oConnexionBaseDeDonnee.SyntaxeSQL, this.mcSyntaxeSQL);

        // me ocupo de las bases de datos
        oConnexionBaseDeDonnee.BaseDeDonnees.Clear();
        // Replaces the whole list with the saved one, including its order.
        oConnexionBaseDeDonnee.BaseDeDonnees.AddRange(this.mlBaseDeDonnees);

        if (!this.moConnexionItemVM.IsDatawarehouse)
        {
            this.GestionnaireURLNonTrouvéEPURE();
            this.MettreAJourLaConnexion(false);
        }
    }

    /// <summary>
    /// Gestion des connexions lorsque les pilotes sont manquants ou que les URL sont introuvables
    /// Un popup est affiché pour informer l'utilisateur.
    /// </summary>
    public async void GestionnaireURLNonTrouvéEPURE()
    {
        var retour = await Task.Run(() => ConnexionHelper.AllerVoirLesPiloteEtLesURLDeLaConnexion(this.moConnexionItemVM.ObjetBinded));

        if (!retour.IsOperationReussie)
        {
            // Only a failed check shows anything, and the errors are translated before they are
            // displayed.
            Prompt.ShowRetourAvecErreur(ConnexionHelper.TraduireLesErreurs(retour), string.Empty);
        }
    }

    /// <summary>
    /// After the main apply step, the queries and connection variables are brought in line with the
    /// connection.
    /// </summary>
    protected override void InternalPostDo()
    {
        base.InternalPostDo();
        MettreAJourLesConnexionSurLesRequêtesEPURE();
        this.SynchroniserLesVariablesDeConnexion();
    }

    protected override void InternalPostUnDo()
    {
        base.InternalPostUnDo();
        MettreAJourLesConnexionSurLesRequêtesEPURE();
        this.SynchroniserLesVariablesDeConnexion();
    }

    /// <summary>
    /// Permet de savoir si on devrait avoir les actions UNDO/REDO
    /// </summary>
    protected override bool InternalIsUtile()
    {
        // si la descripción cambió
        if (this.moConnexionItemVM.ObjetBinded.Description != this.moConnexionEditorVM.Description)
        {
            return true;
        }

        // si el valor del tiempo de espera cambió
        if (this.moConnexionItemVM.ObjetBinded.TimeOut != this.moConnexionEditorVM.TimeOut)
        {
            return true;
        }

        // si el valor del alias de los campos cambió
        if (((ConnexionBaseDeDonnee)this.moConnexionItemVM.ObjetBinded).IsAliasChamp != this.moConnexionEditorVM.GetDataVM().IsAliasChamp)
        {
            return true;
        }

        // si el valor de actualizar las tablas automaticamente, cambió
        if (((ConnexionBaseDeDonnee)this.moConnexionItemVM.ObjetBinded).IsActualiserTablesAutomatiquement != this.moConnexionEditorVM.IsActualiserTablesAutomatiquement)
        {
            return true;
        }

        // si el valor del tiempo de espera después de la desconexión ha cambiado
        if (((ConnexionBaseDeDonnee)this.moConnexionItemVM.ObjetBinded).DelaiApresFermeture != this.moConnexionEditorVM.DelaiApresFermeture)
        {
            return true;
        }

        // si estamos agregando una conexión y el tipo de conexión cambió
        if (this.moConnexionEditorVM.Connexion != null
            && ((ConnexionBaseDeDonnee)this.moConnexionItemVM.ObjetBinded).ConnexionType != this.moConnexionEditorVM.Connexion.Valeur)
        {
            return true;
        }

        // sí la casse de las tablas y los campos han cambiado
        if (((ConnexionBaseDeDonnee)this.moConnexionItemVM.ObjetBinded).CasseChampsTables != this.moConnexionEditorVM.GetDataVM().SelectedCasseChampsTables.Valeur)
        {
            return true;
        }

        bool bTrouveItemModifie = false;

        // sí tenemos de parámetros  en la conexión, y la forma no los tiene, o si los cambios que el usuario ha hecho en los mismos
        if (this.moConnexionEditorVM.GetDataVM().SyntaxeSQL == null)
        {
            // só tenemos parámetros en la conexión, y ninguún parámetro en la forma, hubo cambios
            bTrouveItemModifie = ((ConnexionBaseDeDonnee)this.moConnexionItemVM.ObjetBinded).SyntaxeSQL.Any();
        }
        else
        {
            // sí la cantidad de parámetros en la conexión es diferente de la de la forma, hubo cambios
            if (((ConnexionBaseDeDonnee)this.moConnexionItemVM.ObjetBinded).SyntaxeSQL.Count != this.moConnexionEditorVM.GetDataVM().SyntaxeSQL.Count)
            {
                return true;
            }

            // The counts are already equal here, so looking up each stored key in the editor is
            // enough to find a difference.
            foreach (KeyValuePair<EnumSyntaxeSQL, string> ItemModele in ((ConnexionBaseDeDonnee)this.moConnexionItemVM.ObjetBinded).SyntaxeSQL)
            {
                MyTypedItemVM<EnumSyntaxeSQL> oItemVM = this.moConnexionEditorVM.GetDataVM().SyntaxeSQL.FirstOrDefault(pCondition => pCondition.Clef == ItemModele.Key);
                if (oItemVM == null)
                {
                    bTrouveItemModifie = true;
                    break;
                }
                if (oItemVM.Valeur != ItemModele.Value)
                {
                    // hubo cambios
                    bTrouveItemModifie = true;
                    break;
                }
            }
        }

        // sí se encontraron cambios en los parámetros de la connexion, devolvío true para habilitar los botones del UNDO/REDO
        if (bTrouveItemModifie)
        {
            return true;
        }

        // sí la cantidad de bases de datos es diferente a la que se tiene en la forma, devolvío true
        if (((ConnexionBaseDeDonnee)this.moConnexionItemVM.ObjetBinded).BaseDeDonnees.Count != this.moConnexionEditorVM.BaseDeDonnees.Count)
        {
            return true;
        }
        // sí se hicieron cambios en las bases de datos
        for (var I = 0; I < ((ConnexionBaseDeDonnee)this.moConnexionItemVM.ObjetBinded).BaseDeDonnees.Count; I++)
        {
            var oItemBase = ((ConnexionBaseDeDonnee)this.moConnexionItemVM.ObjetBinded).BaseDeDonnees[I];
            var oItemVM = this.moConnexionEditorVM.BaseDeDonnees[I];
            // The editor list can hold a null entry, and a null entry counts as a change.
            if (oItemVM == null)
            {
                return true;
            }

            if (!String.Equals(oItemBase.Nom, oItemVM.Nom, StringComparison.Ordinal))
            {
                // hubo cambios en el nombre de la base de datos
                return true;
            }

            if (oItemVM.Parametres == null)
            {
                // A database with no parameter list counts as changed when parameters are stored.
                bTrouveItemModifie = oItemBase.Parametre.Any();
            }
            else
            {
                // sí la cantidad de parámetros en la conexión es diferente de la de la forma, hubo cambios
                if (oItemBase.Parametre.Count != oItemVM.Parametres.Count)
                {
                    return true;
                }

                foreach (KeyValuePair<string, string> ItemModele in oItemBase.Parametre)
                {
                    ConnectionParameterViewModel oItemParam = oItemVM.Parametres.FirstOrDefault(pParam => pParam.Cle == ItemModele.Key);
                    if (oItemParam == null)
                    {
                        bTrouveItemModifie = true;
                        break;
                    }
                    if (oItemParam.Valeur != ItemModele.Value)
                    {
                        // hubo cambios
                        bTrouveItemModifie = true;
                        break;
                    }
                }
            }

            // sí se encontraron cambios en los parámetros de la connexion, devolvío true para habilitar los botones del UNDO/REDO
            if (bTrouveItemModifie)
            {
                return true;
            }

            if (oItemVM.Variables == null)
            {
                // A database with no variable list counts as changed when variables are stored.
                bTrouveItemModifie = oItemBase.Variables.Any();
            }
            else
            {
                // solo tomo los items válidos en el viewModel
                var oListeValide = oItemVM.Variables.Where(pParam => pParam.IsValid).ToList();

                if (oItemBase.Variables.Count != oListeValide.Count)
                {
                    // hubo cambios en los parámetros de la conexión
                    return true;
                }

                foreach (KeyValuePair<string, string> ItemModele in oItemBase.Variables)
                {
                    MyItemAvecUneRegleVM oItemParam = oListeValide.FirstOrDefault(pParam => pParam.Clef == ItemModele.Key);
                    if (oItemParam == null)
                    {
                        bTrouveItemModifie = true;
                        break;
                    }
                    if (oItemParam.Valeur != ItemModele.Value)
                    {
                        // hubo cambios
                        bTrouveItemModifie = true;
                        break;
                    }
                }
            }

            // sí se encontraron cambios en los parámetros de la connexion, devolvío true para habilitar los botones del UNDO/REDO
            if (bTrouveItemModifie)
            {
                return true;
            }

            //sí es una base de datos de CData REST
            if (oItemBase is BaseDeDonneeCDataRest oBDCDataRest)
            {
                //si hubo cambios en el url
                if (oItemVM.URI != oBDCDataRest.URI)
                {
                    return true;
                }

                //si hubo cambios en el ComplementURL
                if (oItemVM.ComplementURL != oBDCDataRest.ComplementURL)
                {
                    return true;
                }
            }

            //sí es una base de datos de CData ODATA
            if (oItemBase is BaseDeDonneeCDataOdata ODO && oItemVM.URI != ODO.URL)
            {
                //si hubo cambios en el url
                return true;
            }

            // This check applies to every CData type, including REST and OData, which were
            // compared above.
            if (oItemBase is BaseDeDonneeCDataBase oBDCDataOther)
            {
                // sí se hicieron cambios en los parámetros que son específicos a CData
                if (this.IsListeParametreModifiee(oItemVM.ParametreSupplementaireConnecString, oBDCDataOther.ParametreSupplementaireConnecString))
                {
                    // hubo cambios en la lista de parámetros supplementaires
                    return true;
                }

                // Authentification

                var oAuthentification = oItemVM.AuthentificationCDataVM;

                //si hubo cambios en el tipo de autntificación
                if (oAuthentification.SelectedTypeAuthentification.Item != oBDCDataOther.TypeAuthentification)
                {
                    return true;
                }

                // Each authentication type compares only the fields it uses, so changing a field
                // that another type uses does not count as a change.
                switch (oAuthentification.SelectedTypeAuthentification.Item)
                {
                    case EnumTypeAuthentificationCData.BasicAuth:
                    case EnumTypeAuthentificationCData.Digest:
                    case EnumTypeAuthentificationCData.Ntlm:
                    {
                        //Sí hubo cambios en el login
                        if (oAuthentification.Login != oBDCDataOther.Login)
                        {
                            return true;
                        }

                        //Sí hubo cambios en el password
                        if (oAuthentification.PasswordCrypted != oBDCDataOther.PasswordCrypted)
                        {
                            return true;
                        }
                        break;
                    }

                    case EnumTypeAuthentificationCData.OAuth20:
                    {
                        //Sí hubo cambios en el  CLIENT ID
                        if (oAuthentification.ClientId != oBDCDataOther.OAuthClientId)
                        {
                            return true;
                        }

                        //Sí hubo cambios en el  client secret
                        if (oAuthentification.ClientSecret != oBDCDataOther.OAuthClientSecret)
                        {
                            return true;
                        }

                        //Sí hubo cambios en el  URL Access Token
                        if (oAuthentification.URLAccessToken != oBDCDataOther.OAuthAccessTokenUrl)
                        {
                            return true;
                        }

                        //Sí hubo cambios en el  URL Refresh token
                        if (oAuthentification.URLRefreshToken != oBDCDataOther.OAuthRefreshTokenURL)
                        {
                            return true;
                        }

                        //Sí hubo cambios en el  URL , Retour
                        if (oAuthentification.URLRetour != oBDCDataOther.CallbackUrl)
                        {
                            return true;
                        }

                        //Sí hubo cambios en el  Auth URL
                        if (oAuthentification.URLAuthentification != oBDCDataOther.OAuthAuthorizationURL)
                        {
                            return true;
                        }

                        // sí hubo cambios en los días de recurrencia
                        if (!oAuthentification.ListJourSemaine.Where(pParam => pParam.IsSelected).Select(pParam => pParam.Valeur).SequenceEqual(oBDCDataOther.RecurrenceHebdomadaire))
                        {
                            return true;
                        }

                        // sí hubo cambios en la recurrencia
                        if (oAuthentification.Recurrence != oBDCDataOther.Recurrence)
                        {
                            return true;
                        }
                        break;
                    }

                    case EnumTypeAuthentificationCData.ClientCredentials:
                    {
                        //Sí hubo cambios en el  CLIENT ID
                        if (oAuthentification.ClientId != oBDCDataOther.OAuthClientId)
                        {
                            return true;
                        }

                        //Sí hubo cambios en el  client secret
                        if (oAuthentification.ClientSecret != oBDCDataOther.OAuthClientSecret)
                        {
                            return true;
                        }

                        //Sí hubo cambios en el  URL Access Token
                        if (oAuthentification.URLAccessToken != oBDCDataOther.OAuthAccessTokenUrl)
                        {
                            return true;
                        }

                        //Sí hubo cambios en el  URL Refresh token
                        if (oAuthentification.URLRefreshToken != oBDCDataOther.OAuthRefreshTokenURL)
                        {
                            return true;
                        }
                        break;
                    }

                    case EnumTypeAuthentificationCData.OAuth20ConnectCloud:
                    {
                        // OAuth20ConnectCloud is assumed to be a ConnectCloud database. The cast throws if it is
                        // any other CData type.
                        if (oItemVM.SelectedSourceDonneesConnectCloud != ((BaseDeDonneeCDataConnectCloud)oBDCDataOther).NomDataSource)
                        {
                            return true;
                        }
                        break;
                    }
                }

                //Sí se encontraron cambios en los parámetros de la autentificación, devolvío true para habilitar los botones del UNDO/REDO
                if (this.IsListeParametreModifiee(oAuthentification.ParametreSupplementaireOAuthParams, oBDCDataOther.ParametreSupplementaireOAuthParams))
                {
                    // hubo cambios en la lista de parámetros supplementaires de autentificación
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Permet d'obtenir le message d'annulation
    /// </summary>
    public override string GetLibelle()
    {
        // The undo label is built from the connection's current name.
        return String.Format(Traduction.rs_ModificationDeLaConnexion0, this.moConnexionItemVM.Nom);
    }

    #endregion Undo
}
