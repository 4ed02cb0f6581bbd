using TMPro;
using UnityEngine;

#if UNITY_EDITOR

using UnityEditor;

#endif

using UnityEngine.UI;
using System.Collections.Generic;

[ExecuteInEditMode]
public class AutoTextChanger : MonoBehaviour
{
    public TMP_FontAsset bold;
    public TMP_FontAsset regular;

    public bool executed = false;
    public bool log = false;

    void Awake()
    {
        executed = true;
        log = true;
    }

    void Update()
    {
        List<Text> textList = new List<Text>();
        transform.parent.GetComponentsInChildren<Text>(true, textList);

        if (!log)
        {
            string r = "Found " + textList.Count + " texts to change";
            foreach (var textItem in textList)
            {
                r += "\n";
                r += GetPath(textItem.gameObject);
            }
            Debug.Log(r);
        }

        log = true;

        if (executed)
        {
            return;
        }

        foreach (var textItem in textList)
        {
            if (textItem.gameObject.GetComponent<TextMeshProUGUI>() == null
                && !textItem.gameObject.name.Contains(" (backup text change)")
                )
            {


                GameObject createdText = Instantiate(textItem.gameObject, textItem.transform.parent);
                createdText.name = textItem.name + " (Mesh Pro)";

                //rename old text
                textItem.name += " (old)";

                bool originalTextActiveValue = textItem.gameObject.activeSelf;

                string originalText = textItem.text;
                Vector3 originalPosition = textItem.rectTransform.localPosition;
                Vector3 originalScale = textItem.rectTransform.localScale;
                Vector2 originalAnchoredPosition = textItem.rectTransform.anchoredPosition;
                Vector2 originalMax = textItem.rectTransform.anchorMax;
                Vector2 originalMin = textItem.rectTransform.anchorMin;
                Vector2 originalOffsetMax = textItem.rectTransform.offsetMax;
                Vector2 originalOffsetMin = textItem.rectTransform.offsetMin;
                TextAnchor originalAlignment = textItem.alignment;
                int originalFontSize = textItem.fontSize;
                Font originalFont = textItem.font;
                bool originalBestFit = textItem.resizeTextForBestFit;
                int originalMinSize = textItem.resizeTextMinSize;
                int originalMaxSize = textItem.resizeTextMaxSize;
                Color originalColor = textItem.color;

                
                DestroyImmediate(createdText.GetComponent<Text>());

                TextMeshProUGUI ctmp = createdText.AddComponent<TextMeshProUGUI>();

                if (ctmp == null)
                {
                    Debug.Log(textItem.gameObject);
                }

                createdText.SetActive(true);

                ctmp.text = originalText;
                ctmp.rectTransform.localPosition = originalPosition;
                ctmp.rectTransform.offsetMax = originalOffsetMax;
                ctmp.rectTransform.offsetMin = originalOffsetMin;
                ctmp.rectTransform.anchoredPosition = originalAnchoredPosition;
                ctmp.rectTransform.anchorMax = originalMax;
                ctmp.rectTransform.anchorMin = originalMin;
                ctmp.rectTransform.localScale = originalScale;
                ctmp.color = originalColor;

                switch (originalFont.ToString())
                {
                    case ("Montserrat-Bold (UnityEngine.Font)"):
                        //assing to bold
                        ctmp.font = bold;
                        break;
                    case ("Montserrat-Regular (UnityEngine.Font)"):
                        //assing to regular
                        ctmp.font = regular;
                        break;
                    default:
                        createdText.gameObject.name += "(put dunno)";
                        Debug.Log(originalFont.ToString());
                        break;
                }

                ctmp.fontSize = originalFontSize;
                ctmp.enableAutoSizing = originalBestFit;
                ctmp.fontSizeMin = originalMinSize;
                ctmp.fontSizeMax = originalMaxSize;
                switch (originalAlignment)
                {
                    case TextAnchor.LowerCenter:
                        ctmp.alignment = TextAlignmentOptions.Bottom;
                        break;
                    case TextAnchor.LowerLeft:
                        ctmp.alignment = TextAlignmentOptions.BottomLeft;
                        break;
                    case TextAnchor.LowerRight:
                        ctmp.alignment = TextAlignmentOptions.BottomRight;
                        break;
                    case TextAnchor.MiddleCenter:
                        ctmp.alignment = TextAlignmentOptions.Center;
                        break;
                    case TextAnchor.MiddleLeft:
                        ctmp.alignment = TextAlignmentOptions.Left;
                        break;
                    case TextAnchor.MiddleRight:
                        ctmp.alignment = TextAlignmentOptions.Right;
                        break;
                    case TextAnchor.UpperCenter:
                        ctmp.alignment = TextAlignmentOptions.Top;
                        break;
                    case TextAnchor.UpperLeft:
                        ctmp.alignment = TextAlignmentOptions.TopLeft;
                        break;
                    case TextAnchor.UpperRight:
                        ctmp.alignment = TextAlignmentOptions.TopRight;
                        break;
                    default:
                        Debug.Log("Aligment of Text unexpected");
                        break;
                }

                if (textItem.verticalOverflow == VerticalWrapMode.Truncate)
                {
                    ctmp.overflowMode = TextOverflowModes.Truncate;
                }

                createdText.SetActive(originalTextActiveValue);

                Shadow s = createdText.GetComponent<Shadow>();
                if (s != null)
                {
                    DestroyImmediate(s);
                }
                Outline o = createdText.GetComponent<Outline>();
                if (o != null)
                {
                    DestroyImmediate(o);
                }

            }
        }

        executed = true;
    }

    public static string GetPath(GameObject obj)
    {
        if (obj.transform.parent == null)
        {
            return ("" + obj.name);
        }
        else
        {
            return (GetPath(obj.transform.parent.gameObject) + "/" + obj.name);
        }
    }
}
