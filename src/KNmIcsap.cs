/*
 * Exposes a WCF session channel to COM clients. Each public method unpacks COM variant arguments
 * into object arrays, forwards the call over the channel held in com, and, ProgramLogin aside,
 * reports caught failures it does not retry as COMException. Set_Appserver has to run first
 * because it builds the channel. ProgramLogin saves its input so that InicializaServer can rebuild
 * the channel and log in again later. After a communication failure, AS_GetRecords,
 * AS_DataRequest, AS_GetProviderNames, AS_GetParams and AS_RowRequest reconnect and repeat the
 * call once, while AS_ApplyUpdates and EjecutarSQL reconnect but still report the failure. Dispose
 * closes or aborts the channel.
 */
namespace KNmIcsapBD
{
	using System;
	using System.Runtime.InteropServices;
	using System.ServiceModel;
	using KactusDiscovery;
	using KNmIcsapBD.ServiceReference;


	

// The class is registered for COM under a fixed GUID and ProgId. AutoDual also publishes a class
// interface listing every public member, Dispose included, so reordering or changing public
// members changes that layout for early-bound clients.
[ComVisible(true)]
[Guid("9E293819-CAAE-4021-A6CE-DBA7DA28F0C7")]
[ClassInterface(ClassInterfaceType.AutoDual)]
[ProgId("KNmIcsapBD.KNmIcsap")]
#region KNmIcsap
public class KNmIcsap : IKNmIcsap, Midas.IAppServer, IDisposable
{
    /// <summary>
    /// This text is appended after the exception's type name in the errors raised for communication
    /// and timeout failures. For example, a timeout yields System.TimeoutException followed by this
    /// text.
    /// </summary>
    string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
    /// <summary>
    /// The channel is built by Set_Appserver and is null until then. A service call made before
    /// that fails with a NullReferenceException, which the catch-all turns into a COMException.
    /// </summary>
    private IAppServerService com;
    /// <summary>
    /// Set by ProgramLogin before it casts its input, so it keeps the value even when that cast
    /// then fails.
    /// </summary>
    private object g_data_in;
    /// <summary>
    /// These receive the outputs of the replayed login; g_Txterror becomes the COMException message
    /// when that login returns 1.
    /// </summary>
    private object g_data_out;
    private string g_Txterror;
    /// <summary>
    /// Connection values from the last Set_Appserver call, which InicializaServer passes again to
    /// build a fresh channel.
    /// </summary>
    private string g_valueA;
    private string g_valueB;

    /// <summary>
    /// COM activation by ProgId needs this public parameterless constructor. No channel exists
    /// until Set_Appserver is called.
    /// </summary>
    public  KNmIcsap()                                                                                                                                  
    { 
    }

    
    /// <summary>
    /// Rebuilds the channel from the saved connection values, aborting the old one, and replays the
    /// saved login. A result of 1 counts as a failed login and raises the returned error text. A
    /// communication or timeout failure during this login makes ProgramLogin return 0, so nothing
    /// is thrown here, and the caller's next call meets that failure itself.
    /// </summary>
    private void InicializaServer()                                                                                                
    {
        Set_Appserver(g_valueA, g_valueB);
        if(ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
        {
            throw new COMException(g_Txterror); 
        }
    }

     /// <summary>
     /// Reconnects when the channel drops or times out, but does not send the delta again: the
     /// server may have applied it already. The caller gets the session-expired text.
     /// </summary>
     public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)                             
     {
         object returnObject;
         try
         {
             returnObject = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
             // A null result is returned as DBNull.Value, which COM interop marshals as a null
             // variant rather than an empty one.
             if (returnObject == null)
             {
                 return DBNull.Value;
             }
             else
             {
                 return returnObject; 
             }


         }
         catch (FaultException Error)
         {
             // FaultException derives from CommunicationException, so this catch must stay before
             // the next one; otherwise server faults would trigger a reconnect. A fault's message
             // comes from the server and is passed on without a type prefix.
             throw new COMException(Error.Message);
         }
         catch(CommunicationException error)
         {
             InicializaServer();

             // The message is the full type name followed directly by Message with no separator. A
             // subtype such as EndpointNotFoundException shows its own name.
             throw new COMException(error.GetType().FullName + Message);
         }
         catch (TimeoutException exception)
         {
             InicializaServer();

             throw new COMException(exception.GetType().FullName + Message);
         }
         catch (Exception Error)
         {
             throw new COMException(Error.GetType().FullName + Error.Message);
         }       
     }

     /// <summary>
     /// Normalizes the COM arguments first: a null CommandText becomes an empty string, and Params
     /// becomes an object array because the contract takes object[]. For example, Params of DBNull
     /// is sent as {""}, a single value 5 as {5}, and an existing array as it is.
     /// </summary>
     public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)      
     {
         object returnObject;

         if (CommandText == null)
         {
             CommandText = "";
         }

         if (Params is DBNull)
         {
             Params = "";
         }



         object[] lParams;
         if(Params is object[])
         {
             lParams = (object[])Params;
         }
         else
         {
             lParams = new object[1];
             lParams[0] = Params;
         }
         try
         {
             returnObject = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lParams, ref OwnerData);
             // Params is reset to an empty string, so whatever the service wrote back into lParams
             // does not reach the caller.
             Params = "";
             return returnObject;
         }
         catch (FaultException Error)
         {
             throw new COMException(Error.Message);
         }
         catch (CommunicationException)
         {
             // Reconnects and repeats the request once. The repeated call runs outside any try, so
             // an exception from it leaves this method without being wrapped in a COMException.
             InicializaServer();

             returnObject = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lParams, ref OwnerData);
             Params = "";
             return returnObject;
         }
         catch (TimeoutException)
         {
             // A timeout gets the same single retry as a communication failure.
             InicializaServer();

             returnObject = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lParams, ref OwnerData);
             Params = "";
             return returnObject;
         }
         catch (Exception Error)
         {
             throw new COMException(Error.GetType().FullName + Error.Message);
         }       
     }
       
     public object AS_DataRequest(string ProviderName, object Data)             
     {
         // Data must be DBNull or an object array. DBNull becomes {""}, while any other type fails
         // the cast before the try, so that InvalidCastException reaches the caller unwrapped.
         object[] lData;
         if(Data is DBNull)
         {
             lData = new object[1];
             lData[0] = "";
         }
         else
         {
             lData = (object[])Data;
         }
         try
         {
             return com.AS_DataRequest(ProviderName, lData);
         }
         catch (FaultException Error)
         {
             throw new COMException(Error.Message);
         }
         catch (CommunicationException)
         {
             // Reconnects and sends the same request once more. A timeout, handled below, is
             // reported without reconnecting.
             InicializaServer();

             return com.AS_DataRequest(ProviderName, lData);
         }
         catch (TimeoutException T_Error)
         {
             throw new COMException(T_Error.GetType().FullName + Message);
         }
         catch (Exception Error)
         {
             throw new COMException(Error.GetType().FullName + Error.Message);
         }
     }
       
     public object AS_GetProviderNames() 
     {
         try
         {
             return com.AS_GetProviderNames();
         }
         catch (FaultException Error)
         {
             throw new COMException(Error.Message);
         }
         catch (CommunicationException)
         {
             // Same single unguarded retry as AS_DataRequest; a timeout is not retried.
             InicializaServer();

             return com.AS_GetProviderNames();
         }
         catch (TimeoutException T_Error)
         {
             throw new COMException(T_Error.GetType().FullName + Message);
         }

         catch (Exception Error)
         {
             throw new COMException(Error.GetType().FullName + Error.Message);
         } 
     }
       
     public object AS_GetParams(string ProviderName, ref object OwnerData)      
     {
         try
         {
             return com.AS_GetParams(ProviderName, ref OwnerData);
         }
         catch (FaultException Error)
         {
             throw new COMException(Error.Message);
         }
         catch (CommunicationException)
         {
             // The repeated call is outside any try, so its own fault or timeout reaches the COM
             // caller as the raw exception.
             InicializaServer();

             return com.AS_GetParams(ProviderName, ref OwnerData);
         }
         catch (TimeoutException T_Error)
         {
             throw new COMException(T_Error.GetType().FullName + Message);
         }
         catch (Exception Error)
         {
             throw new COMException(Error.GetType().FullName + Error.Message);
         }

     }
       
     public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)                    
     {
         try
         {
             return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
         }
         catch (FaultException Error)
         {
             throw new COMException(Error.Message);
         }
         catch (CommunicationException)
         {
             // Retries once on a new channel, as AS_GetParams does.
             InicializaServer();

             return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
         }
         catch (TimeoutException T_Error)
         {
             throw new COMException(T_Error.GetType().FullName + Message);
         }
         catch (Exception Error)
         {
             throw new COMException(Error.GetType().FullName + Error.Message);
         }   
     }
       
     public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)    
     {
         try
         {
           com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);    
         }
         catch (FaultException Error)
         {
             throw new COMException(Error.Message);
         }
         catch (CommunicationException comunication)
         {
             // A communication failure here neither reconnects nor retries, and only the
             // exception's own message is passed on, without the type name or the session text.
             throw new COMException(comunication.Message);
         }
         catch (TimeoutException T_Error)
         {
             throw new COMException(T_Error.GetType().FullName + Message);
         }
         catch (Exception Error)
         {
             throw new COMException(Error.GetType().FullName + Error.Message);
         }       
     }
       
     /// <summary>
     /// Aborts the previous channel, if any, and replaces it. The two values are passed to
     /// ServiceWrapper as they are.
     /// </summary>
     public void Set_Appserver(string valueA, string valueB)                    
     {
         // The old channel is aborted rather than closed because it may be faulted, and Abort
         // discards it at once without another exchange with the service.
         if (com != null)
         {
             ((IClientChannel)com).Abort();
         }
         g_valueA = valueA;
         g_valueB = valueB;
         com = new ServiceWrapper<IAppServerService>(valueA, valueB).Channel;
     }
       
     /// <summary>
     /// Forwards the input as an object array after saving it for replay by InicializaServer.
     /// Communication and timeout failures do not throw: they return 0, set p_data_out to 0 and put
     /// the error text in p_txtError, so a 0 result alone does not show that the login reached the
     /// service.
     /// </summary>
     public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError) 
     {
         try
         {
             g_data_in = p_data_in;
             object[] parameters = (object[])p_data_in;
             object[] data_out;

             int returnInt = com.ProgramLogin(parameters, out data_out, out p_txtError);

             p_data_out = data_out;

             return returnInt;
         }
        
         catch (FaultException Error)
         {
             throw new COMException(Error.Message);          
         }
        
         catch (CommunicationException Error)
         {
             p_data_out = 0;
             p_txtError = Error.Message;
             return 0;
         }
         catch (TimeoutException T_Error)
         {
             p_data_out = 0;
             p_txtError = T_Error.Message;
             return 0;
         }
         catch (Exception Error)
         {
             throw new COMException(Error.Message);  
         }
         
     }


     /// <summary>
     /// pDataIN is normalized as in AS_DataRequest, but no failure is retried: communication and
     /// timeout errors report the session text without reconnecting.
     /// </summary>
     public int Generic(object pDataIN, out object pDataOUT)         
     {
         object[] ldataIN;
         if (pDataIN is DBNull)
         {
             ldataIN = new object[1];
             ldataIN[0] = "";
         }
         else
         {
             ldataIN = (object[])pDataIN;
         }

         try
         {
             object[] lDataOUT;
             int returnInt = com.Generic(ldataIN, out lDataOUT);

             pDataOUT = lDataOUT;

             return returnInt;
         }

         catch (FaultException Error)
         {
             throw new COMException(Error.Message);
         }
         catch (CommunicationException error)
         {
             throw new COMException(error.GetType().FullName + Message);
         }
         catch (TimeoutException error)
         {
             throw new COMException(error.GetType().FullName + Message);
         }
         catch (Exception Error)
         {
             throw new COMException(Error.GetType().FullName + Error.Message);
         }
         
     }
          
     /// <summary>
     /// Returns the service's date and time unchanged. Errors carry the type name, two spaces and
     /// then the text, and no failure triggers a reconnect.
     /// </summary>
     public DateTime BuscarFechaServidor()                         
     {
         try
         {
             return com.BuscarFechaServidor();
         }

         catch (FaultException Error)
         {
             throw new COMException(Error.Message);
         }
         catch (CommunicationException Error)
         {
             throw new COMException(Error.GetType().FullName + "  " + Message);
         }
         catch (TimeoutException error)
         {
             throw new COMException(error.GetType().FullName + "  " + Message);
         }
         catch (Exception Error)
         {

             throw new COMException(Error.GetType().FullName + "  " + Error.Message);
         }

     }

     public void ActualizarSalidas(string pStCodProg)              
     {
         try
         {
             // The code is passed through unchanged, and failures are reported the same way as in
             // BuscarFechaServidor.
             com.ActualizarSalidas(pStCodProg);
         }
         catch (FaultException Error)
         {
             throw new COMException(Error.Message);

         }
         catch (CommunicationException Error)
         {
             throw new COMException(Error.GetType().FullName + "  " + Message);

         }
         catch (TimeoutException error)
         {
             throw new COMException(error.GetType().FullName + "  " + Message);
         }
         catch (Exception Error)
         {

             throw new COMException(Error.GetType().FullName + "  " + Error.Message);
         }

     }

     public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)   
     {
         try
         {
             // The cast is inside the try, so a non-array pArrPrograma surfaces as a COMException
             // beginning with System.InvalidCastException.
             object[] lParms = (object[])pArrPrograma;
             object[] lOutObject;
             com.BuscarPathProgramaArreglo(lParms, pStParams, pStTipUsua, pStCodUsua, out lOutObject);
             // pDataOUT is assigned only after the service call returns; on any failure the method
             // throws instead.
             pDataOUT = lOutObject;
         }
         catch (FaultException Error)
         {
             throw new COMException(Error.Message);

         }
         catch (CommunicationException Error)
         {
             throw new COMException(Error.GetType().FullName + "  " + Message);

         }
         catch (TimeoutException error)
         {
             throw new COMException(error.GetType().FullName + "  " + Message);
         }
         catch (Exception Error)
         {

             throw new COMException(Error.GetType().FullName + "  " + Error.Message);
         }


     }

     public int GenerarRMT(object pDataIN)                     
     {
         try
         {
             object[] lDataIN = (object[])pDataIN;
             // Same cast-inside-try handling as BuscarPathProgramaArreglo; the service's integer
             // result is returned unchanged.
             return com.GenerarRMT(lDataIN);
         }

         catch (FaultException Error)
         {
             throw new COMException(Error.Message);
         }
         catch (CommunicationException Error)
         {
             throw new COMException(Error.GetType().FullName + "  " + Message);

         }
         catch (TimeoutException error)
         {
             throw new COMException(error.GetType().FullName + "  " + Message);
         }
         catch (Exception Error)
         {

             throw new COMException(Error.GetType().FullName + "  " + Error.Message);
         }
     }


     public void AsignaEmpresa(object pDataIN){
         try
         {
             object[] lDataIN = (object[])pDataIN;
             // The array is passed through unchanged, and as in GenerarRMT no failure triggers a
             // reconnect.
             com.AsignaEmpresa(lDataIN);
         }

         catch (FaultException Error)
         {
             throw new COMException(Error.Message);
         }
         catch (CommunicationException Error)
         {
             throw new COMException(Error.GetType().FullName + "  " + Message);

         }
         catch (TimeoutException error)
         {
             throw new COMException(error.GetType().FullName + "  " + Message);
         }
         catch (Exception Error)
         {

             throw new COMException(Error.GetType().FullName + "  " + Error.Message);
         }
     }



     /// <summary>
     /// Reconnects like AS_ApplyUpdates and does not send the statement again, since the server may
     /// have run it already.
     /// </summary>
     public int EjecutarSQL(object pDataIN, out object pDataOUT, out String pStError)              
     {
         try
         {
             object[] lData = (object[])pDataIN;
             object[] ldataOUT;
             // pStError is filled only by the service call itself, so on any exception the caller
             // gets a COMException and no error text through this parameter.
             int returnInt = com.EjecutarSQL(lData, out ldataOUT, out pStError);

             pDataOUT = ldataOUT;

             return returnInt;
         }

         catch (FaultException Error)
         {
             throw new COMException(Error.Message);

         }
         catch (CommunicationException Error)
         {
             InicializaServer();

             throw new COMException(Error.GetType().FullName + "  " + Message);
         }
         catch (TimeoutException error)
         {
             InicializaServer();

             throw new COMException(error.GetType().FullName + "  " + Message);
         }
         catch (Exception Error)
         {

             throw new COMException(Error.GetType().FullName + "  " + Error.Message);
         }
         
     }

     void OnChannelFaulted(object sender, EventArgs e)
     {
            
     }

     public void Dispose()
     {
         if (com != null)
         {
             // Calling Close on a faulted WCF channel throws, so a faulted channel is aborted
             // instead; a channel in any other state is closed normally.
             if (((IClientChannel)com).State == CommunicationState.Faulted)
             {
                 ((IClientChannel)com).Abort();
             }
             else
                 ((IClientChannel)com).Close();
         }
     }



}
#endregion // KNmIcsap

}// namespace KNmIcsapBD
