/*
 * Supplies the format view model's part of save handling and selector setup. Before the base
 * remote-mode save-and-update step runs, the format entity gets its own change handling through
 * FormatDC. The default selector is the formats selector. Its choices are twelve fixed entries
 * read from RessourcesMyBuilder, each tied to that same selector.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.MessageEngine;
using MyBuilder.RUI.VueModele.AgregationRegleVM;
using MyBuilder.RUI.VueModele.Behavior;
using MyBuilder.RUI.VueModele.Behavior.Parametre;
using MyBuilder.RUI.VueModele.Interface;
using MyBuilder.RUI.VueModele.MyEnum;
using MyBuilder.RUI.VueModele.TableauVM;
using GalroVik.RUI.VueModele.Behavior.Parametre;
using GalroVik.RUI.VueModele.Interface;
using GalroVik.RUI.VueModele.Parametre.ParametreBase;
using GalroVik.RUI.VueModele.Parametre.ParametreGestionVMChamp;
using MyKernel.BI.BI.Helper;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Behavior;
using MyKernel.RUI.VueModele.Behavior.Parametre;
using MyKernel.RUI.VueModele.Interface;
using System.Collections.Generic;

namespace MyBuilder.RUI.VueModele
{
    /// <summary>
    /// ViewModel d'un FormatBaseDC
    /// </summary>
    public abstract partial class FormatBaseDC : ProprieteVueModeleIsValideBase, ISelectionAnnulable
    {

        #region Fields
        #endregion


        #region Constructeur


        /// <summary>
        /// Overrides the base step so the format-specific change handling runs first and the base
        /// behaviour still follows.
        /// </summary>
        public override void GestionMiseAJourSelectedSauvegardePersistanceRemoteMode()
        {
            // This call comes before the base call; moving it after would change the order in
            // which the two handlers act on the same save.
            FormatDC.GestionModifEntiteModeSulfurisation();
            base.GestionMiseAJourSelectedSauvegardePersistanceRemoteMode();
        }

        #endregion


        #region Methodes privees
        #endregion


        #region Methodes publiques

        #endregion

        
        
        #region Methodes protegees
        /// <summary>
        /// SelecteurDefaut
        /// dans ce cas les SelecteurFormats
        /// </summary>
        protected override NommableValeurVM _SelecteurDefaut => _SelecteurFormats;

        /// <summary>
        /// selecteur des formats
        /// </summary>
        protected override IEnumerable<NommableValeurVM<string>> NommableValeurSelecteurDefaut
        {
            // Each enumeration builds twelve new NommableValeurVM<string> objects in a fixed
            // order. The projection s => s passes each resource string through unchanged. All
            // twelve are tied to _SelecteurFormats, the same object _SelecteurDefaut returns.
            get
            {
                // The order of these yields is the order in which the entries reach the consumer;
                // adding an entry means one more yield with the same projection and selector.
                yield return new NommableValeurVM<string>(RessourcesMyBuilder.FormatBaseDCSelecteurFRFR, s => s, this._SelecteurFormats);
                yield return new NommableValeurVM<string>(RessourcesMyBuilder.FormatBaseDCSelecteurUSUS, s => s, this._SelecteurFormats);
                yield return new NommableValeurVM<string>(RessourcesMyBuilder.FormatBaseDCSelecteurUSGB, s => s, this._SelecteurFormats);
                yield return new NommableValeurVM<string>(RessourcesMyBuilder.FormatBaseDCSelecteurDEDE, s => s, this._SelecteurFormats);
                yield return new NommableValeurVM<string>(RessourcesMyBuilder.FormatBaseDCSelecteurNLNL, s => s, this._SelecteurFormats);
                yield return new NommableValeurVM<string>(RessourcesMyBuilder.FormatBaseDCSelecteurCHCH, s => s, this._SelecteurFormats);
                yield return new NommableValeurVM<string>(RessourcesMyBuilder.FormatBaseDCSelecteurSESE, s => s, this._SelecteurFormats);
                yield return new NommableValeurVM<string>(RessourcesMyBuilder.FormatBaseDCSelecteurITIT, s => s, this._SelecteurFormats);
                yield return new NommableValeurVM<string>(RessourcesMyBuilder.FormatBaseDCSelecteurESES, s => s, this._SelecteurFormats);
                yield return new NommableValeurVM<string>(RessourcesMyBuilder.FormatBaseDCSelecteurCACA, s => s, this._SelecteurFormats);
                yield return new NommableValeurVM<string>(RessourcesMyBuilder.FormatBaseDCSelecteurCNCN, s => s, this._SelecteurFormats);
                // Twelfth and last entry; the sequence ends after it.
                yield return new NommableValeurVM<string>(RessourcesMyBuilder.FormatBaseDCSelecteurININ, s => s, this._SelecteurFormats);
            }
        }

        #endregion
    }
}
