// Stand-in for the application server, which can't be had here: it hosts AppServerService,
// whose answers are made from each call's own input, until it is stopped.
namespace AppServer
{
    using System;
    using System.ServiceModel;
    using System.Threading;
    using KactusDiscovery;
    using KNmContpBD.ServiceReference;

    public static class Program
    {
        /// <summary>
        /// Opens AppServerService at baseAddress/serviceName, over the binding of ServiceWrapper.
        /// </summary>
        public static ServiceHost Open(string baseAddress, string serviceName)
        {
            var host = new ServiceHost(typeof(AppServerService));
            var endpoint = host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None), baseAddress + "/" + serviceName);
            KnownTypesSerializerBehavior.Apply(endpoint.Contract);
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            Open(args[0], args[1]);
            Console.WriteLine("AppServer stand-in listening at " + args[0] + "/" + args[1]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
