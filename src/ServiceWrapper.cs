namespace KactusDiscovery
{
    using System.ServiceModel;

    /// <summary>
    /// Builds the session channel to one service of the application server: valueA is the
    /// server's base address (net.tcp://host:port), valueB the service's name under it.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string valueA, string valueB)
        {
            var binding = new NetTcpBinding(SecurityMode.None);
            var factory = new ChannelFactory<T>(binding, new EndpointAddress(valueA + "/" + valueB));
            KnownTypesSerializerBehavior.Apply(factory.Endpoint.Contract);
            this.Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
