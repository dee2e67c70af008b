using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// This makes the WCF client channel to the application server at
    /// net.tcp://{server}/{service}, where server is the host and port.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string server, string service)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                                                new EndpointAddress("net.tcp://" + server + "/" + service));
            KnownTypesSerializerBehavior.Apply(factory.Endpoint);
            Channel = factory.CreateChannel();
        }
    }
}
