/*
 * Chooses the data template for a connection parameter from its key and, for some checks, from its
 * connection type. The templates come from the properties assigned on this selector. Checks run in
 * a fixed order and the first match wins. Any item that is not a ConnectionParameterViewModel, or
 * a parameter that matches no check, gets StringTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using App.Views;
using MyDatabase.Interface.Helper;

namespace MyData.RUI.Vue.TemplateSelectors;

public sealed class ParamTemplateSelector : DataTemplateSelector
{
    #region Fields

    /// <summary>
    /// Every template starts null. A template left unassigned makes SelectTemplate return null for
    /// the parameters routed to it.
    /// </summary>
    private DataTemplate _boolTemplate;


    private DataTemplate _fileOpenTemplate;
    private DataTemplate _hostnameTemplate;
    private DataTemplate _passwordTemplate;
    private DataTemplate _sSLModeTemplate;
    private DataTemplate _simplePasswordTemplate;
    private DataTemplate _stringTemplate;

    private DataTemplate _odbcDatasourceTemplate;
    #endregion

    #region Properties

    public DataTemplate BoolTemplate
    {
        get
        {
            return this._boolTemplate;
        }
        set
        {
            this._boolTemplate = value;
        }
    }

    public DataTemplate ODBCDatasourceTemplate
    {
        get
        {
            return this._odbcDatasourceTemplate;
        }
        set
        {
            this._odbcDatasourceTemplate = value;
        }
    }
    public DataTemplate StringTemplate
    {
        get
        {
            return this._stringTemplate;
        }
        set
        {
            this._stringTemplate = value;
        }
    }

    public DataTemplate PasswordTemplate
    {
        get
        {
            return this._passwordTemplate;
        }
        set
        {
            this._passwordTemplate = value;
        }
    }

    public DataTemplate SimplePasswordTemplate
    {
        get
        {
            return this._simplePasswordTemplate;
        }
        set
        {
            this._simplePasswordTemplate = value;
        }
    }

    public DataTemplate SSLModeTemplate
    {
        get
        {
            return this._sSLModeTemplate;
        }
        set
        {
            this._sSLModeTemplate = value;
        }
    }

    public DataTemplate FileOpenTemplate
    {
        get
        {
            return this._fileOpenTemplate;
        }
        set
        {
            this._fileOpenTemplate = value;
        }
    }

    public DataTemplate HostnameTemplate
    {
        get
        {
            return this._hostnameTemplate;
        }
        set
        {
            this._hostnameTemplate = value;
        }
    }

    #endregion

    #region Methods

    public override DataTemplate? SelectTemplate(object item, DependencyObject container)
    {
        // An item that is not a parameter falls back to the string template.
        if (item is not ConnectionParameterViewModel parametre)
        {
            return this.StringTemplate;
        }

        // Order decides ties: a key matching more than one check gets the earliest template. For
        // example, a key that is both a password and a simple password gets PasswordTemplate.
        if (ParametreBaseDeDonneeHelper.IsParametreBooleen(parametre.Cle, parametre.GetConnexionType()))
        {
            return this.BoolTemplate;
        }
        
        // The password, simple password and SSL mode checks look only at the key. The boolean,
        // file, ODBC and hostname checks also receive the connection type.
        if (ParametreBaseDeDonneeHelper.IsParametrePassword(parametre.Cle))
        {
            return this.PasswordTemplate;
        }

        if (ParametreBaseDeDonneeHelper.IsParametreSimplePassword(parametre.Cle))
        {
            return this.SimplePasswordTemplate;
        }

        if (ParametreBaseDeDonneeHelper.IsParametreSSLMode(parametre.Cle))
        {
            return this.SSLModeTemplate;
        }

        if (ParametreBaseDeDonneeHelper.IsParametreFileOpen(parametre.Cle, parametre.GetConnexionType()))
        {
            return this.FileOpenTemplate;
        }

        if (ParametreBaseDeDonneeHelper.IsParametreODBCDatasource(parametre.Cle, parametre.GetConnexionType()))
        {
            return this.ODBCDatasourceTemplate;
        }

        if (ParametreBaseDeDonneeHelper.IsParametreHostname(parametre.Cle, parametre.GetConnexionType()))
        {
            return this.HostnameTemplate;
        }
        
        // A parameter that matches no check gets StringTemplate, the same as an item that is not a
        // parameter.
        return this.StringTemplate;
    }
    #endregion
}
