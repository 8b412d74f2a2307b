namespace KactusDiscovery
{
    using System.ServiceModel;

    /// <summary>
    /// Opens a WCF channel of contract T to the application server at net.tcp://valueA:valueB/,
    /// where valueA is the server's host name and valueB its port.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            // net.tcp gives the session that the contract requires.
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            Channel = new ChannelFactory<T>(binding, new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/")).CreateChannel();
        }
    }
}
