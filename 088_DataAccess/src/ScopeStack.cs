/*
 * Stack of ScopeFrame entries in which topIndex marks the last entry, so IsEmpty and Count follow
 * each Push and Pop. Every frame is created with the current scopeFlag and scopeMode. The Top
 * methods read only the last frame, while the five All methods pass the same arguments to every
 * frame from bottom to top.
 */
using EvdeFen.Sql;

namespace DataAccess {
    internal class ScopeStack {
        public ScopeStack() {
            this.scopes = new ItemList<ScopeFrame>();
            this.topIndex = -1;
        }

        public bool IsEmpty() {
            return (this.topIndex < 0);
        }

        public int Count() {
            return (this.topIndex + 1);
        }

        public void Push(string name) {
            this.scopes.Add(new ScopeFrame(name, this.scopeFlag, this.scopeMode));
            this.topIndex++;
        }

        /// <summary>
        /// Calls S on the frame before it is removed. Pop and the Top methods index with topIndex,
        /// which is -1 on an empty stack.
        /// </summary>
        public void Pop() {
            this.scopes.S(this.topIndex).S();
            this.scopes.a(this.topIndex);
            this.topIndex--;
        }

        public bool TopIsValid() {
            return this.scopes.S(this.topIndex).Y();
        }

        public string TopName() {
            return this.scopes.S(this.topIndex).a();
        }

        public string TopToString() {
            return this.scopes.S(this.topIndex).ToString();
        }

        public void ApplyToAll(string value) {
            for (int i = 0; i <= this.topIndex; i++) {
                this.scopes.S(i).f(value);
            }
        }

        public void ResetAll() {
            for (int i = 0; i <= this.topIndex; i++) {
                this.scopes.S(i).D();
            }
        }

        public void AppendToAll(string value) {
            for (int i = 0; i <= this.topIndex; i++) {
                this.scopes.S(i).V(value);
            }
        }

        public void FinishAll() {
            for (int i = 0; i <= this.topIndex; i++) {
                this.scopes.S(i).T();
            }
        }

        public void SetOnAll(string name, string value) {
            for (int i = 0; i <= this.topIndex; i++) {
                this.scopes.S(i).f(name, value);
            }
        }

        private ItemList<ScopeFrame> scopes;

        private int topIndex = -1;

        /// <summary>
        /// Both flags start true and no member of this class changes them, so every pushed frame
        /// gets true for both.
        /// </summary>
        private bool scopeFlag = true;

        private bool scopeMode = true;
    }
}
