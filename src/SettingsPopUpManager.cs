/*
 * Runs the settings popup: it shows the user id and app version, the Facebook login state, the
 * music and effects toggles, and a language picker. Start reflects the stored settings without
 * raising events. The public *Btn methods raise a settings-changed event, persist the new state
 * through Config, then restyle the buttons. Each toggle is a pair of buttons: the one matching the
 * current state is greyed and non-interactable, and the other stays usable. Language choices map
 * by index between the languages array and language codes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;

public class SettingsPopUpManager : MonoBehaviour
{
    public Button facebookButton, languageButton;
    public Sprite buttonMusicEnabled, buttonMusicDisabled, buttonFacebookLogin, buttonFacebookLogOut;
    public Color buttonMusicEnabledTextColor, buttonMusicDisabledTextColor, buttonfacebookLoginTextColor, buttonfacebookLogOutTextColor;
    public Material enabledText, disabledText, loginText, logoutText;
    public Image[] languages;
    public Sprite selectedLanguage, unselectedLanguage, overLanguage;
    public Color unselectedLanguageTextColor, overLanguageTextColor;
    public GameObject selectLanguage;

    public GameObject popUpSettings;
    public TextMeshProUGUI userId, version;

    public Button musicOnButton, musicOffButton, effectsOnButton, effectsOffButton;

    static Dictionary<string, int> bqc;
    void Start()
    {
        userId.text = User.id.ToString();
        version.text = Application.version;

        // Runs before updateSelectedImage, which copies the selected entry's label onto
        // languageButton.
        updateLanguageTexts();
        updateUnselectedImages();

        // Unknown language codes fall back to index 0, the same as "en".
        int index=GetLanguageIndex(Config.language);
        updateSelectedImage(index);

        SetEffectsButtons();
        SetSoundButtons();

        // The picker starts hidden; languageBtn opens it.
        selectLanguage.SetActive(false);
    }

    void updateLanguageTexts()
    {
        foreach (Image i in languages)
        {
            i.GetComponentInChildren<I18N>().ExternalStart();
        }
    }

    public void CloseBtn()
    {
        // Re-enables section swiping; deactivePopUp leaves that flag unchanged.
        SectionManager.canSwipeSection = true;
        popUpSettings.SetActive(false);
    }

    public void Init()
    {

        // Treated as logged out when there is no Facebook session or no stored Facebook id.
        if (!FacebookFacade.IsLoggedIn() || string.IsNullOrEmpty(User.idFB))
        {
            FacebookLogOut();
        }
        else
        {
            FacebookLogIn();
        }
    }

    public void OpenSupport()
    {
        Application.OpenURL("https://helpdesk.example/");
    }

    public void FacebookLogIn()
    {
        // Gives the button its logged-in look: the log-out sprite, label and material.
        facebookButton.image.sprite = buttonFacebookLogOut;

        facebookButton.GetComponentInChildren<TextMeshProUGUI>().text = "FACEBOOK LOG OUT";
        facebookButton.GetComponentInChildren<TextMeshProUGUI>().fontMaterial = logoutText;
    }


    public void FacebookLogOut()
    {
        // Gives the button its logged-out look: the login sprite, label and material.
        facebookButton.image.sprite = buttonFacebookLogin;

        facebookButton.GetComponentInChildren<TextMeshProUGUI>().text = "FACEBOOK LOGIN";
        facebookButton.GetComponentInChildren<TextMeshProUGUI>().fontMaterial = loginText;
    }

    /// <summary>
    /// MusicOn turns sound off. It clears Config.soundEnabled and calls soundClose on any
    /// MusicManager in the scene. It then greys out musicOnButton and makes musicOffButton usable.
    /// </summary>
    void MusicOn()
    {
        Config.soundEnabled = false;

        MusicManager _MusicManager = GameObject.FindObjectOfType<MusicManager>();
        if (_MusicManager != null)
        {
            _MusicManager.soundClose();
        }

        musicOffButton.interactable = true;
        musicOffButton.image.sprite = buttonMusicEnabled;
        musicOffButton.GetComponentInChildren<TextMeshProUGUI>().fontMaterial = enabledText;

        musicOnButton.interactable = false;
        musicOnButton.image.sprite = buttonMusicDisabled;
        musicOnButton.GetComponentInChildren<TextMeshProUGUI>().fontMaterial = disabledText;
    }

    /// <summary>
    /// Mirror of MusicOn: it sets soundEnabled, calls soundOpen and swaps which button is greyed.
    /// </summary>
    void MusicOff()
    {

        Config.soundEnabled = true;

        MusicManager _MusicManager = GameObject.FindObjectOfType<MusicManager>();
        if (_MusicManager != null)
        {
            _MusicManager.soundOpen();
        }

        musicOffButton.interactable = false;
        musicOffButton.image.sprite = buttonMusicDisabled;
        musicOffButton.GetComponentInChildren<TextMeshProUGUI>().fontMaterial = disabledText;

        musicOnButton.interactable = true;
        musicOnButton.image.sprite = buttonMusicEnabled;
        musicOnButton.GetComponentInChildren<TextMeshProUGUI>().fontMaterial = enabledText;
    }
    /// <summary>
    /// Same pattern for effects, but with no MusicManager call: it clears effectsEnabled and greys
    /// out effectsOnButton.
    /// </summary>
    void EffectsOn()
    {
        Config.effectsEnabled = false;

        effectsOffButton.interactable = true;
        effectsOffButton.image.sprite = buttonMusicEnabled;
        effectsOffButton.GetComponentInChildren<TextMeshProUGUI>().fontMaterial = enabledText;

        effectsOnButton.interactable = false;
        effectsOnButton.image.sprite = buttonMusicDisabled;
        effectsOnButton.GetComponentInChildren<TextMeshProUGUI>().fontMaterial = disabledText;
    }

    /// <summary>
    /// Sets effectsEnabled and greys out effectsOffButton.
    /// </summary>
    void EffectsOff()
    {

        Config.effectsEnabled = true;

        effectsOffButton.interactable = false;
        effectsOffButton.image.sprite = buttonMusicDisabled;
        effectsOffButton.GetComponentInChildren<TextMeshProUGUI>().fontMaterial = disabledText;

        effectsOnButton.interactable = true;
        effectsOnButton.image.sprite = buttonMusicEnabled;
        effectsOnButton.GetComponentInChildren<TextMeshProUGUI>().fontMaterial = enabledText;
    }

    public void facebookBtn()
    {
        // Uses the same logged-out test as Init. If logged out, it starts a login and keeps the
        // login look. Otherwise it shows the log-out look and logs out through
        // FacebookFacade.LogoutAndGoHome.
        if (!FacebookFacade.IsLoggedIn() || string.IsNullOrEmpty(User.idFB))
        {
            FacebookFacade _FacebookFacade = GameObject.FindObjectOfType<FacebookFacade>();
            _FacebookFacade.DoLogin(false);
            FacebookLogOut();
        }
        else
        {
            FacebookLogIn();

            if (!string.IsNullOrEmpty(User.idFB))
            {
                FacebookFacade.LogoutAndGoHome();
            }
        }


    }


    public void MusicOnBtn()
    {
        // The order is: raise the change event, persist the new state, then restyle; false here
        // means sound off.
        EventManager.SoundSettingsChangedEvent(false);
        Config.SetSoundState(false);
        MusicOn();
    }

    public void MusicOffBtn()
    {
        // Passes true, so listeners and Config receive sound on.
        EventManager.SoundSettingsChangedEvent(true);
        Config.SetSoundState(true);
        MusicOff();
    }

    public void EffectsOnBtn()
    {
        // Same three steps for effects, passing false.
        EventManager.EffectsSettingsChangedEvent(false);
        Config.SetEffectsState(false);
        EffectsOn();
    }

    public void EffectsOffBtn()
    {
        EventManager.EffectsSettingsChangedEvent(true);
        Config.SetEffectsState(true);
        EffectsOff();
    }



    public void languageBtn()
    {
        selectLanguage.SetActive(true);
    }

    void updateSelectedImage(int index)
    {
        // Copies the chosen entry's label onto languageButton. It then sets that entry to 24 pt
        // and white, against 18 pt and unselectedLanguageTextColor for the rest.
        languageButton.GetComponentInChildren<TextMeshProUGUI>().text = languages[index].GetComponentInChildren<TextMeshProUGUI>().text;
        languages[index].sprite = selectedLanguage;
        languages[index].GetComponentInChildren<TextMeshProUGUI>().fontSize = 24;
        languages[index].GetComponentInChildren<TextMeshProUGUI>().color = Color.white;
    }

    void updateUnselectedImages()
    {
        foreach (Image i in languages)
        {
            i.sprite = unselectedLanguage;
            i.GetComponentInChildren<TextMeshProUGUI>().fontSize = 18;
            i.GetComponentInChildren<TextMeshProUGUI>().color = unselectedLanguageTextColor;
        }
    }

    public void languageSelect(int index)
    {
        // Resetting every entry first clears the previous highlight; calling these two in reverse
        // order would wipe the new one.
        updateUnselectedImages();
        updateSelectedImage(index);

        // Indexes 0–8 map to en, fr, pt, es, it, de, ar, hr, tr. This list must stay in step with
        // GetLanguageIndex and with the order of the languages array, since the same index picks
        // the highlighted entry. Any other index changes no language.
        switch (index)
        {
            case 0:
                {
                    Services.instance.ChangeLanguage("en");
                }
                break;
            case 1:
                {
                    Services.instance.ChangeLanguage("fr");
                }
                break;
            case 2:
                {
                    Services.instance.ChangeLanguage("pt");
                }
                break;
            case 3:
                {
                    Services.instance.ChangeLanguage("es");
                }
                break;
            case 4:
                {
                    Services.instance.ChangeLanguage("it");
                }
                break;
            case 5:
                {
                    Services.instance.ChangeLanguage("de");
                }
                break;
            case 6:
                {
                    Services.instance.ChangeLanguage("ar");
                }
                break;
            case 7:
                {
                    Services.instance.ChangeLanguage("hr");
                }
                break;
            case 8:
                {
                    Services.instance.ChangeLanguage("tr");
                }
                break;
        }
        selectLanguage.SetActive(false);
    }

    public int GetLanguageIndex(string lang) {

        switch (lang)
        {
            case "en":
                {
                    return 0;
                }
            case "fr":
                {
                    return 1;
                }
            case "pt":
                {
                    return 2;
                }
            case "es":
                {
                    return 3;
                }
            case "it":
                {
                    return 4;
                }
            case "de":
                {
                    return 5;
                }
            case "ar":
                {
                    return 6;
                }
            case "hr":
                {
                    return 7;
                }
            case "tr":
                {
                    return 8;
                }
        }

        // Any code not listed, including null, returns 0, which is also the index for "en".
        return 0;
    }

    public void deactivePopUp()
    {
        // If the picker is open, only the picker closes; otherwise the whole popup closes.
        // PopupEvent fires in either case.
        if (selectLanguage.GetActive())
        {
            selectLanguage.SetActive(false);
        }
        else
        {
            popUpSettings.SetActive(false);
        }

        HomeEventManager.PopupEvent();
    }

    /// <summary>
    /// Resets every entry to the unselected look, then gives the entry at index the overLanguage
    /// sprite.
    /// </summary>
    public void test(int index)
    {
        updateUnselectedImages();
        languages[index].sprite = overLanguage;
    }

    public void SetSoundButtons()
    {
        // Calls only the private restyle methods, so loading settings raises no change event and
        // does not call Config.SetSoundState.
        if (Config.IsSoundEnabled())
        {
            this.MusicOff();
        }
        else
        {
            this.MusicOn();
        }
    }

    public void SetEffectsButtons()
    {
        if (Config.IsEffectsEnabled())
        {
            this.EffectsOff();
        }
        else
        {
            this.EffectsOn();
        }
    }
}
