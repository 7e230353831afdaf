using System;
using MyKernel.BI.BI.MyEnum;

namespace MyKernel.Engine.Moteur;

/// <summary>
/// TAG interne au coeur du moteur permettant de manipuler les requÃªtes
/// </summary>
public interface ITag
{
    /// <summary>
    /// ID de lâ€™objet concernÃ©
    /// </summary>
    int Id { get; }
    /// <summary>
    /// Type de lâ€™objet
    /// </summary>
    EnumChamp Type { get; }
    /// <summary>
    /// Index dans la collection
    /// </summary>
    int Index { get; }
}
