/*
 * Sends card payments to the eWay gateway. Each Process*Payment overload builds a PaymentRequest,
 * picks an endpoint from ProcessingUri and hands both to ProcessPayment. ProcessPayment POSTs the
 * request's XML and wraps whatever comes back in a PaymentResponse. The test overloads send the
 * fixed testID. The live overloads send the instance's customerID, and if it is null or empty they
 * return a failed response without any network call. ProcessPayment turns transport and parsing
 * failures into a PaymentResponse with status false and a message instead of letting the exception
 * escape.
 */
using System;
using System.Net;
using System.IO;
using System.Text;
using System.Diagnostics;

namespace EWayAPI
{
    /// <summary>
    /// eWay XML File Format 1.8 API.
    /// <para>Send and validate payment transactions.</para>
    /// <para>Based on eWay's published technical guide for the Xml API file format. Document ID: QeW-0117-31e dated 15 May 2006.</para>
    /// </summary>
    public class EWayHelper
    {
        /// <summary>
        /// Customer ID that both test overloads send in place of customerID, so test payments work
        /// without one being set.
        /// </summary>
        private const string testID = "87654321";
        private string customerID;
        private int connectionTimeout;

        /// <summary>
        /// Constructor only accepts eWay supplied Customer ID.
        /// </summary>
        /// <param name="customerID">eWay supplied Customer ID.</param>
        public EWayHelper(string customerID)
        {
            this.customerID = customerID;
            // Used as HttpWebRequest.Timeout, so 36000 ms gives a 36-second limit for getting the
            // request stream and the response.
            connectionTimeout = 36000;
        }

        /// <summary>
        /// eWay supplied, or Beagle ID.
        /// </summary>
        public string CustomerID
        {
            get { return customerID; }
            set { customerID = value; }
        }

        /// <summary>
        /// Internet connection timeout in miliseconds.
        /// </summary>
        public int ConnectionTimeout
        {
            get { return connectionTimeout; }
            set { connectionTimeout = value; }
        }

        #region ProcessPayment methods
        /// <summary>
        /// The PaymentRequest constructor converts the amount to whole cents and truncates, so
        /// 12.345 becomes 1234.
        /// </summary>
        public PaymentResponse ProcessTestPayment(decimal transactionAmount, string cardHolder, string cardNumber, int expiryMonth, int expiryYear, string invoiceReference)
        {
            return ProcessPayment(ProcessingUri.TestGatewayWithoutCVN, new PaymentRequest(testID, transactionAmount, cardHolder, cardNumber, expiryMonth, expiryYear, invoiceReference));
        }

        public PaymentResponse ProcessTestPaymentWithCVN(decimal transactionAmount, string cardHolder, string cardNumber, string cvn, int expiryMonth, int expiryYear, string invoiceReference)
        {
            // The CVN is set after construction because the constructor takes no CVN, and ToXml
            // emits an ewayCVN element only when it is non-empty.
            PaymentRequest request = new PaymentRequest(testID, transactionAmount, cardHolder, cardNumber, expiryMonth, expiryYear, invoiceReference);
            request.CVN = cvn;

            return ProcessPayment(ProcessingUri.TestGatewayWithCVN, request);
        }

        public PaymentResponse ProcessLivePayment(decimal transactionAmount, string cardHolder, string cardNumber, int expiryMonth, int expiryYear, string invoiceReference)
        {
            // The ID is checked before the request is built, so a missing ID returns a failed
            // response with null RequestData and no network call.
            if (String.IsNullOrEmpty(customerID))
            {
                return new PaymentResponse(false, "eWay Customer ID not specified", null);
            }

            return ProcessPayment(ProcessingUri.LiveGatewayWithoutCVN, new PaymentRequest(customerID, transactionAmount, cardHolder, cardNumber, expiryMonth, expiryYear, invoiceReference));
        }

        public PaymentResponse ProcessLivePaymentWithCVN(decimal transactionAmount, string cardHolder, string cardNumber, string cvn, int expiryMonth, int expiryYear, string invoiceReference)
        {
            if (String.IsNullOrEmpty(customerID))
            {
                return new PaymentResponse(false, "eWay Customer ID not specified", null);
            }

            PaymentRequest request = new PaymentRequest(customerID, transactionAmount, cardHolder, cardNumber, expiryMonth, expiryYear, invoiceReference);
            request.CVN = cvn;

            return ProcessPayment(ProcessingUri.LiveGatewayWithCVN, request);
        }


        /// <summary>
        /// Unlike the shorter overloads, this one trims each text field and cuts it to a fixed
        /// length through LimitChars. Null arguments become empty strings, and long values are cut,
        /// so a 60-character email is sent as its first 50 characters.
        /// </summary>
        public PaymentResponse ProcessLivePaymentWithCVN(decimal transactionAmount, string cardHolder, string cardNumber, string cvn,
                                                         int expiryMonth, int expiryYear, string invoiceReference,
                                                         string firstName, string lastName, string email,
                                                         string address, string postCode,
                                                         string invoiceDescription, string ipAddress, string billingCountry)
        {
            if (String.IsNullOrEmpty(customerID))
            {
                return new PaymentResponse(false, "eWay Customer ID not specified", null);
            }

            PaymentRequest request = new PaymentRequest(customerID, transactionAmount, 
                cardHolder.LimitChars(50), cardNumber.LimitChars(20), 
                expiryMonth, expiryYear, invoiceReference.LimitChars(50));
            request.CustomerFirstName = firstName.LimitChars(50);
            request.CustomerLastName = lastName.LimitChars(50);
            request.CustomerEmail = email.LimitChars(50);
            request.CustomerAddress = address.LimitChars(255);
            request.CustomerPostalCode = postCode.LimitChars(6);
            request.InvoiceDescription = invoiceDescription.LimitChars(255);
            request.CVN = cvn.LimitChars(4);  // should only be 3, but we will find out when we process it.
            request.CustomerIPAddress = ipAddress;
            request.CustomerBillingCountry = billingCountry;

           // ipAddress and billingCountry are passed through unchanged, and ToXml sends them only
           // as a pair.
           return ProcessPayment(ProcessingUri.LiveGatewayWithCVN, request);
        }
        
        /// <summary>
        /// Posts to the Beagle endpoint. ipAddress and countryCode are stored as given, and ToXml
        /// drops both if either is null or empty.
        /// </summary>
        public PaymentResponse ProcessLivePaymentWithBeagleAndCVN(decimal transactionAmount, string cardHolder, string cardNumber, string cvn, string ipAddress, string countryCode,  int expiryMonth, int expiryYear, string invoiceReference)
        {
            if (String.IsNullOrEmpty(customerID))
            {
                return new PaymentResponse(false, "eWay Customer ID not specified", null);
            }

            PaymentRequest request = new PaymentRequest(customerID, transactionAmount, cardHolder, cardNumber, expiryMonth, expiryYear, invoiceReference);
            request.CVN = cvn;
            request.CustomerIPAddress = ipAddress;
            request.CustomerBillingCountry = countryCode;

            return ProcessPayment(ProcessingUri.LiveGatewayWithBeagleAndCVN, request);
        }
        #endregion

        /// <summary>
        /// Main web request method to POST credit card information to the eWay
        /// payment gateway.
        /// </summary>
        /// <param name="request">Request object contains all needed data to process
        /// the payment request, including credit card number - if counts as Merchant.</param>
        /// <returns>An encapsulation of eWay's response to the POST.</returns>
        public PaymentResponse ProcessPayment(string uri, PaymentRequest request)
        {
            HttpWebRequest webReq;
            Stream stream;
            Byte[] byteArray;
            HttpWebResponse response = null;
            StreamReader reader;
            try
            {
                // A malformed uri throws here, and the outer catch reports it as "Error: " plus
                // the exception message.
                webReq = (HttpWebRequest)HttpWebRequest.Create(uri);
                webReq.Method = "POST";
                webReq.Timeout = connectionTimeout;
                webReq.ContentType = "application/x-www-form-urlencoded";
                webReq.KeepAlive = false;
                
                // Populate POST data
                byteArray = Encoding.ASCII.GetBytes(request.ToXml());
                // ContentLength must be set before GetRequestStream is called. It equals the ASCII
                // byte count, where each non-ASCII character is written as one '?' byte.
                webReq.ContentLength = byteArray.Length;
                try
                {
                    // Send the request data
                    using (stream = webReq.GetRequestStream())
                    {
                        stream.Write(byteArray, 0, byteArray.Length);
                    }
                }
                catch
                {
                    // Any failure opening or writing the request stream, including a timeout, is
                    // reported with this fixed message and the underlying exception is not kept.
                    return new PaymentResponse(false, "Error: A connection to the internet could not be established", request);
                }

                try
                {
                    // Get the response
                    response = (HttpWebResponse)webReq.GetResponse();
                }
                catch (WebException webExp)
                {
                    // A null Response means no HTTP answer arrived, as with a name lookup failure
                    // or a timeout, so only the exception message is available.
                    if (webExp.Response == null)
                    {
                        return new PaymentResponse(false, "Error: " + webExp.Message, request);
                    }
                    // HttpWebRequest raises error statuses such as 500 as a WebException carrying
                    // the response. The body the server sent becomes the returned response's Error
                    // text.
                    response = (HttpWebResponse) webExp.Response;
                    // Get the response stream
                    reader = new StreamReader(response.GetResponseStream(), Encoding.ASCII);
                    // Read the response data
                    String result = reader.ReadToEnd();
                    reader.Close();
                    // Handle the error
                    return new PaymentResponse(false, result, request);             
                }
                catch
                {
                    // Exceptions from GetResponse that are not WebException end here rather than
                    // in the outer catch.
                    return new PaymentResponse(false, "Error: An unknown transport error ocurred", request);
                }
                
                // Statuses other than 200 that did not throw, such as another 2xx code, skip
                // parsing and fall through to the StatusDescription error below.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    // Get the response stream
                    reader = new StreamReader(response.GetResponseStream(), Encoding.ASCII);
                    // Read the response data
                    String result = reader.ReadToEnd();
                    reader.Close();
                    // Debug.WriteLine runs only in builds with the DEBUG symbol defined.
                    Debug.WriteLine(result, "Successful Response");

                    try
                    {
                        // Parsing throws on malformed XML or on a non-numeric ewayReturnAmount or
                        // ewayBeagleScore. A well-formed body whose first node is not an
                        // ewayResponse element instead gives Status false with an empty Error.
                        return new PaymentResponse(result, request, uri);
                    }
                    catch
                    {
                        return new PaymentResponse(false, "Error: Unrecognizable response from the server", request);
                    }
                }

                // An error occurred with the server
                using (response)
                {
                    // The using block disposes the response, releasing the connection, before the
                    // failure is returned.
                    return new PaymentResponse(false, "Error: " + response.StatusDescription, request);
                }
            }
            catch (Exception exp)
            {
                // Catches anything thrown outside the inner handlers, such as request.ToXml() when
                // request is null.
                return new PaymentResponse(false, "Error: " + exp.Message, request);
            }
        }
    }

}
