namespace MultiSendconAdmin.MSC_WCF_Service {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="Seldenix.ServiceModel.MultiSendcon", ConfigurationName="MSC_WCF_Service.IMultiSendconWCFService")]
    public interface IMultiSendconWCFService {
        
        [System.ServiceModel.OperationContractAttribute(Action="Seldenix.ServiceModel.MultiSendcon/IMultiSendconWCFService/LoadConfig", ReplyAction="Seldenix.ServiceModel.MultiSendcon/IMultiSendconWCFService/LoadConfigResponse")]
        cMultiSendconSettings LoadConfig();
        
        [System.ServiceModel.OperationContractAttribute(Action="Seldenix.ServiceModel.MultiSendcon/IMultiSendconWCFService/SaveConfig", ReplyAction="Seldenix.ServiceModel.MultiSendcon/IMultiSendconWCFService/SaveConfigRespon" +
            "se")]
        void SaveConfig(cMultiSendconSettings config);
        
        [System.ServiceModel.OperationContractAttribute(Action="Seldenix.ServiceModel.MultiSendcon/IMultiSendconWCFService/getNextLogLine", ReplyAction="Seldenix.ServiceModel.MultiSendcon/IMultiSendconWCFService/getNextLogLineRespo" +
            "nse")]
        string getNextLogLine();
        
        [System.ServiceModel.OperationContractAttribute(Action="Seldenix.ServiceModel.MultiSendcon/IMultiSendconWCFService/Reconnect_to_log", ReplyAction="Seldenix.ServiceModel.MultiSendcon/IMultiSendconWCFService/Reconnect_to_logR" +
            "esponse")]
        void Reconnect_to_log();
        
        [System.ServiceModel.OperationContractAttribute(Action="Seldenix.ServiceModel.MultiSendcon/IMultiSendconWCFService/getVersion", ReplyAction="Seldenix.ServiceModel.MultiSendcon/IMultiSendconWCFService/getVersionResponse" +
            "")]
        string getVersion();
    }
}
