/*
 * Defines a WCF contract under its own namespace with five operations: two exchange a
 * cMultiSendconSettings object, two return strings, and one takes and returns nothing.
 */
using System.ServiceModel;

namespace MultiSendconService
{
    [ServiceContract(Namespace = "Seldenix.ServiceModel.MultiSendcon")]
    public interface IMultiSendconWCFService
    {
        [OperationContract]
        cMultiSendconSettings LoadConfig();

        [OperationContract]
        void SaveConfig(cMultiSendconSettings config);

        [OperationContract]
        string getNextLogLine();

        [OperationContract]
        void Reconnect_to_log();

        [OperationContract]
        string getVersion();
    }
}
