/*
 * Tests KNmContp end to end. xUnit builds a new instance of this class for each test, so every
 * test gets its own host on a free port and its own captured log. Connect asserts a successful
 * login because the service refuses other calls on a session with no user. Restart aborts and
 * reopens the host at the same address, which is how the retry tests drop the server's sessions
 * under a live client.
 */
namespace KNmContpBD.Tests
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using Midas;
    using Xunit;

    /// <summary>
    /// Drives KNmContp as the desktop client does, over a real WCF session to the stand-in's
    /// service, which this class hosts on a loopback port of its own and whose log it reads.
    /// </summary>
    public class KNmContpTests : IDisposable
    {
        /// <summary>
        /// This stays fixed for the life of the test so that Restart can reopen the host at the
        /// same port.
        /// </summary>
        private readonly string baseAddress;
        /// <summary>
        /// This receives all console output, including the service's Log lines, once the
        /// constructor redirects Console.Out here.
        /// </summary>
        private readonly StringWriter log = new StringWriter();
        /// <summary>
        /// This is not readonly because Restart replaces the host.
        /// </summary>
        private ServiceHost host;

        public KNmContpTests()
        {
            // Port 0 lets the operating system pick a free port. The probe is stopped at once so
            // that the ServiceHost can bind that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            this.baseAddress = "net.tcp://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // A synchronized writer is used because the service writes from WCF threads while the
            // test reads. Console.SetOut is process-wide.
            Console.SetOut(TextWriter.Synchronized(this.log));
            this.host = AppServer.Program.Open(this.baseAddress, "AppServer");
        }

        public void Dispose()
        {
            // Abort drops open sessions without waiting for clients to close them.
            this.host.Abort();
        }

        private KNmContp Connect(string user)
        {
            var client = new KNmContp();
            client.Set_Appserver(this.baseAddress, "AppServer");
            object dataOut;
            string error;
            // A non-zero login fails the test here, before the caller's own assertions run.
            Assert.Equal(0, client.ProgramLogin(new object[] { user }, out dataOut, out error));
            return client;
        }

        /// <summary>
        /// Drops every session: the stand-in stops and starts again at the same address.
        /// </summary>
        private void Restart()
        {
            // The new host creates new per-session service instances, so no existing session keeps
            // its stored user.
            this.host.Abort();
            this.host = AppServer.Program.Open(this.baseAddress, "AppServer");
        }

        [Fact]
        public void ProgramLoginAnswersTheServersDataOrItsReason()
        {
            var client = new KNmContp();
            client.Set_Appserver(this.baseAddress, "AppServer");
            object dataOut;
            string error;
            Assert.Equal(0, client.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, dataOut);
            // A second login on the same client with an empty user is answered with 1 and the
            // server's reason in error.
            Assert.Equal(1, client.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Login refused: no user given", error);
        }

        [Fact]
        public void ProviderReadsReachTheServerNormalised()
        {
            IAppServer provider = Connect("ana");
            int recsOut;
            object parameters = DBNull.Value;
            object ownerData = "owner";
            var records = provider.AS_GetRecords("Clientes", 5, out recsOut, 0, null, ref parameters, ref ownerData);
            // The expected echo shows that a null CommandText arrives as "" and that DBNull Params
            // arrive as a one-element array holding "". RecsOut, which is that array's length on
            // the server, is therefore 1.
            Assert.Equal(new object[] { "Clientes", 5, 0, "", new object[] { "" }, "owner" }, records);
            Assert.Equal(1, recsOut);
            Assert.Equal("", parameters);
            Assert.Equal(new object[] { "Clientes", "owner" }, provider.AS_GetParams("Clientes", ref ownerData));
            Assert.Equal(new object[] { "Clientes", "row", 2, "owner" }, provider.AS_RowRequest("Clientes", "row", 2, ref ownerData));
            Assert.Equal("ana", provider.AS_GetProviderNames());
            // DBNull passed as Data also arrives as { "" }.
            Assert.Equal(new object[] { "Clientes", new object[] { "" } }, provider.AS_DataRequest("Clientes", DBNull.Value));
        }

        [Fact]
        public void ProviderWritesReachTheServer()
        {
            IAppServer provider = Connect("ana");
            int errorCount;
            object ownerData = "owner";
            Assert.Equal(DBNull.Value, provider.AS_ApplyUpdates("Clientes", "delta", 3, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            object parameters = "p1";
            provider.AS_Execute("Clientes", "UPDATE 1", ref parameters, ref ownerData);
            // Calls whose answers carry nothing are checked through the server's log, where Show
            // quotes strings.
            Assert.Contains("AS_ApplyUpdates [\"Clientes\", \"delta\", 3, \"owner\"]", this.log.ToString());
            Assert.Contains("AS_Execute [\"Clientes\", \"UPDATE 1\", \"p1\", \"owner\"]", this.log.ToString());
        }

        [Fact]
        public void ProgramCallsReachTheServerAndHandBackItsAnswers()
        {
            IKNmContp client = Connect("ana");
            object dataOut;
            string error;
            // Generic answers the length of the echoed input; DBNull arrives as { "" }, so the
            // result is 1.
            Assert.Equal(1, client.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
            Assert.Equal(1, client.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1" }, dataOut);
            Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            // The answer is the length of the echoed input, which is 2 here.
            Assert.Equal(2, client.GenerarRMT(new object[] { "rmt", 7 }));
            client.BuscarPathProgramaArreglo(new object[] { "prog" }, "params", "A", "u1", out dataOut);
            // The server puts its session user ahead of the arguments it received.
            Assert.Equal(new object[] { "ana", new object[] { "prog" }, "params", "A", "u1" }, dataOut);
            client.ActualizarSalidas("prog");
            client.AsignaEmpresa(new object[] { "empresa" });
            Assert.Contains("ActualizarSalidas [\"prog\"]", this.log.ToString());
            Assert.Contains("AsignaEmpresa [\"empresa\"]", this.log.ToString());
        }

        [Fact]
        public void DisposeClosesTheSession()
        {
            var client = Connect("ana");
            client.Dispose();
            // After Dispose, a call is expected to fail as a COMException rather than as a WCF
            // exception.
            Assert.Throws<COMException>(() => client.BuscarFechaServidor());
        }

        [Fact]
        public void ServerFaultReachesTheCallerWithItsText()
        {
            var client = new KNmContp();
            client.Set_Appserver(this.baseAddress, "AppServer");
            object dataOut;
            // This client never logged in, so the server's FaultException text is expected as the
            // COMException message.
            var error = Assert.Throws<COMException>(() => client.Generic(new object[] { "x" }, out dataOut));
            Assert.Equal("Generic refused: this session has not logged in", error.Message);
        }

        [Fact]
        public void DroppedChannelIsRebuiltWhereTheCallRetries()
        {
            var client = Connect("ana");
            Restart();
            int recsOut;
            object parameters = new object[] { "a" };
            object ownerData = null;
            // This succeeds only if the server sees a logged-in session after the restart, so the
            // client must log in again on a new channel. Count 1, Options 0, "" and { "a" } come
            // back echoed with a null OwnerData.
            Assert.Equal(new object[] { "Clientes", 1, 0, "", new object[] { "a" }, null }, client.AS_GetRecords("Clientes", 1, out recsOut, 0, "", ref parameters, ref ownerData));
            Restart();
            object dataOut;
            string error;
            Assert.Equal(1, client.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Restart();
            // After the third restart, the call is expected to fail with a COMException carrying
            // this text.
            var fault = Assert.Throws<COMException>(() => client.BuscarFechaServidor());
            Assert.Contains("El tiempo de inactividad ha sido superado", fault.Message);
        }

        [Fact]
        public void RefusedReplayedLoginReachesTheCaller()
        {
            var client = Connect("ana");
            object dataOut;
            string error;
            Assert.Equal(1, client.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Restart();
            // The last login the client made was the refused one with an empty user. After the
            // restart, that refusal's reason is expected as the COMException message.
            var fault = Assert.Throws<COMException>(() => client.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal("Login refused: no user given", fault.Message);
        }
    }
}
