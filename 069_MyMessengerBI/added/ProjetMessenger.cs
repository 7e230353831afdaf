using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MyKernel.BI.BI.Classe;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyKernel.BI.Helper;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyCore.FW.Helper;

namespace MyMessenger.BI.BI.Classe
{
    /// <summary>
    /// La partie messagerie d'un projet : ses diffusions (rangées en dossiers), ses serveurs FTP et le chemin du
    /// Center. Écrit depuis ses appelants (027 ProjetAdministrator, 023 ProjetServeur, 082, 070) ; son chargement
    /// (ChargerMessenger, ChargerDerniere) passe par PersistanceProjetBase, hors de la construction.
    /// </summary>
    public sealed class ProjetMessenger : IProjetMessenger, IGenerateurIdentifiant<IProgrammable>, IProjetProgrammation
    {
        public ProjetMessenger(Projet projet)
        {
            Projet = projet;
        }

        /// <summary>Le projet dont c'est la messagerie.</summary>
        public Projet Projet { get; }

        /// <summary>Les diffusions et dossiers de premier niveau.</summary>
        public List<DiffusionBase> Diffusions { get; } = new List<DiffusionBase>();

        public List<ServeurFTP> ServeursFTP { get; } = new List<ServeurFTP>();

        public string CheminCenter { get; set; }

        /// <summary>L'e-mail envoyé par défaut quand une diffusion échoue.</summary>
        public EmailInformation EmailErreurParDefaut { get; } = new EmailInformation();

        /// <summary>Les programmes ETL que les programmations du projet nomment à côté des diffusions.</summary>
        public List<ProgrammeEtl> ProgrammesETLs { get; } = new List<ProgrammeEtl>();

        public bool IsProgrammationsETLsCharged { get; set; }

        /// <summary>La messagerie ne tient pas de modèle : aucun nom d'index.</summary>
        public IEnumerable<string> RecuperNomsIndexProjet() => Enumerable.Empty<string>();

        public IEnumerable<ProgrammeEtl> GetProgrammesETLsExtension(string cleProduit) => ProgrammesETLs.FiltrerElementsExtension(cleProduit);

        public string GetPrefixeIdentifiant(ProgrammeEtl type) => EnumTypeProgramme.ETL.ToString();

        public ProgrammeEtl GetByIdentifiant(string id, ProgrammeEtl type) => ProgrammesETLs.GetByIdentifiant(id);

        /// <summary>
        /// Les diffusions nommées par le groupe des noms (un sous-groupe par diffusion enregistrée) ; leur contenu se
        /// charge ensuite, diffusion par diffusion.
        /// </summary>
        public void ChargerMessenger(GroupePersistantBinaire groupe, PersistanceProjetBase persistanceProjet)
        {
            Diffusions.Clear();
            foreach (GroupePersistantDico diffusion in groupe.ToGroupePersistantDico().OfType<GroupePersistantDico>())
            {
                Diffusions.Add(new DiffusionLocal(diffusion.Cle, null));
            }
        }

        public string GetPrefixeIdentifiant(IProgrammable type) => "Diffusion";

        /// <summary>La diffusion de cet identifiant, où qu'elle soit rangée (null sinon).</summary>
        public IProgrammable GetByIdentifiant(string id, IProgrammable type)
        {
            return Diffusions.EnumererDiffusion().FirstOrDefault(diffusion => diffusion.Identifiant == id);
        }
    }

    /// <summary>
    /// Parcours de l'arbre des diffusions (dossiers compris), écrit depuis ses appelants.
    /// </summary>
    public static class ProjetMessengerHelper
    {
        /// <summary>Chaque élément puis, pour un dossier, tout son contenu (en profondeur, dans l'ordre).</summary>
        public static IEnumerable<DiffusionBase> EnumererDiffusionBase(this IEnumerable<DiffusionBase> diffusions)
        {
            return diffusions.EnumererArbre<DiffusionBase, DiffusionGroupe, List<DiffusionBase>>();
        }

        /// <summary>Les diffusions (sans les dossiers) de l'arbre ; l'annulation arrête le parcours.</summary>
        public static IEnumerable<DiffusionLocal> EnumererDiffusion(this IEnumerable<DiffusionBase> diffusions, CancellationToken cancellationToken = default)
        {
            foreach (DiffusionLocal diffusion in diffusions.EnumererDiffusionBase().OfType<DiffusionLocal>())
            {
                cancellationToken.ThrowIfCancellationRequested();
                yield return diffusion;
            }
        }

        public static IEnumerable<T> EnumererDiffusionOfType<T>(this IEnumerable<DiffusionBase> diffusions) where T : DiffusionLocal
        {
            return diffusions.EnumererDiffusion().OfType<T>();
        }

        /// <summary>Les éléments de l'arbre qui viennent de l'extension de cette clé produit.</summary>
        public static IEnumerable<DiffusionBase> EnumererDiffusionBaseExtension(this IEnumerable<DiffusionBase> diffusions, string cleProduit)
        {
            return diffusions.EnumererDiffusionBase().Where(diffusion => diffusion.InfoExtension?.CleProduit == cleProduit);
        }
    }
}
