// Stand-in for the application server's service: one instance a session. Every answer comes from
// what it was sent or started with, and the date from its own clock.
using System;
using KEd3evexBD.ServiceReference;

namespace AppServer
{
    class AppService(string user, string password, string[] providers) : IKEd3evexWCF
    {
        bool logged;

        void CheckLogin()
        {
            if (!logged)
            {
                throw new Exception("Sesión sin ingreso: llame primero a ProgramLogin");
            }
        }

        void CheckProvider(string ProviderName)
        {
            CheckLogin();
            if (Array.IndexOf(providers, ProviderName) < 0)
            {
                throw new Exception("Proveedor desconocido: " + ProviderName);
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            logged = pDataIN.Length >= 2 && Equals(pDataIN[0], user) && Equals(pDataIN[1], password);
            pDataOUT = logged ? new object[] { user } : new object[0];
            pStError = logged ? "" : "Usuario o clave incorrectos";
            return logged ? 0 : 1;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            CheckProvider(ProviderName);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            CheckProvider(ProviderName);
            RecsOut = Params.Length;
            return Params;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            CheckProvider(ProviderName);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            CheckLogin();
            return string.Join(",", providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            CheckProvider(ProviderName);
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            CheckProvider(ProviderName);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            CheckProvider(ProviderName);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            CheckLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            CheckLogin();
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            CheckLogin();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            CheckLogin();
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            CheckLogin();
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
