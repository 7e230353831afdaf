using System.Collections.Generic;

namespace MyKernel.Engine.Moteur;

/// <summary>
/// Objet unitaire de travail au sein dâ€™un lancement ETL
/// </summary>
public interface IWorkItem
{
    /// <summary>
    /// PrÃ©cedents nÃ©cessaire pour lâ€™exÃ©cution de cet objet
    /// </summary>
    IEnumerable<IWorkItem> Precedents { get; }
}
