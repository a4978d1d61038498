/*
 * Plain record: a file name, when it was first found, and its retry delay in minutes.
 */
using System;

namespace MultiSendconService
{
    public class Retry_Queue_Entry
    {
        public string filename;
        public DateTime first_found;
        public int minutes_to_next_retry;
    }
}
