/*
 * Signs in to the application server given by host and port on the command line, and stops with
 * exit code 1 if the login is refused. It then rebuilds a CLIENTES table holding two rows through
 * EjecutarSQL, reads the table back with AS_GetRecords and prints the server's date.
 */
using System;
using KNmViescBD;

namespace Example
{
    /// <summary>
    /// Does a COM client's part: Example.exe host port user password.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            KNmViesc viesc = new KNmViesc();
            viesc.Set_Appserver(args[0], args[1]);
            object data;
            string error;
            if (viesc.ProgramLogin(new object[] { args[2], args[3] }, out data, out error) == 1)
            {
                Console.WriteLine("ProgramLogin refused: " + error);
                return 1;
            }
            Console.WriteLine("ProgramLogin: " + string.Join(", ", (object[])data));

            // Each array holds the statement first, followed by the values that fill @p1, @p2 and
            // so on, in order; each result code is printed together with the error text.
            foreach (object[] sql in new[] {
                new object[] { "DROP TABLE IF EXISTS CLIENTES" },
                new object[] { "CREATE TABLE CLIENTES (CODIGO INTEGER, NOMBRE TEXT)" },
                new object[] { "INSERT INTO CLIENTES VALUES (@p1, @p2), (@p3, @p4)", 1, "Ana", 2, "Luis" } })
                Console.WriteLine("EjecutarSQL " + sql[0] + ": " + viesc.EjecutarSQL(sql, out data, out error) + " " + error);

            int recsOut;
            object parameters = DBNull.Value, ownerData = null;
            // A count of -1 together with an empty command text asks for every row of CLIENTES,
            // and DBNull stands for no parameters.
            object records = viesc.AS_GetRecords("CLIENTES", -1, out recsOut, 0, "", ref parameters, ref ownerData);
            Console.WriteLine("AS_GetRecords CLIENTES: " + recsOut + " rows");
            foreach (object[] row in (object[])records)
                Console.WriteLine("  " + string.Join(", ", row));

            Console.WriteLine("BuscarFechaServidor: " + viesc.BuscarFechaServidor());
            viesc.Dispose();
            return 0;
        }
    }
}
