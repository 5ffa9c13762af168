/*
 * Demo console program that points the gateway client at the address given first, then makes one
 * test payment with a card verification number and one live payment, printing the main fields of
 * each answer.
 */
using System;
using EWayAPI;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Arguments: the gateway's base address, then the eWay customer ID (empty when not given).
        /// </summary>
        public static void Main(string[] args)
        {
            // Set before any payment call, because the gateway addresses the helper posts to are
            // built on this base; a missing first argument throws here.
            ProcessingUri.BaseUri = args[0];
            // Without a second argument the customer ID is empty, so the live payment fails
            // locally with "eWay Customer ID not specified" and nothing is sent, while the test
            // payment still goes out.
            EWayHelper helper = new EWayHelper(args.Length > 1 ? args[1] : string.Empty);

            Print("Test payment with CVN", helper.ProcessTestPaymentWithCVN(10.50m, "Jane Citizen", "4444333322221111", "123", 12, 2030, "INV-1001"));
            Print("Live payment", helper.ProcessLivePayment(25.00m, "Jane Citizen", "4444333322221111", 12, 2030, "INV-1002"));
        }

        private static void Print(string title, PaymentResponse response)
        {
            Console.WriteLine(title + ":");
            Console.WriteLine("  Status: " + response.Status);
            Console.WriteLine("  Error: " + response.Error);
            Console.WriteLine("  ReturnAmount: " + response.ReturnAmount);
            Console.WriteLine("  Option1: " + response.Option1);
            Console.WriteLine("  TransactionReference: " + response.TransactionReference);
        }
    }
}
