// Replacement for the application server's channel helper, which can't be had here: a WCF
// session channel over net.tcp to net.tcp://{host}:{port}/{contract name without its leading I}.
using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            string name = typeof(T).Name.Substring(1);
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + host + ":" + port + "/" + name));
            Channel = factory.CreateChannel();
        }
    }
}
