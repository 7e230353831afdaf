using System;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele;


namespace App.Views;

internal sealed class PersistableValue : NommableValeurVM<object>
{
    /// <summary>
    /// cette fonction permet de convertir la valeur en chaine
    /// doit aussi être utilisé pour les autres types primitif de données
    /// c'est le cas sur la feuille de propriété.
    /// </summary>
    private readonly Func<object, string> persistenceFormatter;
    /// <summary>
    /// Constructeur surchargé
    /// </summary>
    public PersistableValue(string value) : base(value, o => o.ToString())
    {
        this.persistenceFormatter = o => o.ToString();
    }
    /// <summary>
    /// constructeur sucharger
    /// </summary>
    public PersistableValue(DateTime value, Func<object, string> formatter) : base(value, formatter)
    {
        // The caller's formatter goes only to the base class. The saved string always comes from
        // DateTime.ToString under the current culture, so it may differ from the displayed text.
        this.persistenceFormatter = o => o.ToString();
    }
    /// <summary>
    /// Applies the persistence formatter to Valeur from the base class, not the display formatter.
    /// </summary>
    public string GetValeurPersistance
    {
        get
        {
            return this.persistenceFormatter.Invoke(this.Valeur);
        }
    }
}
