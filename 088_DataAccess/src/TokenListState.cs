using EvdeFen.Sql;

namespace DataAccess
{
    // Token: 0x02000055 RID: 85
    internal class TokenListState : ITicket
    {
        // Token: 0x0600018E RID: 398 RVA: 0x0000C128 File Offset: 0x0000A328
        public string[] TakeTokens()
        {
            // Returns the tokens and clears them, so each token is taken only once.
            string[] result = this.tokens.T();
            this.tokens.Clear();
            return result;
        }

        // Token: 0x0600018F RID: 399 RVA: 0x0000C144 File Offset: 0x0000A344
        public void Cancel()
        {
            this.tokens.Clear();
        }

        // Token: 0x04000130 RID: 304
        private ItemList2<string> tokens = new ItemList2<string>();
    }
}
