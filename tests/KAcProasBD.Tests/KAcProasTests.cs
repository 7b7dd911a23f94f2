/*
 * Every test gets a new KAcProas and a KAcProasService hosted on a loopback port that the system
 * picked as free. The helpers set up the session: Connect points KAcProas at that port and logs
 * in, Apply also stores a three-byte packet under a provider name, and Drop aborts the host and
 * reopens it on the same port while the client's channel stays open. The assertions check the
 * values the service echoes back, the mapping of service faults to COMException with the service's
 * text, and how each call behaves once its session has been dropped.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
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
        /// <summary>
        /// xUnit builds a new instance of the class for each test and calls Dispose after it, so
        /// each test gets its own client and host.
        /// </summary>
        private readonly KAcProas proas = new KAcProas();

        public KAcProasTests()
        {
            // Binding port 0 makes the system assign a free port; the listener is stopped again so
            // that KAcProasService.Open can bind that port itself.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = KAcProasService.Open(port);
        }

        public void Dispose()
        {
            proas.Dispose();
            // Abort ends the host at once without waiting for the sessions that are still open.
            host.Abort();
        }

        private int Login(string user, out object data, out string error)
        {
            return proas.ProgramLogin(new object[] { user }, out data, out error);
        }

        // Connects and logs in on a new session. Each test connects by itself: seen under Mono, a second channel
        // to the same host waits while an earlier one stays open and idle.
        private void Connect()
        {
            object data;
            string error;
            proas.Set_Appserver("localhost", port.ToString());
            Login("ana", out data, out error);
        }

        /// <summary>
        /// The service keeps provider packets in a static dictionary, so they outlive Drop and
        /// every test in the process sees them; for this reason each test that calls Apply uses its
        /// own provider name.
        /// </summary>
        private byte[] Apply(string provider)
        {
            Connect();
            byte[] packet = { 1, 2, 3 };
            int errors;
            object owner = null;
            // The service's AS_ApplyUpdates returns null and sets ErrorCount to 0; through
            // KAcProas that null comes back as DBNull.Value.
            Assert.Equal(DBNull.Value, proas.AS_ApplyUpdates(provider, packet, -1, out errors, ref owner));
            Assert.Equal(0, errors);
            return packet;
        }

        // The application server goes away under the open session and comes back on the same port.
        private void Drop()
        {
            // Aborting throws away the per-session service instance and the user it stored at
            // login, so the client's next call meets a channel whose session is gone.
            host.Abort();
            host = KAcProasService.Open(port);
        }

        [Fact]
        public void ProgramLogin_AcceptsAUserAndRefusesAnEmptyOne()
        {
            object data;
            string error;
            proas.Set_Appserver("localhost", port.ToString());
            // A successful login echoes the input array back as data and returns 0.
            Assert.Equal(0, Login("ana", out data, out error));
            Assert.Equal(new object[] { "ana" }, data);
            // An empty user is refused with 1 and the service's error text.
            Assert.Equal(1, Login("", out data, out error));
            Assert.Equal("Usuario requerido", error);
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsTheServersDate()
        {
            proas.Set_Appserver("localhost", port.ToString());
            // The service runs in the same process, so its DateTime.Now may differ from the test's
            // clock by a minute at most.
            Assert.InRange(proas.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ProviderData_IsAppliedListedAndReadBack()
        {
            byte[] packet = Apply("Clientes");
            // The service joins the provider names with commas, so the test splits the string
            // before looking for the name.
            Assert.Contains("Clientes", ((string)proas.AS_GetProviderNames()).Split(','));
            int recs;
            object param = new object[] { "x" }, owner = null;
            // The service returns the stored packet unchanged and sets RecsOut to 1, whatever
            // Count and Params are.
            Assert.Equal(packet, proas.AS_GetRecords("Clientes", -1, out recs, 0, "", ref param, ref owner));
            Assert.Equal(1, recs);
        }

        [Fact]
        public void ProviderRequests_ReachTheKeptProvider()
        {
            byte[] packet = Apply("Pedidos"), row = { 9 };
            object param = null, owner = null;
            Assert.Equal(packet, proas.AS_GetParams("Pedidos", ref owner));
            // The service echoes RowRequest's row, joins DataRequest's items into "a,b" and writes
            // Execute's CommandText into Params, so these asserts show what each call carried.
            Assert.Equal(row, proas.AS_RowRequest("Pedidos", row, 1, ref owner));
            Assert.Equal("a,b", proas.AS_DataRequest("Pedidos", new object[] { "a", "b" }));
            proas.AS_Execute("Pedidos", "DELETE", ref param, ref owner);
            Assert.Equal("DELETE", param);
        }

        [Fact]
        public void Generic_ReturnsTheServersCountAndData()
        {
            Connect();
            object data;
            // The result is the service's pDataIN.Length, 2 here, and data is the same array
            // echoed back.
            Assert.Equal(2, proas.Generic(new object[] { "a", 1 }, out data));
            Assert.Equal(new object[] { "a", 1 }, data);
        }

        [Fact]
        public void ProgramExitsAndPaths_ReachTheServer()
        {
            Connect();
            proas.ActualizarSalidas("P01");
            object path;
            proas.BuscarPathProgramaArreglo(new object[] { "P01" }, "", "A", "ana", out path);
            Assert.Equal(new object[] { "P01" }, path);
        }

        [Fact]
        public void GenerarRMT_ReturnsTheServersResult()
        {
            Connect();
            // Three items sent give 3, the service's pDataIN.Length.
            Assert.Equal(3, proas.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void AsignaEmpresa_ReachesTheServer()
        {
            Connect();
            proas.AsignaEmpresa(new object[] { "01" });
        }

        [Fact]
        public void EjecutarSQL_ReturnsTheServersData()
        {
            Connect();
            object data;
            string error;
            Assert.Equal(0, proas.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error));
            Assert.Equal(new object[] { "SELECT 1" }, data);
            Assert.Equal("", error);
        }

        [Fact]
        public void ProcesarAndProgreso_ReturnTheServersData()
        {
            Connect();
            object data;
            string error;
            Assert.Equal(0, proas.Procesar(new object[] { "N01" }, out data, out error));
            Assert.Equal(new object[] { "N01" }, data);
            Assert.Equal(0, proas.Progreso(new object[] { "N01" }, out data, out error));
            Assert.Equal(new object[] { "N01" }, data);
            Assert.Equal("", error);
        }

        [Fact]
        public void DroppedSession_IsRecoveredByLoggingInAgain()
        {
            // The packet was stored before Drop, and the read after Drop still returns it, which
            // shows the call got through on a new session.
            byte[] packet = Apply("Recuperados");
            Drop();
            int recs;
            object param = "", owner = null;
            Assert.Equal(packet, proas.AS_GetRecords("Recuperados", -1, out recs, 0, "", ref param, ref owner));
        }

        [Fact]
        public void Dispose_ReleasesTheChannel()
        {
            Connect();
            // The class Dispose calls proas.Dispose again after this test.
            proas.Dispose();
            Assert.Throws<COMException>(() => proas.GenerarRMT(new object[] { "a" }));
        }

        [Fact]
        public void AS_GetRecords_SendsDBNullOrAScalarAsParamsAndClearsThem()
        {
            byte[] packet = Apply("Parametros");
            int recs;
            object owner = null;
            // DBNull.Value and the scalar 5 are both passed as Params; in both cases the records
            // come back and param is left as an empty string.
            foreach (object given in new object[] { DBNull.Value, 5 })
            {
                object param = given;
                Assert.Equal(packet, proas.AS_GetRecords("Parametros", -1, out recs, 0, null, ref param, ref owner));
                Assert.Equal("", param);
            }
        }

        [Fact]
        public void DataRequestAndGeneric_AcceptDBNull()
        {
            Apply("Nulos");
            object data;
            // Generic's 1 is the service's pDataIN.Length, so a DBNull argument reaches it as a
            // one-element array; DataRequest with DBNull gives an empty joined string.
            Assert.Equal("", proas.AS_DataRequest("Nulos", DBNull.Value));
            Assert.Equal(1, proas.Generic(DBNull.Value, out data));
        }

        [Fact]
        public void ServerFaults_ComeBackAsCOMExceptionWithTheServersText()
        {
            object data, owner = null;
            string error;
            proas.Set_Appserver("localhost", port.ToString());
            // Before any login the service's Call throws "Sesión no iniciada", and that text
            // arrives as the COMException's Message.
            Assert.Equal("Sesión no iniciada", Assert.Throws<COMException>(() => proas.GenerarRMT(new object[] { "a" })).Message);
            Login("ana", out data, out error);
            // After login the provider lookup fails for an unknown name, and that fault text comes
            // through in the same way.
            Assert.Equal("Proveedor no encontrado: Nadie",
                Assert.Throws<COMException>(() => proas.AS_GetParams("Nadie", ref owner)).Message);
        }

        /// <summary>
        /// The lambdas capture these locals, so the out and ref arguments are shared between runs;
        /// the four calls listed are the ones expected to log in again by themselves after a drop.
        /// </summary>
        private Action[] RetriedCalls()
        {
            int count;
            object data, param = "", owner = null;
            string error;
            return new Action[]
            {
                () => proas.AS_GetRecords("Caidos", -1, out count, 0, "", ref param, ref owner),
                () => proas.AS_ApplyUpdates("Caidos", new byte[] { 4 }, -1, out count, ref owner),
                () => proas.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error),
                () => proas.Progreso(new object[] { "N01" }, out data, out error),
            };
        }

        [Fact]
        public void DroppedSession_RetriesWithTheLastLoginAndThrowsItsErrorWhenRefused()
        {
            // In the first loop every call succeeds after a Drop because the client logs in again
            // with "ana", the last login it made.
            Apply("Caidos");
            foreach (Action call in RetriedCalls())
            {
                Drop();
                call();
            }
            object data;
            string error;
            // This refused login becomes the last login, so each retry after the next drops sends
            // an empty user and gets "Usuario requerido", which is thrown as a COMException.
            Login("", out data, out error);
            foreach (Action call in RetriedCalls())
            {
                Drop();
                Assert.Equal("Usuario requerido", Assert.Throws<COMException>(call).Message);
            }
        }

        [Fact]
        public void DroppedSession_LoginAndProcesarReturnTheErrorAndTheOtherCallsThrowTheInactivityMessage()
        {
            object data, owner = null;
            string error;
            Connect();
            Drop();
            // After a drop, ProgramLogin and Procesar do not throw: they return 0, set data to 0
            // and put a non-empty message in error.
            Assert.Equal(0, Login("ana", out data, out error));
            Assert.Equal(0, data);
            Assert.NotEqual("", error);
            Connect();
            Drop();
            Assert.Equal(0, proas.Procesar(new object[] { "N01" }, out data, out error));
            Assert.Equal(0, data);
            Assert.NotEqual("", error);
            foreach (Action call in new Action[]
            {
                () => proas.AS_DataRequest("Nadie", new object[] { "a" }),
                () => proas.AS_GetProviderNames(),
                () => proas.AS_GetParams("Nadie", ref owner),
                () => proas.AS_RowRequest("Nadie", new byte[] { 9 }, 1, ref owner),
                () => proas.AS_Execute("Nadie", "", ref owner, ref owner),
                () => proas.Generic(new object[] { "a" }, out data),
                () => proas.BuscarFechaServidor(),
                () => proas.ActualizarSalidas("P01"),
                () => proas.BuscarPathProgramaArreglo(new object[] { "P01" }, "", "A", "ana", out data),
                () => proas.GenerarRMT(new object[] { "a" }),
                () => proas.AsignaEmpresa(new object[] { "01" }),
            })
            {
                // Each call gets a live session first and then loses it, so the inactivity message
                // is checked for each call separately.
                Connect();
                Drop();
                Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(call).Message);
            }
        }
    }
}
