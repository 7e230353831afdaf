/*
 * Wraps one connection type as a searchable list entry, holding either a plain database type or a
 * cloud-connector sub-type. IsMatchRecherche tests search text against the entry's names.
 * IsTrouved is a separate flag that starts true and notifies listeners when it changes.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using MyCore.FW.Helper;
using MyData.RUI.VueModele;
using MyDatabase.Interface.MyEnum;
using MyException.FW.Helper;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;

internal sealed class ConnectionSearchItem : VueModeleBase, IElementRecherchable, IRecherchable
{
    private readonly MyDatabase.Interface.MyEnum.EnumTypeConnexionConnectCloud _EnumTypeConnexionConnectCloud;
    private readonly DatabaseType _EnumTypeConnexion;
    /// <summary>
    /// The property name is resolved once for all instances and passed to OnPropertyChanged, so the
    /// notification carries the same name as the IsTrouved member.
    /// </summary>
    private static readonly string _IsTrouved = ReflexionHelper<ConnectionSearchItem>.GetNomMembreSansAjout(x => x.IsTrouved);
    private bool _isTrouved = true;

    public ConnectionSearchItem(DatabaseType enumTypeConnexionCloud)
    {
        _EnumTypeConnexion = enumTypeConnexionCloud;
    }

    /// <summary>
    /// Items built from a cloud sub-type always carry the CDataConnectCloud database type, so
    /// IsConnectCloud is true for each of them.
    /// </summary>
    public ConnectionSearchItem(MyDatabase.Interface.MyEnum.EnumTypeConnexionConnectCloud enumTypeConnexionConnectCloud)
    {
        _EnumTypeConnexion = DatabaseType.CDataConnectCloud;
        _EnumTypeConnexionConnectCloud = enumTypeConnexionConnectCloud;
    }

    public DatabaseType EnumTypeConnexion => _EnumTypeConnexion;

    public MyDatabase.Interface.MyEnum.EnumTypeConnexionConnectCloud EnumTypeConnexionConnectCloud => _EnumTypeConnexionConnectCloud;

    public bool IsConnectCloud => EnumTypeConnexion == DatabaseType.CDataConnectCloud;

    public bool IsMatchRecherche(string recherche, bool isMatchCasseSensitive = false)
    {
        // Null, empty or whitespace-only text matches every entry.
        if (string.IsNullOrWhiteSpace(recherche))
        {
            return true;
        }

        // Case-insensitive substring test, first on the provider name of the database type and
        // then on the label of the cloud sub-type; a match on either one is enough.
        return DatabaseProviders.GetNomEtableFromEnum(EnumTypeConnexion).Contains(recherche, StringComparison.OrdinalIgnoreCase) ||
               EnumTypeConnexionConnectCloud.GetLibelle().Contains(recherche, StringComparison.OrdinalIgnoreCase);
    }

    public bool IsTrouved
    {
        get => _isTrouved;
        set
        {
            // Equal values return early, so no redundant change notification is raised.
            if (_isTrouved == value)
            {
                return;
            }

            _isTrouved = value;
            OnPropertyChanged(_IsTrouved);
        }
    }
}
