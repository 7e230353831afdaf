/*
 * Counts reported errors and ignores their content; SegmentCursor creates a fresh one per check to
 * learn whether a segment validates against a definition with zero errors.
 */
namespace DataAccess
{
    internal sealed class ErrorCounter : ErrorReporter
    {
        private int count;


        public ErrorCounter()
        {
            count = 0;
        }

        public void Report(int code, string message, int segmentIndex, string segmentText, string group, string errorCode, string elementCode, int elementPosition, int line, int column)
        {
            count++;
        }

        public int GetCount()
        {
            return count;
        }

    }
}
