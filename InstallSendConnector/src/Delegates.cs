/*
 * Two callback signatures: one receives a text to log, the other takes no arguments.
 */
namespace InstallSendConnector
{
    public delegate void Delegatelog(string whattolog);
    public delegate void DelegateThreadFinished();
}
