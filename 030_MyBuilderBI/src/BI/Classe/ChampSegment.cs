/*
 * Exposes a segment field's name, identifier, line-break flag and date flag as read-only
 * properties backed by readonly fields, satisfying IChampSegment.
 */
using MyTableur.FW.FW.Interface;

namespace MyBuilder.BI.BI.Classe;

public sealed class ChampSegment : IChampSegment
{
    private readonly string _nomSegment;
    private readonly string _identifiantSegment;
    private readonly bool _isRetourALaLigne;
    private readonly bool _isDate;

    public string NomSegment => _nomSegment;

    public string IdentifiantSegment => _identifiantSegment;

    public bool IsRetourALaLigne => _isRetourALaLigne;

    public bool IsDate => _isDate;
}
