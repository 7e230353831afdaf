using MyKernel.BI.BI.Interface;
using MyKernel.BI.Moteur.Classe.Zoom;
using MyKernel.BI.Securite.Classe;

namespace MyBuilder.BI
{
    /// <summary>
    /// The logged user and the zoom of a report source on the server: a project hosted on the server has no logged user, as it has no model
    /// complement, and its records are not zoomed from there (the zoom of a project source, ExecutionZoomMySystem, is in
    /// no part).
    /// </summary>
    internal sealed partial class SourceReportProjetServeur
    {
        public override Utilisateur GetUtilisateurLogged()
        {
            return null;
        }

        public override ExecutionZoomBase GetExecutionZoom(IModeleSource modele)
        {
            throw new NotSupportedException();
        }
    }
}
