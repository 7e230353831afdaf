/*
 * Read-only Excel configuration: a listing-mode flag plus four getters returning lists of
 * persisted cell points (indicator, column and row flags, greyed cells).
 */
using MyKernel.BI.BI.Classe;
using System.Collections.Generic;

namespace MyKernel.BI.Moteur
{
    public interface IReadOnlyConfigurationExcel
    {
        bool IsModeListing { get; }
        IReadOnlyList<PointPersistant> GetCellulesFlagIndicateur();
        IReadOnlyList<PointPersistant> GetCellulesFlagColonne();
        IReadOnlyList<PointPersistant> GetCellulesFlagLigne();
        IReadOnlyList<PointPersistant> GetCellulesGrised();
    }
}
