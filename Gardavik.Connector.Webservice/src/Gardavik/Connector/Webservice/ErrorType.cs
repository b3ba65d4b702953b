/*
 * Lists the error kinds a call can report, each with a fixed integer code. NoError is -1, the
 * specific errors run from 0 to 31, and GeneralError is 99. In the code shown, SoapConnector
 * compares a result's ErrorCode against FileNotExist.
 */
using Gardavik.Connector.Client;

namespace Gardavik.Connector.Webservice
{
    public enum ErrorType
    {
        NoError = -1,
        LicenseReadError = 0,
        LicenseCountError = 1,
        UnknownBy = 2,
        UnknownAction = 3,
        UnknownType = 4,
        UnknownAddress = 5,
        TypeWithAction = 6,
        NoDatabase = 7,
        InvalidDatabaseVersion = 8,
        MethodDeprecated = 9,
        NoResult = 10,
        BindingColumn = 11,
        BindingParam = 12,
        ExecuteQuery = 13,
        Locked = 14,
        NotImplemented = 15,
        NoLongerSupported = 16,
        NotAuthorized = 17,
        /// <summary>
        /// Get_LabelBestanden uses code 18 to recognise a missing label file and clears it once
        /// another file was delivered.
        /// </summary>
        FileNotExist= 18,
        InsertObject = 19,
        UpdateObject = 20,
        MovingBuilding =21,
        SettingZipBuffer =22,
        GeneratingZip=23,
        NoScenarioSelected=24,
        InvalidValue= 25,
        IndexOutofRange = 26,
        PrepareQuery = 27,
        GetObjectFromDb= 28,
        GetRekenzoneFromDb= 29,
        GetResultsFromDb= 30, 
        GetProjectGegevensFromDb= 31, 

        GeneralError = 99
    }
}
