// Stands in for the Adjust attribution SDK (com.adjust.sdk): a tracked event is printed.
using System;
using System.Globalization;

namespace com.adjust.sdk
{
    public sealed class AdjustEvent
    {
        internal readonly string Token;
        internal string Revenue = "";
        public AdjustEvent(string eventToken) { Token = eventToken; }
        public void setRevenue(double amount, string currency) => Revenue = " revenue " + amount.ToString(CultureInfo.InvariantCulture) + " " + currency;
    }

    public static class Adjust
    {
        public static void trackEvent(AdjustEvent adjustEvent) => Console.Error.WriteLine("[Adjust] event " + adjustEvent.Token + adjustEvent.Revenue);
    }
}
