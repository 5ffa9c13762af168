/*
 * Feeds PaymentResponse gateway answers as XML strings and checks what each property reads from
 * them. The null request and the URL passed alongside are not checked here. The tests cover a full
 * answer, an empty element next to an element the response does not read, and number parsing under
 * a culture whose decimal separator is a comma.
 */
using System.Globalization;
using EWayAPI;
using Xunit;

namespace EWayAPI.Tests
{
    public class PaymentResponseTests
    {
        [Fact]
        public void ReadsEachFieldOfTheGatewayAnswer()
        {
            PaymentResponse response = new PaymentResponse(
                "<ewayResponse><ewayTrxnStatus>True</ewayTrxnStatus><ewayTrxnError>00,Approved</ewayTrxnError>" +
                "<ewayTrxnNumber>T-1</ewayTrxnNumber><ewayTrxnOption1>a</ewayTrxnOption1><ewayTrxnOption2>b</ewayTrxnOption2>" +
                "<ewayTrxnOption3>c</ewayTrxnOption3><ewayReturnAmount>1050</ewayReturnAmount><ewayAuthCode>123456</ewayAuthCode>" +
                "<ewayTrxnReference>987</ewayTrxnReference><ewayBeagleScore>12.5</ewayBeagleScore></ewayResponse>",
                null, "http://127.0.0.1/");

            Assert.True(response.Status);
            Assert.Equal("00,Approved", response.Error);
            Assert.Equal("T-1", response.TransactionNumber);
            Assert.Equal("a", response.Option1);
            Assert.Equal("b", response.Option2);
            Assert.Equal("c", response.Option3);
            // Amounts arrive in cents, so the 1050 in the answer is read as 10.50.
            Assert.Equal(10.50m, response.ReturnAmount);
            Assert.Equal("123456", response.AuthorisationCode);
            Assert.Equal("987", response.TransactionReference);
            Assert.Equal(12.5m, response.BeagleScore);
        }

        [Fact]
        public void EmptyElementKeepsDefaultAndEchoedRequestFieldIsIgnored()
        {
            // An empty ewayTrxnError gives an empty Error, and ewayCustomerEmail, which no
            // property reads, is skipped without stopping the read of ewayTrxnStatus after it.
            PaymentResponse response = new PaymentResponse(
                "<ewayResponse><ewayTrxnError/><ewayCustomerEmail>jane@example.com</ewayCustomerEmail>" +
                "<ewayTrxnStatus>True</ewayTrxnStatus></ewayResponse>", null, "http://127.0.0.1/");
            Assert.True(response.Status);
            Assert.Equal(string.Empty, response.Error);
        }

        [Fact]
        public void ReadsBeagleScoreWithAPeriodUnderACommaDecimalCulture()
        {
            CultureInfo original = CultureInfo.CurrentCulture;
            CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            // With a comma as the decimal separator and a period as the group separator, a parse
            // that followed the current culture would read 12.5 as 125, so passing shows that the
            // score is read independently of culture.
            comma.NumberFormat.NumberGroupSeparator = ".";
            // CurrentCulture applies to this thread, so the finally block restores the saved
            // culture even when the assert fails, keeping later tests on the thread unaffected.
            CultureInfo.CurrentCulture = comma;
            try
            {
                PaymentResponse response = new PaymentResponse(
                    "<ewayResponse><ewayBeagleScore>12.5</ewayBeagleScore></ewayResponse>", null, "http://127.0.0.1/");
                Assert.Equal(12.5m, response.BeagleScore);
            }
            finally
            {
                CultureInfo.CurrentCulture = original;
            }
        }
    }
}
