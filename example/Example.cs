/*
 * Drives the KRlEntid facade from the command line the way the COM client does. It points the
 * facade at HOST and PORT, logs in with USER and PASSWORD and prints each result. Unless the login
 * returns 1, it goes on to ask for the server date, pick company "01", fetch records, run Generic
 * and run EjecutarSQL. A COMException from any call is printed and gives exit code 2.
 */
using System;
using System.Linq;

namespace Example
{
    /// <summary>
    /// Does what the COM client does: mono Example.exe HOST PORT USER PASSWORD
    /// </summary>
    static class Program
    {
        static string Show(object value)
        {
            object[] values = value as object[];
            // Nested object arrays are flattened recursively into braces, e.g. { "a", { 1, 2 } }
            // prints as "{a, {1, 2}}"; a null value prints as the empty string through
            // Convert.ToString.
            return values == null ? Convert.ToString(value) : "{" + string.Join(", ", values.Select(Show)) + "}";
        }

        static int Main(string[] args)
        {
            KRlEntidBD.KRlEntid entid = new KRlEntidBD.KRlEntid();
            try
            {
                entid.Set_Appserver(args[0], args[1]);
                object data;
                string error;
                int code = entid.ProgramLogin(new object[] { args[2], args[3] }, out data, out error);
                Console.WriteLine("ProgramLogin: {0} data={1} error={2}", code, Show(data), error);
                // A return of 1 ends the run with exit code 1 before any call that needs a
                // session.
                if (code == 1)
                    return 1;

                Console.WriteLine("BuscarFechaServidor: {0}", entid.BuscarFechaServidor());
                entid.AsignaEmpresa(new object[] { "01" });
                int recsOut;
                // These are object locals because AS_GetRecords takes them by ref and may hand
                // back replaced values.
                object parameters = "1001", ownerData = null;
                object records = entid.AS_GetRecords("Empleados", 5, out recsOut, 0, "SELECT * FROM EMPLEADOS WHERE COD = :COD", ref parameters, ref ownerData);
                Console.WriteLine("AS_GetRecords: {0} RecsOut={1}", records, recsOut);
                object output;
                Console.WriteLine("Generic: {0} {1}", entid.Generic(new object[] { "NOMINA", 2026 }, out output), Show(output));
                code = entid.EjecutarSQL(new object[] { "SELECT COUNT(*) FROM EMPLEADOS" }, out output, out error);
                Console.WriteLine("EjecutarSQL: {0} {1} error={2}", code, Show(output), error);
                return 0;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                Console.WriteLine("COMException: " + ex.Message);
                return 2;
            }
            finally
            {
                // Runs on every exit path, including the early return 1 and the COMException
                // branch, so the facade is always disposed.
                entid.Dispose();
            }
        }
    }
}
