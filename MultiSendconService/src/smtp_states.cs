/*
 * Six SMTP session states; their enum values run from 0 to 5 in declared order.
 */
namespace MultiSendconService
{
    public enum smtp_states
    {
        waiting_for_connection,
        just_connected,
        logged_in,
        from_set,
        rcpt_set,
        data_coming
    }
}
