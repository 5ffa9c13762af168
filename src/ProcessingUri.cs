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
        /// <summary>
        /// Test gateway with fixed customer ID
        /// </summary>
        public static string TestGatewayWithoutCVN { get { return "https://www.eway.com.au/gateway/xmltest/TestPage.asp"; } }

        /// <summary>
        /// Test gateway with fixed customer ID and CVN
        /// </summary>
        public static string TestGatewayWithCVN { get { return "https://www.eway.com.au/gateway_cvn/xmltest/TestPage.asp"; } }

        /// <summary>
        /// Production gateway - requires customer ID of a valid account.
        /// </summary>
        public static string LiveGatewayWithoutCVN { get { return "https://www.eway.com.au/gateway/xmlpayment.asp"; } }

        /// <summary>
        /// Production gateway - requires customer ID of a valid account that has been setup for CVN interface. 
        /// </summary>
        public static string LiveGatewayWithCVN { get { return "https://www.eway.com.au/gateway_cvn/xmlpayment.asp"; } }

        /// <summary>
        /// Production endpoint for stored transactions. None of the ProcessPayment helpers in
        /// EWayHelper select it, so callers must pass it to ProcessPayment themselves.
        /// </summary>
        public static string LiveGatewayForStoredTransactions { get { return "https://www.eway.com.au/gateway/xmlstored.asp"; } }

        /// <summary>
        /// Production gateway - requires customer ID of a valid account that has been setup for CVN and Beagle interface.
        /// </summary>
        public static string LiveGatewayWithBeagleAndCVN { get { return "https://www.eway.com.au/gateway_cvn/xmlbeagle.asp"; } }
    }
}
