/*
 * Exposes a WCF session service to COM clients. KNmRacom implements IKNmRacom and IAppServer by
 * forwarding each call to an IKNmRacomWCF channel, which Set_Appserver builds from a host and
 * port. The methods catch service faults, communication errors and timeouts and rethrow most of
 * them as COMException, using a fixed inactivity message for lost connections. The host, port and
 * last ProgramLogin input are kept in fields so that InicializaServer can rebuild the channel and
 * log in again. After that reconnect, several AS_ methods resend the call once, AS_ApplyUpdates
 * and EjecutarSQL do not resend, and most other methods report the lost connection without
 * reconnecting. Set_Appserver, then ProgramLogin, must precede the data calls, and Dispose closes
 * the channel.
 */
using KactusDiscovery;
using KNmRacomBD.ServiceReference;
using Midas;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KNmRacomBD
{
    #region "CLASE KACTUS"
    /// <summary>
    /// CLASE KACTUS
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [ProgId("KNmRacomBD.KNmRacom")]
    [Guid("D6594891-6C40-4B74-9701-8F6BB17577A6")]
    public class KNmRacom : IKNmRacom, IAppServer, IDisposable
    {

        /// <summary>
        /// Session channel created by Set_Appserver. It stays null until then, so an earlier call
        /// fails with a NullReferenceException inside the try, which the general catch turns into a
        /// COMException.
        /// </summary>
        private IKNmRacomWCF com;

        /// <summary>
        /// Text appended to the exception type name when a connection is lost or times out. The AS_
        /// methods and Generic join the two with no separator, for example
        /// "System.TimeoutException" followed directly by this sentence. The methods after Generic
        /// put two spaces between them.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Last login input and results, kept so that InicializaServer can log in again with the
        /// same data after rebuilding the channel. g_Txterror carries the login error into the
        /// COMException that InicializaServer throws.
        /// </summary>
        object g_data_in;
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Host and port from the last Set_Appserver call, reused by InicializaServer to build a
        /// new channel on the same endpoint.
        /// </summary>
        string g_host;
        string g_port;

        #region "METODO AS"

        /// <summary>
        /// Creates no channel; Set_Appserver has to run before any forwarding method.
        /// </summary>
        public KNmRacom()
        {

        }
        /// <summary>
        /// Rebuilds the channel from the stored host and port and replays the stored login input;
        /// ProgramLogin stores that input again, so g_data_in keeps the same value. A result of 1
        /// becomes a COMException carrying the login error text. ProgramLogin also returns 1 for
        /// communication errors and timeouts, so a server that is still unreachable surfaces here
        /// as a COMException.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Metodo que inicia la referencia al servidor WCF
        /// </summary>       
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            // The channel being replaced may be faulted, so it is aborted; Dispose closes the
            // current channel.
            if (null != com)
            {
                ((IClientChannel)com).Abort();
            }
            // The new channel replaces the old one in com. No login happens here; InicializaServer
            // pairs this call with ProgramLogin.
            com = new ServiceWrapper<IKNmRacomWCF>(host, port).Channel;
        }
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        public Object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref Object OwnerData)
        {
            try
            {
                object retValue = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which reaches the COM caller as a
                // Null variant rather than an empty one.
                return retValue == null ? DBNull.Value : retValue;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // The server may have applied the delta before the connection dropped, so it is
                // not sent again: a fresh channel is logged in and the caller gets the inactivity
                // message.
                InicializaServer();
                // If InicializaServer throws, its COMException with the login error replaces this
                // one and this line is not reached.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException tpe)
            {
                // A timeout leaves the session channel faulted; as above, the channel is rebuilt
                // and logged in, and the delta is not repeated.
                InicializaServer();
                throw new COMException(tpe.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Normalises the arguments into the shapes the WCF contract needs, calls the service, and
        /// on a lost connection or timeout reconnects and sends the same request once more.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref Object Params, ref Object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }
            // A DBNull Params becomes "", which is not an array and so is wrapped below. For
            // example, DBNull gives Aux = {""}, an int 5 gives {5}, and an object[] is sent as it
            // is.
            if (Params is DBNull)
            {
                Params = "";
            }
            object[] Aux;
            if (Params is object[])
            {
                Aux = (object[])Params;
            }
            else
            {
                Aux = new object[1];
                Aux[0] = Params;
            }
            try
            {
                object retValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Aux, ref OwnerData);
                // The caller's Params is reset to "" and does not receive the Aux array returned
                // through the ref argument.
                Params = "";
                return retValue;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // The resend runs inside the catch block, so if it fails too, its exception
                // reaches the caller as it is, not as a COMException, and no further retry is
                // made.
                InicializaServer();
                object retValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Aux, ref OwnerData);
                Params = "";
                return retValue;
            }
            catch (TimeoutException)
            {
                // Same single reconnect and resend as above, here for a timeout.
                InicializaServer();
                object retValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Aux, ref OwnerData);
                Params = "";
                return retValue;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] Aux;
            // Data must be DBNull or an object[]; DBNull is sent as {""}. Any other type throws
            // InvalidCastException at the cast, which lies outside the try and so is not wrapped.
            // A null Data passes the check and is sent as a null array.
            if (!(Data is DBNull))
            {
                Aux = (object[])Data;
            }
            else
            {
                Aux = new object[1];
                Aux[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, Aux);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Only a communication error is retried, once, after reconnecting. A timeout just
                // reports the inactivity message without rebuilding the channel.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, Aux);
            }
            catch (TimeoutException tpe)
            {
                throw new COMException(tpe.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Same handling as AS_DataRequest: one reconnect and resend on a communication
                // error, none on a timeout, and a failing resend propagates unwrapped.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException tpe)
            {
                throw new COMException(tpe.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref Object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Both the first call and the resend receive OwnerData by reference; handling
                // otherwise matches AS_GetProviderNames.
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException tpe)
            {
                throw new COMException(tpe.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Forwards Row and RequestType unchanged; error handling matches AS_GetParams.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref Object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException tpe)
            {
                throw new COMException(tpe.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// No reconnect or resend happens here. A communication error is rethrown with only its own
        /// message, without the type name or the inactivity text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref Object Params, ref Object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException tpe)
            {
                throw new COMException(tpe.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion

        #region "METODO FWAppSv"

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the cast so that InicializaServer can replay it. A non-array input
                // makes the cast throw InvalidCastException, which the general catch turns into a
                // COMException carrying only the message.
                g_data_in = p_data_in;
                object[] Aux = (object[])p_data_in;
                object[] Respuesta;
                int retorna = com.ProgramLogin(Aux, out Respuesta, out p_txtError);
                p_data_out = Respuesta;
                // The server's result code is passed through; InicializaServer treats 1 as a
                // failed login.
                return retorna;

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // A communication failure or timeout returns 1, a failed login, and the message,
                // with no exception and no retry, so InicializaServer raises it.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException tpe)
            {
                // On these paths p_data_out is the boxed integer 0, not an array, so a caller
                // reading it as an array has to check the return value first.
                p_data_out = 0;
                p_txtError = tpe.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] Aux;
            // DBNull is sent as {""}. Any other non-array input throws InvalidCastException at the
            // cast, which sits outside the try and is not wrapped.
            if (pDataIN is DBNull)
            {
                Aux = new object[1];
                Aux[0] = "";
            }
            else
            {
                Aux = (object[])pDataIN;
            }

            try
            {
                object[] Respuesta;
                int retorna = com.Generic(Aux, out Respuesta);
                pDataOUT = Respuesta;
                return retorna;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // No reconnect is attempted; the channel is left as it is and the caller gets the
                // type name followed by the inactivity message.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException tpe)
            {
                throw new COMException(tpe.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the date and time sent by the service. Like the methods after it except
        /// EjecutarSQL, it never reconnects; lost connections and timeouts become a COMException
        /// with the type name, two spaces and the inactivity message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tpe)
            {
                throw new COMException(tpe.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Nothing is returned, so a COMException is the only signal of failure.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tpe)
            {
                throw new COMException(tpe.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array pArrPrograma becomes a COMException
                // naming InvalidCastException. pDataOUT is set only when the call succeeds,
                // because every failure path throws.
                object[] Aux = (object[])pArrPrograma;
                object[] Respuesta;
                com.BuscarPathProgramaArreglo(Aux, pStParams, pStTipUsua, pStCodUsua, out Respuesta);
                pDataOUT = Respuesta;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }

            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tpe)
            {
                throw new COMException(tpe.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] Aux = (object[])pDataIN;
                // Returns the service's integer result unchanged; a non-array input fails at the
                // cast inside the try and becomes a COMException.
                return com.GenerarRMT(Aux);

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tpe)
            {
                throw new COMException(tpe.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Same shape as GenerarRMT without a result: the object[] is forwarded and
                // failures come back as COMException.
                object[] Aux = (object[])pDataIN;
                com.AsignaEmpresa(Aux);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tpe)
            {
                throw new COMException(tpe.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] Aux = (object[])pDataIN;
                object[] Respuesta;
                // Returns the server's code together with its object[] reply and its error text in
                // pStError. Every catch throws, so no output value reaches the caller on failure.
                int retorna = com.EjecutarSQL(Aux, out Respuesta, out pStError);
                pDataOUT = Respuesta;
                return retorna;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Like AS_ApplyUpdates, SQL execution is not repeated after reconnecting, as the
                // statement may have run if the first attempt reached the server.
                InicializaServer();
                // If the reconnect itself fails, InicializaServer's COMException with the login
                // error is thrown instead of this one.
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tpe)
            {
                InicializaServer();
                throw new COMException(tpe.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        #endregion
        #region "METODO KACTUS"

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Cleanup
            if (null != com)
            {
                // A faulted channel is aborted because Close on a faulted WCF channel throws
                // CommunicationObjectFaultedException. Otherwise Close lets the session end
                // normally. Nothing is done when Set_Appserver was never called.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }

            }
        }
        #endregion
        
    }
    #endregion
}
