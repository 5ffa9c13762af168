/*
 * Checks the XML that PaymentRequest builds: that it parses, that constructor values appear in the
 * gateway's formats, and that the optional CVN and Beagle fields appear only once they are set.
 */
using System.Xml.Linq;
using EWayAPI;
using Xunit;

namespace EWayAPI.Tests
{
    public class PaymentRequestTests
    {
        private static PaymentRequest NewRequest()
        {
            // The name holds & and < so that parsing succeeds only if ToXml escapes them; Value
            // then gives back the raw text.
            return new PaymentRequest("12345678", 10.99m, "Tom & <Jerry>", "4444333322221111", 5, 2030, "INV-1");
        }

        [Fact]
        public void ToXml_WritesConstructorFieldsAsWellFormedXml()
        {
            XElement xml = XElement.Parse(NewRequest().ToXml());

            Assert.Equal("12345678", xml.Element("ewayCustomerID").Value);
            // The amount goes out in cents and the expiry as two digits each: 10.99 becomes 1099,
            // month 5 becomes 05 and year 2030 becomes 30.
            Assert.Equal("1099", xml.Element("ewayTotalAmount").Value);
            Assert.Equal("05", xml.Element("ewayCardExpiryMonth").Value);
            Assert.Equal("30", xml.Element("ewayCardExpiryYear").Value);
            Assert.Equal("INV-1", xml.Element("ewayOption1").Value);
            Assert.Equal("Tom & <Jerry>", xml.Element("ewayCardHoldersName").Value);
        }

        [Fact]
        public void ToXml_SendsCvnAndBeagleFieldsOnlyWhenSet()
        {
            PaymentRequest request = NewRequest();
            // Setting the IP address alone does not make it appear; only after the CVN and the
            // country are also set are all three elements written.
            request.CustomerIPAddress = "127.0.0.1";
            XElement xml = XElement.Parse(request.ToXml());
            Assert.Null(xml.Element("ewayCVN"));
            Assert.Null(xml.Element("ewayCustomerIPAddress"));
            Assert.Null(xml.Element("ewayCustomerBillingCountry"));

            request.CVN = "123";
            request.CustomerBillingCountry = "AU";
            xml = XElement.Parse(request.ToXml());
            Assert.Equal("123", xml.Element("ewayCVN").Value);
            Assert.Equal("127.0.0.1", xml.Element("ewayCustomerIPAddress").Value);
            Assert.Equal("AU", xml.Element("ewayCustomerBillingCountry").Value);
        }
    }
}
