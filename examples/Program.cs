// Does a Kactus client's part: host, port, user and password come from the arguments.
using System;
using KNmUnestBD;

class Program
{
    static void Main(string[] args)
    {
        // The using block disposes the client on every exit, including the early return after a
        // failed login.
        using (KNmUnest kactus = new KNmUnest())
        {
            kactus.Set_Appserver(args[0], args[1]);
            object datos;
            string error;
            // A non-zero result ends the run, so date and records are asked for only after a
            // successful login.
            int resultado = kactus.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error);
            Console.WriteLine("ProgramLogin: " + resultado + " " + error);
            if (resultado != 0)
                return;
            Console.WriteLine("BuscarFechaServidor: " + kactus.BuscarFechaServidor());
            int registros;
            object parametros = DBNull.Value, propietario = null;
            // Only the package and record count are printed.
            object paquete = kactus.AS_GetRecords("Empleados", -1, out registros, 0, null, ref parametros, ref propietario);
            Console.WriteLine("AS_GetRecords(Empleados): " + registros + " registros " + paquete);
        }
    }
}
