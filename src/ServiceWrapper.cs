using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the client channel to the application server's service T at
    /// net.tcp://{host}:{port}/{name of T}; host is a host name or address.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            var address = new EndpointAddress(string.Format("net.tcp://{0}:{1}/{2}", host, port, typeof(T).Name));
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address).CreateChannel();
        }
    }
}
