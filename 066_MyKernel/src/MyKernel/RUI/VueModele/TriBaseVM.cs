 /*
  * Generic base view model that wraps a sort object of type T. Through ITriVM it exposes the sort
  * type and the wrapped object, so callers can handle any sort view model without knowing T.
  */
 using GalroVik.RUI.VueModele.Interface;
 
 using MyKernel.BI.BI.Interface;
 using MyKernel.BI.BI.MyEnum;
 using MyKernel.RUI.VueModele.Interface;
 
 
 namespace MyKernel.RUI.VueModele
 {
     public abstract class TriBaseVM<T>
         : VueModeleBase<T>
         , ITriVM
         where T : ITriBase, ICopyable
     {
         #region Constructeur
 
         protected TriBaseVM(T objet)
            : base(objet)
         { }
 
         #endregion Constructeur
 
         public EnumTri TypeTri
         {
             get
             {
                 // Read on every access from the wrapped object; nothing is cached.
                 return ObjetBinded.TypeTri;
             }
         }
 
         public ITriBase TriBase { get => ObjetBinded; }
     }
 }
