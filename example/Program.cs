// A legacy caller's part: creates KEd3evex as such a program creates it by its ProgId, and calls it.
// Usage: dotnet run --project example -- HOST PORT USER PASSWORD
using System;
using KEd3evexBD;

KEd3evex server = new KEd3evex();
server.Set_Appserver(args[0], args[1]);
int result = server.ProgramLogin(new object[] { args[2], args[3] }, out object data, out string error);
Console.WriteLine("ProgramLogin: " + result + " " + error);
if (result == 0)
{
    Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
    Console.WriteLine("AS_GetProviderNames: " + server.AS_GetProviderNames());
    result = server.EjecutarSQL(new object[] { "select * from EMPLEADOS" }, out data, out error);
    Console.WriteLine("EjecutarSQL: " + result + " " + string.Join(", ", (object[])data) + " " + error);
}
server.Dispose();
