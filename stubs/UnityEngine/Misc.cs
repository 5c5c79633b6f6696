// Stand-in for the engine API (UnityEngine.Assertions, UnityEngine.Profiling, UnityEngine.Analytics, UnityEngine.Purchasing, UnityEditor): assertions log, profiling is a no-op, analytics logs, billing names only.
using System;
using System.Collections.Generic;

namespace UnityEngine.Assertions
{
    /// <summary>A failed assertion logs an error; nothing is thrown.</summary>
    public static class Assert
    {
        static void Fail(string what, string message) => Debug.LogError("Assertion failed: " + what + (string.IsNullOrEmpty(message) ? "" : " " + message));
        public static void IsTrue(bool condition, string message = null) { if (!condition) Fail("Value was False", message); }
        public static void IsFalse(bool condition, string message = null) { if (condition) Fail("Value was True", message); }
        public static void IsNull(object value, string message = null) { if (!(value is Object o ? o == null : value == null)) Fail("Value was not Null", message); }
        public static void IsNotNull(object value, string message = null) { if (value is Object o ? o == null : value == null) Fail("Value was Null", message); }
        public static void AreEqual<T>(T expected, T actual, string message = null) { if (!EqualityComparer<T>.Default.Equals(expected, actual)) Fail("Values are not equal. Expected: " + expected + " == " + actual, message); }
        public static void AreNotEqual<T>(T expected, T actual, string message = null) { if (EqualityComparer<T>.Default.Equals(expected, actual)) Fail("Values are equal. Expected: " + expected + " != " + actual, message); }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static void BeginSample(string name) { }
        public static void BeginSample(string name, Object targetObject) { }
        public static void EndSample() { }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    /// <summary>Events are logged, not sent.</summary>
    public static class Analytics
    {
        public static bool enabled { get; set; } = true;
        public static AnalyticsResult CustomEvent(string customEventName)
        { Debug.Log("Analytics event: " + customEventName); return AnalyticsResult.Ok; }
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var parts = new List<string>();
            if (eventData != null) foreach (var kv in eventData) parts.Add(kv.Key + "=" + kv.Value);
            Debug.Log("Analytics event: " + customEventName + " {" + string.Join(", ", parts) + "}");
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
}

namespace UnityEditor
{
    /// <summary>Editor state: this is a player, never the editor.</summary>
    public static class EditorApplication
    {
        public static bool isPlaying => true;
        public static bool isPaused { get; set; }
    }
}
