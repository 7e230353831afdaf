/*
 * Base for window frames. Each instance is a DataValue2 holding the next number from a static
 * counter and has a finished flag. SkipFrames returns itself only for counts of zero or less.
 */
namespace SqlFunctions
{
    abstract class WindowCursor : DataValue2, IFrame, IComparableValue
    {
        public WindowCursor() : base(nextId++, 11, false) {
        }

        static int nextId = 0;

        private bool finished = false;

        virtual public IFrame SkipFrames(int count) {
            if (count <= 0) {
                return this;
            }

            return null;
        }

        virtual public int GetDepth() {
            return 1;
        }

        public bool IsFinished() {
            return finished;
        }

        virtual public void MarkFinished() {
            finished = true;
        }
    }
}
