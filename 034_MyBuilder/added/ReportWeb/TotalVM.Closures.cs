using MyBuilder.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

namespace MyBuilder.RUI.VueModele
{
    public sealed partial class TotalVM
    {
        private sealed partial class TotalVMDelegateCache
        {
            public bool FiltrerChampListing(ChampReport champ) => champ.IsActif;

            /// <summary>
            /// A total groups only on the fields that sort the listing, in their sort order.
            /// </summary>
            public bool FiltrerChampOrdonnable(ChampReport champ) => champ.Tri.TypeTri != EnumTri.Aucun;

            public int GetCleTri(ChampReport champ) => champ.IndexTri;

            /// <summary>
            /// The empty entry offers no grouping.
            /// </summary>
            public NommableValeurTraduisibleVM<ChampReport> CreerChampVM(ChampReport champ) => new(champ, c => c?.Nom ?? Traduction.rs_Aucune);
        }

        private sealed partial class TotalVMClosure
        {
            public bool Correspond(NommableValeurTraduisibleVM<EnumAgregation> agregation) => agregation.Valeur == ProprietaireVM.total.AgregationGenerale;

            /// <summary>
            /// The total's field ends the fields that it can group on.
            /// </summary>
            public bool Correspond(ChampReport champ) => champ != Champ;

            public bool CorrespondAxe(ChampReport champ) => champ != Champ;

            /// <summary>
            /// The field that the total groups on, or the empty entry when it groups on none.
            /// </summary>
            public bool Correspond(NommableValeurTraduisibleVM<ChampReport> champ) => champ.Valeur?.Identifiant == ProprietaireVM.total.RegroupementSur?.Identifiant;
        }
    }
}
