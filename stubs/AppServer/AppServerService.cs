// Stand-in for the application server's service: one instance a session, no store beyond the
// session's user; each operation logs what it received and answers from it.
namespace AppServer
{
    using System;
    using System.Linq;
    using System.ServiceModel;
    using KNmContpBD.ServiceReference;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        private string user;

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("ProgramLogin", pDataIN);
            pDataOUT = null;
            string given = Convert.ToString(pDataIN[0]);
            if (string.IsNullOrEmpty(given))
            {
                pStError = "Login refused: no user given";
                return 1;
            }
            this.user = given;
            pDataOUT = new object[] { this.user };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Received("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            var answer = Received("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Params.Length;
            return answer;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Received("AS_DataRequest", ProviderName, Data);
        }

        public object AS_GetProviderNames()
        {
            // The contract names no known type here, so the answer can't be an array.
            Received("AS_GetProviderNames");
            return this.user;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Received("AS_GetParams", ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Received("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Received("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = Received("Generic", pDataIN);
            return pDataOUT.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Received("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Received("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = Received("BuscarPathProgramaArreglo", this.user, pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return Received("GenerarRMT", pDataIN).Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Received("AsignaEmpresa", pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = Received("EjecutarSQL", pDataIN);
            pStError = "";
            return pDataOUT.Length;
        }

        /// <summary>
        /// Logs the call, refuses it on a session that has not logged in, and hands its arguments back.
        /// </summary>
        private object[] Received(string operation, params object[] args)
        {
            Log(operation, args);
            if (this.user == null)
            {
                throw new FaultException(operation + " refused: this session has not logged in");
            }
            return args;
        }

        private static void Log(string operation, object[] args)
        {
            Console.WriteLine(operation + " " + Show(args));
        }

        private static string Show(object value)
        {
            var array = value as object[];
            if (array != null)
            {
                return "[" + string.Join(", ", array.Select(Show)) + "]";
            }
            return value is string ? "\"" + value + "\"" : Convert.ToString(value ?? "null");
        }
    }
}
