/*
 * Exposes a sessionful WCF service to COM clients: each public method converts incoming variants
 * into the object arrays the service contract expects, forwards the call over the single channel
 * held in com, and turns most failures into a COMException. Set_Appserver must run before any
 * other call to build that channel, and ProgramLogin keeps its input so that InicializaServer can
 * rebuild the channel and log in again after a communication error. The app-server methods other
 * than AS_Execute, plus EjecutarSQL, retry once after such a reconnect; the rest only report the
 * error. Dispose releases the channel, closing or aborting it depending on its state.
 */
using System;

namespace KRlEntidBD
{
    /// <summary>
    /// AutoDual generates a class interface holding every public member, including the app-server
    /// methods, and the ProgId lets late-bound clients create the object by name; the fixed GUID
    /// keeps the class identity the same from build to build.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual),
    System.Runtime.InteropServices.ComVisible(true),
    System.Runtime.InteropServices.Guid("93A89F46-5701-4518-BA3B-7B7DFBEB5066"),
    System.Runtime.InteropServices.ProgId("KRlEntidBD.KRlEntid")]
    public class KRlEntid : KRlEntidBD.IKRlEntid, Midas.IAppServer, System.IDisposable
    {
        /// <summary>
        /// Proxy for the sessionful service contract, shared by every method. It is null until
        /// Set_Appserver runs, and any forwarded call made before then throws a
        /// NullReferenceException inside its try block, which the catch-all handler turns into a
        /// COMException.
        /// </summary>
        KRlEntidBD.ServiceReference.IKRlEntidWCF com;
        /// <summary>
        /// Appended to the exception's full type name when a timeout or lost connection is
        /// reported. Some methods put two spaces between the two parts and some put none, so the
        /// text can follow "System.TimeoutException" directly.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Last login input, saved by ProgramLogin so InicializaServer can send the same array
        /// again after a reconnect; it stays null if ProgramLogin was never called, and null is
        /// then what the replayed login sends.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// This field and g_Txterror only receive the outputs of the login that InicializaServer
        /// replays; g_Txterror becomes the COMException message when that login returns 1.
        /// </summary>
        object g_data_out;
        String g_Txterror;
        /// <summary>
        /// The two Set_Appserver arguments, kept so InicializaServer can build a replacement
        /// channel with the same settings.
        /// </summary>
        String g_valueA;
        String g_valueB;
        public KRlEntid()
        {
        }

        /// <summary>
        /// Rebuilds the channel from the stored arguments and logs in again with the stored login
        /// input. The contract requires a session, so a new channel starts without the server-side
        /// state of the old one, and the login has to be repeated before any retried call. Callers
        /// run this inside a catch block, so an exception thrown here or by the retried call is not
        /// handled by that method's other catch clauses.
        /// </summary>
        private void InicializaServer()
        {
            // The channel has to be replaced before the login, because ProgramLogin sends through
            // com.
            Set_Appserver(g_valueA, g_valueB);
            // Only a return of 1 is treated as a failed login. ProgramLogin returns 0 when the
            // replayed login itself hits a communication error or timeout, so in that case this
            // method returns normally and the caller goes on to its retried call.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Stores the arguments for later reconnects and replaces the channel; the previous channel
        /// is aborted first, so a reconnect does not leave it open.
        /// </summary>
        public void Set_Appserver(String valueA, String valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;

            // Abort is used rather than Close, because Close throws on a faulted channel while
            // Abort does not.
            if (com != null)
                ((System.ServiceModel.IClientChannel)com).Abort();

            // The wrapper's Channel becomes the proxy that every public method calls through; both
            // arguments are passed to the wrapper unchanged.
            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IKRlEntidWCF>(valueA, valueB).Channel;
        }

        void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// On a communication error, reconnects and retries once; a second failure escapes the
        /// handler as the raw WCF exception, not a COMException. A timeout is not retried, since
        /// the server may already have applied the delta, and reaches COM with the inactivity message.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object ret_val;
            try
            {
                ret_val = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is replaced with DBNull.Value, which COM interop marshals as a
                // null variant instead of an empty one.
                if (ret_val == null)
                    return System.DBNull.Value;
                else
                    return ret_val;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                // A service fault already carries a readable message, so it is passed on without
                // the type name.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // If the replayed login returns 1, InicializaServer throws a COMException and the
                // delta is not sent a second time.
                InicializaServer();
                ret_val = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (ret_val == null)
                    return System.DBNull.Value;
                else
                    return ret_val;
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                // Any other exception, including the NullReferenceException thrown when com is
                // still null, is reported as its full type name joined directly to its message.
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + exc.Message);
            }
        }

        /// <summary>
        /// Retries once after reconnecting on a communication error or timeout. Params always comes
        /// back as an empty string, and any value the service writes back into it is dropped.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The service receives an empty string instead of null command text.
            if (CommandText == null) CommandText = "";
            // DBNull becomes "" so that it is wrapped below into a one-element array, because the
            // contract takes Params as object[].
            if (Params is DBNull) Params = "";
            object[] VarParams;
            // An array is sent as it is and any other value is wrapped in a new array. For
            // example, Params = 5 is sent as { 5 }, and DBNull is sent as { "" }.
            if ((Params is object[]) && !(Params is DBNull))
                VarParams = (object[])Params;
            else
                VarParams = new object[1] { Params };

            object ret_val;

            try
            {
                ret_val = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref VarParams, ref OwnerData);
                Params = "";
                return ret_val;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                ret_val = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref VarParams, ref OwnerData);
                Params = "";
                return ret_val;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                ret_val = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref VarParams, ref OwnerData);
                Params = "";
                return ret_val;
            }
            catch (Exception exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + exc.Message);
            }
        }

        /// <summary>
        /// Forwards Data as an object array, reconnecting and retrying once on a communication
        /// error; a timeout is reported with the inactivity message and not retried.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] VarParams;
            // This cast sits outside the try, so a Data value that is neither DBNull nor an array
            // fails with an InvalidCastException, not a COMException. A null Data passes the cast
            // and is sent as a null array.
            if (!(Data is DBNull))
                VarParams = (object[])Data;
            else
                VarParams = new object[1] { "" };
                
            try
            {
                return com.AS_DataRequest(ProviderName, VarParams);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, VarParams);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + exc.Message);
            }
        }

        /// <summary>
        /// Takes no input, so the call repeated after a reconnect is identical to the one that
        /// failed.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + exc.Message);
            }
        }

        /// <summary>
        /// Applies the same error handling as AS_DataRequest but converts no input: one reconnect
        /// and retry on a communication error, and no retry on a timeout.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + exc.Message);
            }
        }

        /// <summary>
        /// Row is forwarded as the raw variant, unlike Data in AS_DataRequest, which is first cast
        /// to an array. The retry rules match AS_GetParams.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + exc.Message);
            }
        }

        /// <summary>
        /// Unlike the other app-server methods, this one does not recover from a lost connection;
        /// no reconnect happens, and the caller gets a COMException.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // The command is not sent again, and only the WCF message is passed on, without
                // the type name.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + exc.Message);
            }
        }

        /// <summary>
        /// Sends the login array and returns the service's code, which InicializaServer treats as a
        /// failure when it is 1. Communication errors and timeouts do not throw here: they return
        /// 0, with p_data_out set to a boxed 0 and the exception message in p_txtError.
        /// </summary>
        public int ProgramLogin(Object p_data_in, out object p_data_out, out String p_txtError)
        {
            try
            {
                // The input is saved before the call, so InicializaServer can replay even a login
                // that failed.
                g_data_in = p_data_in;
                // A non-array input throws an InvalidCastException inside the try, and it reaches
                // COM as a COMException holding only the exception message.
                Object[] VarParams = (Object[])p_data_in;
                Object[] DataOUT;
                int ret = com.ProgramLogin(VarParams, out DataOUT, out p_txtError);
                p_data_out = DataOUT;
                return ret;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (System.TimeoutException tex)
            {
                p_data_out = 0;
                p_txtError = tex.Message;
                return 0;
            }
            catch (Exception exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.Message);
            }
        }

        /// <summary>
        /// No reconnect is attempted here. Communication errors and timeouts both produce the
        /// exception type name followed directly by the inactivity message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            Object[] VarParams;
            // DBNull is sent as { "" }; any other value must be an object array or null, otherwise
            // the cast throws before the try and is not wrapped.
            if (pDataIN is System.DBNull)
                VarParams = new Object[1] { "" };
            else
                VarParams = (Object[])pDataIN;
            try
            {
                Object[] DataOUT;
                int ret = com.Generic(VarParams, out DataOUT);
                pDataOUT = DataOUT;
                return ret;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Busca en el servidor la fecha
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // In this method and the four that follow, the type name and the message are
                // joined with two spaces, and a lost connection is reported rather than retried.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        /// <summary>
        /// Forwards pStCodProg unchanged and returns nothing, so the caller learns of a failure
        /// only through the COMException.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        /// <summary>
        /// Only pArrPrograma is converted. The cast is inside the try, so a non-array value comes
        /// back as a COMException naming System.InvalidCastException, and pDataOUT is only set when
        /// the call succeeds.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out object pDataOUT)
        {
            try
            {
                Object[] VarParams;
                VarParams = (Object[])pArrPrograma;
                Object[] DataOUT;
                com.BuscarPathProgramaArreglo(VarParams, pStParams, pStTipUsua, pStCodUsua, out DataOUT);
                pDataOUT = DataOUT;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer unchanged. A null pDataIN is sent as a null array, while
        /// any other non-array value fails the cast and is reported as a COMException.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                Object[] VarParams;
                VarParams = (Object[])pDataIN;
                return com.GenerarRMT(VarParams);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Uses the same input conversion and error reporting as GenerarRMT and has no result.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                Object[] VarParams;
                VarParams = (Object[])pDataIN;
                com.AsignaEmpresa(VarParams);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Ejecuta una Sentencia sql
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out String pStError)
        {
            try
            {
                Object[] VarParams;
                VarParams = (Object[])pDataIN;
                Object[] DataOUT;
                int ret = com.EjecutarSQL(VarParams, out DataOUT, out pStError);
                pDataOUT = DataOUT;
                return ret;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // If the replayed login returns 1, InicializaServer throws and the statement is
                // not sent again; otherwise it is sent once more on the new channel.
                InicializaServer();
                // The input is cast again because the array declared in the try block is out of
                // scope in this catch block.
                Object[] VarParams = (Object[])pDataIN;
                Object[] DataOUT;
                int ret = com.EjecutarSQL(VarParams, out DataOUT, out pStError);
                pDataOUT = DataOUT;
                return ret;
            }
            catch (System.TimeoutException ex)
            {
                // The server may already have run the statement, so it is not sent again.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }


        #region IDisposable Members

        /// <summary>
        /// Calling Close on a faulted channel would throw, so a faulted channel is aborted instead;
        /// otherwise Close ends the session with the service in the normal way. Nothing happens if
        /// Set_Appserver never ran.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                System.ServiceModel.IClientChannel channel = (System.ServiceModel.IClientChannel)com;
                if (channel.State == System.ServiceModel.CommunicationState.Faulted)
                    channel.Abort();
                else
                    channel.Close();
            }
        }
        #endregion
    }
}
