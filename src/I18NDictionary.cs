using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// The game's texts in the current language, as the server sends them in "textos": an object of
/// sections, each an object of key to text, e.g. {"info":{"user_level":"Level"}}. Every label asks
/// for its text by section and key, and gets the default text (or the key itself) when the server
/// has none.
/// </summary>
public static class I18NDictionary
{
    // The texts last received from the server. Null until the first InitServer.
    private static JSONNode texts;

    // "section/key" of the missing texts already reported to the server, so each is sent once.
    private static HashSet<string> reportedKeys = new HashSet<string>();

    /// <summary>
    /// Loads the texts of getData, register or a language change. A new load replaces every text
    /// of the previous one, so keys the new language lacks fall back to their defaults.
    /// </summary>
    public static void InitServer(JSONNode textos)
    {
        texts = textos;
    }

    /// <summary>
    /// Returns the server's text for the key of the section. Without one it returns defaultText,
    /// or the key when defaultText is null, so the result is never null. A missing key is reported
    /// to the server once when Config.sendNewTextsToBackend is on.
    /// </summary>
    public static string Get(string section, string key, string defaultText = null)
    {
        string text = Find(section, key);
        if (text != null)
        {
            return text;
        }

        ReportNewText(section, key, defaultText);

        if (defaultText != null)
        {
            return defaultText;
        }

        return key != null ? key : string.Empty;
    }

    // The server's text, or null when the texts, the section or the key are missing. A section or
    // key that is not an object (a plain string) indexes to C# null, which also counts as missing.
    private static string Find(string section, string key)
    {
        if (texts == null || section == null || key == null)
        {
            return null;
        }

        JSONNode sectionNode = texts[section];
        if (sectionNode == null)
        {
            return null;
        }

        JSONNode textNode = sectionNode[key];
        if (textNode == null || string.IsNullOrEmpty(textNode.Value))
        {
            return null;
        }

        return textNode.Value;
    }

    // Sends Utils/setNewText for a key the loaded texts lack. Nothing is sent before the texts are
    // loaded, because then every key is missing.
    private static void ReportNewText(string section, string key, string defaultText)
    {
        if (!Config.sendNewTextsToBackend || texts == null || section == null || key == null)
        {
            return;
        }

        // UtilsServices.SetNewText is static and sends through the shared Services.instance.
        if (Services.instance == null)
        {
            return;
        }

        if (!reportedKeys.Add(section + "/" + key))
        {
            return;
        }

        UtilsServices.SetNewText(section, key, defaultText != null ? defaultText : string.Empty);
    }
}
