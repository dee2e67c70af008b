/*
 * Checks what KBiTipso returns to its caller, how it reshapes arguments for the server, and how
 * timeouts, faults, dropped sessions and disposal reach the caller as COMException. The
 * constructor picks a free loopback port, sends the console into a Log, starts AppServer.Server
 * there and points the client at it; Dispose undoes this. The helpers share the host, client and
 * log fields: DropSession swaps the host, AnswerLate arms the Log and shortens the client's
 * timeout through its private com field, and AssertReceivedOnce searches the Log's text.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using KBiTipsoBD;
using Xunit;

/// <summary>
/// Each test uses KBiTipso as a COM client does, through the real net.tcp channel, against the
/// stand-in application server hosted in-process on a loopback port. The server prints each call
/// with what it received; the tests read that from the console. Each test makes a call before the
/// host is closed, since under Mono closing a host whose session made no call can hang.
/// </summary>
public class KBiTipsoTests : IDisposable
{
    readonly int port;
    ServiceHost host;
    readonly KBiTipso client = new KBiTipso();
    readonly Log log = new Log();

    /// <summary>Holds the server's printed calls; the call named in Late is held up after printing.</summary>
    class Log : StringWriter
    {
        public string Late;

        public override void WriteLine(string value)
        {
            base.WriteLine(value);
            // The server prints from its own thread inside Received, before doing the call, so
            // this sleep delays that call's answer well past the 500 ms timeout AnswerLate sets;
            // Late is cleared first so only one line is held.
            if (Late != null && value.StartsWith(Late))
            {
                Late = null;
                Thread.Sleep(2000);
            }
        }
    }

    public KBiTipsoTests()
    {
        // Port 0 lets the system choose a free port; the listener stops at once so the server can
        // bind it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        // Set before the host opens, so every line Received prints lands in log.
        Console.SetOut(log);
        host = AppServer.Server.Start(port);
        client.Set_Appserver("localhost:" + port, "KBiTipso");
    }

    public void Dispose()
    {
        // In DisposeClosesTheChannel this is a second Dispose, which must not throw.
        client.Dispose();
        host.Close();
    }

    int Login(string user, out object dataOut, out string error)
    {
        // The server needs only a non-empty first element and echoes the whole array in pDataOUT.
        return client.ProgramLogin(new object[] { user, "clave" }, out dataOut, out error);
    }

    void Login()
    {
        object dataOut;
        string error;
        // Without this the server faults every call but ProgramLogin.
        Assert.Equal(0, Login("ana", out dataOut, out error));
    }

    /// <summary>Closes the server after a completed call and opens it again: the session is lost.</summary>
    void DropSession()
    {
        // The new host makes a new per-session Server, not logged in and with no providers.
        host.Close();
        host = AppServer.Server.Start(port);
    }

    /// <summary>
    /// The server runs the next call named operation, but the client stops waiting for its answer
    /// before it comes.
    /// </summary>
    void AnswerLate(string operation)
    {
        log.Late = operation;
        // Calls made after this on that channel time out at 500 ms for the rest of the test.
        var channel = (IContextChannel)typeof(KBiTipso).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(client);
        channel.OperationTimeout = TimeSpan.FromMilliseconds(500);
    }

    void AssertReceivedOnce(string call)
    {
        string received = log.ToString();
        Assert.Contains(call, received);
        // A call sent twice is printed twice, and then its first and last positions differ.
        Assert.Equal(received.IndexOf(call), received.LastIndexOf(call));
    }

    [Fact]
    public void ProgramLoginAnswersTheServersResult()
    {
        object dataOut;
        string error;
        Assert.Equal(0, Login("ana", out dataOut, out error));
        Assert.Equal(new object[] { "ana", "clave" }, (object[])dataOut);
        Assert.Equal("", error);
        Assert.Equal(1, Login("", out dataOut, out error));
        Assert.Contains("no user", error);
    }

    [Fact]
    public void AsGetRecordsSendsParamsAsAnArrayAndResetsThem()
    {
        Login();
        object param = 5, owner = "o";
        int recsOut;
        // The client sends param 5 as { 5 }; the server returns it with length 1 in RecsOut, and
        // the client then sets param to "".
        Assert.Equal(new object[] { 5 }, (object[])client.AS_GetRecords("prov", -1, out recsOut, 0, null, ref param, ref owner));
        Assert.Equal(1, recsOut);
        Assert.Equal("", param);
        // The server prints null as null, so "" here shows a null CommandText went out as an empty
        // string.
        Assert.Contains("AS_GetRecords \"prov\" -1 0 \"\" { 5 }", log.ToString());
        param = DBNull.Value;
        // A DBNull param goes out as { "" }.
        Assert.Equal(new object[] { "" }, (object[])client.AS_GetRecords("prov", -1, out recsOut, 0, "select", ref param, ref owner));
        Assert.Equal("", param);
    }

    [Fact]
    public void AsApplyUpdatesTurnsANullAnswerIntoDBNull()
    {
        Login();
        object owner = "o";
        int errorCount = -1;
        // The server answers null; the client hands back DBNull.Value.
        Assert.Same(DBNull.Value, client.AS_ApplyUpdates("prov", new object[] { 1 }, 0, out errorCount, ref owner));
        Assert.Equal(0, errorCount);
        AnswerLate("AS_ApplyUpdates");
        // The late call ends as COMException; the server still got it exactly once, and the next
        // call on the same channel works.
        Assert.Throws<COMException>(() => client.AS_ApplyUpdates("prov", new object[] { 2 }, 0, out errorCount, ref owner));
        AssertReceivedOnce("AS_ApplyUpdates \"prov\" { 2 }");
        Assert.Same(DBNull.Value, client.AS_ApplyUpdates("prov", new object[] { 3 }, 0, out errorCount, ref owner));
    }

    [Fact]
    public void AsDataRequestRowRequestGetParamsAndGetProviderNames()
    {
        Login();
        object owner = "o";
        // The server lists providers in first-use order without repeats: "prov" here, then "otro";
        // the repeated "otro" adds nothing, giving "prov,otro".
        Assert.Equal(new object[] { "" }, (object[])client.AS_DataRequest("prov", DBNull.Value));
        Assert.Equal("fila", client.AS_RowRequest("otro", "fila", 1, ref owner));
        Assert.Equal("otro", client.AS_GetParams("otro", ref owner));
        Assert.Equal("prov,otro", client.AS_GetProviderNames());
    }

    [Fact]
    public void AsExecuteReachesTheServer()
    {
        Login();
        object param = "p", owner = "o";
        client.AS_Execute("prov", "update", ref param, ref owner);
        Assert.Contains("AS_Execute \"prov\" \"update\" \"p\" \"o\"", log.ToString());
    }

    [Fact]
    public void GenericSendsDBNullAsAnArray()
    {
        Login();
        object dataOut;
        // DBNull becomes { "" }, so the server counts 1.
        Assert.Equal(1, client.Generic(DBNull.Value, out dataOut));
        Assert.Equal(new object[] { "" }, (object[])dataOut);
        Assert.Equal(2, client.Generic(new object[] { 1, 2 }, out dataOut));
        Assert.Equal(new object[] { 1, 2 }, (object[])dataOut);
    }

    [Fact]
    public void BuscarFechaServidorAnswersTheServersClock()
    {
        Login();
        Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void ActualizarSalidasAsignaEmpresaGenerarRmtAndBuscarPathProgramaArreglo()
    {
        Login();
        client.ActualizarSalidas("P1");
        client.AsignaEmpresa(new object[] { "E1" });
        Assert.Equal(3, client.GenerarRMT(new object[] { 1, 2, 3 }));
        object dataOut;
        client.BuscarPathProgramaArreglo(new object[] { "a" }, "x", "T", "U", out dataOut);
        Assert.Equal(new object[] { "a" }, (object[])dataOut);
        Assert.Contains("ActualizarSalidas \"P1\"", log.ToString());
        Assert.Contains("AsignaEmpresa { \"E1\" }", log.ToString());
    }

    [Fact]
    public void EjecutarSqlAnswersTheServersResult()
    {
        Login();
        object dataOut;
        string error;
        Assert.Equal(1, client.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
        Assert.Equal(new object[] { "select 1" }, (object[])dataOut);
        Assert.Equal("", error);
        AnswerLate("EjecutarSQL");
        // As with AS_ApplyUpdates, the timed-out call is not sent again.
        Assert.Throws<COMException>(() => client.EjecutarSQL(new object[] { "update" }, out dataOut, out error));
        AssertReceivedOnce("EjecutarSQL { \"update\" }");
        Assert.Equal(1, client.EjecutarSQL(new object[] { "select 2" }, out dataOut, out error));
    }

    [Fact]
    public void DisposeClosesTheChannel()
    {
        Login();
        client.Dispose();
        var ex = Assert.Throws<COMException>(() => client.GenerarRMT(new object[] { 1 }));
        // The message carries the type name of the exception behind the failure.
        Assert.Contains("System.ObjectDisposedException", ex.Message);
    }

    [Fact]
    public void CallBeforeSetAppserverIsReportedAsComException()
    {
        // Only gives the fixture's client a call; the new KBiTipso never gets a server address.
        Login();
        Assert.Throws<COMException>(() => new KBiTipso().BuscarFechaServidor());
    }

    [Fact]
    public void ServerFaultIsReportedWithItsTextAndNotRetried()
    {
        object param = 5, owner = "o";
        int recsOut;
        // The server's FaultException text reaches the COMException message, and the log shows the
        // client did not log in by itself.
        var ex = Assert.Throws<COMException>(() => client.AS_GetRecords("prov", -1, out recsOut, 0, "", ref param, ref owner));
        Assert.Contains("has not logged in", ex.Message);
        Assert.DoesNotContain("ProgramLogin", log.ToString());
    }

    [Fact]
    public void DroppedSessionLogsInAgainAndRetriesWhereTheCodeSaysSo()
    {
        Login();
        object dataOut;
        object param = 5, owner = "o";
        int count;
        DropSession();
        // The new session was not logged in, so getting { 5 } shows the client logged in again and
        // repeated the call.
        Assert.Equal(new object[] { 5 }, (object[])client.AS_GetRecords("prov", -1, out count, 0, "", ref param, ref owner));
        DropSession();
        // After the second drop these two calls fail instead of being repeated.
        Assert.Throws<COMException>(() => client.AS_Execute("prov", "update", ref param, ref owner));
        Assert.Throws<COMException>(() => client.Generic(new object[] { 1 }, out dataOut));
    }

    [Fact]
    public void ProgramLoginAfterTheServerWentAwayAnswersZeroAndTheMessage()
    {
        Login();
        host.Close();
        object dataOut;
        string error;
        // With no server, ProgramLogin answers 0 without throwing, sets dataOut to the integer 0
        // and puts the failure text in error.
        Assert.Equal(0, Login("ana", out dataOut, out error));
        Assert.Equal(0, dataOut);
        Assert.False(string.IsNullOrEmpty(error));
    }

    [Fact]
    public void NonArrayInputIsReportedAsInvalidCast()
    {
        Login();
        object dataOut;
        // A value neither array nor DBNull fails the cast to object[], reported with the cast
        // exception's type name first.
        Assert.StartsWith("System.InvalidCastException", Assert.Throws<COMException>(() => client.AS_DataRequest("prov", 5)).Message);
        Assert.StartsWith("System.InvalidCastException", Assert.Throws<COMException>(() => client.Generic(5, out dataOut)).Message);
    }
}
