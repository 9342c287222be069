using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using System.ServiceModel;

using Galviren;

namespace Galviren.Devices.ServerService {

    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [ServiceContractAttribute(ConfigurationName = "Galviren.Classes.Device.ServerService.IPOSServer")]
    [ComVisible(false)]
    public interface IPOSServer {

        [OperationContract(Action = "http://tempuri.org/IPOSServer/SendXml", ReplyAction = "http://tempuri.org/IPOSServer/SendXmlResponse")]
        CommServerAnswer[] SendJob(GalvirenJobData jobData);

        [OperationContract(Action = "http://tempuri.org/IPOSServer/TestServerDevice", ReplyAction = "http://tempuri.org/IPOSServer/TestServerDeviceResponse")]
        ServerState TestServerDevice(GalvirenJobData jobData);

        [OperationContract(Action = "http://tempuri.org/IPOSServer/TestServer", ReplyAction = "http://tempuri.org/IPOSServer/TestServerResponse")]
        ServerState TestServer();

        [OperationContract(Action = "http://tempuri.org/IPOSServer/GetServerAppVersion", ReplyAction = "http://tempuri.org/IPOSServer/GetServerAppVersionResponse")]
        string GetServerAppVersion();
    }
}
