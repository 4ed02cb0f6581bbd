/*
 * Drives the startup loading screen. It waits for four readiness flags (web services, Facebook,
 * images and Photon) and shows their share as an animated progress bar. It then loads Home for a
 * usable user, or registers a new one, whose completion loads the Tutorial scene. The flags are
 * set by event handlers subscribed in OnEnable and by the Facebook init callback.
 * CheckReadyToGoHome polls the flags and restarts the bar animation whenever the share changes,
 * while a separate coroutine slides the keeper graphic during the wait.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class LoadingManager : MonoBehaviour
{
    public static Services service;
    private bool isPhotonReady;
    private bool isFacebookReady;
    private bool isServicesReady;
    private bool loadHome;
    private bool isImagesReady;
    public Slider progressBarSlider;
    public TextMeshProUGUI progressText;

    public GameObject keeper;

    private IEnumerator routine;
    /// <summary>
    /// The last value the bar was sent toward. Its start of 0.025 differs from the first computed
    /// 0, so the bar animates on the first poll.
    /// </summary>
    private float targetProgress = 0.025f;

    // Use this for initialization
    void Start()
    {
        PlayerPrefs.SetInt("didShowSlotsWindow", 0);
        Services.instance.getURL();
        FacebookFacade.Init(OnFacebookInit);
        
        StartCoroutine(CheckReadyToGoHome());

        service = FindObjectOfType<Services>();
        StartCoroutine(LerpKeeper());
        progressText.text = "0%";
        
        Application.targetFrameRate = 30;

        // Inicializacion de Tellevik!
        Tellevik.instance.Init(true);
    }

	private void OnEnable()
	{
        LoadingEventManager.GetDataDidFinish += OnGetDataDidFinish;
        LoadingEventManager.ImageLoadingDidFinish += OnImageLoadingDidFinish;
        LoadingEventManager.RegisterDidFinish += OnRegisterDidFinish;
    }

    private void OnDisable()
    {
        LoadingEventManager.GetDataDidFinish -= OnGetDataDidFinish;
        LoadingEventManager.ImageLoadingDidFinish -= OnImageLoadingDidFinish;
        LoadingEventManager.RegisterDidFinish -= OnRegisterDidFinish;
    }

    private void OnGetDataDidFinish(bool hasUser)
    {
        isServicesReady = true;
        loadHome = hasUser;
        // hasUser decides between Home and registration. A user with no name who never started the
        // tutorial goes to registration too; PlayerPrefs.GetInt gives 0 when tutorial_started was
        // never saved.
        if (loadHome && PlayerPrefs.GetInt("tutorial_started") <= 0 && string.IsNullOrEmpty(User.name))
        {
            loadHome = false;
        }
        if (Config.isOfflineMode)
        {
            isPhotonReady = true;
        }
        else
        {
            isPhotonReady = true;
            PhotonManager.instance.Init();
        }
    }

    private void OnImageLoadingDidFinish()
    {
        isImagesReady = true;
    }

    public void SetPhotonReady(bool ready = true)
    {
        isPhotonReady = ready;
    }

    float GetProgress()
    {
        // Each flag adds a quarter, so two flags set give 0.5.
        int elements = 4; // Services web, Facebook, Images and Photon
        float completed = 0f;
        if (isPhotonReady) completed++;
        if (isFacebookReady) completed++;
        if (isServicesReady) completed++;
        if (isImagesReady) completed++;
        return (float)completed / elements;
    }

    IEnumerator CheckReadyToGoHome()
    {
        // Checks every 0.2 s until all four flags are set.
        while (!isPhotonReady || !isFacebookReady || !isServicesReady || !isImagesReady)
        {
            yield return new WaitForSeconds(0.2f);
            float progress = GetProgress();
            if (progress != targetProgress)
            {
                Debug.Log("Loading: #isPhotonReady " + isPhotonReady + " #isFacebookReady " + isFacebookReady + " #isServicesReady " + isServicesReady + " #isImagesReady " + isImagesReady);
                // Snaps the bar to the previous target before animating, so an unfinished
                // animation does not leave it between two values.
                progressBarSlider.value = targetProgress;
                if (routine != null)
                {
                    StopCoroutine(routine);
                }
                // StartCoroutine runs UpdateProgressBar up to its first yield at once, so it reads
                // the old targetProgress as its start before the next line updates it. Example: a
                // change from 0.25 to 0.5 animates from 0.25 up to 0.5 over 0.3 s.
                routine = UpdateProgressBar(GetProgress());
                StartCoroutine(routine);
                targetProgress = progress;
            }
        }
        // This 0.3 s equals UpdateProgressBar's duration, letting the last animation finish before
        // the scene changes.
        yield return new WaitForSeconds(0.3f);
        if (loadHome)
        {
            SceneManager.LoadSceneAsync("Home");
        }
        else
        {
            // Registers a new user with the system language. The scene change then waits for
            // LoadingEventManager.RegisterDidFinish, which is handled in OnRegisterDidFinish.
            service.registerNewUser("", Config.GetLanguageISO(Application.systemLanguage.ToString()), "", "", "");
        }
    }
    private void OnRegisterDidFinish()
    {
        EventManager.SceneLoadingStartedEvent();
        SceneManager.LoadScene("Tutorial");
    }

    public void OnFacebookInit()
    {
        isFacebookReady = true;
        FacebookFacade.Activate();
    }

    IEnumerator UpdateProgressBar(float progress)
    {
        // Starts from targetProgress as it stands when the coroutine begins.
        float currentValue = targetProgress;
        float valueDiff = progress - currentValue;
        float t = Time.time;
        float duration = 0.3f;
        float timeCompleted = 0;
        float percentCompleted = 0;
        while (percentCompleted < 1)
        {
            timeCompleted = Time.time - t;
            // percentCompleted grows with Time.time and can pass 1 on the last frame.
            percentCompleted = timeCompleted / duration;
            progressBarSlider.value = currentValue + percentCompleted  * valueDiff;
            progressText.text = ((int)(progressBarSlider.value * 100)).ToString() + "%";
            yield return new WaitForEndOfFrame();
        }
        // Sets the exact target, since the last frame can overshoot it.
        progressBarSlider.value = progress;
    }

    IEnumerator LerpKeeper() {
        // Moves the keeper's x from its start toward -5 over 15 s, but never below 0.025, so it
        // stops there. Example: from x 2 the step is -7, and x reaches 0.025 after about 4.2 s and
        // then stays.
        float targetX = -5;
        float currentX = keeper.transform.localPosition.x;
        float stepX = targetX - currentX;
        float t = Time.time;
        float duration = 15;
        float percentCompleted = 0f;
        float aux = 0;
        while(percentCompleted < 1)
        {
            float timeCompleted = Time.time - t;
            percentCompleted = timeCompleted / duration;
            aux = currentX + percentCompleted * stepX;
            if(aux < 0.025f)
            {
                aux = 0.025f;
            }
            keeper.transform.localPosition = new Vector3(aux, keeper.transform.localPosition.y, keeper.transform.localPosition.z);
            yield return new WaitForEndOfFrame();
        }
    }
}
