/*
 * Insert-or-update insertion mode, registered by ClasseAutomatized under the key
 * ModeInsertionInsertUpdate. Copying works in two steps: CreerInstance builds a blank instance
 * through the private constructor, then Copy delegates all the copying to the base class. On
 * saving, AddPersistenceItems lets the base class add its items first, then loads FiltreETL into
 * the same group.
 */
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

/// <summary>
/// Mode d'insertion : insertion ou mise à jour.
/// </summary>
[ClasseAutomatized(Cle = "ModeInsertionInsertUpdate")]
internal sealed class InsertUpdateMode : ModeInsertionBase, ICopyable, IEnregistrable
{
    private InsertUpdateMode()
    {
    }

    internal InsertUpdateMode(Modele parModele) : base(parModele)
    {
    }

    public override EnumModeInsertion ModeInsertion => EnumModeInsertion.InsertUpdate;

    internal override void AddPersistenceItems(GroupePersistantDico parGroupe, EnumEnregistrerArgs parArgs, bool parOption)
    {
        // The base items must be in the group before the FiltreETL entry is added after them.
        base.AddPersistenceItems(parGroupe, parArgs, parOption);
        parGroupe.ChargerIEnregistrable(false, parArgs, FiltreETL, "", (string)null);
    }

    public override ICopyable CreerInstance()
    {
        return new InsertUpdateMode();
    }

    public override void Copy(ICopyable parSource, CopyArgs parArgs)
    {
        base.Copy(parSource, parArgs);
    }

    public override string Cle => "";
}
