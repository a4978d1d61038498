/*
 * Bundles a file name, retry delay, settings and thread number into one object handed to a send
 * thread.
 */
namespace MultiSendconService
{
    public class SendThreadParameters
    {
        public string filename;
        public int minutes_to_next_retry;
        public cMultiSendconSettings Config;
        public int thread_number;
    }
}
