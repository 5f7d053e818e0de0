using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the client channel to the application server's service T at
    /// net.tcp://{valueA}:{valueB}/{name of T}; valueA is the host name or address, valueB the port.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            var address = new EndpointAddress(string.Format("net.tcp://{0}:{1}/{2}", valueA, valueB, typeof(T).Name));
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address).CreateChannel();
        }
    }
}
