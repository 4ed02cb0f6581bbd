/*
 * Builds one news item from a JSON node; id and type go through int.Parse, so a missing or
 * non-numeric value throws.
 */
using SimpleJSON;
using UnityEngine;

public class NewsData
{
    public int id;
    public string text;
    public string link;
    public NewsType type;
    public bool isNew;

    public NewsData(JSONNode raw)
    {
        id = int.Parse(raw["id"].Value);
        text = raw["text"].Value;
        link = raw["link"].Value;

        int tempInt = 0;
        tempInt = int.Parse(raw["type"].Value);
        
        switch (tempInt)
        {
            // Type 0 is stored as 1. NewsManager.GetSpriteByType reads index type − 1, so types 0
            // and 1 both use the first sprite.
            case 0:
                {
                    tempInt = 1;
                }
                break;
        }

        type = ((NewsType)tempInt);
    }
}
