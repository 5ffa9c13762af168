using System;
using System.Net;
using System.Net.Sockets;
using EWayAPI;
using EWayGateway;
using Xunit;

namespace EWayAPI.Tests
{
    /// <summary>
    /// Each test starts the stand-in gateway on a free loopback port and points
    /// ProcessingUri.BaseUri at it. BaseUri is static, so these tests share one class and never
    /// run in parallel with each other.
    /// </summary>
    public class GatewayTests : IDisposable
    {
        /// <summary>
        /// Field initialisers run before the constructor body, so this captures the address in
        /// force before the constructor overwrites it, letting Dispose put it back.
        /// </summary>
        private readonly string originalBaseUri = ProcessingUri.BaseUri;
        private readonly StandInGateway gateway;
        /// <summary>
        /// Live calls send this ID; the test-gateway calls below send 87654321 instead, as their
        /// asserts show.
        /// </summary>
        private readonly EWayHelper helper = new EWayHelper("11112222");

        public GatewayTests()
        {
            // BaseUri carries no trailing slash because paths such as /gateway/missing.asp are
            // appended to it, while HttpListener prefixes must end in one, hence the extra slash
            // for the gateway.
            ProcessingUri.BaseUri = "http://127.0.0.1:" + FreePort();
            gateway = new StandInGateway(ProcessingUri.BaseUri + "/");
            gateway.Start();
        }

        public void Dispose()
        {
            gateway.Stop();
            ProcessingUri.BaseUri = originalBaseUri;
        }

        /// <summary>
        /// Binding to port 0 makes the operating system pick an unused port; the listener is
        /// stopped at once so that the number is free again, either for the gateway or as a port
        /// where nobody listens.
        /// </summary>
        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static void AssertDeclined(PaymentResponse response, decimal amount, string invoiceReference, string uri)
        {
            Assert.False(response.Status);
            Assert.Equal("05,Do Not Honour", response.Error);
            Assert.Equal(amount, response.ReturnAmount);
            Assert.Equal(invoiceReference, response.Option1);
            Assert.Equal(uri, response.ProcessingUrl);
        }

        [Fact]
        public void ProcessTestPayment_SendsTestIDWithoutCvn()
        {
            PaymentResponse response = helper.ProcessTestPayment(10.50m, "Jane Citizen", "4444333322221111", 12, 2030, "INV-1");

            AssertDeclined(response, 10.50m, "INV-1", ProcessingUri.TestGatewayWithoutCVN);
            Assert.Equal("87654321", response.RequestData.EwayCustomerID);
            // The request has no ewayCVN element at all when no CVN was given.
            Assert.DoesNotContain("ewayCVN", response.RequestData.ToXml());
        }

        [Fact]
        public void ProcessTestPaymentWithCVN_SendsTestIDAndCvn()
        {
            PaymentResponse response = helper.ProcessTestPaymentWithCVN(20.25m, "Jane Citizen", "4444333322221111", "123", 12, 2030, "INV-2");

            AssertDeclined(response, 20.25m, "INV-2", ProcessingUri.TestGatewayWithCVN);
            Assert.Equal("87654321", response.RequestData.EwayCustomerID);
            Assert.Contains("<ewayCVN>123</ewayCVN>", response.RequestData.ToXml());
        }

        [Fact]
        public void LivePayments_WithoutCustomerID_FailLocally()
        {
            // With an empty ID every live method fails before sending, and RequestData stays null
            // because no request was built.
            helper.CustomerID = string.Empty;
            PaymentResponse[] responses =
            {
                helper.ProcessLivePayment(1m, "J", "4444333322221111", 12, 2030, "INV"),
                helper.ProcessLivePaymentWithCVN(1m, "J", "4444333322221111", "123", 12, 2030, "INV"),
                helper.ProcessLivePaymentWithCVN(1m, "J", "4444333322221111", "123", 12, 2030, "INV", "J", "C", "j@c", "1 St", "2000", "D", "127.0.0.1", "AU"),
                helper.ProcessLivePaymentWithBeagleAndCVN(1m, "J", "4444333322221111", "123", "127.0.0.1", "AU", 12, 2030, "INV")
            };

            foreach (PaymentResponse response in responses)
            {
                Assert.False(response.Status);
                Assert.Equal("eWay Customer ID not specified", response.Error);
                Assert.Null(response.RequestData);
            }
        }

        [Fact]
        public void ProcessLivePayment_IsAnsweredByTheLiveGateway()
        {
            PaymentResponse response = helper.ProcessLivePayment(30m, "Jane Citizen", "4444333322221111", 12, 2030, "INV-3");

            AssertDeclined(response, 30m, "INV-3", ProcessingUri.LiveGatewayWithoutCVN);
            Assert.Equal("11112222", response.RequestData.EwayCustomerID);
        }

        [Fact]
        public void ProcessLivePaymentWithCVN_IsAnsweredByTheLiveCvnGateway()
        {
            PaymentResponse response = helper.ProcessLivePaymentWithCVN(40m, "Jane Citizen", "4444333322221111", "123", 12, 2030, "INV-4");

            AssertDeclined(response, 40m, "INV-4", ProcessingUri.LiveGatewayWithCVN);
            Assert.Equal("123", response.RequestData.CVN);
        }

        [Fact]
        public void ProcessLivePaymentWithCVN_WithCustomerDetails_TrimsAndCutsFields()
        {
            PaymentResponse response = helper.ProcessLivePaymentWithCVN(50m, "  Jane Citizen  ", "4444333322221111", " 12345 ",
                12, 2030, "INV-5", "Jane", null, "jane@example.com", " 1 George St ", "2000123456", null, "127.0.0.1", "AU");

            AssertDeclined(response, 50m, "INV-5", ProcessingUri.LiveGatewayWithCVN);
            PaymentRequest request = response.RequestData;
            // Values are trimmed and then cut to length: " 12345 " becomes the CVN "1234" and
            // "2000123456" becomes the postal code "200012", while the null last name and invoice
            // description become empty strings.
            Assert.Equal("Jane Citizen", request.CardHoldersName);
            Assert.Equal("1234", request.CVN);
            Assert.Equal("1 George St", request.CustomerAddress);
            Assert.Equal("200012", request.CustomerPostalCode);
            Assert.Equal(string.Empty, request.CustomerLastName);
            Assert.Equal(string.Empty, request.InvoiceDescription);
        }

        [Fact]
        public void ProcessLivePaymentWithBeagleAndCVN_ReadsApprovalAndScore()
        {
            gateway.Approve = true;
            gateway.BeagleScore = 42.5m;

            PaymentResponse response = helper.ProcessLivePaymentWithBeagleAndCVN(60m, "Jane Citizen", "4444333322221111", "123", "127.0.0.1", "AU", 12, 2030, "INV-6");

            Assert.True(response.Status);
            Assert.Equal(42.5m, response.BeagleScore);
            Assert.Equal(0m, response.ReturnAmount);
            Assert.NotEqual(string.Empty, response.AuthorisationCode);
            Assert.Equal(ProcessingUri.LiveGatewayWithBeagleAndCVN, response.ProcessingUrl);
            // The IP address and billing country are written next to each other, in this order.
            Assert.Contains("<ewayCustomerIPAddress>127.0.0.1</ewayCustomerIPAddress><ewayCustomerBillingCountry>AU</ewayCustomerBillingCountry>", response.RequestData.ToXml());
        }

        [Fact]
        public void ProcessPayment_OnStoredTransactions_EchoesTransactionNumber()
        {
            PaymentRequest request = new PaymentRequest("11112222", 70m, "Jane Citizen", "4444333322221111", 12, 2030, "INV-7");
            request.TransactionNumber = "T-7";

            PaymentResponse response = helper.ProcessPayment(ProcessingUri.LiveGatewayForStoredTransactions, request);

            AssertDeclined(response, 70m, "INV-7", ProcessingUri.LiveGatewayForStoredTransactions);
            Assert.Equal("T-7", response.TransactionNumber);
            Assert.NotEqual(string.Empty, response.TransactionReference);
        }

        [Fact]
        public void ProcessPayment_ReportsServerAndTransportErrors()
        {
            PaymentRequest request = new PaymentRequest("11112222", 1m, "Jane Citizen", "4444333322221111", 12, 2030, "INV-8");

            PaymentResponse notFound = helper.ProcessPayment(ProcessingUri.BaseUri + "/gateway/missing.asp", request);
            Assert.False(notFound.Status);
            Assert.Equal("Page not found: /gateway/missing.asp", notFound.Error);

            // FreePort has already closed this port, so the connection fails; the helper then
            // gives an error starting with "Error: " and keeps the very request it tried to send.
            PaymentResponse unreachable = helper.ProcessPayment("http://127.0.0.1:" + FreePort() + "/gateway/xmlpayment.asp", request);
            Assert.False(unreachable.Status);
            Assert.StartsWith("Error: ", unreachable.Error);
            Assert.Same(request, unreachable.RequestData);
        }
    }
}
