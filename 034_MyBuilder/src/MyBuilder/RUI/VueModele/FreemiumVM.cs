/*
 * Exposes to a view whether the current publisher is freemium, whether its freemium period has
 * ended, and a translated message showing the expiry date. The expiry flag and the message are
 * computed once in the constructor, so they keep those values for the life of the instance.
 */
using GalroVik.RUI.VueModele;
using MyIdentity.BI.MyEditeur;
using MyTranslation.FW;
using System;
using System.Windows.Input;


namespace MyBuilder.RUI.VueModele
{
    public class FreemiumVM : VueModeleBase
    {
        #region Constructeur

        public FreemiumVM()
        {
            // The expired flag is true only for a freemium publisher, and only once today is
            // strictly after the expiry date, so the expiry day itself still counts as valid.
            _isDateFreemiumDepasse = IsFreemium && DateTime.Today > FreemiumHelper.ExpirationDate;
            _freemiumInfo = string.Format(Traduction.rs_InfoDateFreemium, FreemiumHelper.ExpirationDate.ToShortDateString());
        }

        #endregion

        #region Proprietes

        public bool IsFreemium
        {
            get { return Editeur.IsEditeurFreemium; }
        }

        public string FreemiumInfo
        {
            get { return _freemiumInfo; }
        }

        private readonly string _freemiumInfo;

        public bool IsDateFreemiumDepasse
        {
            get { return _isDateFreemiumDepasse; }
        }

        private readonly bool _isDateFreemiumDepasse;

        #region TelechargerCommand Commande

        public ICommand TelechargerCommand
        {
            // The command is created on the first read and reused on later reads.
            get { return _telechargerCommand ?? (_telechargerCommand = new DelegateCommand(TelechargerMethod)); }
        }

        private ICommand _telechargerCommand;

        private void TelechargerMethod()
        {
        }

        #endregion

        #endregion

    }
}
