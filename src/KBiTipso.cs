/*
 * Exposes to COM clients a proxy that forwards each call to a sessionful WCF service through the
 * IKBiTipsoWCF channel held in com. Set_Appserver must run first. It records the server and
 * service and opens the channel. ProgramLogin then stores its input so InicializaServer can
 * rebuild the channel and log in again after a lost link. Methods convert VARIANT-style arguments
 * to object arrays where the contract needs them and map most failures to COMException, and some
 * calls reconnect and retry once. Dispose closes the channel, or aborts it if it has faulted.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using KBiTipsoBD.ServiceReference;

using KactusDiscovery;

namespace KBiTipsoBD
{
    /// <summary>
    /// AutoDual exposes the class's own methods to both early- and late-bound COM callers, ProgId
    /// is the name they create it by, and the Guid is the class identity recorded in the registry.
    /// </summary>
    [ComVisible(true), Guid("A7078CB2-02A4-487D-B2BF-18FD66A83337"), ClassInterface(ClassInterfaceType.AutoDual), ProgId("KBiTipsoBD.KBiTipso")]
    public class KBiTipso : IKBiTipso, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Text appended to the exception type name when a call times out or loses its link. In
        /// Spanish, it tells the user the idle time was exceeded and to sign in again.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Null until Set_Appserver runs, so any other call made first fails with a
        /// NullReferenceException that the catch-all handlers report as a COMException.
        /// </summary>
        IKBiTipsoWCF com;
        /// <summary>
        /// Last login input, kept so InicializaServer can repeat the same login on a new channel.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        /// <summary>
        /// Error text from a reconnect login, used as the exception message when that login returns
        /// 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Kept by Set_Appserver so a reconnect targets the same server and service.
        /// </summary>
        private string g_server, g_service;
        public KBiTipso()
        {
        }
        /// <summary>
        /// Rebuilds the channel and repeats the last login. Only a return of 1 throws here.
        /// ProgramLogin turns communication and timeout failures into a return of 0, so those pass
        /// without an exception, and the caller's retry then runs on the new channel. If
        /// ProgramLogin was never called, g_data_in is null and null is what gets sent.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_server, g_service);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        /// <summary>
        /// Each call releases and replaces the channel and records the values that a later
        /// reconnect reuses.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_server = valueA;
            g_service = valueB;
            // Abort drops the old channel at once whatever its state, where Close would throw on a
            // faulted channel.
            if (com != null)
                ((IClientChannel)com).Abort();
            // The wrapper is built from the two values and only its Channel is kept.
            com = new ServiceWrapper<IKBiTipsoWCF>(valueA, valueB).Channel;
        }

        #region implemento Midas.IAppServer
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors,
                                      out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object Resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, which COM callers receive as a Null variant
                // rather than an empty one.
                if (Resultado == null)
                    return DBNull.Value;
                return Resultado;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so its handler must come
                // first in every method. Otherwise an error raised by the service would be treated
                // as a lost link and the request sent again.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // A lost link rebuilds the channel and session and sends the delta once more. A
                // second failure inside this handler is not caught by the handlers below and
                // propagates as the raw exception.
                InicializaServer();
                object Resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (Resultado == null)
                    return DBNull.Value;
                return Resultado;
            }
            catch (TimeoutException ex)
            {
                // The server may have applied the delta before its answer was lost, so the session
                // is renewed but the delta is not sent again.
                InicializaServer();
                // The message is the exception's full type name followed directly by Message, with
                // no separator.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options,
                                    string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText becomes empty and a DBNull Params becomes the empty string, so
            // DBNull never reaches the service from this method.
            if (CommandText == null)
                CommandText = "";
            if (Params is DBNull)
                Params = "";
            object[] aParam;
            // The contract takes an object array, so any other value, including the empty string
            // set above, is wrapped in a one-element array. For example, Params = 5 is sent as
            // {5}.
            if (Params is object[] && !(Params is DBNull))
                aParam = (object[])Params;
            else
            {
                aParam = new object[1];
                aParam[0] = Params;
            }
            try
            {
                object Resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText,
                                                     ref aParam, ref OwnerData);
                // On success Params is handed back as the empty string, so any array the service
                // returns through aParam is not passed to the caller.
                Params = "";
                return Resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                object Resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText,
                                                     ref aParam, ref OwnerData);
                Params = "";
                return Resultado;
            }
            catch (TimeoutException ex)
            {
                // Unlike AS_ApplyUpdates, a timeout here reconnects and repeats the read instead
                // of reporting it.
                InicializaServer();
                object Resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText,
                                                     ref aParam, ref OwnerData);
                Params = "";
                return Resultado;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public object AS_DataRequest(string ProviderName, object Data)
        {
            // Declared outside the try so the reconnect handler can resend the same array.
            object[] aData = null;
            try
            {
                // Any value that is neither DBNull nor an object array fails this cast, and the
                // catch-all reports it as a COMException carrying the InvalidCastException type
                // name.
                if (!(Data is DBNull))
                    aData = (object[])Data;
                else
                {
                    aData = new object[1];
                    aData[0] = "";
                }
                return com.AS_DataRequest(ProviderName, aData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, aData);
            }
            catch (TimeoutException ex)
            {
                // A timeout is reported without reconnecting, as in AS_GetProviderNames,
                // AS_GetParams and AS_RowRequest.
                throw new COMException(ex.GetType().FullName + Message);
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
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Row is forwarded as given, without the DBNull or array conversion that the data requests
        /// apply.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // A lost link is reported rather than retried, so this proxy never sends the
                // command a second time.
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call, so a later reconnect repeats this login even if this
                // attempt fails.
                g_data_in = p_data_in;
                // A null input passes through the cast, while any non-array value throws and is
                // reported as a COMException.
                object[] aDataIN = (object[])p_data_in;
                object[] aDataOUT;
                int Resultado = com.ProgramLogin(aDataIN, out aDataOUT, out p_txtError);
                p_data_out = aDataOUT;
                return Resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Communication and timeout failures do not throw here. The caller gets 0 as the
                // result, 0 as p_data_out and the failure text in p_txtError, and InicializaServer
                // relies on this to avoid throwing on those failures.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }
        #endregion
        /// <summary>
        /// Metodo Generico
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] aDataIN;
            try
            {
                // DBNull becomes a one-element array holding the empty string, as in
                // AS_DataRequest, and any other non-array value fails the cast.
                if (pDataIN is DBNull)
                {
                    aDataIN = new object[1];
                    aDataIN[0] = "";
                }
                else
                    aDataIN = (object[])pDataIN;
                object[] aDataOUT;
                int Resultado = com.Generic(aDataIN, out aDataOUT);
                pDataOUT = aDataOUT;
                return Resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // No reconnect happens here. A lost link and a timeout are both reported with the
                // inactivity message.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // From here on, the messages put two spaces between the type name and the text.
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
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
                // pArrPrograma must be an object array or null, and the array the service returns
                // becomes the out value.
                object[] aArrPrograma = (object[])pArrPrograma;
                object[] aDataOUT;
                com.BuscarPathProgramaArreglo(aArrPrograma, pStParams, pStTipUsua, pStCodUsua, out aDataOUT);
                pDataOUT = aDataOUT;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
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
                // Same cast rule as above, and the service's integer is returned unchanged.
                object[] aDataIN = (object[])pDataIN;
                return com.GenerarRMT(aDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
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
                // The call returns nothing, so the caller learns of success only from the absence
                // of a COMException.
                object[] aDataIN = (object[])pDataIN;
                com.AsignaEmpresa(aDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// This is the only call outside the AppServer set that reconnects and retries once, on
        /// communication failures. On a timeout it reconnects and reports the timeout.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] aDataIN;
            object[] aDataOUT;
            int Resultado;
            try
            {
                aDataIN = (object[])pDataIN;
                // pStError is set by the service and passed straight through to the caller.
                Resultado = com.EjecutarSQL(aDataIN, out aDataOUT, out pStError);
                pDataOUT = aDataOUT;
                return Resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                // The cast is repeated because the compiler does not treat aDataIN as assigned
                // inside a catch block. The retry uses the channel and session that
                // InicializaServer just opened.
                aDataIN = (object[])pDataIN;
                Resultado = com.EjecutarSQL(aDataIN, out aDataOUT, out pStError);
                pDataOUT = aDataOUT;
                return Resultado;
            }
            catch (TimeoutException ex)
            {
                // The server may have run the statement before its answer was lost, so the session
                // is renewed but the statement is not sent again.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #region implemento IDisposable Members

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        public void Dispose()
        {
            if (com != null)
            {
                // Close throws on a faulted channel, so a faulted one is aborted and a channel in
                // any other state is closed gracefully.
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
}
