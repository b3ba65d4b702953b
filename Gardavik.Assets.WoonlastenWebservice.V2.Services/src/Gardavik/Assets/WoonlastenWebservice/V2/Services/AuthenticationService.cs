/*
 * Checks WCF user-name credentials by comparing both values against the configured user name and
 * password. A mismatch in either one raises a FaultException, which rejects the call; returning
 * normally accepts it.
 */
using System.IdentityModel.Selectors;
using System.ServiceModel;
using Gardavik.Assets.WoonlastenWebservice.Shared.Configuration;

namespace Gardavik.Assets.WoonlastenWebservice.V2.Services
{
    /// <summary>
    /// This class does the actual authenticating of the user
    /// </summary>
    public class AuthenticationService : UserNamePasswordValidator
    {
        public override void Validate(string userName, string password)
        {
            // Both comparisons are exact and case-sensitive, and a null value matches only a null
            // configured value.
            if (userName != Configuration.AuthenticationUserName || password != Configuration.AuthenticationPassword)
                throw new FaultException("Combinatie van gebruikersnaam en wachtwoord is niet correct.");
        }
    }
}
