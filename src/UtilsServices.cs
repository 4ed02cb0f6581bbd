/*
 * Posts utility requests to the server: registering a new text entry under a section and key, and
 * reporting an error string. Both callbacks ignore the reply.
 */
using CompleteProject;
using System;
using System.Collections.Generic;
using UnityEngine;

public class UtilsServices : Services
{
    static Action<SimpleJSON.JSONNode> bve;
    private void Awake()
    {
        observer = new Dictionary<Events, List<ActionConditional>>();
        instance = this;
    }

    /// <summary>
    /// Static, so the request goes through whatever object Services.instance holds when it is
    /// called, and each Services subclass's Awake overwrites that.
    /// </summary>
    public static void SetNewText(string section, string key, string defaultText)
    {
        WWWForm form = new WWWForm();

        form.AddField("section", section);
        form.AddField("key", key);
        form.AddField("text", defaultText);

        string controller = "Utils";
        string endpoint = "setNewText";

        Services.instance.GetService(controller, endpoint, form, SetNewTextCB);
    }

    public static void SetNewTextCB(SimpleJSON.JSONNode response)
    {
    }

    /// <summary>
    /// Instance method: unlike SetNewText, it sends through this object rather than through
    /// Services.instance.
    /// </summary>
    public void LogError(string data)
    {
        WWWForm form = new WWWForm();

        form.AddField("data", data);

        string controller = "Utils";
        string endpoint = "reportError";

        GetService(controller, endpoint, form, new Action<SimpleJSON.JSONNode>(LogErrorCB));
    }

    public void LogErrorCB(SimpleJSON.JSONNode response)
	{
	}
}
