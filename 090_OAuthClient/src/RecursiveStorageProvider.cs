/*
 * Wraps another StorageBase and forwards every operation to it except Copy. For a source where g()
 * is true, Copy lists the source recursively and copies each listed item whose N() is true under
 * target/sourceName. The context item's IncludeSubdirectories and DirectoryRetrievalDepth
 * attributes change only for that listing and are restored afterward. Every copy target is created
 * as an AzureBlob item.
 */
namespace OAuthClient {
    using EvdeFen.Sql;
    using MelmeTro;
    using System;
    using System.Linq;
    
    internal partial class RecursiveStorageProvider : StorageBase, IStorage {
        
        private readonly StorageBase inner;
        
        private readonly ConnectionContext context;
        
        public RecursiveStorageProvider(StorageBase inner, ConnectionContext context) {
            this.inner = inner;
            this.context = context;
        }
        
        public void DownloadFile(StorageItem item) {
            this.inner.DownloadFile(item);
        }

        public FilteredNodeList GetItemInfo(StorageItem item) {
            return this.inner.GetItemInfo(item);
        }
        
        public void ReleaseListener() {
            this.inner.ReleaseListener();
        }
        
        public bool Relocate(StorageItem item) {
            return this.inner.Relocate(item);
        }
        
        public void Copy(StorageItem source, StorageItem target) {
            // When g() is true for the source, the inner listing is forced to full depth with
            // subdirectories; otherwise a single item is copied.
            if (source.g() == true) {
                // Current values are saved first, with false and -1 when the attributes are
                // absent, so the finally block can write them back even if the listing throws; the
                // flag is restored as bool.ToString() renders it.
                bool includeSubdirectories = StringUtil2.kd(this.context.GetAttribute("IncludeSubdirectories"), false);
                int depth = StringUtil2.kW(this.context.GetAttribute("DirectoryRetrievalDepth"), -1);
                ItemList<StorageItem> items;
                try {
                    this.context.GetItem().SetAttr("DirectoryRetrievalDepth", "-1");
                    this.context.GetItem().SetAttr("IncludeSubdirectories", "true");
                    items = this.inner.GetItemInfo(source);
                }
                finally {
                    this.context.GetItem().SetAttr("IncludeSubdirectories", (includeSubdirectories.ToString() ?? ""));
                    this.context.GetItem().SetAttr("DirectoryRetrievalDepth", string.Concat(depth));
                }
                if (items != null) {
                    // Each listed path is made relative by dropping the source path's length and
                    // placed under target/sourceName/. For source a/b named b, target c and item
                    // a/b/x/y, the joined string is c/b//x/y before EL is applied with "\\/+" and
                    // "/".
                    int prefixLength = source.l().Length;
                    using (ItemEnumerator<StorageItem> enumerator = items.a()) {
                        while (enumerator.MoveNext()) {
                            StorageItem item = enumerator.Current;
                            if (item.N() == true) {
                                string targetPath = StringUtil2.EL(string.Concat(new string[] {
                                                target.l(),
                                                "/",
                                                source.V(),
                                                "/",
                                                item.l().Substring(prefixLength)}), "\\/+", "/");
                                // A trailing slash left after EL is removed.
                                if (targetPath.EndsWith("/") == true) {
                                    targetPath = StringHelper.S(targetPath, 0, (targetPath.Length - 1));
                                }
                                // Only items whose N() is true are copied, and each keeps its own
                                // V() and N().
                                this.inner.Copy(item, new StorageItem(ConnectionType.AzureBlob, targetPath, item.V(), item.N()));
                            }
                        }
                    }
                }
            }
            else {
                // For a single item, the target path gets a slash if needed and then the source's
                // V(): target c and source f.txt give c/f.txt, flagged with target.N().
                string targetPath = target.l();
                if ((targetPath.EndsWith("/") == false)) {
                    targetPath = (targetPath + "/");
                }
                targetPath = (targetPath + source.V());
                this.inner.Copy(source, new StorageItem(ConnectionType.AzureBlob, targetPath, source.V(), target.N()));
            }
        }
        
        public void MoveItem(StorageItem source, StorageItem target) {
            this.inner.MoveItem(source, target);
        }
        
        public void UploadStream(StorageItem item, BinaryValue stream) {
            this.inner.UploadStream(item, stream);
        }
        
        public void Close() {
            this.inner.Close();
        }
    }
}
