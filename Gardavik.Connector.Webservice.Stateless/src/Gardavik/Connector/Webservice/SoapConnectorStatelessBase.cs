/*
 * Wraps one SoapConnector per service instance and gives derived web methods a shared call
 * sequence. CheckLoginConnect logs in and connects to the databases, and its three-argument form
 * also selects a unit by eenheid; each call is then meant to end with DisconnectDB followed by
 * Logoff. Errors travel as return values implementing IReturnValue rather than as exceptions, and
 * CopyFaultyReturnValue moves them between different result types.
 */
using System;
using log4net;
using System.Web.Services;
using Gardavik.Connector.Client;

namespace Gardavik.Connector.Webservice
{
    /// <summary>
    /// Base class for SoapConnectorStateless
    /// </summary>
    public abstract class SoapConnectorStatelessBase : WebService
    {
        /// <summary>
        /// This log contains: Debug, Info, Warn, Error and Fatal messages
        /// </summary>
        protected static readonly ILog Log = LogManager.GetLogger(typeof(SoapConnectorStatelessBase));


        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        public SoapConnectorStatelessBase()
            {
                // Any exception while creating the connector is logged with its message and
                // rethrown, so no instance exists without a connector.
                try
                {
                    sc = new SoapConnector();
                    Log.Info("Soap Object gecreëerd");
                }
                catch (Exception ex)
                {
                    Log.Error("Fout in de constructor:" + ex.Message);
                    throw;
                }
            }
        #endregion


        #region Protected

        /// <summary>
        /// Assigned once in the constructor; login, connection and selected address all live in
        /// this one object, so state set by one call is seen by the next on this instance.
        /// </summary>
        protected readonly SoapConnector sc;

        protected bool Login(string username, string password)
            {
                return sc.Login(username, password);
            }

        protected ReturnValueString ConnectToDBs()
            {
                return sc.ConnectToDBs();
            }

        protected ReturnValueString DisconnectDB()
            {
                return sc.DisconnectDB();
            }

        protected bool Logoff()
            {
                return sc.Logout();
            }

        /// <summary>
        ///     Controleert of dat de 2 eerste zijn uitgevoerd.
        ///     Zo niet, doe ze alsnog.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        protected ReturnValueString CheckLoginConnect(string username, string password)
            {
                // Starts successful so a failed login only needs the error set; when login
                // succeeds, the ConnectToDBs result is returned instead, passing any connection
                // error to the caller.
                var rvLogin = new ReturnValueString {Succesful = true};
                if (!Login(username, password))
                {
                    Errors.SetError(Errors.ErrNotLoggedIn, rvLogin);
                    return rvLogin;
                }

                return ConnectToDBs();
            }

        /// <summary>
        ///     Controleert of dat de eerste 3 zijn zijn uitgevoerd.
        ///     Zo niet, doe ze alsnog.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="eenheid"></param>
        /// <returns></returns>
        protected ReturnValueString CheckLoginConnect(
            string username,
            string password,
            string eenheid)
            {
                var res = new ReturnValueString();

                // Checked before login, so a null or empty eenheid fails without touching the
                // connector and needs no DisconnectDB or Logoff afterwards.
                if (String.IsNullOrEmpty(eenheid))
                {
                    Errors.SetError(Errors.ErrNoEenheid, res);
                    return res;
                }

                res = CheckLoginConnect(username, password);
                if (!res.Succesful)
                {
                    return res;
                }

                // On success the connector points at this unit, and later sc calls in derived
                // methods act on it.
                res = sc.Address_SetAddressByVHE(eenheid);
                return res;
            }

        /// <summary>
        /// Copies Succesful as well as the error fields, so rvOut ends up matching rvIn's flag;
        /// this lets, for example, a ReturnValueString failure be reported through a
        /// ReturnValueBool.
        /// </summary>
        protected static bool CopyFaultyReturnValue(IReturnValue rvIn, IReturnValue rvOut)
            {
                rvOut.Succesful = rvIn.Succesful;
                rvOut.ErrorCode = rvIn.ErrorCode;
                rvOut.ErrorMessage = rvIn.ErrorMessage;
                return rvOut.Succesful;
            }

        #endregion
    }
}
