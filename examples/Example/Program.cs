/*
 * Logs a KNmIcsap in to the application server named on the command line, then prints the results
 * of a record query, the provider list, an SQL update and the server clock. The login must come
 * first, because the server answers every later call only within a logged-in session. A nonzero
 * login code ends the run before any other call.
 */
namespace Example
{
    using System;
    using KNmIcsapBD;

    /// <summary>
    /// Logs in to the application server at HOST:PORT as USER and prints a few answers.
    /// Run: dotnet run --project examples/Example -- HOST PORT USER
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            using (KNmIcsap server = new KNmIcsap())
            {
                server.Set_Appserver(args[0], args[1]);
                object datos;
                string error;
                int codigo = server.ProgramLogin(new object[] { args[2] }, out datos, out error);
                Console.WriteLine("ProgramLogin: " + codigo + " " + error);
                if (codigo != 0)
                    return;

                int registros;
                // A single value like this is sent as a one-item array.
                object parametros = "1";
                object owner = null;
                Console.WriteLine("AS_GetRecords: " + server.AS_GetRecords("dspUsuarios", 10, out registros, 0, "SELECT * FROM USUARIOS", ref parametros, ref owner));
                Console.WriteLine("AS_GetProviderNames: " + server.AS_GetProviderNames());
                object salida;
                codigo = server.EjecutarSQL(new object[] { "UPDATE USUARIOS SET ACTIVO = ?", "S" }, out salida, out error);
                Console.WriteLine("EjecutarSQL: " + codigo + " " + string.Join(" ", (object[])salida));
                Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
            }
        }
    }
}
