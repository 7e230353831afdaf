/*
 * A SingleByteEncoding subclass that supplies a fixed decode table, a short extra character list,
 * and the sizes of the lookup arrays the base class fills when it builds its encode tables.
 */
namespace OAuthClient {
    using EvdeFen.Sql;
    using MelmeTro;
    
    internal class Jis0201Encoding : SingleByteEncoding {
        
        /// <summary>
        /// Passes code page 897, the name JIS0201, the decode table and the extra list to the base
        /// constructor, which builds the lookups right away.
        /// </summary>
        public Jis0201Encoding() : 
                base(897, "JIS0201", DecodeChars, ExtraMappings) {
        }
        
        /// <summary>
        /// Runs from the base constructor before BuildTables, so both arrays must exist by then:
        /// 768 entries for the encode map and 256 for the row index, one per high byte of a char.
        /// </summary>
        protected internal override void InitializeLookups() {
            EncodeMap = new char[768];
            RowIndex = new char[256];
        }
        
        /// <summary>
        /// Read through DecodeChar, which offsets each byte value by 128 and wraps at the table
        /// end.
        /// </summary>
        private static char[] DecodeChars = "���������������������������������｡｢｣､･ｦｧｨｩｪｫｬｭｮｯｰｱｲｳｴｵｶｷｸｹｺｻｼｽｾｿﾀﾁﾂﾃﾄﾅﾆﾇﾈﾉﾊﾋﾌﾍﾎﾏﾐﾑﾒﾓﾔﾕﾖﾗﾘﾙﾚﾛﾜﾝﾞﾟ��������������������������������\0\u0001\u0002\u0003\u0004\u0005\u0006\u0007\u0008\t\n\u000B\u000C\r\u000E\u000F\u0010\u0011\u0012\u0013\u0014\u0015\u0016\u0017\u0018\u0019\u001A\u001B\u001C\u001D\u001E\u001F !\"#$%&\'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~\u007F".ToCharArray();
        
        /// <summary>
        /// Given to the base as its encodeTable and from there to EncodingTables.j.
        /// </summary>
        private static char[] ExtraMappings = new char[] {
                '~',
                '‾',
                '\\',
                '¥'};
    }
}
