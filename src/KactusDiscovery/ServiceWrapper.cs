using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Creates the WCF channel for contract T at net.tcp://{host}:{port}/{name of T}. The contracts
    /// are session contracts, so the binding is NetTcpBinding without security. The channel stays
    /// castable to IClientChannel.
    /// </summary>
    public class ServiceWrapper<T>
    {
        private readonly T channel;

        public ServiceWrapper(string host, string port)
        {
            EndpointAddress address = new EndpointAddress(string.Format("net.tcp://{0}:{1}/{2}", host, port, typeof(T).Name));
            channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address).CreateChannel();
        }

        public T Channel
        {
            get { return channel; }
        }
    }
}
