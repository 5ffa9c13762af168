// Stand-in for the eWay XML payment gateway, a billing service that is not rebuilt here.
using System;
using System.Threading;

namespace EWayGateway
{
    public static class Program
    {
        /// <summary>
        /// Serves on the prefix in the first argument until the process is stopped.
        /// </summary>
        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8080/";
            StandInGateway gateway = new StandInGateway(prefix);
            gateway.Start();
            Console.WriteLine("Stand-in eWay gateway declining payments on " + prefix);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
