using System;

namespace EWayAPI
{
    /// <summary>
    /// Successful or unsuccessful payment response by eWay.
    /// A response is successful if the Gateway is able to process the post data successfully.
    /// Even a non-approved payment attempt is considered successful, as its the response from
    /// the bank or card association who approve or decline the transaction. Check TransactionStatus
    /// for a value of the transaction approval.
    /// <para>An error is thrown if the Gateway is unable to process the post data is to be processed.</para>
    /// </summary>
    [Serializable()]
    public class PaymentResponse
    {
        /// <summary>
        /// This is null when the response was built for a missing customer ID, because those paths
        /// pass no request.
        /// </summary>
        PaymentRequest requestData;
        
        /// <summary>
        /// The raw response text and the endpoint it came from. They are set only by the XML
        /// constructor and stay null on locally built failures.
        /// </summary>
        string xmlData;
        string processingUrl;

        /// <summary>
        /// This is in cents, as sent by the gateway. ReturnAmount divides it by 100.
        /// </summary>
        int ewayReturnAmount = 0;
        string ewayTrxnNumber = string.Empty;
        string ewayTrxnReference = string.Empty;
        string ewayTrxnOption1 = string.Empty;
        string ewayTrxnOption2 = string.Empty;
        string ewayTrxnOption3 = string.Empty;
        /// <summary>
        /// This starts false and only an ewayTrxnStatus element containing "true" sets it, so a
        /// response without that element reads as not approved.
        /// </summary>
        bool ewayTrxnStatus = false;
        string ewayAuthCode = string.Empty;
        string ewayTrxnError = string.Empty;
        Decimal ewayBeagleScore = 0;
        
        public PaymentResponse()
        {
        }

        /// <summary>
        /// Builds a failure or local-error response without contacting the gateway. The message is
        /// exposed through Error, and all other fields keep their defaults.
        /// </summary>
        public PaymentResponse(bool successful, string message, PaymentRequest request)
        {
            requestData = request;
            ewayTrxnStatus = successful;
            ewayTrxnError = message;
        }
        /// <summary>
        /// Default construtor that assigns the Xml response to the correct
        /// property internally.
        /// </summary>
        /// <param name="Xml">Xml reponse received from the eWay Payment Gateway.</param>
        public PaymentResponse(string Xml, PaymentRequest request, string url)
        {
            requestData = request;
            xmlData = Xml;
            processingUrl = url;
            string field = string.Empty;
            System.IO.StringReader xmlSR = new System.IO.StringReader(Xml);
            System.Xml.XmlTextReader xmlTR = new System.Xml.XmlTextReader(xmlSR);
            // Clearing the resolver stops external entities or DTDs in the response from being
            // fetched.
            xmlTR.XmlResolver = null;
            xmlTR.WhitespaceHandling = System.Xml.WhitespaceHandling.None;
            // Only the first node is checked for the ewayResponse root. If the first node is
            // something else, such as an XML declaration, nothing is parsed and every field keeps
            // its default.
            xmlTR.Read();
            if (xmlTR.NodeType == System.Xml.XmlNodeType.Element && xmlTR.Name == "ewayResponse")
            {
                // Uses an XmlTextReader because the response xml will
                // grow or shrink in the future, but the fields will always
                // be in the form returned here.

                // eWay actually sends the entire set of request fields back, in the
                // response, but we will only read the relevant response data.
                while (xmlTR.Read())
                {
                    // Empty elements such as <ewayTrxnError/> are skipped, so their fields stay at
                    // their defaults instead of taking the text of the next node.
                    if ((xmlTR.NodeType == System.Xml.XmlNodeType.Element) && !xmlTR.IsEmptyElement)
                    {
                        field = xmlTR.Name;
                        // This moves onto the element's content. If the content is not text, the
                        // element is ignored.
                        xmlTR.Read();
                        if (xmlTR.NodeType == System.Xml.XmlNodeType.Text)
                        {
                            switch (field)
                            {
                                case "ewayTrxnError":
                                    ewayTrxnError = xmlTR.Value;
                                    break;
                                case "ewayTrxnStatus":
                                    // The match is a case-insensitive substring test, so "True"
                                    // and "TRUE" both count as approved, and so does any value
                                    // that contains "true".
                                    if (xmlTR.Value.ToLower().IndexOf("true") != -1) ewayTrxnStatus = true;
                                    break;
                                case "ewayTrxnNumber":
                                    ewayTrxnNumber = xmlTR.Value;
                                    break;
                                case "ewayTrxnOption1":
                                    ewayTrxnOption1 = xmlTR.Value;
                                    break;
                                case "ewayTrxnOption2":
                                    ewayTrxnOption2 = xmlTR.Value;
                                    break;
                                case "ewayTrxnOption3":
                                    ewayTrxnOption3 = xmlTR.Value;
                                    break;
                                case "ewayReturnAmount":
                                    // A non-numeric amount throws here. ProcessPayment catches
                                    // this and reports an unrecognizable response.
                                    ewayReturnAmount = Int32.Parse(xmlTR.Value);
                                    break;
                                case "ewayAuthCode":
                                    ewayAuthCode = xmlTR.Value;
                                    break;
                                case "ewayTrxnReference":
                                    ewayTrxnReference = xmlTR.Value;
                                    break;
                                case "ewayBeagleScore":
                                    // The gateway sends a "." decimal separator whatever the
                                    // culture of this machine.
                                    ewayBeagleScore = Decimal.Parse(xmlTR.Value, System.Globalization.CultureInfo.InvariantCulture);
                                    break;

                                default:
                                    // Other elements, such as the request fields that eWay sends
                                    // back, are ignored.
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Original request data that was sent to eWay
        /// </summary>
        public PaymentRequest RequestData
        {
            get { return requestData; }
        }
        
        /// <summary>
        /// Merchant supplied Transaction Number.
        /// </summary>
        public string TransactionNumber
        {
            get { return ewayTrxnNumber; }
        }

        /// <summary>
        /// Merchant supplied Transaction Reference. This unique value is useful
        /// to track any particular transaction. Good for using as the unique ID for 
        /// the transaction in the database that stores the attempts.
        /// </summary>
        public string TransactionReference
        {
            get { return ewayTrxnReference; }
        }

        /// <summary>
        /// Custom merchant supplied value.
        /// </summary>
        public string Option1
        {
            get { return ewayTrxnOption1; }
        }

        /// <summary>
        /// Custom merchant supplied value.
        /// </summary>
        public string Option2
        {
            get { return ewayTrxnOption2; }
        }

        /// <summary>
        /// Custom merchant supplied value.
        /// </summary>
        public string Option3
        {
            get { return ewayTrxnOption3; }
        }

        /// <summary>
        /// Transaction authorisation code returned by the merchant bank.
        /// </summary>
        public string AuthorisationCode
        {
            get { return ewayAuthCode; }
        }

        /// <summary>
        /// Fraud risk score returned by the Beagle gateway.
        /// </summary>
        public decimal BeagleScore
        {
            get { return ewayBeagleScore; }
        }

        /// <summary>
        /// Error message(s) if the transaction was not successful.
        /// </summary>
        public string Error
        {
            get { return ewayTrxnError; }
        }

        /// <summary>
        /// If status is false, the return amount is equivalent to the amount submitted in cents.
        /// If status is true, the return amount is zero. This value should be compared and
        /// checked to ensure it matches the original TotalAmount value in StatusRequest.
        /// </summary>
        internal int ReturnAmountCents
        {
            get { return ewayReturnAmount; }
        }

        /// <summary>
        /// If status is false, the return amount is equivalent to the amount submitted in cents.
        /// If status is true, the return amount is zero. This value should be compared and
        /// checked to ensure it matches the original TotalAmount value in StatusRequest.
        /// </summary>
        public decimal ReturnAmount
        {
            // The integer cents are cast to decimal before dividing so no fraction is lost, for
            // example 1050 becomes 10.50.
            get { return  (decimal)ewayReturnAmount / 100; }
        }

        /// <summary>
        /// Transaction approval status.
        /// </summary>
        public bool Status
        {
            get { return ewayTrxnStatus; }
        }

        public string XmlData
        {
            get { return xmlData; }
        }

        public string ProcessingUrl
        {
            get { return processingUrl; }
        }

    }
}
