/*
 * Holds a product key and seven typed lists, one each for models, dashboards, distributions, ETL
 * programmes, schedules, user groups and attributes.
 */
using MyKernel.BI.BI.Classe;

namespace MyAdministrator.BI.Classe;

public class ExtensionASupprimer
{
    /// <summary>
    /// Every list starts empty and the key starts as an empty string, so callers can add items
    /// without null checks. The public setters still allow any of them to be replaced, including
    /// with null.
    /// </summary>
    public ExtensionASupprimer()
    {
        CleProduit = string.Empty;
        ListeModelesASupprimed = new List<Modele>();
        ListeDashboardASupprimed = new List<VelmeRex.BI.Classe.Dashboard>();
        ListeDiffusionASupprimed = new List<MyMessenger.BI.BI.Classe.DiffusionCenterBE>();
        ListeEtlASupprimed = new List<MyKernel.BI.BI.Classe.ProgrammeEtl>();
        ListeProgrammationsASupprimed = new List<MyKernel.BI.BI.Classe.Programmation>();
        ListeGroupesASupprimed = new List<MyKernel.BI.Securite.Classe.UtilisateurGroupe>();
        ListeAttributsASupprimed = new List<MyKernel.BI.BI.Classe.Attribut>();
    }

    public string CleProduit { get; set; }
    public List<Modele> ListeModelesASupprimed { get; set; }
    public List<VelmeRex.BI.Classe.Dashboard> ListeDashboardASupprimed { get; set; }
    public List<MyMessenger.BI.BI.Classe.DiffusionCenterBE> ListeDiffusionASupprimed { get; set; }
    public List<MyKernel.BI.BI.Classe.ProgrammeEtl> ListeEtlASupprimed { get; set; }
    public List<MyKernel.BI.BI.Classe.Programmation> ListeProgrammationsASupprimed { get; set; }
    public List<MyKernel.BI.Securite.Classe.UtilisateurGroupe> ListeGroupesASupprimed { get; set; }
    public List<MyKernel.BI.BI.Classe.Attribut> ListeAttributsASupprimed { get; set; }
}
