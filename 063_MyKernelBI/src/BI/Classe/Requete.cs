/*
 * Holds a named query as an ordered list of Table objects that belong to an ITableOwner. Saving
 * writes each table's alias under "TABLES", with one "INDEX_i" group per table, and then the name.
 * Loading reads the aliases back and looks each one up with the owner's GetTable, so the owner
 * must be set before Charger runs, and aliases it cannot find are dropped. Heritage and
 * TablesHerited are never saved but are copied by Copy. Enumerating a Requete walks Tables in
 * order.
 */
using System;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyTranslation.FW.Classe;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.BI.Classe;
/// <summary>
/// Revoit les indications du moteur des données à charger pour cet Transformer
/// </summary>
[ClasseAutomatized(Cle = "Query",HasPreEnregistrer = true,HasPostCharger = true)]
public sealed partial class Requete : IRequete, IEnumerable<Table>, ICopyable, IEnregistrable
{
    /// <summary>
    /// table SUper Class
    /// </summary>
    [ProprieteAutomatized( IsPersistant = false, IsInitialiser = false)]
    private ITableOwner _tableOwner;
    private string _nom;
    private List<Table> _tables;
    private Heritage _heritage;
    /// <summary>
    /// Not saved; only Initialiser and Copy touch it here.
    /// </summary>
    private List<Table> _tablesHerited;

    /// <summary>
    /// Used by CreerInstance; _tableOwner stays null until Copy or SetTableOwner sets it, and
    /// Charger needs it.
    /// </summary>
    private Requete()
    {
        Initialiser();
    }

    public Requete(ITableOwner tableOwner, string nom)
        : this()
    {
        _tableOwner = tableOwner;
        Nom = nom;

    }

    #region Implémentation de INom et IHeritable

    /// <summary>
    /// Nom de la requête méthode set
    /// </summary>
    [ProprieteAutomatized(Cle = "Name",CleGray = "Nom", ValeurParDefaut = "")]

    public string Nom
    {
        get
        {
            return _nom;

        }
        set => _nom = value;
    }

    /// <summary>
    /// Liste des tableReference 
    /// </summary>
    [ProprieteAutomatized(IsPersistant = false, Cle = "",ValeurParDefaut = "",TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
    public List<Table> Tables
    {
        get
        {
            return _tables;
        }
        private set
        {
            _tables = value;
        }

    }

    /// <inheritdoc />
    public IReadOnlyCollection<Table> ReadOnlyTables
    {
        get
        {
            // Returns the live Tables list typed as read-only, so callers cannot add through it
            // but still see later changes.
            return Tables;
        }
    }

    public bool ContainsTable(Table table)
    {
        return Tables.Contains(table);
    }

    /// <summary>
    /// Héritage appliqué à la requête
    /// </summary>
    [ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = "$new Heritage()$"
        , TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
    public Heritage Heritage
    {
        get
        {
            return _heritage;
        }
        private set
        {
            _heritage = value;
        }

    }

    /// <summary>
    /// Liste des tableReference
    /// </summary>
    [ProprieteAutomatized(IsPersistant = false, Cle = "", ValeurParDefaut = "", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
    public List<Table> TablesHerited
    {
        get => _tablesHerited;
        private set => _tablesHerited = value;
    }

    #endregion



    #region propriété spécifique

    /// <summary>
    /// Delegates to Heritage, which Initialiser and Copy always fill.
    /// </summary>
    public bool IsRequeteVerrouilled => Heritage.IsItemVerrouilled;

    #endregion

    #region Implémentation de Ienumerable 
    /// <see cref="IEnumerable{T}.GetEnumerator" />
    public IEnumerator<Table> GetEnumerator()
    {
        return Tables.GetEnumerator();
    }

    /// <see cref="IEnumerable.GetEnumerator" />
    System.Collections.IEnumerator IEnumerable.GetEnumerator()
    {
        return Tables.GetEnumerator();
    }
    #endregion

    internal void SetTableOwner (ITableOwner tableOwner)
    {
        _tableOwner = tableOwner;
    }

    /// <summary>
    /// Appends without checking for duplicates or that the table comes from this query's owner.
    /// </summary>
    internal void AddTable(Table table)
    {
        Tables.Add(table);
    }

    #region Implémentation de IEnregistrerHeritage
    /// <summary>
    /// Keeps the order of Tables: two tables aliased A and B are saved as INDEX_0 with ALIAS=A and
    /// INDEX_1 with ALIAS=B.
    /// </summary>
    private void Enregistrer(GroupePersistantDico groupe)
    {
        GroupePersistantList dicoTableId = groupe.AjouterGroupeList("TABLES", Tables.Count);
        for (int i = 0; i < Tables.Count; i++)
        {
            dicoTableId.AjouterGroupe("INDEX_" + i.ToString()).AjouterValeur(Tables[i].Alias, "ALIAS");
        }
    }
    #endregion

    private RetourAvecListErreur Finir(GroupePersistantDico groupe)
    {
        RetourAvecListErreur retour = new RetourAvecListErreur();
        #region Tables

        GroupePersistantList groupeTableId = groupe.GetGroupeListAndRemove("TABLES", "ARRAY");
        if (groupeTableId != null)
        {
            foreach (GroupePersistantDico tableGroupe in groupeTableId)
            {
                // Resolves the saved alias through the owner; when GetTable returns null the entry
                // is skipped without adding an error.
                Table table = _tableOwner.GetTable(tableGroupe.GetProprieteAndRemove("ALIAS"));
                if (table != null)
                {
                    Tables.Add(table);
                }
            }
        }
        else
        {
            // When there is no "TABLES" list, a single "INDEX_" group is read as one table; the as
            // cast turns any other type into null, so nothing is added.
            GroupePersistantDico tableGroupe = groupe.GetDonneeAndRemove("INDEX_") as GroupePersistantDico;
            if (tableGroupe != null)
            {
                Table table = _tableOwner.GetTable(tableGroupe.GetProprieteAndRemove("ALIAS"));
                if (table != null)
                {
                    Tables.Add(table);
                }
            }
        }
        #endregion

        return retour;
    }

    #region Implementation de ICopyable

    public ICopyable CreerInstance()
    {
        return new Requete();
    }
    #endregion

    /// <summary>
    /// Permets de copier un Query
    /// </summary>
    /// <param name="elementACopier"></param>
    /// <param name="copyArgs"></param>
    /// <exception cref="InterneException"></exception>
    public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        if (!(elementACopier is Requete requeteACopier))
        {
            throw new InterneException(
                $"Il n'est pas possible de copier un élément de type {elementACopier.GetType()} à un élément de type {this.GetType()}");
        }

        #region Implemention de IheritableQuery
        // Shares the source's owner reference rather than copying it.
        _tableOwner = requeteACopier._tableOwner;
        Nom = requeteACopier.Nom;
        // Tables, Heritage and TablesHerited are copied into the existing containers of this
        // query, not swapped for the source's.
        Cloneur.CopyList(Tables, requeteACopier.Tables, copyArgs);
        Heritage.Copy(requeteACopier.Heritage, copyArgs);
        Cloneur.CopyList(TablesHerited, requeteACopier.TablesHerited, copyArgs);
        #endregion
    }

    #region Surcharge de IEnregistrable

    private void Initialiser()
    {
        Nom = string.Empty;
        Tables = new List<Table>();
        Heritage = new Heritage(0);
        TablesHerited = new List<Table>();
    }

    /// <see cref="IEnregistrerHeritage.Enregistrer" />
    public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        // Writes the table aliases first, then the name.
        Enregistrer(groupe);
        #region Nom
        groupe.AjouterValeur( Nom ,"Name");
        #endregion
    }

    /// <see cref="IChargerHeritable.Charger" />
    public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        // Replaces Tables with a new list so reloaded tables do not append to earlier ones;
        // _tableOwner is kept, so a previously set owner still resolves aliases.
        Initialiser();
        RetourAvecListErreur retour = new RetourAvecListErreur();

        #region Nom

        // Passes "ENTRY" as the fallback name for the "Name" key.
        Nom = groupe.GetProprieteAndRemove("Name", "ENTRY");

        #endregion

        // Finir's errors are merged only when it reports failure; as shown it adds none itself.
        RetourAvecListErreur retourFinir = Finir(groupe);
        if (!retourFinir.IsOperationReussie)
        {
            retour.AddRange(retourFinir);
        }

        return retour;

    }

    #endregion

    /// <summary>
    /// This key is "TABLES", while the ClasseAutomatized attribute uses "Query".
    /// </summary>
    public string Cle => "TABLES";
}
