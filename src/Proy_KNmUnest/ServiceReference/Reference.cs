namespace KNmUnestBD.ServiceReference
{
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKNmUnestWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
public interface IKNmUnestWCF {
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmUnestWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmUnestWCF/AS_ApplyUpdatesResponse")]
    [System.ServiceModel.ServiceKnownType(typeof(object[]))]
    object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmUnestWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmUnestWCF/AS_GetRecordsResponse")]
    [System.ServiceModel.ServiceKnownType(typeof(object[]))]
    object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmUnestWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmUnestWCF/AS_DataRequestResponse")]
    [System.ServiceModel.ServiceKnownType(typeof(object[]))]
    object AS_DataRequest(string ProviderName, object[] Data);

    [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKNmUnestWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmUnestWCF/AS_GetProviderNamesResponse")]
    object AS_GetProviderNames();
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmUnestWCF/AS_GetParams", ReplyAction="http://kactus/IKNmUnestWCF/AS_GetParamsResponse")]
    [System.ServiceModel.ServiceKnownType(typeof(object[]))]
    object AS_GetParams(string ProviderName, ref object OwnerData);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmUnestWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmUnestWCF/AS_RowRequestResponse")]
    [System.ServiceModel.ServiceKnownType(typeof(object[]))]
    object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);

    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmUnestWCF/AS_Execute", ReplyAction="http://kactus/IKNmUnestWCF/AS_ExecuteResponse")]
    [System.ServiceModel.ServiceKnownType(typeof(object[]))]
    void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);

    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmUnestWCF/ProgramLogin", ReplyAction="http://kactus/IKNmUnestWCF/ProgramLoginResponse")]
    [System.ServiceModel.ServiceKnownType(typeof(object[]))]
    int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmUnestWCF/Generic", ReplyAction="http://kactus/IKNmUnestWCF/GenericResponse")]
    [System.ServiceModel.ServiceKnownType(typeof(object[]))]
    int Generic(object[] pDataIN, out object[] pDataOUT);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmUnestWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmUnestWCF/BuscarFechaServidorResponse")]
    System.DateTime BuscarFechaServidor();
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmUnestWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmUnestWCF/ActualizarSalidasResponse")]
    void ActualizarSalidas(string pStCodProg);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmUnestWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKNmUnestWCF/BuscarPathProgramaArregloResponse")]
    [System.ServiceModel.ServiceKnownType(typeof(object[]))]
    void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmUnestWCF/GenerarRMT", ReplyAction="http://kactus/IKNmUnestWCF/GenerarRMTResponse")]
    [System.ServiceModel.ServiceKnownType(typeof(object[]))]
    int GenerarRMT(object[] pDataIN);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmUnestWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmUnestWCF/AsignaEmpresaResponse")]
    [System.ServiceModel.ServiceKnownType(typeof(object[]))]
    void AsignaEmpresa(object[] pDataIN);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmUnestWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmUnestWCF/EjecutarSQLResponse")]
    [System.ServiceModel.ServiceKnownType(typeof(object[]))]
    int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
}
}
