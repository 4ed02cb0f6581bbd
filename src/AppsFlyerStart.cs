/*
 * Configures AppsFlyer when the scene starts, reading from an XML text resource. The first child
 * of the first body element becomes the AppsFlyer key. It then requests conversion data and logs
 * the device's AppsFlyer ID.
 */
using UnityEngine;
using System.Xml;

public class AppsFlyerStart : MonoBehaviour
{
    void Start()
    {
        XmlDocument doc = new XmlDocument();
        TextAsset txtAsset = (TextAsset)Resources.Load<TextAsset>("Xml/appsflyer");
        doc.LoadXml(txtAsset.text); // load from file

        XmlNodeList items = doc.GetElementsByTagName("body");

        string appsflyerID = items [0].ChildNodes.Item (0).InnerText;
        string appsflyerDevKey = items [0].ChildNodes.Item (1).InnerText;

        AppsFlyer.setAppsFlyerKey(appsflyerID);
        AppsFlyer.loadConversionData("AppsFlyerTrackerCallbacks", "didReceiveConversionData", "didReceiveConversionDataWithError");

        Debug.Log("AppsFlyerId = " + AppsFlyer.getAppsFlyerId());

    }
}
