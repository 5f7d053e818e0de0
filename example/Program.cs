/*
 * Logs in to the application server named on the command line, then asks one KNmRacom object for
 * the server date, a record fetch and an SQL statement, printing each result. A COMException from
 * any of those three calls stops the rest and prints its message, and the object is disposed at
 * the end.
 */
using KNmRacomBD;
using System;
using System.Runtime.InteropServices;

namespace Example
{
    /// <summary>
    /// Does what the COM client does: Example.exe HOST PORT USER.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            // A COM client gets this object from CreateObject("KNmRacomBD.KNmRacom").
            var racom = new KNmRacom();
            // The server address is set first; the login then sends args[2] as the only element of
            // its input array.
            racom.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            int result = racom.ProgramLogin(new object[] { args[2] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: {0} [{1}] {2}", result, Show(dataOut), error);
            try
            {
                Console.WriteLine("BuscarFechaServidor: {0}", racom.BuscarFechaServidor());
                int recsOut;
                object parameters = DBNull.Value;
                object ownerData = "";
                object records = racom.AS_GetRecords("Clientes", -1, out recsOut, 0, "select * from clientes", ref parameters, ref ownerData);
                Console.WriteLine("AS_GetRecords: {0} ({1} params)", records, recsOut);
                result = racom.EjecutarSQL(new object[] { "delete from clientes where id = ?", 7 }, out dataOut, out error);
                Console.WriteLine("EjecutarSQL: {0} [{1}] {2}", result, Show(dataOut), error);
            }
            catch (COMException ex)
            {
                Console.WriteLine("Refused: {0}", ex.Message);
            }
            racom.Dispose();
        }

        static string Show(object data)
        {
            var array = data as object[];
            // An array answer prints its elements joined by commas, so { "ana" } prints ana; any
            // other value, null included, goes through Convert.ToString.
            return array == null ? Convert.ToString(data) : string.Join(", ", array);
        }
    }
}
