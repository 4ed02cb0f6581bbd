/*
 * Shows a spinner with a dark backdrop while service requests run, hooked to the start and finish
 * events of ServicesEventManager. Requests whose name contains "getMessages" or "getClubData" show
 * nothing. Any finish hides both objects, because no count is kept of requests still open.
 */
using UnityEngine;
using UnityEngine.UI;

public class FooterSpinner : MonoBehaviour
{

    public Image spinner;
    public GameObject bg_dark;

    void OnEnable()
    {
        ServicesEventManager.ServiceRequestDidStart += OnRequestDidStart;
        ServicesEventManager.ServiceRequestDidFinish += OnRequestDidFinish;
    }

    void OnDisable()
    {
        ServicesEventManager.ServiceRequestDidStart -= OnRequestDidStart;
        ServicesEventManager.ServiceRequestDidFinish -= OnRequestDidFinish;
    }

    void OnRequestDidStart(string data)
    {
        // Unity's overloaded null check treats destroyed objects as null, so these tests keep the
        // handler from touching a component or child that was destroyed while still subscribed.
        if (
                this != null
            &&
                this.gameObject != null
            &&
                spinner != null 
            && 
                spinner.gameObject != null
            &&
                bg_dark != null
            &&
                bg_dark.gameObject != null
            &&
                !data.Contains("getMessages")
            &&
                !data.Contains("getClubData")
        ){
            spinner.gameObject.SetActive(true);
            bg_dark.SetActive(true);
        }
    }

    void OnRequestDidFinish(string data)
    {
        if (
                this != null
            &&
                this.gameObject != null
            &&
                spinner != null
            &&
                spinner.gameObject != null
            &&
                bg_dark != null
            &&
                bg_dark.gameObject != null
        ){
            spinner.gameObject.SetActive(false);
            this.bg_dark.SetActive(false);
        }
    }
}
