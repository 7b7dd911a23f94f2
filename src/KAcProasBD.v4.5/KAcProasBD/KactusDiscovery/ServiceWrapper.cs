using System.ServiceModel;

namespace KactusDiscovery
{
    // Opens a channel of contract T to the application server at host valueA, port valueB.
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string valueA, string valueB)
        {
            EndpointAddress address = new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name);
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport), address).CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
