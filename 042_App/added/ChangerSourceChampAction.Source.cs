internal sealed partial class ChangerSourceChampAction
{
   // The destination field reads the given source; its type, qualification, key and index follow it.
   private void ChangeChampSource(MyKernel.BI.BI.Classe.Champ source)
   {
      _ChampDestinationVM.ObjetBinded.ChampSource = source;
      _ChampDestinationVM.NotifierChangementTypes();
   }
}
