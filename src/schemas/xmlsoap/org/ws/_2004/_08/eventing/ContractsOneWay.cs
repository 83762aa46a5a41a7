namespace schemas.xmlsoap.org.ws._2004._08.eventing {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://schemas.xmlsoap.org/ws/2004/08/eventing", ConfigurationName="schemas.xmlsoap.org.ws._2004._08.eventing.INotificationManager")]
    public interface INotificationManager {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="CancelSubscription")]
        void CancelSubscription(System.Uri code, string reason, string culturename);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://schemas.xmlsoap.org/ws/2004/08/eventing", ConfigurationName="schemas.xmlsoap.org.ws._2004._08.eventing.IOneWay")]
    public interface IOneWay {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://schemas.xmlsoap.org/ws/2004/08/eventing/IOneWay/OneWay")]
        void OneWay(System.ServiceModel.Channels.Message request);
    }
}
