/*
 * Keeps the mutable counters of one channel, a wrapping id generator, and two lists, one of frames
 * and one of consumers. The constructor runs Reset, so every field starts from Reset's values
 * rather than from the field initializers. Tick spends one unit of available and of credit, and
 * tells every registered consumer through En(1) once available is no longer positive. AddFrame
 * stamps each delivery with the next sequence number, and FindFrame and RemoveFrame later match on
 * that number through x().
 */
namespace OAuthClient
{
    internal sealed class ChannelState : PgpOperationBase
    {
        private long sequence;
        private long cursor = -1L;
        private long credit = -1L;
        private long available = -1L;
        private long fence = -1L;
        private string label = "";
        private long mark = -1L;
        private long consumed = -1L;
        private long limit = -1L;
        private int index = -1;
        private int level = -1;
        private int mode = -1;
        /// <summary>
        /// Both lists are created here, before the constructor body runs, because Reset calls Clear
        /// on them.
        /// </summary>
        private DirEntryList frames = new DirEntryList();
        private DirEntryList consumers = new DirEntryList();

        public ChannelState()
        {
            Reset();
        }

        public long GetCursor()
        {
            return cursor;
        }

        public string GetLabel()
        {
            return label;
        }

        public long GetCredit()
        {
            return this.credit;
        }

        public int GetMode()
        {
            return mode;
        }

        public long GetMark()
        {
            return mark;
        }

        public long GetConsumed()
        {
            return consumed;
        }

        public long GetLimit()
        {
            return limit;
        }

        public long GetAvailable()
        {
            return available;
        }

        public int GetIndex()
        {
            return index;
        }

        public int GetLevel()
        {
            return level;
        }

        public void SetCursor(long value)
        {
            cursor = value;
        }

        public void SetLabel(string value)
        {
            label = value;
        }

        public void SetCredit(long value)
        {
            this.credit = value;
        }

        public void SetMode(int value)
        {
            mode = value;
        }

        public void SetMark(long value)
        {
            mark = value;
        }

        public void SetLimit(long value)
        {
            limit = value;
        }

        public void SetAvailable(long value)
        {
            available = value;
        }

        public void SetFence(long value)
        {
            this.fence = value;
        }

        public void SetIndex(int value)
        {
            index = value;
        }

        public void SetLevel(int value)
        {
            level = value;
        }

        /// <summary>
        /// Copies only the scalar fields. The sequence counter and the frame and consumer lists
        /// stay as they were in this instance. A null argument throws NullReferenceException.
        /// </summary>
        public void CopyFrom(ChannelState other)
        {
            cursor = other.cursor;
            this.credit = other.credit;
            available = other.available;
            this.fence = other.fence;
            label = other.label;
            mark = other.mark;
            consumed = other.consumed;
            limit = other.limit;
            index = other.index;
            level = other.level;
            mode = other.mode;
        }

        /// <summary>
        /// Also clears both lists and restarts ids at 0, so earlier frame ids can be handed out
        /// again.
        /// </summary>
        public void Reset()
        {
            cursor = 2014L;
            this.credit = 2014L;
            available = -1L;
            this.fence = -1L;
            label = "";
            mark = 0L;
            consumed = 0L;
            limit = 262144L;
            index = -1;
            level = -1;
            mode = -1;
            sequence = 0L;
            frames.Clear();
            consumers.Clear();
        }

        /// <summary>
        /// After Reset, available is -1, so the first Tick makes it -2 and notifies consumers at
        /// once unless SetAvailable was called first. Starting from 2, the first Tick leaves 1 with
        /// no notice, and the second leaves 0 and notifies.
        /// </summary>
        public void Tick()
        {
            available--;
            this.credit--;
            consumed++;
            if (available <= 0)
            {
                // The loop reads the list count on each pass, so the list should not gain or lose
                // consumers while En runs.
                for (int i = 0; i < consumers.Count; i++)
                {
                    GetConsumer(i).En(1);
                }
            }
        }

        /// <summary>
        /// Steps cursor back by one and counts the step in mark.
        /// </summary>
        public void Rewind()
        {
            cursor--;
            mark++;
        }

        /// <summary>
        /// Hands out the current value and then advances it. At long.MaxValue it hands out MaxValue
        /// and restarts at 0 instead of overflowing.
        /// </summary>
        public long NextSequence()
        {
            long result = sequence;
            if (sequence >= long.MaxValue)
            {
                sequence = 0L;
                return result;
            }
            sequence++;
            return result;
        }

        public void AddFrame(Delivery delivery)
        {
            delivery.u(NextSequence());
            frames.Add((object)delivery);
        }

        /// <summary>
        /// Does nothing if no frame carries the id.
        /// </summary>
        public void RemoveFrame(long id)
        {
            Delivery delivery = FindFrame(id);
            if (delivery == null)
            {
                return;
            }
            frames.Remove((object)delivery);
        }

        /// <summary>
        /// Linear scan that returns the first frame whose x() equals id, or null if none does.
        /// </summary>
        public Delivery FindFrame(long id)
        {
            for (int i = 0; i < frames.Count; i++)
            {
                Delivery delivery = (Delivery)frames[i];
                if (delivery.x() == id)
                {
                    return delivery;
                }
            }
            return null;
        }

        public void AddConsumer(Consumer consumer)
        {
            consumers.Add((object)consumer);
        }

        public void RemoveConsumer(Consumer consumer)
        {
            consumers.Remove((object)consumer);
        }

        public int ConsumerCount()
        {
            return consumers.Count;
        }

        /// <summary>
        /// The position must be a valid index into the consumer list.
        /// </summary>
        public Consumer GetConsumer(int position)
        {
            return (Consumer)consumers[position];
        }

        /// <summary>
        /// Linear scan that returns the first consumer whose V() equals id, or null if none does.
        /// </summary>
        public Consumer FindConsumer(long id)
        {
            for (int i = 0; i < consumers.Count; i++)
            {
                Consumer consumer = (Consumer)consumers[i];
                if (consumer.V() == id)
                {
                    return consumer;
                }
            }
            return null;
        }
    }

}
