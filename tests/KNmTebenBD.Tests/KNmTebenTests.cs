/*
 * Runs KNmTeben as a client against KNmTebenService hosted in this same process on a loopback port
 * that the Server fixture picks. Connect and LoggedIn record every client they make, and Dispose
 * closes those clients after each test. Server.Restart closes the host and reopens it on the same
 * port, which ends every session but keeps the service's static providers dictionary. ServerOutput
 * depends on the service writing to this process's Console.
 */
using KNmTebenBD;
using KNmTebenServer;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

public class Server : IDisposable
{
    public readonly string Port;
    ServiceHost host;

    public Server()
    {
        // Port 0 makes the system pick a free loopback port; the listener is stopped before the
        // service host binds that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
        listener.Stop();
        host = KNmTebenService.Open(Port);
    }

    public void Restart()
    {
        // The service is per session and loggedIn is an instance field, so the new host knows none
        // of the earlier sessions, and every client logged in before this call loses its session.
        host.Close();
        host = KNmTebenService.Open(Port);
    }

    public void Dispose()
    {
        host.Close();
    }
}

// Each test goes through KNmTeben as a client does, against the stand-in server on a free port.
public class KNmTebenTests : IClassFixture<Server>, IDisposable
{
    /// <summary>
    /// The tests expect this text right after an exception's type name, with no separator, in the
    /// message of the COMException a lost session raises.
    /// </summary>
    const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
    /// <summary>
    /// server starts as the shared fixture, and OwnServer may replace it; own is set only by
    /// OwnServer, so Dispose closes only a server this test made.
    /// </summary>
    Server server, own;
    readonly List<KNmTeben> clients = new List<KNmTeben>();

    public KNmTebenTests(Server server)
    {
        this.server = server;
    }

    // Mono's server holds few sessions at once, so each test closes the ones it opened.
    public void Dispose()
    {
        clients.ForEach(client => client.Dispose());
        own?.Dispose();
    }

    // Mono's listener can miss a connection that comes as it arms its next accept, which often
    // follows a restart; so a test that restarts has a server of its own.
    void OwnServer()
    {
        // Assigning both makes Connect use the new port and Dispose close the new host, while the
        // shared fixture keeps running for the other tests.
        own = server = new Server();
    }

    KNmTeben Connect()
    {
        var teben = new KNmTeben();
        teben.Set_Appserver("localhost", server.Port);
        clients.Add(teben);
        return teben;
    }

    /// <summary>
    /// ProgramLogin's result is ignored, so LoggedIn("") gives a client whose login the server
    /// refused; AFailedReplayedLoginIsReportedWithTheServersError relies on that.
    /// </summary>
    KNmTeben LoggedIn(string password = "clave")
    {
        var teben = Connect();
        object data;
        string error;
        teben.ProgramLogin(new object[] { "ana", password }, out data, out error);
        return teben;
    }

    static string ServerOutput(Action call)
    {
        var output = new StringWriter();
        var console = Console.Out;
        // The host runs in this process, so the service's Console.WriteLine output also lands in
        // this writer; the finally puts the console back even when call throws.
        Console.SetOut(output);
        try { call(); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    [Fact]
    public void ProgramLoginGivesBackTheServersResultAndData()
    {
        var teben = Connect();
        object data;
        string error;
        // The server answers a good login with the user name and its session id, so two items come
        // back.
        Assert.Equal(0, teben.ProgramLogin(new object[] { "ana", "clave" }, out data, out error));
        Assert.Equal("ana", ((object[])data)[0]);
        Assert.Equal(2, ((object[])data).Length);

        Assert.Equal(1, teben.ProgramLogin(new object[] { "ana", "" }, out data, out error));
        Assert.Equal("Usuario o clave vacios", error);
    }

    [Fact]
    public void ReadsWhatAProviderStored()
    {
        var teben = LoggedIn();
        int errors, recs;
        object owner = "propietario", parms = new object[] { 1, "a" };
        teben.AS_ApplyUpdates("Leer", new byte[] { 1, 2, 3 }, -1, out errors, ref owner);

        // AS_ApplyUpdates stored the delta under "Leer", and AS_GetRecords returns that same
        // object with a count of 1 for any stored entry.
        Assert.Equal(new byte[] { 1, 2, 3 }, teben.AS_GetRecords("Leer", -1, out recs, 0, null, ref parms, ref owner));
        Assert.Equal(1, recs);
        Assert.Equal("", parms);
        // The providers dictionary is static and shared by every session and test, so other names
        // may be listed as well; only membership is checked.
        Assert.Contains("Leer", ((string)teben.AS_GetProviderNames()).Split(','));
        Assert.Equal("propietario", teben.AS_GetParams("Leer", ref owner));
    }

    [Fact]
    public void ApplyUpdatesGivesTheServersNullBackAsDBNull()
    {
        int errors;
        object owner = "";
        Assert.Equal(DBNull.Value, LoggedIn().AS_ApplyUpdates("Escribir", new byte[] { 7, 8 }, -1, out errors, ref owner));
        Assert.Equal(0, errors);
    }

    [Fact]
    public void DataRowAndExecuteRequestsReachTheProvider()
    {
        var teben = LoggedIn();
        object owner = "", parms = 1;
        // The server joins the data with commas, so { "a", 2 } becomes "a,2".
        Assert.Equal("a,2", teben.AS_DataRequest("P", new object[] { "a", 2 }));
        Assert.Equal(new byte[] { 4, 5 }, teben.AS_RowRequest("P", new byte[] { 4, 5 }, 0, ref owner));
        teben.AS_Execute("P", "update t set c = 1", ref parms, ref owner);
        Assert.Equal("update t set c = 1", owner);
    }

    [Fact]
    public void GenericGivesBackTheServersResultAndData()
    {
        object data;
        Assert.Equal(2, LoggedIn().Generic(new object[] { "a", 2 }, out data));
        Assert.Equal(new object[] { "a", 2 }, data);
    }

    [Fact]
    public void BuscarFechaServidorGivesTheServersDate()
    {
        // BuscarFechaServidor skips the server's login check, so a client that never logged in
        // gets a date.
        Assert.InRange(Connect().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void ActualizarSalidasAndAsignaEmpresaReachTheServer()
    {
        var teben = LoggedIn();
        // Neither call returns anything, so the server's console output is the only evidence that
        // each call arrived.
        Assert.Contains("PROG01", ServerOutput(() => teben.ActualizarSalidas("PROG01")));
        Assert.Contains("01,Empresa", ServerOutput(() => teben.AsignaEmpresa(new object[] { "01", "Empresa" })));
    }

    [Fact]
    public void BuscarPathProgramaArregloGivesBackTheServersData()
    {
        object data;
        LoggedIn().BuscarPathProgramaArreglo(new object[] { "p1", "p2" }, "params", "T", "U", out data);
        Assert.Equal(new object[] { "p1", "p2", "params", "T", "U" }, data);
    }

    [Fact]
    public void GenerarRMTGivesTheServersResult()
    {
        Assert.Equal(3, LoggedIn().GenerarRMT(new object[] { "a", "b", "c" }));
    }

    [Fact]
    public void EjecutarSQLGivesBackTheServersResultAndData()
    {
        object data;
        string error;
        Assert.Equal(2, LoggedIn().EjecutarSQL(new object[] { "select 1", 5 }, out data, out error));
        Assert.Equal(new object[] { "select 1", 5 }, data);
        Assert.Equal("", error);
    }

    [Fact]
    public void ExecRemoteFunctionGivesBackTheServersResultAndData()
    {
        object data;
        string error;
        Assert.Equal(2, LoggedIn().ExecRemoteFunction("Funcion", new object[] { "a", 1 }, out data, out error));
        // The count is the length of pDataIn alone (2), while the data has FunctionName added in
        // front.
        Assert.Equal(new object[] { "Funcion", "a", 1 }, data);
        Assert.Equal("", error);
    }

    [Fact]
    public void DisposeClosesTheChannelAndNeedsNoServer()
    {
        var teben = LoggedIn();
        teben.Dispose();
        Assert.Throws<COMException>(() => teben.GenerarRMT(new object[] { "a" }));
        // Disposing a client that was never given Set_Appserver is expected to succeed.
        new KNmTeben().Dispose();
    }

    [Fact]
    public void GetRecordsSendsDBNullOrASingleParamAsAnArrayAndHandsBackAnEmptyString()
    {
        var teben = LoggedIn();
        int recs;
        object owner = "", parms = DBNull.Value;
        // "Nada" is never stored, so the server's TryGetValue leaves data null and recs is 0; the
        // test checks that the call succeeds for each Params shape and that parms comes back as
        // "".
        teben.AS_GetRecords("Nada", -1, out recs, 0, null, ref parms, ref owner);
        Assert.Equal("", parms);
        parms = "uno";
        teben.AS_GetRecords("Nada", -1, out recs, 0, "select 1", ref parms, ref owner);
        Assert.Equal("", parms);
        Assert.Equal(0, recs);
    }

    [Fact]
    public void GenericAndDataRequestSendDBNullAsOneEmptyString()
    {
        var teben = LoggedIn();
        object data;
        // The server's Generic returns the input's length, so 1 means DBNull.Value arrived as a
        // one-element array, and the data echoes that element as "".
        Assert.Equal(1, teben.Generic(DBNull.Value, out data));
        Assert.Equal(new object[] { "" }, data);
        Assert.Equal("", teben.AS_DataRequest("P", DBNull.Value));
    }

    [Fact]
    public void AServerFaultReachesTheCallerWithTheServersMessage()
    {
        object data;
        // Without a login, the server's Called check throws a FaultException; the test expects it
        // as a COMException with the same message.
        var fault = Assert.Throws<COMException>(() => Connect().Generic(new object[] { "a" }, out data));
        Assert.Equal("La sesion no ha iniciado con ProgramLogin", fault.Message);
    }

    // Under Mono a lost session shows as a TimeoutException, then IOExceptions.
    [Fact]
    public void AfterARestartReconnectingCallsReplayTheLoginAndSucceed()
    {
        OwnServer();
        KNmTeben records = LoggedIn(), updates = LoggedIn(), sql = LoggedIn();
        server.Restart();
        int count;
        object owner = "", parms = DBNull.Value, data;
        string error;
        Assert.Equal(DBNull.Value, updates.AS_ApplyUpdates("Reconectar", new byte[] { 9 }, -1, out count, ref owner));
        // records reads what updates wrote after the restart because providers is static and
        // outlives the closed host.
        Assert.Equal(new byte[] { 9 }, records.AS_GetRecords("Reconectar", -1, out count, 0, null, ref parms, ref owner));
        Assert.Equal(1, sql.EjecutarSQL(new object[] { "select 1" }, out data, out error));
    }

    [Fact]
    public void AfterARestartCallsThatDoNotReconnectReportTheLostSession()
    {
        OwnServer();
        // Each call being checked gets its own client, so each one meets its lost session first;
        // the second Generic call on generic shows what a later call gets.
        KNmTeben generic = LoggedIn(), execute = LoggedIn(), request = LoggedIn();
        server.Restart();
        object data, owner = "", parms = "";
        Assert.Equal("System.TimeoutException" + Inactividad,
            Assert.Throws<COMException>(() => generic.Generic(new object[] { "a" }, out data)).Message);
        Assert.StartsWith("System.IO.IOException",
            Assert.Throws<COMException>(() => generic.Generic(new object[] { "a" }, out data)).Message);
        Assert.Equal("System.TimeoutException" + Inactividad,
            Assert.Throws<COMException>(() => execute.AS_Execute("P", "x", ref parms, ref owner)).Message);
        Assert.Equal("System.TimeoutException" + Inactividad,
            Assert.Throws<COMException>(() => request.AS_DataRequest("P", new object[] { "a" })).Message);
    }

    [Fact]
    public void AFailedReplayedLoginIsReportedWithTheServersError()
    {
        OwnServer();
        var teben = LoggedIn("");
        server.Restart();
        int recs;
        object owner = "", parms = "";
        // The replayed login uses the empty password from LoggedIn(""), so the server refuses it
        // again and its message is expected in the COMException.
        Assert.Equal("Usuario o clave vacios",
            Assert.Throws<COMException>(() => teben.AS_GetRecords("P", -1, out recs, 0, null, ref parms, ref owner)).Message);
    }
}
