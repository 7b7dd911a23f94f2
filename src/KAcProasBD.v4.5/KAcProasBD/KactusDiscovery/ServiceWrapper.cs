using System.ServiceModel;

namespace KactusDiscovery
{
    // Opens a channel of contract T to the application server at the given host and port.
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string host, string port)
        {
            EndpointAddress address = new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name);
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport), address).CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
