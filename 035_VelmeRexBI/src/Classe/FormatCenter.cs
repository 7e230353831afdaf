/*
 * Supplies a fixed title format: size 16, bold, neither italic nor underlined, aligned
 * Centre_continu horizontally and to the top vertically. Every property returns a constant, so
 * instances hold no state and any one can stand in for another.
 */
namespace VelmeRex.BI.Classe
{
    using MyTableur.FW.FW.MyEnum;

    public sealed class FormatCenter 
    {
        #region Constructeur
        public FormatCenter()
        {
        }
        #endregion

        public int TaillePolice
        {
            get
            {
                return 16;
            }
        }

        public bool IsGras
        {
            get
            {
                return true;
            }
        }

        public bool IsItalique
        {
            get
            {
                return false;
            }
        }

        public bool IsSouligned
        {
            get
            {
                return false;
            }
        }

        public EnumAlignementHorizontal PositionTitreHorz
        {
            get
            {
                return EnumAlignementHorizontal.Centre_continu;
            }
        }

        public EnumAlignementVertical PositionTitreVert
        {
            get
            {
                return EnumAlignementVertical.Haut;
            }
        }
    }
}
