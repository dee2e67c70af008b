using System.Runtime.InteropServices;
using KBiTipsoBD;
using Xunit;

public class KBiTipsoTests
{
    [Fact]
    public void CallBeforeSetAppserverIsReportedAsComException()
    {
        Assert.Throws<COMException>(() => new KBiTipso().BuscarFechaServidor());
    }
}
