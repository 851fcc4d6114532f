// Stands in for Firebase Analytics (Firebase.Analytics): a logged event is printed to standard error.
using System;
using System.Linq;

namespace Firebase.Analytics
{
    public sealed class Parameter
    {
        readonly string _text;

        /// <summary>
        /// Keeps only the "name=value" text for printing, unlike Firebase, which hands the
        /// parameter to its native SDK.
        /// </summary>
        public Parameter(string name, string value) { _text = name + "=" + value; }
        public Parameter(string name, long value) { _text = name + "=" + value; }
        public Parameter(string name, double value) { _text = name + "=" + value.ToString(System.Globalization.CultureInfo.InvariantCulture); }

        public override string ToString() => _text;
    }

    public static class FirebaseAnalytics
    {
        static bool _enabled = true;

        public static string EventSignUp => "sign_up";
        public static string ParameterVirtualCurrencyName => "virtual_currency_name";
        public static string ParameterValue => "value";

        public static void SetAnalyticsCollectionEnabled(bool enabled) => _enabled = enabled;

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            if (_enabled)
                Console.Error.WriteLine("[Analytics] " + name + (parameters.Length > 0 ? " " + string.Join(" ", parameters.Select(p => p.ToString())) : ""));
        }
    }
}
