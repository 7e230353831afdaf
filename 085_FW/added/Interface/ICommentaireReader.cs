using System;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyPersistance.FW.Persistance.Classe;

namespace MyTableur.FW.FW.Interface
{
	/// <summary>
	/// Lecture des commentaires de report posés dans les cellules.
	/// </summary>
	public partial interface ICommentaireReader
	{
		/// <summary>
		/// Chaîne qui marque un commentaire de report.
		/// </summary>
		string MotCleCommentaire { get; }

		IRetourAvecErreur<IReportDeTableur> GetCommentaire(IMyRange key);

		bool IsCommentaireTelbeZa(IMyRange key);

		void AddError(string key);

		IRetourAvecErreur GetAggregatedError();

		RetourAvecErreur<Tuple<GroupePersistantDico, bool>> CreerGroupeDicoDepuisCommentaire(IMyRange range, bool isChargerStructure = false);
	}
}
