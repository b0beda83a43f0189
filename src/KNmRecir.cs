/*
 * Exposes a WCF service to COM clients. Each public method forwards its call over one shared
 * client channel after turning COM variant arguments into the arrays the contract expects: DBNull
 * becomes a one-element array holding an empty string, and other values are cast or wrapped as
 * object[]. Most failures are turned into a COMException. Set_Appserver must run before any other
 * call because it builds the channel, and ProgramLogin records the login input that
 * InicializaServer later replays. On a communication failure some methods rebuild the channel, log
 * in again and retry once, some rebuild and then throw, and the rest do not reconnect.
 */
using System;
using System.Runtime.InteropServices;
using KactusDiscovery;
using System.ServiceModel;
using KNmRecirBD.ServiceReference;


namespace KNmRecirBD
{
    /// <summary>
    /// The fixed GUID and ProgId let COM clients create this class by name. AutoDual publishes a
    /// dual class interface built from its public members, in addition to IKNmRecir.
    /// </summary>
    [Guid("6630BC48-12E8-4B32-A411-6D7105DB1CA8")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [ProgId("KNmRecirBD.KNmRecir")]
    public class KNmRecir : IKNmRecir, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Appended after the exception type name when a communication failure or time-out is
        /// reported, so the COM client sees an inactivity time-out notice telling the user to log
        /// in again.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        #region Campos

        /// <summary>
        /// Client channel for the service. It is null until Set_Appserver runs and is replaced on
        /// each reconnect, so every call reads the field again.
        /// </summary>
        private KNmRecirBD.ServiceReference.IKNmRecirWCF com;
        /// <summary>
        /// Input of the most recent ProgramLogin call, kept so InicializaServer can replay the same
        /// login on a rebuilt channel.
        /// </summary>
        private object g_data_in = null;
        /// <summary>
        /// These two only receive the outputs of a replayed login. g_Txterror becomes the
        /// COMException message when that login returns 1.
        /// </summary>
        private object g_data_out = null;
        private string g_Txterror = null;
        private string g_valueA = null;
        private string g_valueB = null;

        #endregion

        #region IAppServer Members


        /// <summary>
        /// A communication failure or time-out rebuilds the channel and logs in again, but the
        /// delta is not sent again, since the server may already have applied it: the failure is
        /// raised as a COMException. Any result other than null is returned unchanged, and null
        /// becomes DBNull.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object result = 0;
            try
            {
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (result == null)
                    return DBNull.Value;
                return result;
            }
            catch (FaultException fe)
            {
                // FaultException derives from CommunicationException, so it has to be caught
                // first. A fault returned by the service passes on its own message and leaves the
                // channel and the login alone.
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                // InicializaServer can throw a COMException of its own when the replayed login
                // returns 1, and that exception then replaces the time-out message below.
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + this.Message);
            }
            catch (System.TimeoutException te)
            {
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// A null CommandText is sent as an empty string, and Params is always sent as an object[].
        /// A communication failure or time-out rebuilds the channel, logs in again and repeats the
        /// call once. A failure of that second call is not caught here, so it reaches the caller as
        /// its original exception type rather than as a COMException.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";

            // DBNull becomes an empty string here, so the wrapping below yields { "" } instead of
            // { DBNull }.
            if (Params is System.DBNull)
            {
                Params = "";
            }

            object[] Params2;
            // An array is passed through as it is, and any other value is wrapped. For example,
            // Params = 5 gives { 5 }, and Params = null gives { null }.
            if (Params is Object[] && !(Params is System.DBNull))
            {
                Params2 = (Object[])Params;
            }
            else
            {
                Params2 = new Object[1];
                Params2[0] = Params;
            }

            try
            {
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Params2, ref OwnerData);
                // Params is reset to an empty string after the call, so the caller never receives
                // the values the service wrote back into Params2.
                Params = "";
                return result;

            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Params2, ref OwnerData);
                Params = "";
                return result;
            }
            catch (System.TimeoutException te)
            {
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Params2, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Data must be DBNull or an object[]. DBNull is sent as { "" }, null is sent as a null
        /// array, and the cast of any other type happens before the try block, so its
        /// InvalidCastException reaches the caller unwrapped.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] Data2;
            if (!(Data is System.DBNull))
            {
                Data2 = (object[])Data;
            }
            else
            {
                Data2 = new Object[1];
                Data2[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, Data2);

            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                // The retry runs inside the catch block. If it fails too, or if the replayed login
                // in InicializaServer throws, that exception leaves the method as it is.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, Data2);
            }

            catch (System.TimeoutException te)
            {
                // Unlike AS_ApplyUpdates and AS_GetRecords, a time-out here does not rebuild the
                // channel, so the next call still uses the same channel.
                throw new COMException(te.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Follows the same rules as AS_DataRequest: a communication failure reconnects and repeats
        /// the call once, and a time-out only throws.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();

            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }

            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Follows the AS_DataRequest rules: one reconnect and retry on a communication failure,
        /// and none on a time-out.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);

            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }

            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Row is forwarded without conversion, unlike Data in AS_DataRequest. The retry rules
        /// match AS_DataRequest.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {

                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);

            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// No failure triggers a reconnect or a retry here. A communication failure is reported
        /// with its bare message, without the type name or the time-out notice used elsewhere.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                throw new COMException(ce.Message);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        #endregion

        #region IKNmRecir members

        /// <summary>
        /// Builds a new channel from the two values and keeps them so InicializaServer can rebuild
        /// the same channel later. The old channel is aborted before it is replaced.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;

            if (com != null)
                ((IClientChannel)com).Abort();

            com = new ServiceWrapper<IKNmRecirWCF>(valueA, valueB).Channel;
        }

        /// <summary>
        /// The input is recorded before the call, so InicializaServer replays it even if this login
        /// fails. A communication failure or time-out does not throw. Instead it returns 0, sets
        /// p_data_out to the boxed integer 0 and puts the exception message in p_txtError.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] pDataOUT2;
                // The cast is inside the try, so a p_data_in that is not an object[] becomes a
                // COMException carrying only the cast's message. A null input passes through as a
                // null array.
                int x = com.ProgramLogin((Object[])p_data_in, out pDataOUT2, out p_txtError);
                p_data_out = pDataOUT2;
                return x;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                // Returning 0 matters to InicializaServer, which only throws when the login
                // returns 1. A replayed login that cannot reach the server therefore lets the
                // caller go on, for example to the retry in AS_GetRecords.
                p_data_out = 0;
                p_txtError = ce.Message;
                return 0;
            }
            catch (System.TimeoutException te)
            {
                p_data_out = 0;
                p_txtError = te.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }

        /// <summary>
        /// DBNull input is sent as { "" }. Any other value is cast to object[] before the try
        /// block, so a wrong type reaches the caller as an unwrapped InvalidCastException. No
        /// failure leads to a reconnect.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            Object[] DataIN;
            if (pDataIN is System.DBNull)
            {
                DataIN = new Object[1];
                DataIN[0] = "";
            }
            else
            {
                DataIN = (Object[])pDataIN;
            }

            try
            {
                Object[] pDataOUT2;
                int x = com.Generic(DataIN, out pDataOUT2);
                pDataOUT = pDataOUT2;
                return x;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + this.Message);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// A plain pass-through with no reconnect. In this method and the ones after it, the type
        /// name and message in a COMException are separated by two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Returns nothing, so only an exception shows that the call failed.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// The input cast is inside the try, so a pArrPrograma that is not an array is reported as
        /// a COMException. pDataOUT is set only when the service call returns.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                Object[] pDataOUT2;
                com.BuscarPathProgramaArreglo((Object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pDataOUT2);
                pDataOUT = pDataOUT2;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result unchanged. As in BuscarPathProgramaArreglo, the
        /// object[] cast is inside the try.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((Object[])pDataIN);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((Object[])pDataIN);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// A communication failure or time-out reconnects and logs in again, but the statement is
        /// not run a second time, since the first attempt may already have run on the server: the
        /// failure is raised as a COMException.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                Object[] pDataOUT2;
                // A failed cast of pDataIN is caught by the last handler and reported as a
                // COMException without reconnecting.
                int x = com.EjecutarSQL((Object[])pDataIN, out pDataOUT2, out pStError);
                pDataOUT = pDataOUT2;
                return x;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                InicializaServer();
                throw new COMException(ce.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException te)
            {
                InicializaServer();
                throw new COMException(te.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion
        #region Basicos

        /// <summary>
        /// Rebuilds the channel from the stored Set_Appserver values and then replays the stored
        /// login on it. The order matters: the service contract requires a session and a new
        /// channel opens a new one, so the login is run again on that channel before the caller
        /// uses it.
        /// </summary>
        private void InicializaServer()
        {

            Set_Appserver(g_valueA, g_valueB);

            // A result of 1 raises a COMException carrying the service's error text. A result of
            // 0, which ProgramLogin also returns on a communication failure or time-out, lets the
            // caller continue.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Closes the channel gracefully when possible. A channel in the Faulted state cannot be
        /// closed, so it is aborted instead. Nothing happens if Set_Appserver has never run.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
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
