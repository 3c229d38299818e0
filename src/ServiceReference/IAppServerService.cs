using System;
using System.ServiceModel;

namespace KNmContpBD.ServiceReference
{
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(Namespace = "http://kactus", ConfigurationName = "ServiceReference.IKNmContpWCF", SessionMode = SessionMode.Required)]
    public interface IAppServerService
    {
        [OperationContract(Action = "http://kactus/IKNmContpWCF/AS_ApplyUpdates", ReplyAction = "http://kactus/IKNmContpWCF/AS_ApplyUpdatesResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmContpWCF/AS_GetRecords", ReplyAction = "http://kactus/IKNmContpWCF/AS_GetRecordsResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmContpWCF/AS_DataRequest", ReplyAction = "http://kactus/IKNmContpWCF/AS_DataRequestResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);

        [OperationContract(Action = "http://kactus/IKNmContpWCF/AS_GetProviderNames", ReplyAction = "http://kactus/IKNmContpWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();

        [OperationContract(Action = "http://kactus/IKNmContpWCF/AS_GetParams", ReplyAction = "http://kactus/IKNmContpWCF/AS_GetParamsResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmContpWCF/AS_RowRequest", ReplyAction = "http://kactus/IKNmContpWCF/AS_RowRequestResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmContpWCF/AS_Execute", ReplyAction = "http://kactus/IKNmContpWCF/AS_ExecuteResponse")]
        [ServiceKnownType(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmContpWCF/ProgramLogin", ReplyAction = "http://kactus/IKNmContpWCF/ProgramLoginResponse")]
        [ServiceKnownType(typeof(System.Object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);

        [OperationContract(Action = "http://kactus/IKNmContpWCF/Generic", ReplyAction = "http://kactus/IKNmContpWCF/GenericResponse")]
        [ServiceKnownType(typeof(System.Object[]))]
        int Generic(Object[] pDataIN, out Object[] pDataOUT);

        [OperationContract(Action = "http://kactus/IKNmContpWCF/BuscarFechaServidor", ReplyAction = "http://kactus/IKNmContpWCF/BuscarFechaServidorResponse")]
        DateTime BuscarFechaServidor();

        [OperationContract(Action = "http://kactus/IKNmContpWCF/ActualizarSalidas", ReplyAction = "http://kactus/IKNmContpWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);

        [OperationContract(Action = "http://kactus/IKNmContpWCF/BuscarPathProgramaArreglo", ReplyAction = "http://kactus/IKNmContpWCF/BuscarPathProgramaArregloResponse")]
        [ServiceKnownType(typeof(System.Object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);

        [OperationContract(Action = "http://kactus/IKNmContpWCF/GenerarRMT", ReplyAction = "http://kactus/IKNmContpWCF/GenerarRMTResponse")]
        [ServiceKnownType(typeof(System.Object[]))]
        int GenerarRMT(object[] pDataIN);

        [OperationContract(Action = "http://kactus/IKNmContpWCF/AsignaEmpresa", ReplyAction = "http://kactus/IKNmContpWCF/AsignaEmpresaResponse")]
        [ServiceKnownType(typeof(System.Object[]))]
        void AsignaEmpresa(object[] pDataIN);

        [OperationContract(Action = "http://kactus/IKNmContpWCF/EjecutarSQL", ReplyAction = "http://kactus/IKNmContpWCF/EjecutarSQLResponse")]
        [ServiceKnownType(typeof(System.Object[]))]
        int EjecutarSQL(Object[] pDataIN, out Object[] pDataOUT, out System.String pStError);
    }
}
