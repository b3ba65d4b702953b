/*
 * Gives each web method's result type the same shape: the three IReturnValue members for success
 * flag, error message and error code, plus a typed Value. Until a method sets them, a new object
 * has Succesful false, ErrorCode 0 and null for ErrorMessage and for reference Values. Callers
 * must check Succesful before using Value, because several methods fill Value even on failure.
 */
using System;

namespace Gardavik.Connector.Webservice
{
    #region string

    /// <summary>
    /// Returned by the Settings_ and Address_ methods, where Value is the success flag as text, and
    /// by the version and connect-as-string methods.
    /// </summary>
    public class ReturnValueString : IReturnValue
    {
        #region Implementation of IReturnValue

        public bool Succesful { get; set; }

        public string ErrorMessage { get; set; }

        public int ErrorCode { get; set; }

        #endregion

        public string Value { get; set; }
    }

    #endregion string

    #region int

    /// <summary>
    /// ConnectToDB puts the record count reported by the database selection in Value.
    /// </summary>
    public class ReturnValueInt : IReturnValue
    {
        #region Implementation of IReturnValue

        public bool Succesful { get; set; }

        public string ErrorMessage { get; set; }

        public int ErrorCode { get; set; }

        #endregion

        public int Value { get; set; }
    }

    #endregion int

    #region float

    public class ReturnValueFloat : IReturnValue
    {
        #region Implementation of IReturnValue

        public bool Succesful { get; set; }

        public string ErrorMessage { get; set; }

        public int ErrorCode { get; set; }

        #endregion

        public float Value { get; set; }
    }

    #endregion float

    #region bool

    /// <summary>
    /// Do_Hide and Do_DoesExist reduce a count or an id to this Value flag.
    /// </summary>
    public class ReturnValueBool : IReturnValue
    {
        #region Implementation of IReturnValue

        public bool Succesful { get; set; }

        public string ErrorMessage { get; set; }

        public int ErrorCode { get; set; }

        #endregion

        public bool Value { get; set; }
    }

    #endregion bool

    #region guid

    /// <summary>
    /// Value is copied from the connector's out parameter even when the call failed.
    /// </summary>
    public class ReturnValueGuid : IReturnValue
    {
        #region Implementation of IReturnValue

        public bool Succesful { get; set; }

        public string ErrorMessage { get; set; }

        public int ErrorCode { get; set; }

        #endregion

        public Guid Value { get; set; }
    }

    #endregion guid

    #region stringarray

    /// <summary>
    /// Carries the address list as a plain string array, converted from the connector's List.
    /// </summary>
    public class ReturnValueArray : IReturnValue
    {
        #region Implementation of IReturnValue

        public bool Succesful { get; set; }

        public string ErrorMessage { get; set; }

        public int ErrorCode { get; set; }

        #endregion

        public string[] Value { get; set; }
    }

    #endregion stringarray

    #region Bytes

    /// <summary>
    /// Holds raw file contents; for the project file these are the zipped bytes.
    /// </summary>
    public class ReturnValueBytes : IReturnValue
    {
        #region Implementation of IReturnValue

        public bool Succesful { get; set; }

        public string ErrorMessage { get; set; }

        public int ErrorCode { get; set; }

        #endregion

        public byte[] Value { get; set; }
    }

    #endregion Bytes


    #region DeelVoorraad

    public class ReturnValueArrayDeelVoorraad : IReturnValue
    {
        #region Implementation of IReturnValue

        public bool Succesful { get; set; }

        public string ErrorMessage { get; set; }

        public int ErrorCode { get; set; }

        #endregion

        public Client.Deelvoorraad[] Value { get; set; }
    }

    #endregion DeelVoorraad

    #region Energielabels

    /// <summary>
    /// Get_LabelBestanden fills it with two entries, one per file type. A file that could not be
    /// fetched keeps its type but has no content.
    /// </summary>
    public class ReturnValueArrayBestand : IReturnValue
    {
        #region Implementation of IReturnValue

        public bool Succesful { get; set; }

        public string ErrorMessage { get; set; }

        public int ErrorCode { get; set; }

        #endregion

        public Client.Bestand[] Value { get; set; }
    }

    #endregion Energielabels

  
  
    #region enumeratielijsten

    /// <summary>
    /// Value holds the enumeration lists returned by List_LijstjesProjectbestand.
    /// </summary>
    public class ReturnValueEnumeratielijsten : IReturnValue
    {
        #region Implementation of IReturnValue

        public bool Succesful { get; set; }

        public string ErrorMessage { get; set; }

        public int ErrorCode { get; set; }

        #endregion

        public Client.EnumeratieLijsten Value { get; set; }
    }

    #endregion enumeratielijsten
}
