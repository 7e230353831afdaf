 /*
  * Narrows TriBaseVM to TriFixerBase objects; it adds no behaviour of its own.
  */
 using MyKernel.BI.BI.Classe;
 
 namespace MyKernel.RUI.VueModele
 {
     public abstract class TriFixerBaseVM<T>
         : TriBaseVM<T>
         where T : TriFixerBase
     {
         #region Constructeur
 
         protected TriFixerBaseVM(T tri)
             : base(tri)
         { }
 
         #endregion Constructeur
     }
 }
