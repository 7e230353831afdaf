using EvdeFen.Sql;

namespace DataAccess
{
    // Token: 0x02000087 RID: 135
    internal class PrimaryKeyInfoList : SearchableCollection<PrimaryKeyInfo>
    {
        // Token: 0x0600027B RID: 635 RVA: 0x00010AF0 File Offset: 0x0000ECF0
        public PrimaryKeyInfoList() : base(new PrimaryKeyInfo[0])
        {
        }

        // Token: 0x0600027C RID: 636 RVA: 0x00010B00 File Offset: 0x0000ED00
        public PrimaryKeyInfo[] GetKeys()
        {
            // Compare always returns 0 and GetKey always returns null, so every element ranks the
            // same and has no key.
            return this.items.T();
        }

        // Token: 0x0600027D RID: 637 RVA: 0x00010B0D File Offset: 0x0000ED0D
        public override int Compare(PrimaryKeyInfo rLast, PrimaryKeyInfo rNext)
        {
            return 0;
        }

        // Token: 0x0600027E RID: 638 RVA: 0x000109A2 File Offset: 0x0000EBA2
        protected internal override string GetKey(PrimaryKeyInfo rElement)
        {
            return null;
        }
    }
}
