/*
 * Exposes to COM callers an object that forwards each call over a WCF channel to a remote service
 * with the same operations, converting COM variants such as DBNull and loose values into the
 * object arrays the service contract expects. Set_Appserver must run first to open the channel,
 * and ProgramLogin records its input so that InicializaServer can later rebuild the channel and
 * log in again with it. Every forwarding method turns a FaultException into a COMException
 * carrying the fault text. On a CommunicationException some methods reconnect and retry once,
 * ProgramLogin reports it through its return value, and the rest raise a COMException. The
 * channel, the saved address and port, and the saved login input are the state shared between
 * calls.
 */
using System;
using System.Runtime.InteropServices;
using KactusDiscovery;
using System.ServiceModel;
using KEd3evexBD.ServiceReference;

namespace KEd3evexBD
{
    /// <summary>
    /// COM contract for the non-IAppServer operations. Each object parameter is expected to hold an
    /// object array, or DBNull where a method handles it, and is cast to object[] before it is
    /// forwarded.
    /// </summary>
    [ComVisible(true)]
    [Guid("7BBC4FA4-36A2-4E0C-9C53-AD04E7A17099")]
    public interface IKEd3evex
    {
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out,out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams,string pStTipUsua,string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// AutoDual exposes every public member to COM, including the AS_ methods of Midas.IAppServer,
    /// each of which forwards to the same channel as the IKEd3evex methods.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("C71E872C-4883-4A39-9DA5-A6A00393985C")]
    [ProgId("KEd3evexBD.KEd3evex")]
    public class KEd3evex : IKEd3evex, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// string show message when timeout complete
        /// </summary>
        private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Stays null until Set_Appserver runs, so any forwarding call made before then has no
        /// channel to use. It is replaced on each reconnect.
        /// </summary>
        private ServiceReference.IKEd3evexWCF com;
        //constats store params for InicializaServer()
        private object g_data_in;
        /// <summary>
        /// Used only as the out target of the replayed login in InicializaServer, whose check reads
        /// it right after the call.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Kept so that InicializaServer can rebuild the channel to the same address and port.
        /// </summary>
        private string g_valueA;
        private string g_valueB;


        /// <summary>
        /// constructor class
        /// </summary>
        public KEd3evex()
        {
        }

        /// <summary>
        /// private method 
        /// </summary>
        private void InicializaServer()
        {
            // The contract requires a session, so the new channel starts a new session, and the
            // login replayed below is what restores it. This needs Set_Appserver and ProgramLogin
            // to have run earlier on this instance, since their stored arguments are reused.
            Set_Appserver(g_valueA, g_valueB);
            // A return value of 1 means the login was rejected, and the server's error text
            // becomes the COM error. A communication or timeout failure inside ProgramLogin
            // returns 0 with 0 as its data, and its text becomes the COM error as well, so no
            // call is retried on a channel with no login.
            if (ProgramLogin(g_data_in, out g_data_out,out g_Txterror) == 1 || Equals(g_data_out, 0))
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        /// <summary>
        /// initialize server
        /// </summary>
        /// <param name="valueA">IP</param>
        /// <param name="valueB">PORT</param>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;

            // The channel being replaced, faulted or not, is aborted so that it is not leaked.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            // The old channel is dropped before the new one is built, so a failure here leaves com
            // pointing at an aborted channel.
            com = (new ServiceWrapper<IKEd3evexWCF>(valueA, valueB)).Channel;
        }

        private void OnChannelFaulted(object sender, System.EventArgs e)
        {
        }
        /// <summary>
        /// dispose object
        /// </summary>
        public void Dispose()
        {
            // com is null when Set_Appserver was never called, and then there is nothing to
            // release.
            if (com != null)
            {
                // Closing a faulted channel throws, so a faulted channel is aborted instead.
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
        #region Miembros de KConecxionBD_Foxpro.IFunctionsFoxPro


        /// <summary>
        /// Forwards an update batch and retries once after a communication failure or a timeout.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object olRet;

            try
            {
                olRet = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is handed back to COM as DBNull.Value rather than as a null
                // reference.
                if (olRet == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return olRet;
                }
            }
            catch (FaultException FEx)
            {
                // FaultException derives from CommunicationException, so this handler comes first
                // and a service-side fault is reported without a reconnect.
                throw new System.Runtime.InteropServices.COMException(FEx.Message);
            }
            catch (CommunicationException CEx)
            {
                // The retry runs outside the try, so if the reconnect or the second call fails,
                // its exception reaches the caller without being wrapped by the handlers below.
                InicializaServer();
                olRet = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (olRet == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return olRet;
                }
            }
            catch (TimeoutException TCEx)
            {
                // Unlike most of the methods below, a timeout here is also answered with a
                // reconnect and one retry.
                InicializaServer();
                olRet = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (olRet == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return olRet;
                }
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message);
            }
        }
        /// <summary>
        /// Normalises the COM arguments before forwarding: a null command becomes empty, and Params
        /// always reaches the service as an object array.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            // DBNull is first turned into an empty string, so the else branch below wraps it as an
            // array holding one empty string.
            if (Params is DBNull)
            {
                Params = "";
            }
            object[] Parametros;
            if (Params is object[] && !(Params is DBNull))
            {
                Parametros = (object[])Params;
            }
            else
            {
                // A single value is wrapped. For example, Params = 5 gives Parametros = {5}, while
                // an incoming object array is passed through as is.
                Parametros = new object[1] { Params };
            }
            object olRet;
            try
            {
                olRet = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Parametros, ref OwnerData);
                // The caller always gets back an empty string in Params, not the array the service
                // returned in Parametros.
                Params = "";
                return olRet;
            }
            catch (FaultException FEx)
            {
                throw new System.Runtime.InteropServices.COMException(FEx.Message);
            }
            catch (CommunicationException CEx)
            {
                InicializaServer();
                olRet = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Parametros, ref OwnerData);
                Params = "";
                return olRet;
            }
            catch (TimeoutException TCEx)
            {
                InicializaServer();
                olRet = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Parametros, ref OwnerData);
                Params = "";
                return olRet;
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] param;

            // This cast runs before the try, so Data that is neither DBNull nor an array fails
            // with InvalidCastException rather than a COMException.
            if (!(Data is DBNull))
            {
                param = (object[])Data;
            }
            else
            {
                // DBNull is sent as an array holding one empty string.
                param = new object[1] { "" };
            }


            try
            {
                return com.AS_DataRequest(ProviderName, param);
            }
            catch (FaultException FEx)
            {
                throw new System.Runtime.InteropServices.COMException(FEx.Message);
            }
            catch (CommunicationException CEx)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, param);
            }
            catch (TimeoutException TCEx)
            {
                // Timeouts are not retried here. The COM error text is the exception's type name
                // followed by the inactivity Message.
                throw new System.Runtime.InteropServices.COMException(TCEx.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message);
            }

        }
        public object AS_GetProviderNames()
        {

            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException FEx)
            {
                throw new System.Runtime.InteropServices.COMException(FEx.Message);
            }
            catch (CommunicationException CEx)
            {
                // Reconnects and logs in again, then retries once. A second failure propagates as
                // is.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException TCEx)
            {
                throw new System.Runtime.InteropServices.COMException(TCEx.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message);
            }

        }
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException FEx)
            {
                throw new System.Runtime.InteropServices.COMException(FEx.Message);
            }
            catch (CommunicationException CEx)
            {
                InicializaServer();
                // Same reconnect and single retry as the other AS_ readers. Timeouts raise the
                // inactivity Message instead.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException TCEx)
            {
                throw new System.Runtime.InteropServices.COMException(TCEx.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message);
            }

        }
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException FEx)
            {
                throw new System.Runtime.InteropServices.COMException(FEx.Message);
            }
            catch (CommunicationException CEx)
            {

                InicializaServer();
                // Reconnect and single retry after a communication failure.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException TCEx)
            {
                throw new System.Runtime.InteropServices.COMException(TCEx.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message);
            }

        }
        /// <summary>
        /// Neither a communication failure nor a timeout is retried here. Every exception becomes a
        /// COMException.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException FEx)
            {
                throw new System.Runtime.InteropServices.COMException(FEx.Message);
            }
            catch (CommunicationException CEx)
            {
                // Uses the exception's own text, where most other methods report the inactivity
                // Message for communication failures.
                throw new System.Runtime.InteropServices.COMException(CEx.Message);
            }
            catch (TimeoutException TCEx)
            {
                throw new System.Runtime.InteropServices.COMException(TCEx.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        #endregion


        #region IFunctionsFoxPro Members

        /// <summary>
        /// Returns the service's code and output array. A communication failure or a timeout does
        /// not throw; it returns 0 with the integer 0 as output and the exception text as the
        /// error, which InicializaServer checks for.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast and the call, so even a failed login leaves this input to
                // be replayed by InicializaServer.
                this.g_data_in = p_data_in;
                object[] RecibeParam = (object[])p_data_in;
                object[] SalidaDatos;
                int RetVal = com.ProgramLogin(RecibeParam, out SalidaDatos, out p_txtError);
                p_data_out = SalidaDatos;

                return RetVal;
            }
            catch (FaultException FEx)
            {
                throw new System.Runtime.InteropServices.COMException(FEx.Message);
            }
            catch (CommunicationException CEx)
            {
                // A boxed 0, not an array, marks the failure so callers can tell it from a real
                // output array.
                p_data_out = 0;
                p_txtError = CEx.Message;
                return 0;
            }
            catch (TimeoutException TCEx)
            {
                p_data_out = 0;
                p_txtError = TCEx.Message;
                return 0;
            }
            catch (Exception Ex)
            {
                // Unlike the other methods, the text here carries no exception type name.
                throw new System.Runtime.InteropServices.COMException(Ex.Message);
            }
        }

        #endregion

        #region IFunctionsFoxPro Members


        /// <summary>
        /// DBNull becomes an array holding one empty string. Any other input must already be an
        /// object array, and because the cast happens before the try, a wrong type escapes as
        /// InvalidCastException.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] RecibeParam;
            if (pDataIN is DBNull)
            {
                RecibeParam = new object[1] { "" };
            }
            else
            {
                RecibeParam = (object[])pDataIN;
            }
            try
            {
                object[] SalidaDatos;
                int RetVal = com.Generic(RecibeParam, out SalidaDatos);
                pDataOUT = SalidaDatos;

                return RetVal;
            }
            catch (FaultException FEx)
            {
                throw new System.Runtime.InteropServices.COMException(FEx.Message);
            }
            catch (CommunicationException CEx)
            {
                // Communication failures are not retried. They report the inactivity Message,
                // prefixed with the exception's type name.
                throw new System.Runtime.InteropServices.COMException(CEx.GetType().FullName + Message);
            }
            catch (TimeoutException TCEx)
            {

                throw new System.Runtime.InteropServices.COMException(TCEx.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        /// <summary>
        /// No retry: every failure becomes a COMException, with the type name and the message
        /// separated by two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {

            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException FEx)
            {
                throw new System.Runtime.InteropServices.COMException(FEx.Message);
            }
            catch (CommunicationException CEx)
            {
                throw new System.Runtime.InteropServices.COMException(CEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException TCEx)
            {

                throw new System.Runtime.InteropServices.COMException(TCEx.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }

        }


        /// <summary>
        /// Forwards the program code with no reconnect. Failures become COMExceptions in the same
        /// two-space format.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {

            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException FEx)
            {
                throw new System.Runtime.InteropServices.COMException(FEx.Message);
            }
            catch (CommunicationException CEx)
            {
                throw new System.Runtime.InteropServices.COMException(CEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException TCEx)
            {

                throw new System.Runtime.InteropServices.COMException(TCEx.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }

        }
        /// <summary>
        /// The cast is inside the try, so a non-array pArrPrograma is reported as a COMException
        /// through the last handler.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma,string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {

            try
            {
                object[] RecibeParam = (object[])pArrPrograma;
                object[] SalidaDatos;
                com.BuscarPathProgramaArreglo(RecibeParam, pStParams, pStTipUsua, pStCodUsua,out SalidaDatos);
                pDataOUT = SalidaDatos;
            }
            catch (FaultException FEx)
            {
                throw new System.Runtime.InteropServices.COMException(FEx.Message);
            }
            catch (CommunicationException CEx)
            {
                throw new System.Runtime.InteropServices.COMException(CEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException TCEx)
            {

                throw new System.Runtime.InteropServices.COMException(TCEx.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }

        }
        /// <summary>
        /// Returns the service's integer result. A wrong input type or any failure becomes a
        /// COMException, with no retry.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] RecibeParam = (object[])pDataIN;
                return com.GenerarRMT(RecibeParam);
            }
            catch (FaultException FEx)
            {
                throw new System.Runtime.InteropServices.COMException(FEx.Message);
            }
            catch (CommunicationException CEx)
            {
                throw new System.Runtime.InteropServices.COMException(CEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException TCEx)
            {

                throw new System.Runtime.InteropServices.COMException(TCEx.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

        /// <summary>
        /// Fire-and-forget forwarding of an array. There is no retry, and errors become
        /// COMExceptions.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] RecibeParam = (object[])pDataIN;
                com.AsignaEmpresa(RecibeParam);
            }
            catch (FaultException FEx)
            {
                throw new System.Runtime.InteropServices.COMException(FEx.Message);
            }
            catch (CommunicationException CEx)
            {
                throw new System.Runtime.InteropServices.COMException(CEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException TCEx)
            {

                throw new System.Runtime.InteropServices.COMException(TCEx.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

        /// <summary>
        /// Like ProgramLogin, this returns the service's code plus an error text, but a
        /// communication failure or a timeout triggers a reconnect and one retry instead of a 0
        /// result.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] RecibeData = (object[])pDataIN;
                object[] olReceived;
                int RetVal = com.EjecutarSQL(RecibeData, out olReceived,out pStError);
                pDataOUT = olReceived;
                return RetVal;
            }
            catch (FaultException FEx)
            {
                throw new System.Runtime.InteropServices.COMException(FEx.Message);
            }
            catch (CommunicationException CEx)
            {
                InicializaServer();
                // The array is cast again because the variables declared in the try are out of
                // scope in this handler.
                object[] RecibeData = (object[])pDataIN;
                object[] olReceived;
                int RetVal = com.EjecutarSQL(RecibeData, out olReceived, out pStError);
                pDataOUT = olReceived;
                return RetVal;
            }
            catch (TimeoutException TCEx)
            {
                InicializaServer();
                object[] RecibeData = (object[])pDataIN;
                object[] olReceived;
                int RetVal = com.EjecutarSQL(RecibeData, out olReceived, out pStError);
                pDataOUT = olReceived;
                return RetVal;
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }

        }

        #endregion
    }
}
