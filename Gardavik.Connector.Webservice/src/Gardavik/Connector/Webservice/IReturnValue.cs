using System.Xml.Serialization;

namespace Gardavik.Connector.Webservice
{
    /// <summary>
    /// Contract for service results; callers check Succesful first, and ErrorMessage and ErrorCode
    /// give failure details. All members have setters, which lets XmlSerializer write them.
    /// </summary>
    public interface IReturnValue
    {
        /// <summary>
        /// Gets or sets a value indicating whether [succesful].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [succesful]; otherwise, <c>false</c>.
        /// </value>
        bool Succesful { get; set; }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>
        /// The error message.
        /// </value>
        string ErrorMessage { get; set; }

        /// <summary>
        /// Gets or sets the error code.
        /// </summary>
        /// <value>
        /// The error code.
        /// </value>
        int ErrorCode { get; set; }
    }
}
