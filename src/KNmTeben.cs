/*
 * Exposes a remote service to COM clients: KNmTeben holds one WCF channel of IKNmTebenWCF,
 * forwards each call to it, and reports most service failures as COMException. Set_Appserver must
 * run first to create the channel. ProgramLogin then sends the login data and keeps it, along with
 * the Set_Appserver values, in shared fields. When some calls hit a CommunicationException or
 * TimeoutException, InicializaServer replays those stored values to build a new channel and log in
 * again, and the call is retried once. Dispose releases the channel at the end.
 */
using KactusDiscovery;
using KNmTebenBD.ServiceReference;
using Midas;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KNmTebenBD
{
    /// <summary>
    /// The fixed GUID is the interface identity that registered COM clients bind to, so changing it
    /// or reordering the members breaks clients built against the old layout.
    /// </summary>
    [Guid("8C28E335-CFBF-43AE-A34F-1FD99C2146A9")]
    [ComVisible(true)]
    public interface IKNmTeben
    {
        void Set_Appserver(string valueA, string valueB);       
        /// <summary>
        /// Returns the service's result code. InicializaServer treats 1 as a failed login, and a
        /// lost connection or timeout makes the wrapper return 0 with the exception text.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int ExecRemoteFunction(string FunctionName, object pDataIn, out object pDataOut, out string pStError);
    }
    
    /// <summary>
    /// IKNmTeben - Configura los metodos y atributos para ser llamados desde el proxy.
    /// </summary>
    [Guid("738C3DD9-1F20-4850-86C5-38FD7DC0E4FF")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmTebenBD.KNmTeben")]
    //********************************************
    public class KNmTeben : IKNmTeben, IAppServer, IDisposable
    {
        /// <summary>
        /// Null until Set_Appserver runs. Calls made before that raise a NullReferenceException
        /// inside their try, and the generic catch turns it into a COMException that carries the
        /// type name.
        /// </summary>
        private IKNmTebenWCF com;
        /// <summary>
        /// Text shown to COM callers, after the exception type name, when a connection or timeout
        /// error is reported instead of retried.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        //VARIABLES NECESARIAS PARA EL DYNASET
        object g_data_in;
        /// <summary>
        /// g_data_out and g_Txterror receive the outputs of a replayed login. g_Txterror becomes
        /// the COMException text when that login returns 1.
        /// </summary>
        object g_data_out;
        String g_Txterror;
        /// <summary>
        /// Service settings from the last Set_Appserver call, reused when the channel is rebuilt.
        /// </summary>
        String g_valueA;
        String g_valueB;
        #region IAppServer Members

        //********************************************
        private void InicializaServer()
        {
            // Replaces the current channel and aborts the old one, so the retry that follows runs
            // on a fresh session.
            Set_Appserver(g_valueA, g_valueB);

            // The new session has not been logged in, so the stored login data is sent again
            // before the retried call. Only 1 counts as failure here. If the connection or timeout
            // fails again, ProgramLogin returns 0, so reconnection carries on to the retry without
            // throwing.
            int resultado = ProgramLogin(g_data_in, out g_data_out, out g_Txterror);
            if (resultado == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
        //********************************************

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException derives from CommunicationException, so it must be caught first. It
            // reports a service-side error and is passed on as a COMException without a retry. A
            // CommunicationException or TimeoutException leads to one reconnect and one retry.
            try
            {
                object obj;
                obj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM receives as a Null variant
                // rather than an empty one.
                if (obj == null)
                    return DBNull.Value;
                else
                    return obj;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // The retry runs inside the catch block, so the sibling catches do not handle an
                // exception from it, and that exception reaches the caller unwrapped.
                InicializaServer();

                object obj;
                obj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (obj == null)
                    return DBNull.Value;
                else
                    return obj;
            }
            catch (TimeoutException)
            {
                InicializaServer();

                object obj;
                obj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (obj == null)
                    return DBNull.Value;
                else
                    return obj;
            }
            catch (Exception ex)
            {
                // Any other exception, such as an InvalidCastException or NullReferenceException,
                // is reported with its full type name placed directly before its message.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The contract takes a string and an object array, so COM Null values are normalised
            // before the call.
            if (CommandText == null)
                CommandText = "";
            if (Params is DBNull)
                Params = "";
            object[] parms;
            // Example: Params holding 5 is sent as {5}. A DBNull first becomes "" and is sent as
            // {""}. An object[] is sent unchanged.
            if ((Params is object[]) && !(Params is DBNull))
                parms = (object[])Params;
            else
            {
                parms = new object[1];
                parms[0] = Params;
            }
            
            try
            {
                object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parms, ref OwnerData);
                // After a successful call, the caller's Params comes back as an empty string.
                // Values the service writes back into parms are not copied to it.
                Params = "";
                return obj;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // The same single reconnect and retry as in AS_ApplyUpdates.
                InicializaServer();

                object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parms, ref OwnerData);
                Params = "";
                return obj;
            }
            catch (TimeoutException)
            {
                InicializaServer();

                object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parms, ref OwnerData);
                Params = "";
                return obj;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            Object[] parms;
            // Data must be DBNull or an object[]. The cast runs before the try, so a value of any
            // other type raises InvalidCastException directly rather than a COMException. DBNull
            // is sent as {""}.
            if (!(Data is DBNull))
                parms = (Object[])Data;
            else
            {
                parms = new Object[1];
                parms[0] = "";
            }
            
            try
            {
                return com.AS_DataRequest(ProviderName, parms);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Only a CommunicationException leads to a reconnect and retry here. A timeout is
                // reported with the inactivity message.
                InicializaServer();

                return com.AS_DataRequest(ProviderName, parms);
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
            catch (CommunicationException)
            {
                // One reconnect and retry, as in AS_DataRequest, and the same applies to
                // AS_GetParams and AS_RowRequest.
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
            catch (CommunicationException)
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

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // OwnerData travels by reference, so the value the service returns in it replaces
                // the caller's value.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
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
                // Unlike the data calls above, a lost connection here is not retried. Its message
                // is passed on as a COMException.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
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

        #endregion

        #region IKNmTeben Members

        //********************************************
        public void Set_Appserver(string valueA, string valueB)
        {
	
            // Kept so that InicializaServer can rebuild the channel with the same values after a
            // lost connection.
            g_valueA = valueA;
            g_valueB = valueB;
            // Each call replaces the channel with a new one, which starts a new session that still
            // needs ProgramLogin. The old channel is aborted so that its session and connection are
            // released.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            // Dispose and the next Set_Appserver call cast this object to IClientChannel, so the
            // object returned by Channel must implement that interface.
            com = new ServiceWrapper<IKNmTebenWCF>(valueA, valueB).Channel;
        }

        //********************************************
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call, so even a failed login leaves its data for later replays
                // by InicializaServer.
                g_data_in = p_data_in;
                // A non-array input fails this cast, and the last catch reports it as a
                // COMException.
                object[] param1 = (object[])p_data_in;
                object[] param2;
                int result = com.ProgramLogin(param1, out param2, out p_txtError);
                p_data_out = param2;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // A lost connection or timeout is not thrown here. The method returns 0, sets the
                // output to a boxed 0, and puts the exception text in p_txtError.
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
        //********************************************
        public int Generic(object pDataIN, out object pDataOUT)
        {
            Object[] param1;
            // DBNull is sent as {""}. The cast of any other value runs outside the try, so a
            // non-array input raises InvalidCastException directly.
            if (pDataIN is DBNull)
            {
                param1 = new object[1];
                param1[0] = "";
            }
            else
                param1 = (Object[])pDataIN;

            try
            {
                object[] param2;
                int result = com.Generic(param1, out param2);
                pDataOUT = param2;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // No retry: connection and timeout errors both become the inactivity message after
                // the type name.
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
        //********************************************
        public DateTime BuscarFechaServidor()
        {
            try
            {
                // The value comes from the service call, not from the local clock.
                return com.BuscarFechaServidor();                
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // These methods put two spaces between the type name and the text.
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
        //********************************************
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
        //********************************************
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {

            try
            {

                Object[] param1 = (Object[])pArrPrograma;

                object[] param2;
                com.BuscarPathProgramaArreglo(param1, pStParams, pStTipUsua, pStCodUsua, out param2);
                // The service's array is handed back as a plain object, which COM interop passes
                // to the caller as a variant holding an array.
                pDataOUT = param2;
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
        //********************************************
        public int GenerarRMT(object pDataIN)
        {

            try
            {
                object[] param1 = (Object[])pDataIN;

                return com.GenerarRMT(param1);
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
        //********************************************
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                Object[] param1 = (Object[])pDataIN;
                com.AsignaEmpresa(param1);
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
        //********************************************
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {

            try
            {
                object[] param1 = (object[])pDataIN;
                object[] param2;
                int result = com.EjecutarSQL(param1, out param2, out pStError);
                pDataOUT = param2;
                
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);

            }
            catch (CommunicationException)
            {
                // The same single reconnect and retry as in AS_ApplyUpdates. pDataIN is cast again
                // because the variables declared in the try are out of scope here.
                InicializaServer();

                object[] param1 = (object[])pDataIN;
                object[] param2;
                int result = com.EjecutarSQL(param1, out param2, out pStError);
                pDataOUT = param2;
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();

                object[] param1 = (object[])pDataIN;
                object[] param2;
                int result = com.EjecutarSQL(param1, out param2, out pStError);
                pDataOUT = param2;
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        //********************************************
        public int ExecRemoteFunction(string FunctionName, object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] param1 = (Object[])pDataIn;
                object[] param2;
                // FunctionName is forwarded unchanged. Errors are only converted, with no
                // reconnect.
                int result = com.ExecRemoteFunction(FunctionName, param1, out param2, out pStError);
                pDataOut = param2;
                return result;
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

        //********************************************
        #endregion

        //********************************************
        public void Dispose()
        {
            // Does nothing when Set_Appserver never created a channel.
            if (com != null)
            {
                // A faulted channel cannot be closed normally, because Close would throw, so it is
                // aborted. In any other state, Close ends the session in an orderly way.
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
        //********************************************
    }
}
