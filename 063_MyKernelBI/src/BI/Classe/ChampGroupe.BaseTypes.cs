namespace MyKernel.BI.BI.Classe {
    public sealed partial class ChampGroupe : ChampBase, GalroVik.FW.Interface.IMyGroupe<ChampBase, ChampGroupe, System.Collections.Generic.List<ChampBase>>, GalroVik.FW.Interface.IMyComposite<ChampBase, ChampGroupe, System.Collections.Generic.List<ChampBase>>, GalroVik.FW.Interface.IMyComposite, GalroVik.FW.Interface.IMyGroupe, System.Collections.Generic.IReadOnlyCollection<ChampBase>, System.Collections.Generic.IEnumerable<ChampBase>, System.Collections.IEnumerable, MyKernel.BI.BI.Interface.ICopyable, MyPersistance.FW.Persistance.Interface.IEnregistrable {
    }
    public sealed partial class ConnexionWebService : ConnexionBase, MyKernel.BI.BI.Interface.ICopyable, MyPersistance.FW.Persistance.Interface.IEnregistrable {
    }
    public partial class Dossier : ItemProjetBase, GalroVik.FW.Interface.IMyGroupe<ItemProjetBase, Dossier, System.Collections.Generic.List<ItemProjetBase>>, GalroVik.FW.Interface.IMyComposite<ItemProjetBase, Dossier, System.Collections.Generic.List<ItemProjetBase>>, GalroVik.FW.Interface.IMyComposite, GalroVik.FW.Interface.IMyGroupe, System.Collections.Generic.IReadOnlyCollection<ItemProjetBase>, System.Collections.Generic.IEnumerable<ItemProjetBase>, System.Collections.IEnumerable, MyKernel.BI.BI.Interface.ICollaboratif, MyPersistance.FW.Persistance.Interface.IEnregistrable, MyKernel.BI.BI.Interface.ICopyable {
    }
}
