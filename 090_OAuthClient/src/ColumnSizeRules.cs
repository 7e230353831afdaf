/*
 * Supplies column sizes, default sizes and default precisions for integer type codes by overriding
 * ColumnSizeBase. GetColumnSize returns fixed numbers for most codes, lets the inherited fields
 * ivv, a and ivu replace three of those defaults when they are above -1, and clamps lengths for
 * codes 1, 16 and 23. Codes it does not list come back as the size passed in.
 */
using MelmeTro;

namespace OAuthClient
{

    internal class ColumnSizeRules : ColumnSizeBase
    {

        /// <summary>
        /// Runs once before the type is first used and stores an instance built with a null
        /// connection in the base type's static member d.
        /// </summary>
        static ColumnSizeRules()
        {
            ColumnSizeBase.d = new ColumnSizeRules(null);
        }

        public ColumnSizeRules(IConnection l) : base(l)
        {
        }

        public override int GetColumnSize(int type, int size, bool limit)
        {
            switch (type)
            {
                case 2:
                    return 4;
                case 10:
                    return 6;
                case 11:
                    return 11;
                case 12:
                    return 20;
                case 15:
                    return 13;
                case 8:
                    return 22;
                case 7:
                case 21:
                    return 30;
                case 3:
                    return 5;
                case 5:
                    // Codes 5, 17 and 6 use fixed results of 10, 16 and 33 unless the matching
                    // inherited field holds a value above -1.
                    if (ivv > -1)
                    {
                        return ivv;
                    }
                    return 10;
                case 17:
                    if (a > -1)
                    {
                        return a;
                    }
                    return 16;
                case 6:
                    if (ivu > -1)
                    {
                        return ivu;
                    }
                    return 33;
                case 1:
                    // A size of -1 falls back to ivs, or to 2000 when ivs is also -1, and the
                    // result is then capped by O unless O is -1; size -1 with ivs -1 and O 255
                    // gives 2000, capped to 255.
                    int dWidth = size;
                    if (dWidth == -1)
                    {
                        if (ivs != -1)
                        dWidth = ivs;
                        else
                        dWidth = 2000;
                    }
                    if (O != -1 && dWidth > O)
                    {
                        dWidth = O;
                    }
                    return dWidth;
                case 16:
                case 23:
                    int defLen = size;
                    if (defLen == -1)
                    {
                        defLen = 2000;
                    }
                    // Unlike code 1, the cap from c() applies only when limit is true, so size
                    // 5000 with limit false comes back as 5000.
                    int mxlen = c();
                    if (limit && defLen > mxlen)
                    {
                        defLen = mxlen;
                    }
                    return defLen;
                default:
                    return size;
            }
        }

        protected internal override int GetDefaultSize(int b)
        {
            switch (b)
            {
                case 2:
                    return 3;
                case 10:
                    return 5;
                case 11:
                    return 10;
                case 12:
                    return 19;
                case 15:
                    return 7;
                case 8:
                    return 15;
                case 7:
                case 21:
                    return 28;
                case 3:
                    return 1;
                // Codes 5, 17 and 6 are the codes GetColumnSize lets inherited fields override,
                // and their default size is 0.
                case 5:
                case 17:
                case 6:
                    return 0;
                case 16:
                    return 2000;
                default:
                    // use max, since might not know the length
                    return 255;
            }
        }

        protected internal override int GetDefaultPrecision(int a)
        {
            // Codes 7 and 21 give 6 and codes 6 and 17 give 7; every other code, listed or not,
            // gives 0.
            switch (a)
            {
                case 2:
                case 3:
                case 5:
                case 10:
                case 11:
                case 12:
                    return 0;
                case 7:
                case 21:
                    return 6;
                case 6:
                case 17:
                    return 7;
                default:
                    return 0;
            }
        }
    }
}
