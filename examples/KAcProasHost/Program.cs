// Does the part of the COM host, the Kactus desktop client that can't run here:
// KAcProasHost HOST PORT USER creates KAcProas, connects, logs in and asks the server's date.
using System;
using KAcProasBD;

namespace KAcProasHost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Disposing KAcProas at the end releases its channel to the server.
            using (KAcProas proas = new KAcProas())
            {
                proas.Set_Appserver(args[0], args[1]);
                object data;
                string error;
                int result = proas.ProgramLogin(new object[] { args[2] }, out data, out error);
                // When data is not an array, it is printed as it is.
                object[] items = data as object[];
                Console.WriteLine("ProgramLogin: " + result + "; data: " + (items != null ? string.Join(",", items) : data) + "; error: " + error);
                Console.WriteLine("BuscarFechaServidor: " + proas.BuscarFechaServidor());
            }
        }
    }
}
