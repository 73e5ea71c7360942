/*
 * Each test starts an AppServerHost in the process and checks that the KEd3evex client hands back
 * what AppService answered, including how DBNull, scalars and null results are converted, how
 * faults reach the caller and what happens when the connection drops. xUnit builds a new instance
 * for every test, so the constructor and Dispose bracket each test with their own server, client
 * and ownerData. Stopping the host aborts its sessions, and each new session gets a new AppService
 * whose logged flag starts false.
 */
using System;
using System.Runtime.InteropServices;
using AppServer;
using KEd3evexBD;
using Xunit;

namespace KEd3evexBD.Tests
{
    /// <summary>
    /// Each test has its own stand-in server on a free loopback port and calls KEd3evex as a legacy
    /// caller does, through Set_Appserver and ProgramLogin.
    /// </summary>
    public class KEd3evexTests : IDisposable
    {
        /// <summary>
        /// Port 0 lets Start pick a free port; AppService checks against these credentials, and
        /// AS_GetProviderNames joins the providers as "EMPLEADOS,NOMINA".
        /// </summary>
        readonly AppServerHost server = new AppServerHost(0, "ana", "clave1", new[] { "EMPLEADOS", "NOMINA" });
        readonly KEd3evex client = new KEd3evex();
        /// <summary>
        /// Passed by ref to the provider calls; AS_GetParams returns it, so the value "dueño" can
        /// be asserted after a round trip.
        /// </summary>
        object ownerData = "dueño";

        public KEd3evexTests()
        {
            server.Start();
            // Port is read after Start, so it is the port that was actually taken rather than 0.
            client.Set_Appserver("localhost", server.Port.ToString());
        }

        public void Dispose()
        {
            server.Stop();
        }

        int Login(KEd3evex caller)
        {
            return caller.ProgramLogin(new object[] { "ana", "clave1" }, out _, out _);
        }

        void Restart()
        {
            // The same host object listens again on the port it kept from its first Start, so the
            // client's stored address still reaches it, but the session and its login are lost.
            server.Stop();
            server.Start();
        }

        [Fact]
        public void ProgramLogin_ReturnsTheServersAnswer_OrTheCommunicationError()
        {
            Assert.Equal(1, client.ProgramLogin(new object[] { "ana", "otra" }, out object data, out string error));
            Assert.Empty((object[])data);
            Assert.Equal("Usuario o clave incorrectos", error);

            Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "clave1" }, out data, out error));
            Assert.Equal(new object[] { "ana" }, (object[])data);
            Assert.Equal("", error);

            // With the server stopped, the test expects the communication error text in error
            // while the return value and data both come back as 0.
            server.Stop();
            Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "clave1" }, out data, out error));
            Assert.Equal(0, data);
            Assert.NotEmpty(error);
        }

        [Fact]
        public void ServerOperations_BringBackWhatTheServerAnswered()
        {
            Login(client);
            Assert.Equal(2, client.Generic(new object[] { "a", 7 }, out object data));
            Assert.Equal(new object[] { "a", 7 }, (object[])data);
            // DBNull is expected to reach the server as a one-element array holding an empty
            // string, so Generic echoes {""} and returns its length, 1.
            Assert.Equal(1, client.Generic(DBNull.Value, out data));
            Assert.Equal(new object[] { "" }, (object[])data);

            Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            client.ActualizarSalidas("P01");
            client.AsignaEmpresa(new object[] { "E01" });
            Assert.Equal(3, client.GenerarRMT(new object[] { 1, 2, 3 }));

            client.BuscarPathProgramaArreglo(new object[] { "P01" }, "", "A", "ana", out data);
            Assert.Equal(new object[] { "P01" }, (object[])data);
            // A plain string where an array is expected ends in a COMException whose text names
            // InvalidCastException, while AS_DataRequest below lets InvalidCastException itself
            // through.
            COMException fault = Assert.Throws<COMException>(() => client.BuscarPathProgramaArreglo("P01", "", "A", "ana", out _));
            Assert.Contains("InvalidCastException", fault.Message);

            Assert.Equal(0, client.EjecutarSQL(new object[] { "select 1" }, out data, out string error));
            Assert.Equal(new object[] { "select 1" }, (object[])data);
            Assert.Equal("", error);
        }

        [Fact]
        public void ProviderCalls_BringBackWhatTheServerAnswered()
        {
            Login(client);
            Assert.Equal("EMPLEADOS,NOMINA", client.AS_GetProviderNames());

            object parameters = 5;
            // The scalar 5 is expected to reach the server as {5}; AS_GetRecords returns Params
            // and sets RecsOut to its length, 1, and the ref argument is expected back as "".
            Assert.Equal(new object[] { 5 }, (object[])client.AS_GetRecords("EMPLEADOS", -1, out int records, 0, "select", ref parameters, ref ownerData));
            Assert.Equal(1, records);
            Assert.Equal("", parameters);
            parameters = DBNull.Value;
            Assert.Equal(new object[] { "" }, (object[])client.AS_GetRecords("EMPLEADOS", -1, out records, 0, null, ref parameters, ref ownerData));

            // AppService returns null here, and the client is expected to hand that back as
            // DBNull.Value.
            Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("EMPLEADOS", "delta", 0, out int errors, ref ownerData));
            Assert.Equal(0, errors);

            Assert.Equal(new object[] { "" }, (object[])client.AS_DataRequest("EMPLEADOS", DBNull.Value));
            Assert.Throws<InvalidCastException>(() => client.AS_DataRequest("EMPLEADOS", "datos"));

            Assert.Equal("dueño", client.AS_GetParams("NOMINA", ref ownerData));
            Assert.Equal("fila", client.AS_RowRequest("NOMINA", "fila", 1, ref ownerData));
            parameters = new object[] { 1, "x" };
            // AS_Execute returns nothing, so the test only checks that both ref arguments come
            // back unchanged.
            client.AS_Execute("NOMINA", "update", ref parameters, ref ownerData);
            Assert.Equal(new object[] { 1, "x" }, (object[])parameters);
            Assert.Equal("dueño", ownerData);
        }

        [Fact]
        public void ServerFaults_ReachTheCallerAsComExceptionsWithTheirText()
        {
            // The exception text raised by CheckLogin on the server is expected as the
            // COMException message, word for word.
            Assert.Equal("Sesión sin ingreso: llame primero a ProgramLogin", Assert.Throws<COMException>(() => client.AS_GetProviderNames()).Message);
            Login(client);
            Assert.Equal("Proveedor desconocido: OTRO", Assert.Throws<COMException>(() => client.AS_GetParams("OTRO", ref ownerData)).Message);
        }

        [Fact]
        public void LostConnection_ReconnectsAndLogsInAgain_WhereTheMethodHasThatPath()
        {
            Login(client);
            // The new session starts unlogged, so CheckLogin would fail; these calls succeeding
            // shows the client logged in again with the stored credentials.
            Restart();
            Assert.Equal("EMPLEADOS,NOMINA", client.AS_GetProviderNames());
            Restart();
            Assert.Equal(0, client.EjecutarSQL(new object[] { "select 1" }, out object data, out _));
            Assert.Equal(new object[] { "select 1" }, (object[])data);

            // AS_Execute is expected to fail after a restart rather than reconnect.
            Restart();
            object parameters = null;
            Assert.Throws<COMException>(() => client.AS_Execute("NOMINA", "update", ref parameters, ref ownerData));
        }

        [Fact]
        public void LostConnection_WhenTheServerRefusesTheStoredLogin_GivesItsLoginError()
        {
            Login(client);
            server.Stop();
            // Same port, new password: the stored login "clave1" is refused, and its error text is
            // what the caller is expected to see.
            AppServerHost changed = new AppServerHost(server.Port, "ana", "nueva", new[] { "EMPLEADOS" });
            changed.Start();
            try
            {
                Assert.Equal("Usuario o clave incorrectos", Assert.Throws<COMException>(() => client.AS_GetProviderNames()).Message);
            }
            finally
            {
                // Stopping in finally frees the port even if the assertion fails.
                changed.Stop();
            }
        }

        [Fact]
        public void Dispose_ClosesAnOpenChannel_AndAbortsAFaultedOne()
        {
            Login(client);
            client.Dispose();
            // After Dispose, every call is expected to fail with a COMException that mentions
            // Disposed.
            Assert.Contains("Disposed", Assert.Throws<COMException>(() => client.Generic(new object[0], out _)).Message);

            KEd3evex dropped = new KEd3evex();
            dropped.Set_Appserver("localhost", server.Port.ToString());
            Login(dropped);
            // Stopping the server and failing a call leaves this client's channel broken, and
            // Dispose must then finish without throwing.
            server.Stop();
            object parameters = null;
            Assert.Throws<COMException>(() => dropped.AS_Execute("NOMINA", "update", ref parameters, ref ownerData));
            dropped.Dispose();
        }
    }
}
