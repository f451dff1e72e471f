/*
 * Exposes a remote WCF service to COM clients by forwarding each call to a service channel and
 * turning .NET exceptions into COMException. Set_Appserver must run first: it records the server
 * and port and gets the channel that every other method uses. ProgramLogin records its input data
 * so that InicializaServer can rebuild the channel and repeat the login after a dropped
 * connection. AS_ApplyUpdates, AS_GetRecords and EjecutarSQL do this and retry once on both
 * CommunicationException and TimeoutException. AS_DataRequest, AS_GetProviderNames, AS_GetParams
 * and AS_RowRequest retry only on CommunicationException, and the rest do not retry. Dispose
 * closes the channel, or aborts it if it has faulted.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Midas;
using KactusDiscovery;
using KNmUnestBD.ServiceReference;

namespace KNmUnestBD
{

    /// <summary>
    /// The fixed GUID gives the interface a stable COM identity. Changing it changes what
    /// registered COM clients bind to.
    /// </summary>
    [Guid("6E489284-8FB9-437E-9076-7B249FEE81F3")]
    [ComVisible(true)]
    public interface IKNmUnest
    {
        void Set_Appserver(string servidor, string puerto);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// AutoDual exposes the class's members to both early-bound and late-bound COM callers. The
    /// ProgId is the name clients use to create the object by name.
    /// </summary>
    [Guid("C69A0A6A-38EF-4F1D-8EF3-9F88B68A5130")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmUnestBD.KNmUnest")]
    public class KNmUnest : IKNmUnest, IAppServer, IDisposable
    {
        /// <summary>
        /// Stays null until Set_Appserver assigns it. A call made before that dereferences null
        /// inside the try, and the general catch turns the error into a COMException that names the
        /// exception type.
        /// </summary>
        IKNmUnestWCF com = null;
        /// <summary>
        /// g_data_in keeps the input of the last ProgramLogin so a reconnect can send the same
        /// login again. g_data_out only receives the output of that repeated login.
        /// </summary>
        object g_data_in = null, g_data_out = null;
        string g_Txterror;
        /// <summary>
        /// Remembered so that InicializaServer reconnects to the same endpoint the caller last
        /// chose.
        /// </summary>
        string g_servidor, g_puerto;
        /// <summary>
        /// Text returned to COM callers, after the exception type name, when a timeout or
        /// communication failure is not retried.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public KNmUnest()
        {
        }

        /// <summary>
        /// Rebuilds the channel and repeats the stored login before a retried call. Only a login
        /// result of 1 throws here. ProgramLogin reports its own communication or timeout failure
        /// by returning 0, so such a failure passes silently and the retried call then runs on the
        /// new channel.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);
            int resultado = ProgramLogin(g_data_in, out g_data_out, out g_Txterror);
            if (resultado == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string servidor, string puerto)
        {
            g_servidor = servidor;
            g_puerto = puerto;
            // Replaces the channel used by every later call, including calls retried after
            // InicializaServer.
            com = new ServiceWrapper<IKNmUnestWCF>(servidor, puerto).Channel;
        }

        #region == IAppServer ==
        /// <summary>
        /// The catch order matters: FaultException derives from CommunicationException, so it must
        /// come first. Otherwise a fault raised by the service would trigger a reconnect instead of
        /// being reported. TimeoutException is not a CommunicationException and needs its own
        /// handler.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result goes back as DBNull.Value so the COM caller sees a database null
                // in its variant.
                if (resultado == null)
                    return DBNull.Value;
                else
                    return resultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and retries once. An exception thrown inside this catch is not
                // handled by the sibling catches, so a second failure reaches the caller as the
                // raw .NET exception, not as a COMException.
                InicializaServer();
                object resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (resultado == null)
                    return DBNull.Value;
                else
                    return resultado;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (resultado == null)
                    return DBNull.Value;
                else
                    return resultado;
            }
            catch (Exception e)
            {
                throw new COMException((e.GetType()).FullName + e.Message);
            }
        }

        /// <summary>
        /// Parameters are normalized before the call because the service contract takes a strongly
        /// typed object[] for Params.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // Example: CommandText null and Params DBNull become "" and "", and Params is then
            // wrapped as {""}. A Params of 5 becomes {5}. An existing object[] is sent unchanged.
            if (CommandText == null) CommandText = "";
            if (Params is DBNull) Params = "";
            object[] form_datos;
            if (Params is object[] && !(Params is DBNull))
                form_datos = (object[])Params;
            else
            {
                form_datos = new object[1];
                form_datos[0] = Params;
            }
            try
            {
                object resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref form_datos, ref OwnerData);
                // Params is reset to "" after the call, so the COM caller's ref argument does not
                // receive the array the service may have changed.
                Params = "";
                return resultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref form_datos, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref form_datos, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (Exception e)
            {
                throw new COMException((e.GetType()).FullName + e.Message);
            }
        }

        /// <summary>
        /// A value that is not DBNull must be an object[]. This cast runs outside the try, so any
        /// other type throws an InvalidCastException that is not wrapped. DBNull is sent as {""}.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] form_datos;
            if (!(Data is DBNull))
                form_datos = (object[])Data;
            else
            {
                form_datos = new object[1];
                form_datos[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, form_datos);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // Retried once after reconnecting. Timeouts in this method are not retried and
                // report the inactivity message instead.
                return com.AS_DataRequest(ProviderName, form_datos);
            }
            catch (TimeoutException e)
            {
                throw new COMException((e.GetType()).FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException((e.GetType()).FullName + e.Message);
            }
        }
        /// <summary>
        /// Follows the AS_DataRequest pattern: a communication failure reconnects and retries once,
        /// and a timeout reports the inactivity message.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException((e.GetType()).FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException((e.GetType()).FullName + e.Message);
            }

        }
        /// <summary>
        /// Same retry and error mapping as AS_GetProviderNames. OwnerData is passed through by ref,
        /// so the service's value returns to the caller.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException((e.GetType()).FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException((e.GetType()).FullName + e.Message);
            }
        }

        /// <summary>
        /// Row is passed as given, with no DBNull normalization. It uses the same retry and error
        /// mapping as AS_GetParams.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException((e.GetType()).FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException((e.GetType()).FullName + e.Message);
            }
        }
        /// <summary>
        /// Never reconnects. A communication failure becomes a COMException carrying only the
        /// original message, and a timeout reports the inactivity message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException((e.GetType()).FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException((e.GetType()).FullName + e.Message);
            }
        }
        #endregion
        #region IKNmUnest Members

        /// <summary>
        /// Returns the service's result code. Communication failures and timeouts do not throw:
        /// they return 0, set p_data_out to a boxed 0 rather than an array, and put the exception
        /// message in p_txtError.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the call, so even a failed login sets what
                // InicializaServer will send again later.
                g_data_in = p_data_in;
                object[] form_datos;

                // An input that is not an object[] throws InvalidCastException here. The general
                // catch turns it into a COMException with only the message.
                form_datos = (object[])p_data_in;
                object[] datos_retorno = null;
                int res = com.ProgramLogin(form_datos, out datos_retorno, out p_txtError);
                p_data_out = datos_retorno;
                return res;


            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }
        /// <summary>
        /// DBNull input is sent as {""}. Other input is cast outside the try, so a non-array throws
        /// an unwrapped InvalidCastException. Communication failures and timeouts are not retried,
        /// and the type name is joined to the inactivity message with no separator.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] form_datos;
            if (pDataIN is DBNull)
            {
                form_datos = new object[1];
                form_datos[0] = "";
            }
            else
                form_datos = (object[])pDataIN;
            try
            {
                object[] datos_retorno = null;
                int res = com.Generic(form_datos, out datos_retorno);
                pDataOUT = datos_retorno;
                return res;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException((e.GetType()).FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException((e.GetType()).FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException((e.GetType()).FullName + e.Message);
            }
        }
        /// <summary>
        /// Returns the server's date and time as the service reports it. None of the failures is
        /// retried. From here on, the messages put two spaces between the type name and the text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException((e.GetType()).FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException((e.GetType()).FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException((e.GetType()).FullName + "  " + e.Message);
            }

        }

        /// <summary>
        /// Has no result. Any service or transport failure reaches the COM caller as a
        /// COMException.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException((e.GetType()).FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException((e.GetType()).FullName + "  " + Message);
            }
            catch (Exception e)
            {

                throw new COMException((e.GetType()).FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Sends the program array and the three strings, and returns the service's array through
        /// pDataOUT. The input cast is inside the try, so a non-array input becomes a COMException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] datos, resultado;
                datos = (object[])pArrPrograma;
                com.BuscarPathProgramaArreglo(datos, pStParams, pStTipUsua, pStCodUsua, out resultado);
                pDataOUT = resultado;

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException((e.GetType()).FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException((e.GetType()).FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException((e.GetType()).FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result directly. No reconnect is attempted.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] datos;
                datos = (object[])pDataIN;
                return com.GenerarRMT(datos);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException((e.GetType()).FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException((e.GetType()).FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException((e.GetType()).FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Sends the input array and ignores any result. A cast failure or service error becomes a
        /// COMException.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] datos;
                datos = (object[])pDataIN;
                com.AsignaEmpresa(datos);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException((e.GetType()).FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException((e.GetType()).FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException((e.GetType()).FullName + "  " + e.Message);
            }
        }


        /// <summary>
        /// Retries once after reconnecting, on both communication failures and timeouts, like
        /// AS_ApplyUpdates. A failure during the retry propagates unwrapped.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] datos;
                object[] dataout;
                datos = (object[])pDataIN;
                int resultado = com.EjecutarSQL(datos, out dataout, out pStError);

                pDataOUT = dataout;

                return resultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The locals from the try block are out of scope in a catch, so the input is cast
                // again before the retry.
                object[] datos;
                object[] dataout;
                datos = (object[])pDataIN;
                int resultado = com.EjecutarSQL(datos, out dataout, out pStError);
                pDataOUT = dataout;
                return resultado;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] datos;
                object[] dataout;
                datos = (object[])pDataIN;
                int resultado = com.EjecutarSQL(datos, out dataout, out pStError);
                pDataOUT = dataout;
                return resultado;
            }
            catch (Exception e)
            {
                throw new COMException((e.GetType()).FullName + "  " + e.Message);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e) { }

        #endregion

        #region IDisposable Members


        /// <summary>
        /// A faulted WCF channel has to be aborted, because Close on a faulted channel throws. A
        /// channel in any other state is closed normally. The field is not cleared afterwards.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }
        }
        #endregion
    }
}
