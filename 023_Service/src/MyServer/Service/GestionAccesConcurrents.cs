/*
 * Mutable holder that pairs a Jeton, exposed as JetonModificateur, with a usage flag; neither
 * setter checks its value.
 */
using MyKernel.BI.Classe;

namespace MyServer.Service
{
    public class GestionAccesConcurrents
	{
        private Jeton _jeton;
        public Jeton JetonModificateur
        {
            get { return this._jeton; }
            set { this._jeton = value; }
        }

        private bool _isUtilise;
        public bool IsUtilised
        {
            get { return this._isUtilise; }
            set { this._isUtilise = value; }
        }
    }
}
