// Stand-in for the Kactus application server's KNmUnestWCF service, not that server:
// each answer is made from the call's inputs or from what earlier calls kept.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using KNmUnestBD.ServiceReference;

namespace KNmUnestWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Servicio : IKNmUnestWCF
    {
        static Dictionary<string, object> g_paquetes = new Dictionary<string, object>();
        string g_usuario, g_empresa = "";

        static void Main(string[] args)
        {
            ServiceHost host = Abrir(int.Parse(args[0]));
            Console.WriteLine("KNmUnestWCF en net.tcp://localhost:" + args[0] + "/IKNmUnestWCF, Enter para terminar");
            Console.ReadLine();
            host.Close();
        }

        public static ServiceHost Abrir(int pPuerto)
        {
            ServiceHost host = new ServiceHost(typeof(Servicio));
            host.AddServiceEndpoint(typeof(IKNmUnestWCF), new NetTcpBinding(SecurityMode.Transport), "net.tcp://localhost:" + pPuerto + "/IKNmUnestWCF");
            host.Open();
            return host;
        }

        void Validar(string pStMetodo)
        {
            Console.WriteLine(pStMetodo + " (" + g_usuario + ")");
            if (g_usuario == null)
                throw new FaultException(pStMetodo + ": la sesion no ha hecho ProgramLogin");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin " + pDataIN[0]);
            pDataOUT = null;
            pStError = "";
            if ("" + pDataIN[0] == "")
                pStError = "Falta el usuario";
            else if ("" + pDataIN[1] == "")
                pStError = "Falta la clave";
            if (pStError != "")
                return 1;
            g_usuario = "" + pDataIN[0];
            pDataOUT = new object[] { g_usuario };
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Validar("AsignaEmpresa");
            g_empresa = "" + pDataIN[0];
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Validar("Generic");
            List<object> datos = new List<object> { g_usuario, g_empresa };
            datos.AddRange(pDataIN);
            pDataOUT = datos.ToArray();
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            Validar("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Validar("ActualizarSalidas " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Validar("BuscarPathProgramaArreglo");
            pDataOUT = new object[pArrPrograma.Length];
            for (int i = 0; i < pArrPrograma.Length; i++)
                pDataOUT[i] = pStTipUsua + "/" + pStCodUsua + "/" + pArrPrograma[i] + ".exe " + pStParams;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Validar("GenerarRMT");
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Validar("EjecutarSQL");
            pDataOUT = pDataIN;
            pStError = "" + pDataIN[0] == "" ? "Sentencia SQL vacia" : "";
            return pStError == "" ? 0 : 1;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Validar("AS_ApplyUpdates " + ProviderName);
            lock (g_paquetes)
                g_paquetes[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Validar("AS_GetRecords " + ProviderName + " " + CommandText);
            object paquete = Paquete(ProviderName);
            RecsOut = paquete == null ? 0 : 1;
            OwnerData = string.Join(",", Params);
            return paquete;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Validar("AS_DataRequest " + ProviderName);
            return ProviderName + ":" + string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Validar("AS_GetProviderNames");
            lock (g_paquetes)
                return string.Join(",", g_paquetes.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Validar("AS_GetParams " + ProviderName);
            return ProviderName + ":" + OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Validar("AS_RowRequest " + ProviderName);
            return Paquete(ProviderName);
        }

        static object Paquete(string ProviderName)
        {
            object paquete;
            lock (g_paquetes)
                g_paquetes.TryGetValue(ProviderName, out paquete);
            return paquete;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Validar("AS_Execute " + ProviderName);
            OwnerData = ProviderName + ":" + CommandText + ":" + Params;
        }
    }
}
