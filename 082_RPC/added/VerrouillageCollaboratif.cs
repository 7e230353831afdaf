using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using GalroVik.FW.Classe;
using MyIdentity.Service.Converters;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.RPC.Client.Converters;
using MyPersistance.FW.Persistance.Classe;
using TelbeZa.RPC;
using Jeton = MyKernel.BI.Classe.Jeton;

/// <summary>
/// A served project's collaborative locks: each item edited by one session at a time, and the published models as a whole;
/// every change is announced to the project's other sessions.
/// </summary>
internal sealed class VerrouillageCollaboratifTelbeZa
{
    private static readonly ConcurrentDictionary<string, VerrouillageCollaboratifTelbeZa> projets = new ConcurrentDictionary<string, VerrouillageCollaboratifTelbeZa>();

    private readonly Dictionary<string, Jeton> items = new Dictionary<string, Jeton>();

    private Jeton modelesPublies;

    internal static VerrouillageCollaboratifTelbeZa DuProjet(string nomProjet) => projets.GetOrAdd(nomProjet ?? string.Empty, _ => new VerrouillageCollaboratifTelbeZa());

    private static bool EstMemeSession(Jeton a, Jeton b) => new JetonComparer().Equals(a, b);

    internal void VerrouillerItemProjet(string idItem, Jeton jeton)
    {
        lock (items)
        {
            if (items.TryGetValue(idItem, out var detenteur) && !EstMemeSession(detenteur, jeton))
                return;
            items[idItem] = jeton;
        }
        PersistanceSessionRegistry.NotifierProjet(jeton, new CallBackResponsePersistanceMySystem { VerrouillerItem = new CallBack_ItemProto { IdItem = idItem, JetonModificateur = jeton.ToProto() } });
    }

    internal void DeverrouillerItemProjet(string idItem, Jeton jeton)
    {
        lock (items)
        {
            if (!items.TryGetValue(idItem, out var detenteur) || !EstMemeSession(detenteur, jeton))
                return;
            items.Remove(idItem);
        }
        PersistanceSessionRegistry.NotifierProjet(jeton, new CallBackResponsePersistanceMySystem { DeverrouillerItem = new CallBack_ItemProto { IdItem = idItem, JetonModificateur = jeton.ToProto() } });
    }

    internal Dictionary<string, Jeton> GetItemsProjetVerrouilled()
    {
        lock (items)
            return new Dictionary<string, Jeton>(items);
    }

    /// <summary>
    /// The sessions that hold a lock in the named project.
    /// </summary>
    internal List<Jeton> GetVerrouilleurs(string nomProjet)
    {
        var projet = DuProjet(nomProjet);
        List<Jeton> jetons;
        lock (projet.items)
            jetons = projet.items.Values.Append(projet.modelesPublies).Where(x => x != null).ToList();
        return jetons.Distinct(new JetonComparer()).ToList();
    }

    internal void VerrouillerModelesPublied(Jeton jeton)
    {
        lock (items)
        {
            if (modelesPublies != null && !EstMemeSession(modelesPublies, jeton))
                return;
            modelesPublies = jeton;
        }
        PersistanceSessionRegistry.NotifierProjet(jeton, new CallBackResponsePersistanceMySystem { VerrouillerModelesPublied = new CallBack_JetonModificateurProto { JetonModificateur = jeton.ToProto() } });
    }

    internal void DeverrouillerModelesPublied(Jeton jeton)
    {
        lock (items)
        {
            if (modelesPublies == null || !EstMemeSession(modelesPublies, jeton))
                return;
            modelesPublies = null;
        }
        PersistanceSessionRegistry.NotifierProjet(jeton, new CallBackResponsePersistanceMySystem { DeverrouillerModelesPublied = new Empty() });
    }

    internal Tuple<bool, Jeton> IsModelesPubliedVerrouilled()
    {
        lock (items)
            return Tuple.Create(modelesPublies != null, modelesPublies);
    }
}

/// <summary>
/// The project items that a session adds or renames, announced to the project's other sessions.
/// </summary>
internal sealed partial class ProjetCollaboratif
{
    internal static readonly ProjetCollaboratif Instance = new ProjetCollaboratif();

    internal void AjouterItemProjet(EnumItemProjetType type, string idItem, string idParent, Jeton jeton, GroupePersistantBinaire groupe, GroupePersistantBinaire droit) =>
        PersistanceSessionRegistry.NotifierProjet(jeton, new CallBackResponsePersistanceMySystem
        {
            AjouterItemProjet = new CallBack_ItemProjetProto
            {
                Conteneur = new ConteneurCollaboratifProto
                {
                    Droit = droit.ToProto(),
                    ItemProjetType = (EnumItemProjetTypeProto)(int)type,
                    Base = new BaseProto { Item = groupe.ToProto(), Identifiant = idItem ?? string.Empty, IdentifiantParent = idParent ?? string.Empty, JetonModificateur = jeton.ToProto() }
                }
            }
        });

    internal void RenommerItem(string idItem, string nom, Jeton jeton) =>
        PersistanceSessionRegistry.NotifierProjet(jeton, new CallBackResponsePersistanceMySystem { RenommerItem = new CallBack_RenommerItemProto { IdItem = idItem ?? string.Empty, Nom = nom ?? string.Empty } });
}

/// <summary>
/// A session key leads to its project's collaborative locks and items.
/// </summary>
internal static class CleSessionCollaboratif
{
    extension(CleSession cleSession)
    {
        internal VerrouillageCollaboratifTelbeZa VerrouillageCollaboratifTelbeZa => VerrouillageCollaboratifTelbeZa.DuProjet(PersistanceSessionRegistry.GetServeurSession(cleSession).GetJeton().NomProjet);

        internal ProjetCollaboratif Projet
        {
            get
            {
                PersistanceSessionRegistry.GetServeurSession(cleSession);
                return ProjetCollaboratif.Instance;
            }
        }
    }
}
