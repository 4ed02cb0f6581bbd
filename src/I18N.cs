using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Translates the label it sits beside (a Text or a TextMeshProUGUI). The key is looked up in the
/// section set in the inspector, and the label shows prefix + text + " " + suffix, e.g. "Level 3"
/// for setKey("user_level", "3") in section "info".
/// </summary>
public class I18N : MonoBehaviour {

    // Section of the texts that holds the key, e.g. "info", "buttons", "endgame"
    public string section = "info";

    // Key of the text in the section
    public string key;

    // Set by setKey; the first is put before the text and the second after it, behind a space
    private string prefix = string.Empty;
    private string suffix = string.Empty;

    // The label's own text from the scene, used as the default for the inspector key
    private string sceneKey;
    private string sceneText;

    // True once setKey has run; the label's text is then no longer the scene's own
    private bool keySetByCode;

    private Text label;
    private TextMeshProUGUI labelTMP;

    void Awake()
    {
        FindLabel();
        // setKey may run on an inactive object before its Awake; its text is not the scene's then.
        if (!keySetByCode)
        {
            sceneKey = key;
            sceneText = GetLabelText();
        }
    }

    void Start()
    {
        UpdateText();
    }

    /// <summary>
    /// Translates the label again, e.g. after the texts of a new language are loaded.
    /// </summary>
    public void ExternalStart()
    {
        UpdateText();
    }

    public void setKey(string key)
    {
        setKey(string.Empty, key, string.Empty);
    }

    public void setKey(string key, string suffix)
    {
        setKey(string.Empty, key, suffix);
    }

    public void setKey(string prefix, string key, string suffix)
    {
        this.prefix = prefix;
        this.key = key;
        this.suffix = suffix;
        keySetByCode = true;
        UpdateText();
    }

    // Writes the translated text into the label. An empty key leaves the scene's text as it is.
    void UpdateText()
    {
        if (string.IsNullOrEmpty(key))
        {
            return;
        }

        // The scene's text is the default only for the key it was written for.
        string defaultText = null;
        if (key == sceneKey && !string.IsNullOrEmpty(sceneText))
        {
            defaultText = sceneText;
        }

        string text = I18NDictionary.Get(section, key, defaultText);

        if (!string.IsNullOrEmpty(prefix))
        {
            text = prefix + text;
        }
        if (!string.IsNullOrEmpty(suffix))
        {
            text = text + " " + suffix;
        }

        SetLabelText(text);
    }

    void FindLabel()
    {
        if (label == null && labelTMP == null)
        {
            label = GetComponent<Text>();
            labelTMP = GetComponent<TextMeshProUGUI>();
        }
    }

    string GetLabelText()
    {
        if (labelTMP != null)
        {
            return labelTMP.text;
        }
        if (label != null)
        {
            return label.text;
        }
        return null;
    }

    void SetLabelText(string text)
    {
        FindLabel();
        if (labelTMP != null)
        {
            labelTMP.text = text;
        }
        if (label != null)
        {
            label.text = text;
        }
    }
}
