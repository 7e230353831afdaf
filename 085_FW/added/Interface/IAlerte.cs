using MyTableur.FW.FW.MyEnum;

namespace MyTableur.FW.FW.Interface
{
	/// <summary>
	/// Alerte (mise en forme conditionnelle) à poser sur les cellules d'un tableau.
	/// </summary>
	public partial interface IAlerte
	{
		EnumAlerteAvanced TypeAlerteAvancee { get; }

		EnumAlerteAppliqueA AppliqueA { get; }

		int IndexLigneColonne { get; set; }

		int IndexColonneCelluleHautGauche { get; set; }

		int FormatAvanced { get; }

		IReadOnlyFormat Format { get; }

		bool IsFormatPersonnalise { get; }

		bool IsFormatAutomatique { get; }

		bool IsInverseIcone { get; }

		bool IsAfficherValeur { get; }

		bool HasTotal { get; }

		int GetPositionTotal { get; }

		bool HasLibelleVisible { get; }

		bool HasLibelleColonneVisible { get; }

		bool HasLibelleIndicateurVisible { get; }

		int NombreChampsColonne { get; }

		int NombreColonnes { get; }

		bool IsListing { get; }

		bool IsTableau { get; }

		string GetValeurDetail1();

		string GetValeurDetail2();

		string GetValeurIcone(int indexIcone);

		bool GetTypeIconeIsPourcentage(int indexIcone);

		EnumOperateurTableur GetOperateurIcone(int indexIcone);
	}
}
