using System;
using System.Collections.Generic;

namespace EWayAPI
{
    /// <summary>
    /// List of suppoted endpoints supported by eWay (http://www.eway.com.au/Integrated_XML_Payment_System.aspx)
    /// </summary>
    [Serializable()]
    public static class ProcessingUri
    {
        private static string baseUri = "https://www.eway.com.au";

        /// <summary>
        /// Scheme and host that every endpoint below starts with. Point it at another gateway, such
        /// as a stand-in on this machine, before processing payments.
        /// </summary>
        public static string BaseUri
        {
            get { return baseUri; }
            set { baseUri = value; }
        }

        /// <summary>
        /// Test gateway with fixed customer ID
        /// </summary>
        public static string TestGatewayWithoutCVN { get { return baseUri + "/gateway/xmltest/TestPage.asp"; } }

        /// <summary>
        /// Test gateway with fixed customer ID and CVN
        /// </summary>
        public static string TestGatewayWithCVN { get { return baseUri + "/gateway_cvn/xmltest/TestPage.asp"; } }

        /// <summary>
        /// Production gateway - requires customer ID of a valid account.
        /// </summary>
        public static string LiveGatewayWithoutCVN { get { return baseUri + "/gateway/xmlpayment.asp"; } }

        /// <summary>
        /// Production gateway - requires customer ID of a valid account that has been setup for CVN interface. 
        /// </summary>
        public static string LiveGatewayWithCVN { get { return baseUri + "/gateway_cvn/xmlpayment.asp"; } }

        /// <summary>
        /// Production endpoint for stored transactions. None of the ProcessPayment helpers in
        /// EWayHelper select it, so callers must pass it to ProcessPayment themselves.
        /// </summary>
        public static string LiveGatewayForStoredTransactions { get { return baseUri + "/gateway/xmlstored.asp"; } }

        /// <summary>
        /// Production gateway - requires customer ID of a valid account that has been setup for CVN and Beagle interface.
        /// </summary>
        public static string LiveGatewayWithBeagleAndCVN { get { return baseUri + "/gateway_cvn/xmlbeagle.asp"; } }
    }
}
