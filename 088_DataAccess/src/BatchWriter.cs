/*
 * Queues pairs of connection id and request text in two parallel lists and later delivers them, in
 * order, to OAuthAuthorizer.HandleRedirect. Enqueue marks the queue as pending, and Flush delivers
 * and clears the pairs under the shared lock object only when something was pending.
 */
namespace DataAccess
{
    internal sealed class BatchWriter
    {
        private OAuthAuthorizer authorizer;
        private object syncRoot;
        private int state = 0;
        private ObjectList3 connectionIds = new ObjectList3();
        private ObjectList3 requests = new ObjectList3();

        internal BatchWriter(OAuthAuthorizer owner, object lockObject)
        {
            authorizer = owner;
            this.syncRoot = lockObject;
        }

        internal void Flush()
        {
            lock (this.syncRoot)
            {
                int pending = state;
                state = 0;

                if (pending == 1)
                {
                    // Index i of both lists forms one pair, which is why both lists are cleared
                    // together after the loop.
                    for (int index = 0; index < requests.Count; index++)
                    {
                        authorizer.HandleRedirect(connectionIds[index].ToString(), requests[index].ToString());
                    }

                    requests.Clear();
                    connectionIds.Clear();
                }

                DictionaryUtil.Y(this.syncRoot);
            }
        }

        internal bool IsEmpty()
        {
            return state == 0;
        }

        internal void Enqueue(string connectionId, string request)
        {
            state = 1;
            connectionIds.Add(connectionId);
            requests.Add(request);
        }
    }
}
