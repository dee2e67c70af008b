// Does a COM client's part: a COM client creates KBiTipso by its ProgId, KBiTipsoBD.KBiTipso, and
// calls it through IKBiTipso. Mono has no COM, so here it is created directly.
// Usage: mono Example.exe SERVER SERVICE USER PASSWORD
using System;
using KBiTipsoBD;

class Example
{
    static void Main(string[] args)
    {
        IKBiTipso client = new KBiTipso();
        client.Set_Appserver(args[0], args[1]);
        object dataOut;
        string error;
        int result = client.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
        Console.WriteLine("ProgramLogin: " + result + " " + error);
        if (result == 0)
            Console.WriteLine("BuscarFechaServidor: " + client.BuscarFechaServidor());
        ((IDisposable)client).Dispose();
    }
}
