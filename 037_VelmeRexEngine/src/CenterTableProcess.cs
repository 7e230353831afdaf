/*
 * Builds a table-processing step bound to one report center: every constructor argument is
 * forwarded unchanged to ProcessusTableau, and the same report center is also kept for this
 * class's own use.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.Processus;
using MyBuilder.Executor.Kpi;
using VelmeRex.BI;
using VelmeRex.BI.Classe;
using VelmeRex.Engine.Moteur;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Report;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Securite.Utilisation;
using MyKernel.Engine.Moteur.Classe;
using MyTableur.FW.FW.Interface;
using MyTranslation.FW;

internal sealed partial class CenterTableProcess : MyBuilder.Engine.Processus.ProcessusTableau
{
    /// <summary>
    /// Set once in the constructor to the same instance given to the base class, so both refer to
    /// one report center.
    /// </summary>
    private readonly ReportCenter _reportCenter;

    internal CenterTableProcess(ReportCenter  reportCenter, Utilisateur utilisateur, GestionUtilisateurs gestionUtilisateurs, IdentifiantConnexion? identifiantConnexionAModele, int maxAllowedMemory, MyKernel.BI.BI.Classe.Audit audit, AuditParametres auditParametres) : base(reportCenter, utilisateur, gestionUtilisateurs, identifiantConnexionAModele, maxAllowedMemory, audit, auditParametres)
    {
        _reportCenter = reportCenter;
    }
}
