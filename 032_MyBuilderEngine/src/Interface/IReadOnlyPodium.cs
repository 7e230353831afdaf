/*
 * Read-only podium settings: a top value and a bottom value, each with its own EnumPodium type, an
 * optional Autre group with a label and an EnumRegroupement, and one format getter for each of the
 * three parts.
 */
using MyBuilder.Engine.MyEnum;
using MyTableur.FW.FW.Interface;

namespace MyBuilder.Engine.Interface;

public interface IReadOnlyPodium
{
    string ValeurHaut { get; }
    string ValeurBasse { get; }
    bool IsAutre { get; }
    string LibelleAutre { get; }
    bool IsParLeHaut { get; }
    bool IsParLeBas { get; }
    EnumPodium TypePodiumBas { get; }
    EnumPodium TypePodiumHaut { get; }
    EnumRegroupement TypeRegroupementAutre { get; }

    IReadOnlyFormatPodium GetFormatParLeHaut();
    IReadOnlyFormatPodium GetFormatParLeBas();
    IReadOnlyFormatPodium GetFormatAutre();
}
