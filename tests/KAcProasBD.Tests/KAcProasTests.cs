using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using KAcProasBD;
using KAcProasServer;
using Xunit;

namespace KAcProasBD.Tests
{
    // Each test runs KAcProas against the stand-in application server hosted in this process on its own port.
    public class KAcProasTests : IDisposable
    {
        private readonly int port;
        private ServiceHost host;
        private readonly KAcProas proas = new KAcProas();

        public KAcProasTests()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = KAcProasService.Open(port);
            proas.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            proas.Dispose();
            host.Abort();
        }

        private int Login(KAcProas client, string user, out object data, out string error)
        {
            return client.ProgramLogin(new object[] { user }, out data, out error);
        }

        [Fact]
        public void ProgramLogin_AcceptsAUserAndRefusesAnEmptyOne()
        {
            object data;
            string error;
            Assert.Equal(0, Login(proas, "ana", out data, out error));
            Assert.Equal(new object[] { "ana" }, data);
            Assert.Equal(1, Login(proas, "", out data, out error));
            Assert.Equal("Usuario requerido", error);
        }
    }
}
