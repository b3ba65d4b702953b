/*
 * Carries a Client.AddressSetGet value together with the success flag, error code and message that
 * the Errors methods fill in.
 */
namespace Gardavik.Connector.Webservice
{
    public class ReturnValueAddress : IReturnValue
    {
        public int ErrorCode
        {
            get;
            set;
        }

        public string ErrorMessage
        {
            get;
            set;
        }

        public bool Succesful
        {
            get;
            set;
        }

        public Client.AddressSetGet Value
        {
            get;
            set;
        }
    }
}
