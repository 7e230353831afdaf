
/*
 * Abstract base for formula editor data contexts. It leaves the formula text, language, allowed
 * formulas and completion source to subclasses. It offers three events that subclasses raise: text
 * insertion, an update request carrying the current Formule, and a plain change signal.
 * IsCurseurDansChamp decides whether the cursor sits inside an unclosed [ field reference.
 */
using MyException.FW;
using GalroVik.FW.Events;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Attribute;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Exception;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.Modele.Persistance;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution;
using MyKernel.BI.Execution.Projectile;
using MyKernel.BI.Execution.Projectile.Formule;
using MyKernel.FW;
using MyKernel.FW.Exception;
using MyKernel.FW.Service.Interface;
using MyKernel.RUI.Callback;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.Political;
using MyTableur.FW.FW.Helper;
using MyTableur.FW.FW.Struct;
using MyTranslation.BI.Translation;
using MyTranslation.FW.FW.Classe;
using MyTranslation.FW.MyEnum;
using MyTranslation.FW.Services;

using System;
using System.Collections.Generic;
namespace MyKernel.RUI.VueModele {
    public abstract class FormuleModifierBaseDC : VueModeleBase, IFormuleModifierDC {
        public abstract string Formule { get; set; }
        public abstract int PositionSelectionInitiale { get; set; }
        public abstract EnumLangue Langue { get; }

        public event EventHandler<InsertionDansFormuleEventArgs> InsertionDansFormule;
        
        internal void RaiseInsertionDansFormule(string textAInserer, int positionCurseur, bool isBlockerDepartCompletion) {
            InsertionDansFormule?.Invoke(this, new InsertionDansFormuleEventArgs(textAInserer, positionCurseur, isBlockerDepartCompletion));
        }

        public event EventHandler<EventArgs<string>> MajFormuleRequested;

        internal void RaiseMajFormuleRequested() {
            // The argument comes from the Formule getter, so it carries whatever the derived class
            // currently returns.
            MajFormuleRequested?.Invoke(this, FabriqueEventArgs.Fabriquer(Formule));
        }

        public event EventHandler FormuleChanged;

        protected void RaiseOnFormuleChanged() {
            // Raised with null event arguments.
            FormuleChanged?.Invoke(this, null);
        }

        public List<CompletionContextuelBase> CompletionContextuels { get; protected set; }

        public abstract IEnumerable<IDescriptionNommed> GetElementsCompletion();
        
        public virtual void FocusPerdu() {
        }

        /// <summary>
        /// positionCurseurCourante must lie within 0..texte.Length or Substring throws. For
        /// "SOMME([Prix" with the cursor at 11, the last [ is at 6, preceded by '(' and followed by
        /// no ], so it returns true with positionDebut 7. A doubled "[[" or a closing ] after the
        /// bracket returns false.
        /// </summary>
        public bool IsCurseurDansChamp(int positionCurseurCourante, string texte, out int positionDebut) {
            string textesAGauche = texte.Substring(0, positionCurseurCourante);
            positionDebut = 0;
            int i_posOpenBracket = textesAGauche.LastIndexOf('[');
            // Sets positionDebut just after the last non-alphanumeric character; index 0 is never
            // tested, and this value is returned even when the result is false.
            for (int i = textesAGauche.Length - 1; i > 0; i--) {
                if (!char.IsLetterOrDigit(textesAGauche[i])) {
                    positionDebut = i + 1;
                    break;
                }
            }
            if (i_posOpenBracket == -1) {
                return false;
            }
            if (i_posOpenBracket > 0 && textesAGauche[i_posOpenBracket - 1] == '[') {
                return false;
            }
            for (int i = i_posOpenBracket + 1; i < textesAGauche.Length; i++) {
                if (textesAGauche[i] == ']') {
                    return false;
                }
            }
            positionDebut = i_posOpenBracket + 1;
            return true;
        }

        public abstract IEnumerable<EnumFormule> FormulesAllowed { get; }
    }
}
