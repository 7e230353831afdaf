/*
 * An insertion mode that reports SuppressionTable and is registered through ClasseAutomatized
 * under the key "ModeInsertionSuppInsertion". It adds no state to ModeInsertionBase, so copying is
 * done entirely by the base class. CreerInstance supplies a new object of this type for copies,
 * and Cle returns a literal from Literalisation.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Interface;

    [MyKernel.BI.Attribut.ClasseAutomatized(
                                                                        Cle = "ModeInsertionSuppInsertion"
                        )]
    internal sealed class SuppressionTableInsertionMode : ModeInsertionBase,
                                                    ICopyable
                                                    , IEnregistrable
                    {
                                    #region Contructeur
                        public SuppressionTableInsertionMode ()
                                                : base()
                        {
                        }
                    #endregion Contructeur
                                
                    #region Property
                        /// <summary>
                        /// This value is fixed and does not depend on any state. Callers that
                        /// choose behaviour by ModeInsertion always see SuppressionTable for this
                        /// type.
                        /// </summary>
                        public override EnumModeInsertion ModeInsertion
                        {
                            get
                            {
                                return EnumModeInsertion.SuppressionTable;
                            }
                        }
                    #endregion Property

                    #region Methode
                        /// <summary>
                        /// It returns a new object of this exact type, so a copy keeps the
                        /// SuppressionTable mode and does not fall back to another
                        /// ModeInsertionBase subclass.
                        /// </summary>
                        public override ICopyable CreerInstance()
                        {
                            return new SuppressionTableInsertionMode();
                        }
                        public override void Copy(ICopyable source, CopyArgs copyArgs)
                        {
                        
                            // This class declares no fields of its own, so the base copy covers
                            // all of its state.
                            base.Copy(source, copyArgs);
                        }

                        public override string Cle
                        {
                            // Cle comes from Literalisation.LitSupSuppTable and not from the key
                            // string written in the attribute.
                            get { return MyKernel.BI.Tool.Literalisation.LitSupSuppTable; }
                        }
                    #endregion Methode
                }
