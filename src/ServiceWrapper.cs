using System;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens the session channel of contract T to the application server: valueA is the server's
    /// host name and valueB its TCP port, and the service listens at
    /// net.tcp://{valueA}:{valueB}/{name of T} without transport security.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(String valueA, String valueB)
        {
            System.ServiceModel.ChannelFactory<T> factory = new System.ServiceModel.ChannelFactory<T>(
                new System.ServiceModel.NetTcpBinding(System.ServiceModel.SecurityMode.None),
                new System.ServiceModel.EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name));
            Channel = factory.CreateChannel();
        }
    }
}
