using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// This makes the WCF client channel to the application server. valueA is the server's host
    /// and port, valueB the service's name there: the endpoint is net.tcp://{valueA}/{valueB}.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                                                new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
            KnownTypesSerializerBehavior.Apply(factory.Endpoint);
            Channel = factory.CreateChannel();
        }
    }
}
