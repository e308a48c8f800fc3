// Stand-ins for the analytics services, Unity Analytics and Firebase Analytics: not rebuilt, they
// log each event with its values.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) =>
            Debug.Log("Analytics " + customEventName + " " + string.Join(" ", eventData.Select(p => p.Key + "=" + p.Value)));
    }
}

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string text;
        public Parameter(string parameterName, long parameterValue) => text = parameterName + "=" + parameterValue;
    }

    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name, params Parameter[] parameters) =>
            UnityEngine.Debug.Log("Firebase " + name + " " + string.Join(" ", parameters.Select(p => p.text)));
    }
}
