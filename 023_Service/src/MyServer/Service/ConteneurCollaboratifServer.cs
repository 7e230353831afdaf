/*
 * Collaborative item with a composite key made of the project name from the modifying token and
 * the item identifier. The same identifier in two projects therefore gives two distinct keys.
 */
using MyCore.FW.Interface;
using MyKernel.BI.Classe;

namespace MyServer.Service;

public sealed class ConteneurCollaboratifServer : GestionAccesConcurrents, IMyKeyedItem<(string IdProjet, string IdentifiantItem)>
{
    private readonly string _identifiantItem;

    public ConteneurCollaboratifServer(string identifiantItem, Jeton jetonModificateur, bool isUtilised)
    {
        _identifiantItem = identifiantItem;
        JetonModificateur = jetonModificateur;
        IsUtilised = isUtilised;
    }

    public string IdentifiantItem => _identifiantItem;

    /// <summary>
    /// The key reads JetonModificateur on every call, so it follows whatever token is current.
    /// </summary>
    public (string IdProjet, string IdentifiantItem) GetKey() => new(JetonModificateur.NomProjet, IdentifiantItem);
}
