// A legacy caller's part: creates KEd3evex as such a program creates it by its ProgId, and calls it.
// Usage: dotnet run --project example -- HOST PORT USER PASSWORD
using System;
using KEd3evexBD;

KEd3evex client = new KEd3evex();
client.Set_Appserver(args[0], args[1]);
int result = client.ProgramLogin(new object[] { args[2], args[3] }, out object data, out string error);
Console.WriteLine("ProgramLogin: " + result + " " + error);
if (result == 0)
{
    Console.WriteLine("BuscarFechaServidor: " + client.BuscarFechaServidor());
    Console.WriteLine("AS_GetProviderNames: " + client.AS_GetProviderNames());
    result = client.EjecutarSQL(new object[] { "select * from EMPLEADOS" }, out data, out error);
    Console.WriteLine("EjecutarSQL: " + result + " " + string.Join(", ", (object[])data) + " " + error);
}
client.Dispose();
