// Stand-in for the eWay XML payment gateway, a billing service that is not rebuilt here. It
// declines every payment unless a test's own call sets Approve.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace EWayGateway
{
    /// <summary>
    /// Answers the gateway's six XML endpoints on an http://127.0.0.1:PORT/ prefix.
    /// </summary>
    public class StandInGateway
    {
        private static readonly string[] paths =
        {
            "/gateway/xmltest/TestPage.asp",
            "/gateway_cvn/xmltest/TestPage.asp",
            "/gateway/xmlpayment.asp",
            "/gateway_cvn/xmlpayment.asp",
            "/gateway/xmlstored.asp",
            beaglePath
        };
        private const string beaglePath = "/gateway_cvn/xmlbeagle.asp";
        private HttpListener listener;
        private int trxnReference;
        private bool approve;
        private decimal beagleScore;

        public StandInGateway(string prefix)
        {
            listener = new HttpListener();
            listener.Prefixes.Add(prefix);
        }

        /// <summary>
        /// Payments are declined unless this is set to true.
        /// </summary>
        public bool Approve
        {
            get { return approve; }
            set { approve = value; }
        }

        /// <summary>
        /// Score sent on the Beagle endpoint.
        /// </summary>
        public decimal BeagleScore
        {
            get { return beagleScore; }
            set { beagleScore = value; }
        }

        /// <summary>
        /// Starts answering requests on a background thread.
        /// </summary>
        public void Start()
        {
            listener.Start();
            Thread thread = new Thread(Serve);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            if (!paths.Contains(path))
            {
                Send(context, 404, "Page not found: " + path);
                return;
            }

            XElement request;
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.ASCII))
            {
                request = XElement.Parse(reader.ReadToEnd());
            }

            // The outcome comes only from the Approve flag, and the card, expiry, amount and
            // customer ID are never checked; the live eWay gateway instead decides each payment on
            // its details.
            XElement response = new XElement("ewayResponse",
                new XElement("ewayTrxnStatus", approve ? "True" : "False"),
                new XElement("ewayTrxnError", approve ? "00,Transaction Approved" : "05,Do Not Honour"),
                new XElement("ewayTrxnNumber", (string)request.Element("ewayTrxnNumber")),
                new XElement("ewayTrxnOption1", (string)request.Element("ewayOption1")),
                new XElement("ewayTrxnOption2", (string)request.Element("ewayOption2")),
                new XElement("ewayTrxnOption3", (string)request.Element("ewayOption3")),
                new XElement("ewayReturnAmount", approve ? "0" : (string)request.Element("ewayTotalAmount")));
            // Authorisation codes and references come from one counter shared by all six paths,
            // not from a card issuer as on the live gateway.
            int reference = Interlocked.Increment(ref trxnReference);
            response.Add(new XElement("ewayAuthCode", approve ? reference.ToString("000000") : string.Empty));
            response.Add(new XElement("ewayTrxnReference", reference));
            if (path == beaglePath)
            {
                response.Add(new XElement("ewayBeagleScore", beagleScore));
            }
            Send(context, 200, response.ToString(SaveOptions.DisableFormatting));
        }

        private static void Send(HttpListenerContext context, int statusCode, string body)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(body);
            context.Response.StatusCode = statusCode;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
