/*
 * Read-only total definition with a label, a general EnumAgregation, a grouping field, a Guid
 * identifier and flags; Masque is the only member that can also be set.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using System;

namespace MyBuilder.Engine.Interface;

public interface IReadOnlyTotal
{
    bool IsBaseSurSource { get; }
    bool IsAffecteNomDimension { get; }
    string Libelle { get; }
    EnumAgregation AgregationGenerale { get; }
    IChampSousTotal RegroupementSur { get; }
    Guid Identifiant { get; }
    EnumMasqueAffichage Masque { get; set; }
}
