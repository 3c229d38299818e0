namespace KactusDiscovery
{
    using System.ServiceModel;

    /// <summary>
    /// Builds the session channel to the service serviceName under the application server's
    /// baseAddress (net.tcp://host:port).
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string baseAddress, string serviceName)
        {
            var binding = new NetTcpBinding(SecurityMode.None);
            var factory = new ChannelFactory<T>(binding, new EndpointAddress(baseAddress + "/" + serviceName));
            KnownTypesSerializerBehavior.Apply(factory.Endpoint.Contract);
            this.Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
