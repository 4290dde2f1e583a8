using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KRlEntidBD.Tests
{
    /// <summary>
    /// Drives KRlEntid as the COM client does, against the stand-in application server opened
    /// in-process on a free loopback port for each test.
    /// </summary>
    public class KRlEntidTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so these initializers give every test its
        /// own port, host and facade.
        /// </summary>
        readonly int port = FreePort();
        ServiceHost host;
        readonly KRlEntid entid = new KRlEntid();

        public KRlEntidTests()
        {
            host = AppServer.Program.Open(port, "tester=s3creto");
            entid.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            // Abort drops open sessions at once instead of waiting for them to close.
            entid.Dispose();
            host.Abort();
        }

        static int FreePort()
        {
            // Port 0 lets the OS choose an unused loopback port; the listener is stopped right
            // away so the service can bind that port.
            System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int free = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return free;
        }

        int Login(out object data, out string error)
        {
            return entid.ProgramLogin(new object[] { "tester", "s3creto" }, out data, out error);
        }

        void RestartHost()
        {
            host.Abort();
            host = AppServer.Program.Open(port);
        }

        /// <summary>
        /// Holds the stand-in server's call for a second after keeping its line, so the client's
        /// timeout runs out while the server is still doing the call.
        /// </summary>
        class SlowConsole : StringWriter
        {
            public override void WriteLine(string value)
            {
                base.WriteLine(value);
                System.Threading.Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Runs call on a new logged-in channel whose timeout is shorter than the server's answer,
        /// checks that it fails with the inactivity text and returns how often the server got it.
        /// </summary>
        int TimesSentAfterTimeout(string operation, Action call)
        {
            object data;
            string error;
            // Login runs before the console is swapped, so its own line is not counted.
            entid.Set_Appserver("localhost", port.ToString());
            Login(out data, out error);
            // The facade's private field com holds the channel, and setting its OperationTimeout
            // to 300 ms makes the client give up before SlowConsole's one-second delay ends.
            IContextChannel channel = (IContextChannel)typeof(KRlEntid).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(entid);
            channel.OperationTimeout = TimeSpan.FromMilliseconds(300);
            TextWriter stdout = Console.Out;
            SlowConsole console = new SlowConsole();
            Console.SetOut(console);
            try
            {
                Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => call()).Message);
            }
            finally
            {
                // Restored even when the assert fails, so later tests don't write into the slow
                // writer.
                Console.SetOut(stdout);
            }
            // A call the server logged once gives 1; a resend by the facade would give 2.
            return System.Text.RegularExpressions.Regex.Matches(console.ToString(), operation + "\\(").Count;
        }

        [Fact]
        public void ConnectsAndLogsIn()
        {
            object data;
            string error;
            Assert.Equal(0, Login(out data, out error));
            Assert.Equal(new object[] { "tester" }, (object[])data);
            Assert.Equal("", error);
        }

        [Fact]
        public void RefusedLoginReturnsOneWithServerText()
        {
            object data;
            string error;
            Assert.Equal(1, entid.ProgramLogin(new object[] { "tester", "otra" }, out data, out error));
            Assert.Equal("Usuario o clave incorrectos", error);
        }

        [Fact]
        public void DataProviderCallsSendAndReturnTheFacadesConversions()
        {
            object data, ownerData = null;
            string error;
            Login(out data, out error);
            int count;

            object parameters = DBNull.Value;
            Assert.Equal("Empleados: \"\" {\"\"}", entid.AS_GetRecords("Empleados", 3, out count, 0, null, ref parameters, ref ownerData));
            Assert.Equal(3, count);
            // The ref parameters are expected back as the empty string instead of DBNull.
            Assert.Equal("", parameters);
            parameters = new object[] { "a", "b" };
            Assert.Equal("Empleados: \"SELECT\" {\"a\", \"b\"}", entid.AS_GetRecords("Empleados", 1, out count, 0, "SELECT", ref parameters, ref ownerData));

            Assert.Equal(DBNull.Value, entid.AS_ApplyUpdates("Nomina", "delta", 0, out count, ref ownerData));
            Assert.Equal(0, count);
            Assert.Equal("", entid.AS_DataRequest("Nomina", DBNull.Value));
            Assert.Equal("x", entid.AS_DataRequest("Nomina", new object[] { "x" }));
            Assert.Equal("Cargos", entid.AS_GetParams("Cargos", ref ownerData));
            Assert.Equal("fila", entid.AS_RowRequest("Cargos", "fila", 0, ref ownerData));
            parameters = "p";
            entid.AS_Execute("Cargos", "UPDATE", ref parameters, ref ownerData);
            // Providers are listed in order of first use; Empleados was used twice but Use skips
            // duplicates.
            Assert.Equal("Empleados,Nomina,Cargos", entid.AS_GetProviderNames());
        }

        [Fact]
        public void ServerServicesAreForwarded()
        {
            object data;
            string error;
            Login(out data, out error);

            Assert.InRange(entid.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            entid.AsignaEmpresa(new object[] { "07" });
            Assert.Equal(0, entid.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error));
            Assert.Equal(new object[] { "07", "SELECT 1" }, (object[])data);
            // Generic echoes its input and returns its length, so DBNull must arrive as a
            // one-element {""}.
            Assert.Equal(1, entid.Generic(DBNull.Value, out data));
            Assert.Equal(new object[] { "" }, (object[])data);
            entid.BuscarPathProgramaArreglo(new object[] { "NOM001" }, "p=1", "A", "u1", out data);
            Assert.Equal(new object[] { "A/u1/NOM001?p=1" }, (object[])data);
            Assert.Equal(2, entid.GenerarRMT(new object[] { 1, 2 }));
            entid.ActualizarSalidas("NOM001");
        }

        [Fact]
        public void DroppedConnectionIsRebuiltWithTheLastLoginReplayed()
        {
            object data, parameters = "1", ownerData = null;
            string error;
            Login(out data, out error);
            RestartHost();
            int count;
            // The new host has a new session whose user is null, so this call succeeds only if the
            // facade logs in again on the new connection.
            Assert.Equal("Empleados: \"SELECT\" {\"1\"}", entid.AS_GetRecords("Empleados", 2, out count, 0, "SELECT", ref parameters, ref ownerData));

            // A call that timed out may already have been done by the server: it is not sent again.
            Assert.Equal(1, TimesSentAfterTimeout("AS_ApplyUpdates", () => entid.AS_ApplyUpdates("Nomina", "delta", 0, out count, ref ownerData)));
            Assert.Equal(1, TimesSentAfterTimeout("EjecutarSQL", () => entid.EjecutarSQL(new object[] { "UPDATE" }, out data, out error)));
        }

        [Fact]
        public void ErrorsReachTheCallerAsComException()
        {
            object data;
            string error;
            Assert.Contains("Debe iniciar sesion", Assert.Throws<COMException>(() => entid.Generic(new object[] { "x" }, out data)).Message);

            Login(out data, out error);
            // A string where the contract takes object[] is expected to produce a COMException
            // whose message names InvalidCastException.
            Assert.Contains("InvalidCastException", Assert.Throws<COMException>(() => entid.GenerarRMT("x")).Message);
            RestartHost();
            // After the restart this call is expected to fail with the inactivity text instead of
            // succeeding.
            Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => entid.Generic(new object[] { "x" }, out data)).Message);
        }

        [Fact]
        public void DisposeClosesTheConnection()
        {
            object data;
            string error;
            Login(out data, out error);
            entid.Dispose();
            // Any call after Dispose is expected to surface as a COMException.
            Assert.Throws<COMException>(() => entid.BuscarFechaServidor());
        }

        [Fact]
        public void LoginToAPortWhereNothingListensReturnsZeroWithTheError()
        {
            // Mono's channel connects as it is created, so the server goes away after a first login.
            object data;
            string error;
            Login(out data, out error);
            host.Abort();
            // The expected code is 0 rather than the refusal code 1, with the failure reported
            // only through the error text.
            Assert.Equal(0, Login(out data, out error));
            Assert.False(string.IsNullOrEmpty(error));
        }
    }
}
