/*
 * KAcProas is a COM object that forwards the IAppServer AS_* calls and the IKAcProas business
 * calls to a WCF channel of type IKAcProasWCF. Set_Appserver must run first because it stores the
 * host and port and builds the channel. ProgramLogin stores its input so that InicializaServer can
 * later rebuild the channel and log in again. Every FaultException becomes a COMException carrying
 * the fault message. On a CommunicationException or TimeoutException, some methods reconnect and
 * retry once, ProgramLogin and Procesar return 0 with the error text, and the rest throw
 * COMException. Dispose closes the channel, or aborts it when it is faulted.
 */
using KactusDiscovery;
using KAcProasBD.ServiceReference;
using Midas;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KAcProasBD
{
    [ProgId("KAcProasBD.KAcProas")]
    [Guid("09966096-D107-454F-BF71-79D3B722D55C")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class KAcProas : IKAcProas, IAppServer, IDisposable
    {

        /// <summary>
        /// Shown after the exception type name, in place of the exception's own text, by most
        /// methods that report a communication failure or timeout as COMException instead of
        /// retrying.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        public KAcProas()
        {

        }

        /// <summary>
        /// Channel proxy used for every remote call. It stays null until Set_Appserver runs, so an
        /// earlier call fails with NullReferenceException, which the general catch turns into
        /// COMException.
        /// </summary>
        private IKAcProasWCF com;
        /// <summary>
        /// Login input saved by ProgramLogin and replayed by InicializaServer after a reconnect;
        /// g_data_out and g_Txterror receive that replayed login's outputs.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Endpoint saved by Set_Appserver so that InicializaServer can rebuild the channel to the
        /// same host and port.
        /// </summary>
        private string g_host;
        private string g_port;

        /// <summary>
        /// Rebuilds the channel from the saved endpoint and replays the saved login on it. The
        /// service contract requires a session, so the new channel starts a session that has not
        /// logged in yet. Only a return value of 1 from ProgramLogin raises COMException here.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            // When the login call itself hits a communication error or timeout, ProgramLogin
            // returns 0, not 1. In that case nothing is thrown here, and the caller goes on to its
            // retried call.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);      
        } 

        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            // Each call replaces the current channel with a new one from ServiceWrapper and
            // subscribes OnChannelFaulted to its Faulted event.
            com = new ServiceWrapper<IKAcProasWCF>(host, port).Channel;
            ((IClientChannel)com).Faulted += OnChannelFaulted;
        }

        #region AppServer

        /// <summary>
        /// Forwards a delta to the provider. The error count comes back through ErrorCount and
        /// OwnerData is updated by the service; a null result is replaced by DBNull.Value.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object obj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (obj == null)
                    return DBNull.Value;
                else
                    return obj;
            }
            catch (System.ServiceModel.FaultException exc)
            {
                // FaultException derives from CommunicationException, so this catch must stay
                // before that one. Otherwise a fault raised by the service would trigger a
                // reconnect and a repeat of the update.
                throw new COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnects and retries once with the same arguments. The retry runs outside the
                // try, so a second failure reaches the caller as the raw exception, not as a
                // COMException.
                InicializaServer();
                object obj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (obj == null)
                    return DBNull.Value;
                else
                    return obj;  
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object obj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (obj == null)
                    return DBNull.Value;
                else
                    return obj;  
            }
            catch (Exception exc)
            {
                // Type name and message are joined with no separator, e.g.
                // "System.InvalidCastException" followed directly by the message text.
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        /// <summary>
        /// Normalizes the COM arguments before the call, since the contract takes Params as
        /// object[]. A null CommandText becomes "", and Params is wrapped in a one-element array
        /// unless it already is an array.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";

            // DBNull is first turned into "", so it ends up wrapped as [""]. For example, Params =
            // 5 gives [5], and an object[] is passed as is.
            if (Params is System.DBNull)
                Params = "";

            Object[] Parametros;
            if (Params is Object[] && !(Params is DBNull))
                Parametros = (Object[])Params;
            else
            {
                Parametros = new Object[1];
                Parametros[0] = Params;
            }

            try
            {
                // Parametros is passed by ref, but what the service sends back in it is not copied
                // to the caller; after every successful call Params is set to "".
                Object xTemp = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Parametros, ref OwnerData);
                Params = "";
                return xTemp;
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch(System.ServiceModel.CommunicationException)
            {
                // Reconnects and retries once; timeouts below are handled the same way.
                InicializaServer();
                Object xTemp =  com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Parametros, ref OwnerData);
                Params = "";
                return xTemp;   
            }
            catch (TimeoutException)
            {
                InicializaServer();
                Object xTemp = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Parametros, ref OwnerData);
                Params = "";
                return xTemp;   
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        /// <summary>
        /// The cast of Data runs before the try. A value that is neither DBNull nor object[] throws
        /// InvalidCastException straight to the caller, and null passes on as a null array.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
             Object[] vrDData;

             if (!(Data is System.DBNull))
                 vrDData = (Object[])Data;
             else
             {
                 vrDData = new Object[1];
                 // DBNull becomes the one-element array [""].
                 vrDData[0] = "";
             }
            
            try
            {
                return com.AS_DataRequest(ProviderName, vrDData);
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // Only communication errors are retried here; a timeout is reported with the fixed
                // Message text.
                return com.AS_DataRequest(ProviderName, vrDData);
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + Message);
            }
            catch(Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        /// <summary>
        /// Same error pattern as AS_DataRequest: a communication error reconnects and retries once,
        /// while a timeout or any other error becomes COMException.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        /// <summary>
        /// OwnerData is passed by ref, so the value updated by the service returns to the caller.
        /// The retry rules match AS_GetProviderNames.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        /// <summary>
        /// Forwards a row request for the provider; a communication error reconnects and retries
        /// once.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + Message);
            }
            catch(Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        /// <summary>
        /// Unlike the other AS_* calls, a communication error here is not retried; it becomes
        /// COMException with its own message. Params and OwnerData are updated by ref from the
        /// service.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new COMException(exc.Message);       
            }            
            catch ( System.ServiceModel.CommunicationException exc)
            {
                throw new COMException(exc.Message); 
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }
        #endregion AppServer

        #region "Metodos para Factorizar"

        /// <summary>
        /// Besides logging in, this keeps the input so that InicializaServer can log in again on a
        /// new channel. The return value is the service's login result, where InicializaServer
        /// treats 1 as failure.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                //Para poder ser usados cuando se caiga el canal
                g_data_in = p_data_in;
               
                object[] vrDOut;
                // p_data_in must be an object[] or null. Any other type throws
                // InvalidCastException, which the general catch reports as COMException carrying
                // only its message.
                int xTemp = com.ProgramLogin((object[])p_data_in, out vrDOut, out p_txtError);
                p_data_out = vrDOut;
                return xTemp;
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException exc)
            {
                 //Debido a que la clase no puede informar de el error a la clase que la consume
                //este metodo evitara que el programa se caiga (DataController)
                p_data_out = 0;
                p_txtError = exc.Message;
                // Returning 0 with p_data_out = 0 lets callers read the failure from p_txtError
                // instead of an exception; a timeout is handled the same way below.
                return 0;
            }
            catch (TimeoutException exc)
            {
                p_data_out = 0;
                p_txtError = exc.Message;
                return 0;
            }
            catch (Exception exc)
            {
                throw new COMException(exc.Message);
            }
        }       

        /// <summary>
        /// DBNull input becomes [""]; any other value is cast to object[] before the try, so a
        /// wrong type throws InvalidCastException uncaught. Nothing in this method reconnects.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            Object[] Genericos;
             if (pDataIN is System.DBNull)
             {
                 Genericos = new object[1];
                  Genericos[0] = "";
             }
             else
                     Genericos = (object[])pDataIN;

            try
            {
                object[] vrDOut;
                int xTemp = com.Generic(Genericos, out vrDOut);
                pDataOUT = vrDOut;
                return xTemp;
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException exc)
            {
                // Communication errors and timeouts are both reported with the fixed Message text
                // instead of being retried.
                throw new COMException(exc.GetType().FullName + Message);
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + Message);
            }
            catch(Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }    

        /// <summary>
        /// Returns the server's date and time with no retry. Errors other than faults are reported
        /// as the type name, two spaces and then the text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }
        
        /// <summary>
        /// Sends the program code to the service; error handling matches BuscarFechaServidor, with
        /// no reconnect.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new COMException(exc.Message); 
            }
            catch (System.ServiceModel.CommunicationException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        /// <summary>
        /// The cast of pArrPrograma runs inside the try, so a wrong type is reported as
        /// COMException. The service's result array is returned through pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua,
            string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] vrDOut;
                com.BuscarPathProgramaArreglo((Object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out vrDOut);
                pDataOUT = vrDOut;
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }
        
        /// <summary>
        /// Returns the service's integer result unchanged; the input must be an object[] or null.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((Object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        /// <summary>
        /// Sends the input array to the service and gets no result back; error handling matches
        /// GenerarRMT.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((Object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new COMException(exc.Message);   
            }
            catch (System.ServiceModel.CommunicationException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        /// <summary>
        /// On a communication error or timeout, reconnects and replays the same pDataIN once.
        /// pStError carries the service's error text.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] vrDOut;
                int xTemp = com.EjecutarSQL((Object[])pDataIN, out vrDOut, out pStError);
                pDataOUT = vrDOut;
                return xTemp;
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new COMException(exc.Message); 
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // The retried call sits outside the try, so if it also fails the raw exception
                // reaches the caller.
                InicializaServer();
                object[] vrDOut;
                int xTemp = com.EjecutarSQL((Object[])pDataIN, out vrDOut, out pStError);
                pDataOUT = vrDOut;
                return xTemp;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] vrDOut;
                int xTemp = com.EjecutarSQL((Object[])pDataIN, out vrDOut, out pStError);
                pDataOUT = vrDOut;
                return xTemp;
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);                
            }
        }

        /// <summary>
        /// Unlike EjecutarSQL and Progreso, a communication error or timeout is not retried. The
        /// method returns 0 with pDataOut = 0 and the exception message in pStError, the same shape
        /// ProgramLogin uses.
        /// </summary>
        public int Procesar(object pDataIn, out Object pDataOut, out string pStError)
        {
            try
            {
                object[] vrDOut;
                int xTemp = com.Procesar((Object[])pDataIn, out vrDOut, out pStError);
                pDataOut = vrDOut;
                return xTemp;
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException exc)
            {
                pDataOut = 0;
                pStError = exc.Message;
                return 0;
            }
            catch (TimeoutException exc)
            {
                pDataOut = 0;
                pStError = exc.Message;
                return 0;
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message); 
            }
        }
        
        /// <summary>
        /// Same flow as EjecutarSQL: one reconnect and retry on a communication error or timeout.
        /// </summary>
        public int Progreso(object pDataIn, out Object pDataOut, out string pStError)
        {
            try
            {
                object[] vrDOut;
                int xTemp = com.Progreso((Object[])pDataIn, out vrDOut, out pStError);
                pDataOut = vrDOut;
                return xTemp;
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object[] vrDOut;
                int xTemp = com.Progreso((Object[])pDataIn, out vrDOut, out pStError);
                pDataOut = vrDOut;
                return xTemp;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] vrDOut;
                int xTemp = com.Progreso((Object[])pDataIn, out vrDOut, out pStError);
                pDataOut = vrDOut;
                return xTemp;
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message); 
            }
        }

      /// <summary>
      /// Subscribed to each channel in Set_Appserver. Its body is empty, so recovery from a fault
      /// happens through the catch blocks that run InicializaServer.
      /// </summary>
      private void OnChannelFaulted(object sender, EventArgs e)
      {
      }
        #endregion "Metodos para Factorizar"

        /// <summary>
        /// Calling Close on a faulted WCF channel throws, so a faulted channel is aborted instead;
        /// a channel that was never created is skipped.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }

    }
}
