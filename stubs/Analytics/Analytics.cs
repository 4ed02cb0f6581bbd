// Stand-ins for the analytics SDKs (Google Analytics plug-in, AppsFlyer, Fabric Crashlytics):
// outside services, not rebuilt; each prints what it is given.
using System.Collections.Generic;
using System.Linq;

public abstract class HitBuilder<T> where T : HitBuilder<T>
{
    protected readonly Dictionary<string, string> fields = new Dictionary<string, string>();

    protected T Set(string name, object value)
    {
        fields[name] = value == null ? "" : value.ToString();
        return (T)this;
    }

    public T SetCustomDimension(int index, string value) { return Set("cd" + index, value); }
    public T SetCustomMetric(int index, string value) { return Set("cm" + index, value); }

    public override string ToString()
    {
        return string.Join(", ", fields.Select(f => f.Key + "=" + f.Value));
    }
}

public class EventHitBuilder : HitBuilder<EventHitBuilder>
{
    public EventHitBuilder SetEventCategory(string value) { return Set("category", value); }
    public EventHitBuilder SetEventAction(string value) { return Set("action", value); }
    public EventHitBuilder SetEventLabel(string value) { return Set("label", value); }
    public EventHitBuilder SetEventValue(long value) { return Set("value", value); }
}

public class ItemHitBuilder : HitBuilder<ItemHitBuilder>
{
    public ItemHitBuilder SetTransactionID(string value) { return Set("transaction", value); }
    public ItemHitBuilder SetName(string value) { return Set("name", value); }
    public ItemHitBuilder SetSKU(string value) { return Set("sku", value); }
    public ItemHitBuilder SetCategory(string value) { return Set("category", value); }
    public ItemHitBuilder SetPrice(double value) { return Set("price", value); }
    public ItemHitBuilder SetQuantity(long value) { return Set("quantity", value); }
    public ItemHitBuilder SetCurrencyCode(string value) { return Set("currency", value); }
}

public class TransactionHitBuilder : HitBuilder<TransactionHitBuilder>
{
    public TransactionHitBuilder SetTransactionID(string value) { return Set("transaction", value); }
    public TransactionHitBuilder SetAffiliation(string value) { return Set("affiliation", value); }
    public TransactionHitBuilder SetRevenue(double value) { return Set("revenue", value); }
    public TransactionHitBuilder SetTax(double value) { return Set("tax", value); }
    public TransactionHitBuilder SetShipping(double value) { return Set("shipping", value); }
    public TransactionHitBuilder SetCurrencyCode(string value) { return Set("currency", value); }
}

public class GoogleAnalyticsV3 : UnityEngine.MonoBehaviour
{
    public void LogScreen(string title) { UnityEngine.Debug.Log("Analytics: screen " + title); }
    /// <summary>
    /// Hits are only written to the Unity console here, while the Google Analytics plug-in sends
    /// them to its service.
    /// </summary>
    public void LogEvent(EventHitBuilder builder) { UnityEngine.Debug.Log("Analytics: event " + builder); }
    public void LogItem(ItemHitBuilder builder) { UnityEngine.Debug.Log("Analytics: item " + builder); }
    public void LogTransaction(TransactionHitBuilder builder) { UnityEngine.Debug.Log("Analytics: transaction " + builder); }
    public void SetUserIDOverride(string userID) { UnityEngine.Debug.Log("Analytics: user " + userID); }
}

public static class AFInAppEvents
{
    public const string PURCHASE = "af_purchase";
    public const string REVENUE = "af_revenue";
    public const string CURRENCY = "af_currency";
}

public static class AppsFlyer
{
    static void Print(string text) { UnityEngine.Debug.Log("AppsFlyer: " + text); }

    public static void setAppsFlyerKey(string key) { Print("key set"); }
    public static void setCustomerUserID(string id) { Print("customer " + id); }
    public static void setCurrencyCode(string code) { Print("currency " + code); }
    /// <summary>
    /// Every device gets the same fixed identifier here, where AppsFlyer returns the one it
    /// assigned to the install.
    /// </summary>
    public static string getAppsFlyerId() { return "appsflyer-standin"; }
    /// <summary>
    /// Nothing is ever called back here, whereas AppsFlyer delivers the conversion data to the
    /// named object's methods.
    /// </summary>
    public static void loadConversionData(string callbackObject, string callbackMethod, string callbackFailedMethod) { Print("conversion data to " + callbackObject); }
    public static void trackEvent(string eventName, string eventValue) { Print(eventName + " " + eventValue); }
    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        Print(eventName + " " + string.Join(", ", eventValues.Select(e => e.Key + "=" + e.Value)));
    }
}

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        public static void SetKeyValue(string key, string value) { UnityEngine.Debug.Log("Crashlytics: " + key + "=" + value); }
        public static void SetUserIdentifier(string identifier) { UnityEngine.Debug.Log("Crashlytics: user " + identifier); }
        /// <summary>
        /// The stack trace is dropped and nothing is reported, while Crashlytics records this as a
        /// non-fatal issue.
        /// </summary>
        public static void RecordCustomException(string name, string reason, string stackTraceString) { UnityEngine.Debug.Log("Crashlytics: " + name + ": " + reason); }
    }
}
