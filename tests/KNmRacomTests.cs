using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KNmRacomBD.Tests
{
    /// <summary>
    /// Drives KNmRacom as the COM client does, through WCF to the stand-in application server hosted
    /// in this process. One class, so that its tests run one after another on the one port.
    /// </summary>
    public class KNmRacomTests : IDisposable
    {
        const int Port = 8531;
        /// <summary>
        /// Expected after a lost connection, appended to the exception type's full name in the
        /// COMException message.
        /// </summary>
        const string Inactivity = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        const string NoLogin = "There is no login in this session";

        /// <summary>
        /// Field initializers run in order, so the host is open before Connect logs racom in; the
        /// field is not readonly because RestartServer replaces it.
        /// </summary>
        ServiceHost host = AppServer.Program.Start(Port);
        readonly KNmRacom racom = Connect("ana");

        /// <summary>
        /// The login's result code is ignored, so a refused name such as "" still yields a client,
        /// one whose session the server treats as having no login.
        /// </summary>
        static KNmRacom Connect(string user)
        {
            var connected = new KNmRacom();
            connected.Set_Appserver("localhost", Port.ToString());
            object dataOut;
            string error;
            connected.ProgramLogin(new object[] { user }, out dataOut, out error);
            return connected;
        }

        /// <summary>
        /// The new host keeps no users from the old one, so a client that was logged in must log in
        /// again before its calls pass the server's login check.
        /// </summary>
        void RestartServer()
        {
            host.Close();
            host = AppServer.Program.Start(Port);
        }

        public void Dispose()
        {
            racom.Dispose();
            host.Close();
        }

        [Fact]
        public void ProgramLogin_ReturnsTheData_AndARefusedLoginLeavesNoSession()
        {
            var client = new KNmRacom();
            client.Set_Appserver("localhost", Port.ToString());
            object dataOut;
            string error;
            Assert.Equal(0, client.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, dataOut);

            // The test expects NoLogin after the refused login, which means this second login runs
            // on a session of its own and not on the one where ana logged in.
            client.Set_Appserver("localhost", Port.ToString());
            Assert.Equal(1, client.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Login refused: no user given", error);
            Assert.Equal(NoLogin, Assert.Throws<COMException>(() => client.BuscarFechaServidor()).Message);
            client.Dispose();
        }

        [Fact]
        public void AS_GetRecords_SendsParamsAsAnArray_AndClearsThem()
        {
            int recsOut;
            object parameters = new object[] { "a", 2 };
            object ownerData = null;
            // Both parameters reach the server as an array, giving provider|command|a,2 and
            // RecsOut 2, the array's length; afterwards parameters is expected to hold the empty
            // string.
            Assert.Equal("Clientes|select|a,2", racom.AS_GetRecords("Clientes", -1, out recsOut, 0, "select", ref parameters, ref ownerData));
            Assert.Equal(2, recsOut);
            Assert.Equal("", parameters);

            // DBNull.Value is expected to arrive as a one-element array that joins to "", so
            // RecsOut is 1, and a null command adds nothing: "Clientes" + "|" + null + "|" + ""
            // gives "Clientes||".
            parameters = DBNull.Value;
            Assert.Equal("Clientes||", racom.AS_GetRecords("Clientes", -1, out recsOut, 0, null, ref parameters, ref ownerData));
            Assert.Equal(1, recsOut);
        }

        [Fact]
        public void AS_ApplyUpdates_TurnsANullAnswerIntoDBNull()
        {
            int errorCount;
            object ownerData = null;
            // A byte[] delta makes the server return null with no errors, which the client is
            // expected to pass on as DBNull.Value; any other delta comes back unchanged with
            // ErrorCount 1.
            Assert.Equal(DBNull.Value, racom.AS_ApplyUpdates("Clientes", new byte[] { 1, 2 }, 0, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            Assert.Equal("bad delta", racom.AS_ApplyUpdates("Clientes", "bad delta", 0, out errorCount, ref ownerData));
            Assert.Equal(1, errorCount);
        }

        [Fact]
        public void ProviderCalls_ForwardTheirArguments()
        {
            Assert.Equal("x,1", racom.AS_DataRequest("Clientes", new object[] { "x", 1 }));
            Assert.Equal("", racom.AS_DataRequest("Pedidos", DBNull.Value));
            // Names come back in first-use order: Clientes from the first call, then Pedidos.
            // Because each test has a new session, no other test adds names here.
            Assert.Equal("Clientes,Pedidos", racom.AS_GetProviderNames());
            object ownerData = "owner";
            Assert.Equal("owner", racom.AS_GetParams("Clientes", ref ownerData));
            Assert.Equal("row", racom.AS_RowRequest("Clientes", "row", 1, ref ownerData));
            object parameters = null;
            racom.AS_Execute("Clientes", "delete from clientes", ref parameters, ref ownerData);
            Assert.Equal("delete from clientes", ownerData);
        }

        [Fact]
        public void Generic_ServerDate_AndProgramExit()
        {
            object dataOut;
            Assert.Equal(2, racom.Generic(new object[] { "a", 1 }, out dataOut));
            Assert.Equal(new object[] { "a", 1 }, dataOut);
            // DBNull input is expected to reach the server as { "" }, which is echoed back with
            // count 1.
            Assert.Equal(1, racom.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);

            var before = DateTime.Now;
            Assert.InRange(racom.BuscarFechaServidor(), before, DateTime.Now);

            racom.ActualizarSalidas("NM001");
            Assert.Equal("No program code given", Assert.Throws<COMException>(() => racom.ActualizarSalidas("")).Message);
        }

        [Fact]
        public void ProgramPaths_Rmt_CompanyAndSql()
        {
            object dataOut;
            string error;
            racom.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "/programas", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "/programas/NM001.exe", "/programas/NM002.exe" }, dataOut);
            Assert.Equal(3, racom.GenerarRMT(new object[] { 1, 2, 3 }));

            // The company is kept in the session, and EjecutarSQL puts it ahead of its input,
            // giving { E01, statement, 5 }.
            racom.AsignaEmpresa(new object[] { "E01" });
            Assert.Equal(0, racom.EjecutarSQL(new object[] { "update t set a = ?", 5 }, out dataOut, out error));
            Assert.Equal(new object[] { "E01", "update t set a = ?", 5 }, dataOut);
            Assert.Equal(1, racom.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("No SQL statement given", error);
        }

        [Fact]
        public void ServerFault_BecomesComException_WithoutReconnect()
        {
            // Were the fault taken for a lost connection, the reconnect's refused login would be thrown.
            var refused = Connect("");
            int count;
            object parameters = DBNull.Value, ownerData = null, dataOut;
            string error;
            foreach (Action call in new Action[] {
                () => refused.AS_GetRecords("Clientes", -1, out count, 0, "select", ref parameters, ref ownerData),
                () => refused.AS_ApplyUpdates("Clientes", new byte[] { 1 }, 0, out count, ref ownerData),
                () => refused.EjecutarSQL(new object[] { "delete from t" }, out dataOut, out error) })
            {
                Assert.Equal(NoLogin, Assert.Throws<COMException>(call).Message);
            }
            refused.Dispose();
        }

        [Fact]
        public void LostConnection_ReconnectsAndLogsInAgain_RepeatingNoUpdate()
        {
            int count;
            object parameters = DBNull.Value, ownerData = null, dataOut;
            string error;
            // The first call after a restart is expected to succeed at once, so the client logs in
            // again within the call. DBNull params leave the last part empty.
            RestartServer();
            Assert.Equal("Clientes|select|", racom.AS_GetRecords("Clientes", -1, out count, 0, "select", ref parameters, ref ownerData));
            // The server may have applied an update before the connection dropped, so it is not sent
            // again; the next call runs on the new login.
            RestartServer();
            // The failed update carries the inactivity text with no space after the type name, and
            // the same call repeated just after it succeeds on the new login.
            Assert.Equal(typeof(TimeoutException).FullName + Inactivity, Assert.Throws<COMException>(() => racom.AS_ApplyUpdates("Clientes", new byte[] { 1 }, 0, out count, ref ownerData)).Message);
            Assert.Equal(DBNull.Value, racom.AS_ApplyUpdates("Clientes", new byte[] { 1 }, 0, out count, ref ownerData));
            RestartServer();
            // For EjecutarSQL the expected message has two spaces between the type name and the
            // inactivity text.
            Assert.Equal(typeof(TimeoutException).FullName + "  " + Inactivity, Assert.Throws<COMException>(() => racom.EjecutarSQL(new object[] { "delete from t" }, out dataOut, out error)).Message);
            Assert.Equal(0, racom.EjecutarSQL(new object[] { "delete from t" }, out dataOut, out error));
        }

        [Fact]
        public void LostConnection_ProviderCallsFailWithTheInactivityMessage()
        {
            foreach (Func<KNmRacom, object> call in new Func<KNmRacom, object>[] {
                client => client.AS_DataRequest("Clientes", DBNull.Value),
                client => client.AS_GetProviderNames(),
                client => { object ownerData = null; return client.AS_GetParams("Clientes", ref ownerData); },
                client => { object ownerData = null; return client.AS_RowRequest("Clientes", "row", 1, ref ownerData); } })
            {
                // Each pass logs in a new client before the restart, so every pass begins from a
                // live session that the restart then drops.
                var client = Connect("ana");
                RestartServer();
                // Under Mono a dropped session first fails with TimeoutException ...
                Assert.Equal(typeof(TimeoutException).FullName + Inactivity, Assert.Throws<COMException>(() => call(client)).Message);
                // ... and from then on with an IOException, which no call takes for a lost connection.
                Assert.StartsWith(typeof(System.IO.IOException).FullName, Assert.Throws<COMException>(() => call(client)).Message);
                client.Dispose();
            }
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            // Once the client is disposed, a call is expected to fail with a COMException whose
            // message starts with ObjectDisposedException's full name; Dispose then disposes racom
            // a second time.
            racom.Dispose();
            Assert.StartsWith(typeof(ObjectDisposedException).FullName, Assert.Throws<COMException>(() => racom.BuscarFechaServidor()).Message);
        }
    }
}
