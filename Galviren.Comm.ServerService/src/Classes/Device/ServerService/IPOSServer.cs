using System.CodeDom.Compiler;
using System.ServiceModel;
using System.Runtime.InteropServices;
using Galviren.Classes.Device;
using Galviren.Classes.ProcessingData;

namespace Galviren.Classes.Device.ServerService
{
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [ServiceContractAttribute(ConfigurationName="Galviren.Classes.Device.ServerService.IPOSServer")]
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface IPOSServer
    {
        [OperationContractAttribute(Action="http://tempuri.org/IPOSServer/SendXml", ReplyAction="http://tempuri.org/IPOSServer/SendXmlResponse")]
        POSServerAnswer[] SendXml(XmlTask xmlTask);

        [OperationContractAttribute(Action="http://tempuri.org/IPOSServer/TestServerDevice", ReplyAction="http://tempuri.org/IPOSServer/TestServerDeviceResponse")]
        ServerState TestServerDevice(XmlTask xmlTask);

        [OperationContractAttribute(Action="http://tempuri.org/IPOSServer/TestServer", ReplyAction="http://tempuri.org/IPOSServer/TestServerResponse")]
        ServerState TestServer();

        [OperationContractAttribute(Action="http://tempuri.org/IPOSServer/GetServerAppVersion", ReplyAction="http://tempuri.org/IPOSServer/GetServerAppVersionResponse")]
        string GetServerAppVersion();
    }
}
