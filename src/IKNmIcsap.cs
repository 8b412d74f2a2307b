/*
 * Declares the COM-visible interface, under a fixed GUID, that KNmIcsap implements for COM
 * clients. Set_Appserver creates the service channel that the other methods call through, so it
 * has to be called first.
 */
namespace KNmIcsapBD
{
using System;
using System.Runtime.InteropServices;

[ComVisible(true)]
[Guid("93F9F707-D60A-4F88-8FB6-D05E4A5DA2D6")]
public interface IKNmIcsap
{
    void Set_Appserver(string valueA, string valueB);                      
    int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);  
    int Generic(object pDataIN, out Object pDataOUT);   
   
    DateTime BuscarFechaServidor();
    void ActualizarSalidas(string pStCodProg);
    void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

    int GenerarRMT(object pDataIN);
    void AsignaEmpresa(object pDataIN);

    int EjecutarSQL(object pDataIN, out object pDataOUT, out String pStError);
}

}// namespace KNmIcsapBD
