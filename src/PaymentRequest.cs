using System;
using System.Text;
using Componax.ExtensionMethods;

namespace EWayAPI
{
    /// <summary>
    /// The main data object for processing payments and querying the status of an existing 
    /// transaction. Only fields that need to be set are **EwayCustomerID**, **TotalAmount**, 
    /// **CardHoldersName**, **CardNumber**, **CardExpiryMonth**, **CardExpiryYear**, and 
    /// **TransactionNumber**
    /// </summary>
    [Serializable()]
    public class PaymentRequest
    {
        /// <summary>
        /// Every field starts non-null, so ToXml can write each one without null checks. The expiry
        /// defaults are "01" and "00".
        /// </summary>
        string ewayCustomerID = string.Empty;
        int ewayTotalAmount = 0;
        string ewayCardHoldersName = string.Empty;
        string ewayCardNumber = string.Empty;
        string ewayCardExpiryMonth = "01";
        string ewayCardExpiryYear = "00";
        string ewayTrxnNumber = string.Empty;
        string ewayCustomerFirstName = string.Empty;
        string ewayCustomerLastName = string.Empty;
        string ewayCustomerEmail = string.Empty;
        string ewayCustomerAddress = string.Empty;
        string ewayCustomerPostcode = string.Empty;
        string ewayCustomerInvoiceRef = string.Empty;
        string ewayCustomerInvoiceDescription = string.Empty;
        string ewayCVN = string.Empty;
        string ewayOption1 = string.Empty;
        string ewayOption2 = string.Empty;
        string ewayOption3 = string.Empty;
        string ewayCustomerIPAddress = string.Empty;
        string ewayCustomerBillingCountry = string.Empty;
        
        /// <summary>
        /// Constructor that does not assign required fields.
        /// </summary>
        public PaymentRequest()
        {
        }

        /// <summary>
        /// Constructor for all required fields except Transaction Number.
        /// </summary>
        /// <param name="customerID">eWay supplied Customer ID.</param>
        /// <param name="transactionAmount">Purchase amount, in dollars.</param>
        /// <param name="cardHolder">Full Name of the Card Holder, as it appears on the card.</param>
        /// <param name="cardNumber">Card number associated with the card account.</param>
        /// <param name="expiryMonth">Card months, as it appears on the card expiration date.</param>
        /// <param name="expiryYear">Card year, as it appears on the card expiration date. Only specify four numbers.</param>
        public PaymentRequest(string customerID, decimal transactionAmount, string cardHolder, string cardNumber, int expiryMonth, int expiryYear, string invoiceReference)
        {
            ewayCustomerID = customerID;
            // Dollars are converted to cents by truncation, not rounding, for example 10.999
            // becomes 1099. Amounts above about 21.4 million dollars overflow the int.
            ewayTotalAmount = (int)((transactionAmount * 100));
            ewayCardHoldersName = cardHolder;
            ewayCardNumber = cardNumber;
            ewayCardExpiryMonth = expiryMonth.ToString("00");
            // The year is sent as two digits, for example 2025 becomes "25". A value passed as two
            // digits, such as 25, becomes "-1975".
            ewayCardExpiryYear = (expiryYear - 2000).ToString("00");
            ewayOption1 = invoiceReference;
            ewayCustomerInvoiceRef = invoiceReference;
        }

        /// <summary>
        /// The Customer ID is supplied by eWay when merchant sign-up is successful (http://www.eway.com.au/Company/Merchants/Sign_Up_Now.aspx).
        /// </summary>
        public string EwayCustomerID
        {
            get { return ewayCustomerID; }
            set { ewayCustomerID = value; }
        }

        /// <summary>
        /// This is the raw cents value that ToXml sends. TotalAmount is the dollar view of the same
        /// field.
        /// </summary>
        internal int TotalAmountCents
        {
            get { return ewayTotalAmount; }
            set { ewayTotalAmount = value; }
        }

        /// <summary>
        /// Gets or sets the charge amount, in dollars, for the given transaction. This data will be converted 
        /// into cents when posting to the Gateway.
        /// </summary>
        public decimal TotalAmount
        {
            get { return (decimal)ewayTotalAmount / 100; }
            // Truncates to whole cents in the same way as the constructor.
            set { ewayTotalAmount = (int)((value * 100)); }
        }

        /// <summary>
        /// Gets or sets the as appears on the credit card.
        /// </summary>
        public string CardHoldersName
        {
            get { return ewayCardHoldersName; }
            set { ewayCardHoldersName = value; }
        }

        /// <summary>
        /// Gets or sets the as appears on the credit card.
        /// </summary>
        public string CardExpiryMonth
        {
            get { return ewayCardExpiryMonth; }
            set { ewayCardExpiryMonth = value; }
        }

        /// <summary>
        /// Gets or sets the as appears on the credit card.
        /// </summary>
        public string CardExpiryYear
        {
            get { return ewayCardExpiryYear; }
            set { ewayCardExpiryYear = value; }
        }

        /// <summary>
        /// Used for the merchant to specify information about the transaction in the back office. 
        /// The merchant will be able to search on this number when viewing transactions online.
        /// </summary>
        public string TransactionNumber
        {
            get { return ewayTrxnNumber; }
            set { ewayTrxnNumber = value; }
        }
        
        /// <summary>
        /// Up to 50 characters.
        /// </summary>
        public string CustomerFirstName
        {
            get { return ewayCustomerFirstName; }
            set { ewayCustomerFirstName = value; }
        }

        /// <summary>
        /// Up to 50 characters.
        /// </summary>
        public string CustomerLastName
        {
            get { return ewayCustomerLastName; }
            set { ewayCustomerLastName = value; }
        }

        /// <summary>
        /// Gets or sets the as appears on the credit card.
        /// </summary>
        public string CardNumber
        {
            get { return ewayCardNumber; }
            set { ewayCardNumber = value; }
        }

        /// <summary>
        /// Up to 255 characters.
        /// </summary>
        public string CustomerAddress
        {
            get { return ewayCustomerAddress; }
            set { ewayCustomerAddress = value; }
        }

        /// <summary>
        /// Up to 6 characters.
        /// </summary>
        public string CustomerPostalCode
        {
            get { return ewayCustomerPostcode; }
            set { ewayCustomerPostcode = value; }
        }

        /// <summary>
        /// Up to 50 characters.
        /// </summary>
        public string CustomerEmail
        {
            get { return ewayCustomerEmail; }
            set { ewayCustomerEmail = value; }
        }

        /// <summary>
        /// An additional invoice reference to associate with the transaction. This value is stored with the transaction.
        /// </summary>
        public string InvoiceReference
        {
            get { return ewayCustomerInvoiceRef; }
            set { ewayCustomerInvoiceRef = value; }
        }

        /// <summary>
        /// Up to 255 characters.
        /// </summary>
        public string InvoiceDescription
        {
            get { return ewayCustomerInvoiceDescription; }
            set { ewayCustomerInvoiceDescription = value; }
        }

        /// <summary>
        /// Supports Credit Card Verification (CCV, CSC) which provides additional security by preventing 
        /// mass fraudulent transactions being perpetrated using stolen credit card account numbers. 
        /// CVN numbers are 3-digit numbers located on the back of most Visa, MasterCard, and Bankcard cards. 
        /// American Express cardholders have a 4-digit number located on the front of their cards. 
        /// <para><b>Important:</b> CVN validation will require an extra step of 
        /// configuration from inside your MYeway account. Once completed, CVN validation data can be 
        /// submitted with transactions by submitting the value to the request field with this name.
        /// You must use Merchant Links URI to specify the location of the CVN transaction.</para>
        /// </summary>
        public string CVN
        {
            get { return ewayCVN; }
            set { ewayCVN = value; }
        }

        /// <summary>
        /// Any additional reference for the transaction.
        /// </summary>
        public string EwayOption1
        {
            get { return ewayOption1; }
            set { ewayOption1 = value; }
        }

        /// <summary>
        /// Any additional reference for the transaction.
        /// </summary>
        public string EwayOption2
        {
            get { return ewayOption2; }
            set { ewayOption2 = value; }
        }

        /// <summary>
        /// Any additional reference for the transaction.
        /// </summary>
        public string EwayOption3
        {
            get { return ewayOption3; }
            set { ewayOption3 = value; }
        }

        /// <summary>
        /// The following features will only work when Security and Beagle features have been enabled for the eWAY payment page. 
        /// These features have not been made available on all accounts.
        /// <para/>To activate, go to store.eway.com.au. ***Warning*** Please do not submit these 
        /// fields if you do not use these features.
        /// <para/>The end customer’s IP address that the transaction is being processed from. This field 
        /// is required for both Beagle and Security and the customer’s IP must match the Billing Country.
        /// </summary>
        public string CustomerIPAddress
        {
            get { return ewayCustomerIPAddress; }
            set { ewayCustomerIPAddress = value; }
        }

        /// <summary>
        /// The following features will only work when Security and Beagle features have been enabled for the eWAY payment page. 
        /// These features have not been made available on all accounts.
        /// <para/>To activate, go to store.eway.com.au. ***Warning*** Please do not submit these 
        /// fields if you do not use these features.
        /// <para/>This is the two letter ISO code (country code) representing the country of the end customer’s Billing Address. 
        /// </summary>
        public string CustomerBillingCountry
        {
            get { return ewayCustomerBillingCountry; }
            set { ewayCustomerBillingCountry = value; }
        }

        /// <summary>
        /// Serializes the PaymentRequest instance into Xml that the eWay Payment
        /// Gateway understands.
        /// </summary>
        /// <returns>Xml serialized version of the PaymentRequest instance.</returns>
        public string ToXml()
        {
            // Elements are written in a fixed order. Empty values still produce a self-closing
            // element, except for the optional CVN and Beagle elements below.
            StringBuilder xml = new StringBuilder("<ewaygateway>");
            xml.Append(CreateNode("ewayCustomerID", ewayCustomerID));
            xml.Append(CreateNode("ewayTotalAmount", ewayTotalAmount.ToString()));
            xml.Append(CreateNode("ewayCardHoldersName", ewayCardHoldersName));
            xml.Append(CreateNode("ewayCardNumber", ewayCardNumber));
            xml.Append(CreateNode("ewayCardExpiryMonth", ewayCardExpiryMonth.ToString()));
            xml.Append(CreateNode("ewayCardExpiryYear", ewayCardExpiryYear.ToString()));
            xml.Append(CreateNode("ewayTrxnNumber", ewayTrxnNumber));
            xml.Append(CreateNode("ewayCustomerInvoiceDescription", ewayCustomerInvoiceDescription));
            xml.Append(CreateNode("ewayCustomerFirstName", ewayCustomerFirstName));
            xml.Append(CreateNode("ewayCustomerLastName", ewayCustomerLastName));
            xml.Append(CreateNode("ewayCustomerEmail", ewayCustomerEmail));
            xml.Append(CreateNode("ewayCustomerAddress", ewayCustomerAddress));
            xml.Append(CreateNode("ewayCustomerPostcode", ewayCustomerPostcode));
            xml.Append(CreateNode("ewayCustomerInvoiceRef", ewayCustomerInvoiceRef));
            // ewayCVN is only sent when it is set, so the same request also works on the non-CVN
            // endpoints.
            if (!string.IsNullOrEmpty(ewayCVN)) xml.Append(CreateNode("ewayCVN", ewayCVN));
            xml.Append(CreateNode("ewayOption1", ewayOption1));
            xml.Append(CreateNode("ewayOption2", ewayOption2));
            xml.Append(CreateNode("ewayOption3", ewayOption3));
            // The IP address and billing country are sent only as a pair. If either is empty, both
            // are left out.
            if (!string.IsNullOrEmpty(ewayCustomerIPAddress) && !string.IsNullOrEmpty(ewayCustomerBillingCountry))
            {
                xml.Append(CreateNode("ewayCustomerIPAddress", ewayCustomerIPAddress));
                xml.Append(CreateNode("ewayCustomerBillingCountry", ewayCustomerBillingCountry));
            }
            xml.Append("</ewaygateway>");
            return xml.ToString();
        }

        private string CreateNode(string nodeName, string nodeValue)
        {
            if (string.IsNullOrEmpty(nodeValue))
            {
                return string.Format("<{0}/>", nodeName);
            }
            else
            {
                // The value is encoded so that characters like & and < in names or addresses
                // cannot break the XML.
                return string.Format("<{0}>{1}</{0}>", nodeName, nodeValue.HtmlEncode());
            }
        }
    }
}
