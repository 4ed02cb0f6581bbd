/*
 * Dims a main light and brightens a small light placed at a target point, or reverses that,
 * through coroutines that ease both intensities each frame. The field ls records which transition
 * started last. Each loop also ends early once the opposite transition has set ls, so the newer
 * coroutine takes over. The public calls do nothing when effects are disabled or when the lights
 * are not in the opposite state. Start must run before either call, because it caches the Light
 * components of the first two children.
 */
using System.Collections;
using UnityEngine;

public class LightManager : MonoBehaviour
{
    public static LightManager instance;

    public LightState ls;
    public enum LightState { opened, closed, empty };

    /// <summary>
    /// mainLight is child 0 and smallLight is child 1 of this object; both are set in Start.
    /// </summary>
    GameObject mainLight, smallLight;

    Light mainlightComponent, smalllightComponent;

    public float animationSpeed;
    void Awake()
    {
        instance = this;
        // Starting as opened means only closeLights can act first.
        ls = LightState.opened;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Q))
        {
            closeLights(Vector3.zero);
        }
        if (Input.GetKeyDown(KeyCode.W))
        {
            openLights();
        }
    }

    void Start()
    {
        mainLight           = gameObject.transform.GetChild(0).gameObject;
        smallLight          = gameObject.transform.GetChild(1).gameObject;
        mainlightComponent  = mainLight.GetComponent<Light>();
        smalllightComponent = smallLight.GetComponent<Light>();
    }

    public void closeLights(Vector3 target)
    {
        if (!Config.IsEffectsEnabled())
            return;

        if (ls == LightState.opened)
            StartCoroutine(close(target));
    }

    public void openLights()
    {
        if (!Config.IsEffectsEnabled())
            return;

        if (ls == LightState.closed)
            StartCoroutine(open());
    }

    IEnumerator close(Vector3 target)
    {
        ls = LightState.closed;

        // Only x and y follow the target; z is always fixed at 74.
        smallLight.transform.position = new Vector3(target.x,target.y,74);

        smalllightComponent.intensity   = 0f;
        // The loop ends when the main intensity is within 0.01 of 0.2, or when open() has set ls
        // to opened.
        while (!(mainlightComponent.intensity.AlmostEquals(0.2f, 0.01f)) && ls != LightState.opened)
        {
            mainlightComponent.intensity    = Mathf.Lerp(mainlightComponent.intensity, 0.2f, Time.deltaTime * animationSpeed);
            smalllightComponent.intensity   = Mathf.Lerp(smalllightComponent.intensity, 8f, Time.deltaTime * animationSpeed);
            yield return new WaitForEndOfFrame();
        }

        // Snaps to the exact end values, since Lerp alone only approaches them.
        mainlightComponent.intensity = 0.2f;
        smalllightComponent.intensity = 8f;
    }

    IEnumerator open()
    {
        ls = LightState.opened;

        // Begins from the closed values whatever the current intensities are, so an interrupted
        // close jumps to its end state first.
        mainlightComponent.intensity = 0.2f;
        smalllightComponent.intensity = 8f;
        while (!mainlightComponent.intensity.AlmostEquals(0.8f, 0.01f) && ls != LightState.closed)
        {
            mainlightComponent.intensity = Mathf.Lerp(mainlightComponent.intensity, 0.8f, Time.deltaTime * animationSpeed);
            smalllightComponent.intensity = Mathf.Lerp(smalllightComponent.intensity, 0f, Time.deltaTime * animationSpeed);
            yield return new WaitForEndOfFrame();
        }
        mainlightComponent.intensity = 0.8f;
        smalllightComponent.intensity = 0f;
    }
}
