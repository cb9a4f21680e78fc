// Does the Delphi client's part: creates KNmTeben, logs in, reads back what it wrote to a
// provider and asks the application server's date.
// Run: mono Example.exe [host] [port]
using KNmTebenBD;
using System;
using System.Text;

class Program
{
    static void Main(string[] args)
    {
        var teben = new KNmTeben();
        teben.Set_Appserver(args.Length > 0 ? args[0] : "localhost", args.Length > 1 ? args[1] : "8090");

        object dataOut;
        string error;
        int result = teben.ProgramLogin(new object[] { "usuario", "clave" }, out dataOut, out error);
        Console.WriteLine("ProgramLogin: " + result + " " + string.Join(", ", (object[])dataOut) + " " + error);

        int errors, recs;
        object owner = "", parms = DBNull.Value;
        teben.AS_ApplyUpdates("Clientes", Encoding.UTF8.GetBytes("1;Ana"), -1, out errors, ref owner);
        object records = teben.AS_GetRecords("Clientes", -1, out recs, 0, null, ref parms, ref owner);
        Console.WriteLine("AS_GetRecords: " + recs + " " + Encoding.UTF8.GetString((byte[])records));

        Console.WriteLine("BuscarFechaServidor: " + teben.BuscarFechaServidor());
        teben.Dispose();
    }
}
