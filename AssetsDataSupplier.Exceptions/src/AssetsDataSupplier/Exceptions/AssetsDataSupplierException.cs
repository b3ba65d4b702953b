/*
 * Defines an exception type whose constructors just pass an optional message and inner exception
 * to the base Exception.
 */
using System;

namespace AssetsDataSupplier.Exceptions
{

    [Serializable]
    public class AssetsDataSupplierException
        : Exception
    {
        public AssetsDataSupplierException()
        {
        }

        public AssetsDataSupplierException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Wraps a lower-level failure as InnerException, keeping its details alongside this
        /// message.
        /// </summary>
        public AssetsDataSupplierException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

}
