/*
 * Implements ICommentaireReader as a no-op. Every lookup reports no comment, and recorded errors
 * are discarded.
 */
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyTableur.FW.FW.Interface;

namespace MyTableur.FW.FW.Classe
{
    public class NullCommentaireReader:ICommentaireReader
    {
	    #region Public methodes
	    public string MotCleCommentaire => null;

        public IRetourAvecErreur<IReportDeTableur> GetCommentaire(IMyRange key)
	    {
		    // The cast selects the constructor overload that takes an IRetourAvecErreur rather
		    // than a value, since a bare null would not pick one overload.
		    return new RetourAvecErreur<IReportDeTableur>((IRetourAvecErreur)null);
		}

		public bool IsCommentaireTelbeZa(IMyRange key)
		{
			return false;
		}

		/// <summary>
		/// Errors are intentionally dropped, so GetAggregatedError always yields an empty string.
		/// </summary>
		public void AddError(string key)
		{
		}

		public IRetourAvecErreur GetAggregatedError()
		{
			return new RetourAvecErreur<string>(string.Empty);
		}

		public RetourAvecErreur<System.Tuple<GroupePersistantDico, bool>> CreerGroupeDicoDepuisCommentaire(IMyRange range, bool isChargerStructure = false)
		{
			// The cast to the tuple type selects the value-plus-bool constructor, and the group
			// result is null.
			return new RetourAvecErreur<System.Tuple<GroupePersistantDico, bool>>((System.Tuple<GroupePersistantDico, bool>)null, true);
		}
		#endregion
	}
}
