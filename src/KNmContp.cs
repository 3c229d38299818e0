/*
 * Exposes a COM class that forwards each call to a WCF service through the IAppServerService
 * channel held in com, reshaping COM variants into the object[] arguments the contract expects.
 * Set_Appserver must run first to build the channel and record the endpoint, and ProgramLogin
 * should follow, because its input is saved for replay. On a communication or timeout error,
 * AS_ApplyUpdates, AS_GetRecords and EjecutarSQL call InicializaServer to rebuild the channel and
 * repeat the login, then retry once. AS_DataRequest, AS_GetProviderNames, AS_GetParams and
 * AS_RowRequest retry only after communication errors. Most other failures inside the try blocks
 * are rethrown as COMException, while ProgramLogin reports communication and timeout errors
 * through its return value.
 */
namespace KNmContpBD
{
    using System;
    using System.Runtime.InteropServices;
    using Midas;
    using KNmContpBD.ServiceReference;
    using KactusDiscovery;
    using System.ServiceModel;
    
    // AutoDual exposes the public members through a generated dual interface, and the ProgId lets
    // COM clients create the object by name.
    [ComVisible(true), Guid("45F33CCB-F3F7-4483-A73E-BBBBDD44AA44"), ClassInterface(ClassInterfaceType.AutoDual), ProgId("KNmContpBD.KNmContp")] 
    #region COM
    public class KNmContp : IKNmContp, IAppServer, IDisposable
    {
        /// <summary>
        /// Sends a delta to the service. On a communication or timeout error it reconnects through
        /// InicializaServer and repeats the call once, and an exception from that second call
        /// leaves the method as its own type rather than as a COMException.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, so COM interop gives the caller a null
                // variant instead of an empty reference.
                return result == null ? DBNull.Value : result;
            }
            catch (FaultException fault)
            {
                // A FaultException carries the server's error text, which is passed on unchanged.
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return result == null ? DBNull.Value : result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return result == null ? DBNull.Value : result;
            }
            catch (Exception ex)
            {
                // The text is the exception's full type name followed directly by its message,
                // with no separator, e.g. System.InvalidCastException immediately followed by the
                // message.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Fits the COM arguments to the contract before the call: a null CommandText becomes an
        /// empty string and Params is always sent as an object[].
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            // A DBNull Params is replaced by an empty string, which the next step wraps, so the
            // service receives an array holding one empty string.
            if (Params is System.DBNull)
            {
                Params = "";
            }
            object[] objParams;
            // An array is passed through as is; any other value is wrapped, e.g. Params = 5 is
            // sent as { 5 }.
            if (Params is object[])
            {
                objParams = (object[])Params;
            }
            else
            {
                objParams = new object[1];
                objParams[0] = Params;
            }


            try
            {
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objParams, ref OwnerData);
                // Params is reset to an empty string on each successful return, so values the
                // service writes back into objParams are not handed to the caller.
                Params = "";
                return result;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                // Rebuilds the channel, replays the login, and then retries once with the same
                // fitted arguments.
                InicializaServer();
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objParams, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objParams, ref OwnerData);
                Params = "";
                return result;
            }

            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Data must be DBNull or an object[]. The cast runs before the try block, so any other
        /// value raises InvalidCastException directly instead of a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] objData;

            if (!(Data is System.DBNull))
            {
                objData = (object[])Data;
            }
            else
            {
                // DBNull is sent as a one-element array holding an empty string.
                objData = new object[1];
                objData[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, objData);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                // Here only communication errors lead to a reconnect and a single retry; a timeout
                // is reported instead.
                this.InicializaServer();
                return com.AS_DataRequest(ProviderName, objData);
            }
            catch (TimeoutException timeout)
            {
                // The text is the timeout's type name followed directly by the inactivity message
                // in Message, with no space between them.
                throw new COMException(timeout.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Follows the same pattern as AS_DataRequest: a reconnect and one retry on communication
        /// errors, and the inactivity message on timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + this.Message);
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
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other AS_ methods, it never reconnects. A communication error is rethrown
        /// with its own message, so the caller has to call Set_Appserver and ProgramLogin again to
        /// recover.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException comm)
            {
                throw new COMException(comm.Message);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
    #endregion

        #region Código

        /// <summary>
        /// Channel proxy to the service. It is null until Set_Appserver runs, and it is cast to
        /// IClientChannel when it is replaced or disposed.
        /// </summary>
        private IAppServerService com;
        /// <summary>
        /// Appended to communication and timeout errors; it tells the user that the inactivity time
        /// was exceeded and to log in again.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// The last input passed to ProgramLogin, kept so InicializaServer can replay the login on
        /// a new channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// These receive the results of a replayed login; g_Txterror supplies the exception text
        /// when that replay returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;

        /// <summary>
        /// The endpoint given to the last Set_Appserver call, reused when InicializaServer rebuilds
        /// the channel.
        /// </summary>
        private string g_baseAddress;
        private string g_serviceName;

        /// <summary>
        /// Leaves the object without a channel, so calls made before Set_Appserver fail on the null
        /// com and surface as exceptions.
        /// </summary>
        public KNmContp()
        {
        }

        /// <summary>
        /// Restores a broken session by rebuilding the channel from the saved endpoint, because the
        /// contract requires a session and a new channel starts a fresh one, and then replaying the
        /// saved login. A login result of 1 becomes a COMException with the returned text.
        /// ProgramLogin reports communication and timeout failures that way, so a reconnect that
        /// cannot reach the server ends here.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(g_baseAddress, g_serviceName);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
    #endregion
    
        #region Heredado de IKNmContp
        /// <summary>
        /// Saves the input before casting it, so InicializaServer replays exactly what the caller
        /// sent. The service's result code and error text are returned as given.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] dataIn = (object[])p_data_in;
                object[] dataOut;
                int result = com.ProgramLogin(dataIn, out dataOut, out p_txtError);
                p_data_out = dataOut;
                return result;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException comm)
            {
                // Communication and timeout errors are not thrown: the method returns 1, sets
                // p_data_out to the boxed integer 0 and passes the exception message as the error
                // text.
                p_data_out = 0;
                p_txtError = comm.Message;
                return 1;
            }
            catch (TimeoutException timeout)
            {
                p_data_out = 0;
                p_txtError = timeout.Message;
                return 1;
            }
            catch (Exception ex)
            {
                // Other failures, such as a p_data_in that is not an array, become a COMException
                // carrying only the message, without the type name that most methods here add.
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// DBNull input is sent as an array holding one empty string. Any other value must be an
        /// object[], and because the cast runs outside the try block, a different type raises
        /// InvalidCastException directly. There is no reconnect: communication and timeout errors
        /// become a COMException with the type name followed by the inactivity message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] dataIn;
            if (pDataIN is System.DBNull)
            {
                dataIn = new object[1];
                dataIn[0] = "";
            }
            else
            {
                dataIn = (object[])pDataIN;
            }

            try
            {
                object[] dataOut;
                int result = com.Generic(dataIn, out dataOut);
                pDataOUT = dataOut;
                return result;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException comm)
            {
                throw new COMException(comm.GetType().FullName + this.Message);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the date reported by the service. Its error texts put two spaces between the
        /// type name and the message, as do ActualizarSalidas, BuscarPathProgramaArreglo,
        /// GenerarRMT, AsignaEmpresa and EjecutarSQL.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException comm)
            {
                throw new COMException(comm.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + "  " + this.Message);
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
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException comm)
            {
                throw new COMException(comm.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// pArrPrograma must be an object[]. The cast is inside the try block, so a wrong type is
        /// reported as a COMException with the type name, and the array the service returns is
        /// handed back through pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] programas = (object[])pArrPrograma;
                object[] dataOut;
                com.BuscarPathProgramaArreglo(programas, pStParams, pStTipUsua, pStCodUsua, out dataOut);
                pDataOUT = dataOut;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException comm)
            {
                throw new COMException(comm.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Does not reconnect on communication or timeout errors; the caller receives the
        /// inactivity message telling the user to log in again.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] dataIn = (object[])pDataIN;
                return com.GenerarRMT(dataIn);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException comm)
            {
                throw new COMException(comm.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + "  " + this.Message);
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
                object[] dataIn = (object[])pDataIN;
                com.AsignaEmpresa(dataIn);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException comm)
            {
                throw new COMException(comm.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Apart from ProgramLogin, this is the only IKNmContp method that reconnects. On a
        /// communication or timeout error, InicializaServer restores the session and the request is
        /// sent once more.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] dataIn = (object[])pDataIN;
                object[] dataOut;
                int result = com.EjecutarSQL(dataIn, out dataOut, out pStError);
                pDataOUT = dataOut;
                return result;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // dataIn was declared inside the try block, so the retry casts pDataIN again.
                // Exceptions from this second call are not converted to COMException.
                object[] dataIn = (object[])pDataIN;
                object[] dataOut;
                int result = com.EjecutarSQL(dataIn, out dataOut, out pStError);
                pDataOUT = dataOut;
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] dataIn = (object[])pDataIN;
                object[] dataOut;
                int result = com.EjecutarSQL(dataIn, out dataOut, out pStError);
                pDataOUT = dataOut;
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Inicializa el objeto de Servidor AppServer
        /// </summary>
        public void Set_Appserver(string baseAddress, string serviceName)
        {
            // Records the endpoint first, so InicializaServer can later rebuild the same
            // connection.
            this.g_baseAddress = baseAddress;
            this.g_serviceName = serviceName;
            // An existing channel is aborted rather than closed, because Close throws on a faulted
            // channel and Abort does not.
            if (this.com != null)
            {
                ((IClientChannel)this.com).Abort();
            }
            // Each call creates a new channel and so a new server session, which is why
            // InicializaServer repeats the login after calling this.
            this.com = new ServiceWrapper<IAppServerService>(baseAddress, serviceName).Channel;
        }
        
        #endregion

        #region using
        void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Closes the channel normally when it is usable and aborts it when it is faulted, since
        /// Close throws in that state. If Set_Appserver was never called, nothing is done.
        /// </summary>
        public void Dispose()
        {
            if (this.com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    channel.Close();
                }

            }
        }
        #endregion
    }
}
