/*
 * Wraps one indexed Enregistrement for a grid row. The index becomes NoLigne, and the same record
 * is also exposed as a read-only list of objects through Valeurs; that list is set once in the
 * constructor.
 */
using System.Collections.Generic;
using GalroVik.FW.Interface;
using GalroVik.RUI.VueModele;
using MyKernel.BI.Execution.Classe;

namespace MyKernel.RUI.VueModele;

public sealed class EnregistrementVM : VueModeleBase
{
    private readonly int _NoLigne;
    private readonly IReadOnlyList<object> _Valeurs;
    private readonly Enregistrement _Enregistrement;

    public EnregistrementVM(IMyIndex<Enregistrement> enregistrement)
    {
        _NoLigne = enregistrement.Index;
        _Enregistrement = enregistrement.Element;
        _Valeurs = this.Enregistrement; // necessaire pour permettre à la datagrid de fonctionner
    }

    public int NoLigne => _NoLigne;

    public IReadOnlyList<object> Valeurs => _Valeurs;

    public Enregistrement Enregistrement => _Enregistrement;
}
