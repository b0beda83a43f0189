/*
 * Declares the COM-visible contract, under a fixed GUID, that COM clients use to configure the
 * server channel, log in and call the application's operations. KNmRecir implements it by
 * forwarding each call to a WCF service.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmRecirBD
{
    [Guid("D9E04FD9-1FEE-42EB-A50D-732451683F54")]
    [ComVisible(true)]
    public interface IKNmRecir
    {

        void Set_Appserver(string valueA, string valueB);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

    }
}
