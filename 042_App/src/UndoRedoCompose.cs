/*
 * Undoable actions for the model editor. ChampTypeChangeAction changes a field's composed type
 * after first choosing the geolocalisation that type needs. AddTableAction builds a table from a
 * model's destination fields, with fresh identifiers, in its constructor, so do, undo and redo
 * attach and detach that one instance. UpdateTokenAction adds, updates or removes a CData OAuth
 * token in the project and saves the tokens in both directions. ModelesUndoGroup bundles one
 * modified-model action per model under a connexion, plus geolocalisation actions for models whose
 * editor is open.
 */
using System.Collections.Generic;
using System.Linq;
using App.Views;
using MyData.RUI.UndoRedo;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Helper;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.MyEnum;
using MyTranslation.FW;

class ChampTypeChangeAction : UpdatableValueAction<EnumTypeComposeChampVM>
{
    private bool autoriserGeolocalisation;
    /// <summary>
    /// Read at construction, before any SetPropriete call, so undoing a change away from Date
    /// brings back the value that the change cleared to Aucun.
    /// </summary>
    private MyKernel.BI.BI.MyEnum.EnumGeolocalisation geolocalisationAvant;

    public ChampTypeChangeAction(IChampModeleVM champ, EnumTypeComposeChampVM nouvelleValeur, EnumTypeComposeChampVM vieilleValeur, string nomPropriete, ConstructionModeleVM constructionModeleVM, bool autoriserGeolocalisation)
        : base(champ, nouvelleValeur, vieilleValeur, nomPropriete, constructionModeleVM)
    {
        this.autoriserGeolocalisation = autoriserGeolocalisation;
        this.geolocalisationAvant = this._Champ.Geolocalisation;
        this.GestionDW(autoriserGeolocalisation, true);
    }

    protected override void SetPropriete(EnumTypeComposeChampVM value)
    {
        // Geolocalisation is chosen before the type because the converted type below depends on
        // it. For Date the order is: the value held at creation, then the source field's
        // reference, then the first formula field that has one, then France; any other type clears
        // it to Aucun.
        if (value != EnumTypeComposeChampVM.Date)
        {
            this._Champ.Geolocalisation = MyKernel.BI.BI.MyEnum.EnumGeolocalisation.Aucun;
        }
        else if (geolocalisationAvant != MyKernel.BI.BI.MyEnum.EnumGeolocalisation.Aucun)
        {
            this._Champ.Geolocalisation = geolocalisationAvant;
        }
        else if (((IVueModeleBase<MyKernel.BI.BI.Classe.Champ>)_Champ).ObjetBinded.ChampSource != null && ((IVueModeleBase<MyKernel.BI.BI.Classe.Champ>)_Champ).ObjetBinded.ChampSource.ReferentielLocalisation != MyKernel.BI.BI.MyEnum.EnumGeolocalisation.Aucun)
        {
            this._Champ.Geolocalisation = ((IVueModeleBase<MyKernel.BI.BI.Classe.Champ>)_Champ).ObjetBinded.ChampSource.ReferentielLocalisation;
        }
        else if (((IVueModeleBase<MyKernel.BI.BI.Classe.Champ>)_Champ).ObjetBinded.FormuleTelbeZa != null)
        {
            // For example, a Date field with no saved value and no source reference, whose formula
            // uses one field with a ReferentielLocalisation, takes that field's value; with no
            // such field it falls back to France.
            var formuleWithMyGeo = ((IVueModeleBase<MyKernel.BI.BI.Classe.Champ>)_Champ).ObjetBinded.FormuleTelbeZa.EnumererFormulesChamp().FirstOrDefault(form => form.Champ.ReferentielLocalisation != MyKernel.BI.BI.MyEnum.EnumGeolocalisation.Aucun);
            if (formuleWithMyGeo != null && formuleWithMyGeo.Champ.ReferentielLocalisation != MyKernel.BI.BI.MyEnum.EnumGeolocalisation.Aucun)
            {
                this._Champ.Geolocalisation = formuleWithMyGeo.Champ.ReferentielLocalisation;
            }
            else
            {
                this._Champ.Geolocalisation = MyKernel.BI.BI.MyEnum.EnumGeolocalisation.France;
            }
        }
        else
        {
            this._Champ.Geolocalisation = MyKernel.BI.BI.MyEnum.EnumGeolocalisation.France;
        }

        // For a ChampConso not yet transformed, the requested value is not applied. The type is
        // derived from the sources only when all of them share one type: three sources of the same
        // type give that type converted with the new geolocalisation, while mixed types or no
        // sources leave Type unchanged.
        var champConso = ((IVueModeleBase<MyKernel.BI.BI.Classe.Champ>)_Champ).ObjetBinded as MyKernel.BI.BI.Classe.ChampConso;

        if (champConso != null && !champConso.IsTransformed)
        {
            MyKernel.BI.BI.Classe.Champ firstSourceChamp = champConso.ChampSources.FirstOrDefault();

            if (firstSourceChamp != null)
            {
                bool allSameType = champConso.ChampSources.All(champ => champ.Type == firstSourceChamp.Type);

                if (allSameType)
                {
                    this._Champ.Type = TypeComposeChampVMHelper.ConvertTypeToVM(firstSourceChamp.Type, this._Champ.Geolocalisation);
                }
            }
        }
        else
        {
            // Fields other than an untransformed ChampConso take the requested type as is.
            this._Champ.Type = value;
        }
    }

    protected override EnumTypeComposeChampVM GetPropriete()
    {
        return this._Champ.Type;
    }

    protected override ModifierProprieteChampBase<EnumTypeComposeChampVM> GetActionModifierProprieteChampData(IChampModeleVM champ, EnumTypeComposeChampVM nouvelleValeur, EnumTypeComposeChampVM vieilleValeur, string nomPropriete, ConstructionModeleVM constructionModeleVM, bool autoriserGeolocalisation)
    {
        return new ChampTypeChangeAction(champ, nouvelleValeur, vieilleValeur, nomPropriete, constructionModeleVM, autoriserGeolocalisation);
    }
}



class AddTableAction : UndoRedoBase
{
    private ConstructionModeleVM ConstructionModeleVM;
    private TableVM tableVM;

    public AddTableAction(ItemModeleDataVM itemModeleDataVM, ConstructionModeleVM constructionModeleVM, SelecteurMultiple<TableVM> tableSelecteurMultiple, string prefixeAjout, string alias, int? positionX, int? positionY)
    {
        ConstructionModeleVM = constructionModeleVM;
        // Everything is built here, so each do and redo reattaches this same table with the same
        // field identifiers.
        MyKernel.BI.BI.Classe.TableDW tableAAjouter = (MyKernel.BI.BI.Classe.TableDW)constructionModeleVM.ObjetBinded.CreerTable(true, prefixeAjout, itemModeleDataVM.ObjetBinded.Identifiant, false, itemModeleDataVM.ObjetBinded.ConfigurationETL.GetNomTableSQL());

        tableAAjouter.SetLienModeleSource(itemModeleDataVM.ObjetBinded);

        tableAAjouter.IsDeplacable = true;
        tableAAjouter.IsOuvert = true;
        tableAAjouter.Alias = alias;

        foreach (MyKernel.BI.BI.Classe.ChampBase champ in itemModeleDataVM.ObjetBinded.ChampDestinations)
        {
            // The table receives clones, not the model's own field objects.
            MyKernel.BI.BI.Classe.ChampBase champClone = Cloneur.Cloner(champ);

            tableAAjouter.Champs.Add(champClone);
        }

        // Walks the whole field tree, nested fields included: plain fields are initialised for the
        // table, and groups get the table as their owner.
        foreach (var champEnumere in ChampHelper.EnumererArbreChamp(tableAAjouter.Champs))
        {
            if (champEnumere is MyKernel.BI.BI.Classe.Champ champ)
            {
                tableAAjouter.InitialiserChampTable(champ);
            }
            else
            {
                var champGroupe = champEnumere as ChampGroupe;
                champGroupe?.ChangeOwner(tableAAjouter, false);
            }
        }
        // Collects the fields already in the construction model, from every table and from the
        // model's destination fields, as the set new identifiers are generated against.
        var allChamps = constructionModeleVM.GetTableVMs()
            .SelectMany(tableVM => ChampHelper.EnumererArbreChamp(tableVM.ObjetBinded.Champs))
            .Concat(ChampHelper.EnumererArbreChamp(constructionModeleVM.ObjetBinded.ChampDestinations))
            .ToList();

        // The tree is snapshotted with ToList. Each field gets an identifier from the table prefix
        // plus its name and is then added to allChamps, so later fields of this table are checked
        // against it too.
        foreach (MyKernel.BI.BI.Classe.ChampBase champ in ChampHelper.EnumererArbreChamp(tableAAjouter.Champs).ToList())
        {
            GenerateurIdentifiant.GenererEtModifierId<IChampBase>(constructionModeleVM.ObjetBinded, champ, false, tableAAjouter.GetPrefixeIdentifiant() + champ.Nom, false, allChamps);
            allChamps.Add(champ);
        }

        // The new table starts selected; InternalDo clears the selection of the others.
        tableVM = new TableVM(tableAAjouter, constructionModeleVM, tableSelecteurMultiple) { IsSelected = true };

        if (constructionModeleVM.IsModeleConso)
        {
            // Checked before the table is attached, so in a conso model the first table gets no
            // LinkSourceFieldsAction and later ones each get one.
            if (constructionModeleVM.GetTableVMs().Any())
            {
                base.AddSousAction(new LinkSourceFieldsAction(tableAAjouter, (ConstructionModeleConsoVM)constructionModeleVM));
            }
        }

        this.tableVM.Positionner(positionX, positionY);
    }

    protected override void InternalDo()
    {
        ConstructionModeleVM.ItemModeleDataVM.IsModified = true;

        foreach (var table in ConstructionModeleVM.GetTableVMs())
        {
            table.IsSelected = false;
        }
        // Added to the bound model before the view collection, then the view is refreshed; undo
        // removes in the reverse order.
        this.ConstructionModeleVM.ObjetBinded.AjouterTable(this.tableVM.ObjetBinded);
        this.ConstructionModeleVM.Tables.Add(this.tableVM);
        this.ConstructionModeleVM.Rafraichir();
    }

    protected override void InternalUnDo()
    {
        ConstructionModeleVM.ItemModeleDataVM.IsModified = true;

        this.ConstructionModeleVM.Tables.Remove(this.tableVM);
        this.ConstructionModeleVM.ObjetBinded.RetirerTable(this.tableVM.ObjetBinded);
        this.ConstructionModeleVM.Rafraichir();
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return string.Format(Traduction.rs_AjouterLeModele0, this.tableVM.Nom);
    }
}



class UpdateTokenAction : UndoRedoBase
{
    /// <summary>
    /// Value held before the change; undo writes it back, and with isSuppressionTokenIfEmpty its
    /// identifier selects the tokens to remove.
    /// </summary>
    private MyKernel.BI.BI.Classe.TokenCData tokenDeserialise;
    /// <summary>
    /// Value written on do; its identifier selects the token to update.
    /// </summary>
    private MyKernel.BI.BI.Classe.TokenCData tokenSerialise;
    private ProjetDataDC projetDataDC;
    /// <summary>
    /// When true, do removes every CData token with tokenDeserialise's identifier and undo re-adds
    /// that object.
    /// </summary>
    private bool isSuppressionTokenIfEmpty;

    public UpdateTokenAction(ProjetDataDC projetDataDC, MyKernel.BI.BI.Classe.TokenCData tokenDeserialise, MyKernel.BI.BI.Classe.TokenCData tokenSerialise, bool isSuppressionTokenIfEmpty = false)
    {
        this.projetDataDC = projetDataDC;
        this.tokenSerialise = tokenSerialise;
        this.tokenDeserialise = tokenDeserialise;
        this.isSuppressionTokenIfEmpty = isSuppressionTokenIfEmpty;
    }

    protected override void InternalDo()
    {
        this.projetDataDC.SetIsModified(true);
        if (this.isSuppressionTokenIfEmpty)
        {
            this.projetDataDC.ObjetBinded.Tokens.RemoveAll(tokenExistant => tokenExistant is MyKernel.BI.BI.Classe.TokenCData tokenUnit && tokenUnit.Identifiant == tokenDeserialise.Identifiant);
        }
        else
        {
            // Tokens are matched by the identifier that the connection keeps (IdTokenOAuth); at most the first match is updated.
            MyKernel.BI.BI.Classe.TokenBase token = this.projetDataDC.ObjetBinded.Tokens.FirstOrDefault(tokenExistant => tokenExistant is MyKernel.BI.BI.Classe.TokenCData && ((MyKernel.BI.BI.Classe.TokenCData)tokenExistant).Identifiant == ((MyKernel.BI.BI.Classe.TokenCData)this.tokenSerialise).Identifiant);
            if (token == null)
            {
                // With no token of this identifier yet, the given object itself is added;
                // otherwise only its Token value is copied into the existing one.
                this.projetDataDC.ObjetBinded.Tokens.Add(this.tokenSerialise);
            }
            else
            {
                token.Token = this.tokenSerialise.Token;
            }
        }

        ((MyKernel.BI.BI.Classe.PersistanceProjetBase)this.projetDataDC.GetProjet().PersistanceProjet).GetPersistance().EnregistrerTokensOAuth(this.projetDataDC.ObjetBinded);
    }

    protected override void InternalUnDo()
    {
        this.projetDataDC.SetIsModified(true);
        if (this.isSuppressionTokenIfEmpty)
        {
            this.projetDataDC.ObjetBinded.Tokens.Add(this.tokenDeserialise);
        }
        else
        {
            MyKernel.BI.BI.Classe.TokenBase token = this.projetDataDC.ObjetBinded.Tokens.FirstOrDefault(tokenExistant => tokenExistant is MyKernel.BI.BI.Classe.TokenCData && ((MyKernel.BI.BI.Classe.TokenCData)tokenExistant).Identifiant == ((MyKernel.BI.BI.Classe.TokenCData)this.tokenDeserialise).Identifiant);
            // Undo mirrors do: a missing token is re-added, an empty previous token removes every
            // match, and otherwise the previous Token value is restored.
            if (token == null)
            {
                this.projetDataDC.ObjetBinded.Tokens.Add(this.tokenDeserialise);
            }
            else if (tokenDeserialise.IsVide())
            {
                this.projetDataDC.ObjetBinded.Tokens.RemoveAll(tokenExistant => tokenExistant is MyKernel.BI.BI.Classe.TokenCData && ((MyKernel.BI.BI.Classe.TokenCData)tokenExistant).Identifiant == tokenDeserialise.Identifiant);
            }
            else
            {
                token.Token = this.tokenDeserialise.Token;
            }
        }

        ((MyKernel.BI.BI.Classe.PersistanceProjetBase)this.projetDataDC.GetProjet().PersistanceProjet).GetPersistance().EnregistrerTokensOAuth(this.projetDataDC.ObjetBinded);
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return Traduction.rs_ModificationTokenCData;
    }
}



partial class ModelesUndoGroup : UndoRedoBase
{
    /// <summary>
    /// Read in the constructor to decide whether geolocalisation actions are added for each model.
    /// </summary>
    private bool autoriserGeolocalisation = true;
    private bool isActualisationActive = true;

    internal ModelesUndoGroup(ProjetDataDC projetDataDC, ConnexionItemVM connexionItemVM)
    {
        // Model items found among the connexion item's descendants; nbElem is their count, passed
        // on to undoGeo.
        List<ItemModeleDataVM> list = ItemProjetHelper2.EnumererEnfants(connexionItemVM).OfType<ItemModeleDataVM>().ToList();
        int nbElem = list.Count;
        foreach (ItemModeleDataVM item in list)
        {
            // One modified-model action per model, each followed by that model's geolocalisation
            // actions.
            ModeleModifiedAction modeleModifiedAction = new ModeleModifiedAction(projetDataDC, item, false);
            this.AddSousAction(modeleModifiedAction);

            if (autoriserGeolocalisation)
            {
                this.undoGeo(item, nbElem);
            }
        }
    }

    /// <summary>
    /// Quand l'éditeur du modèle est ouvert, chaque champ géolocalisé reprend sa géolocalisation, faite ou défaite
    /// avec le groupe ; nbElem est le nombre de modèles du groupe.
    /// </summary>
    private void undoGeo(ItemModeleDataVM item, int nbElem)
    {
        ConstructionModeleVM constructionModele = item.GetConstructionModele();
        // Without an open construction model there are no field view models to record, so nothing
        // is added.
        if (constructionModele == null || nbElem == 0)
        {
            return;
        }
        foreach (ChampDestinationVM champ in ChampVMHelper.EnumererArbreChamp<ChampBaseDestinationBaseVM>(constructionModele.ChampsDestinations).OfType<ChampDestinationVM>()
                     .Where(c => c.Geolocalisation != MyKernel.BI.BI.MyEnum.EnumGeolocalisation.Aucune))
        {
            // The old and new values are both the current geolocalisation, so doing or undoing the
            // group sets each field back to the value it has now.
            this.AddSousAction(new GeolocalisationChangeAction(champ, champ.Geolocalisation, champ.Geolocalisation, string.Empty, constructionModele));
        }
    }

    /// <summary>
    /// The group does nothing itself; all its work is carried by the sub-actions.
    /// </summary>
    protected override void InternalDo()
    {
    }

    protected override void InternalUnDo()
    {
    }

    protected override bool InternalIsUtile()
    {
        return false;
    }

    public override string GetLibelle()
    {
        return string.Empty;
    }
}
