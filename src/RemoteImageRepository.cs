/*
 * Turns remote images into Sprites and caches each one in a static dictionary keyed by URL, and
 * for Facebook pictures by user id as well. A Facebook request first asks the Graph API for the
 * picture URL, then passes that URL to the same download coroutine used for plain URLs. Downloads
 * run one at a time, because each coroutine waits on the shared routineInProgress flag.
 */
using Facebook.Unity;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.MiniJSON;
using System;


public class RemoteImageRepository : MonoBehaviour {
    public static Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
    public static RemoteImageRepository instance;
    public static bool routineInProgress = false;

    private void Awake() {
        instance = this;
    }
    /// <summary>
    /// A cache hit calls back at once. On a miss, if the SDK is not initialized or no URL comes
    /// back, the callback is never called.
    /// </summary>
    public static void GetRemoteImageFromFacebookID(string fb_id, Action<Sprite> callback) {
        Sprite sprite=null;
        sprites.TryGetValue(fb_id, out sprite);

        if (sprite == null) {
            instance.StartCoroutine(instance.GetImageUrlFacebook(fb_id, callback));                        
        } else {
            callback(sprite);
        }
    }

    private IEnumerator GetImageUrlFacebook(string fb_id, Action<Sprite> callback) {

        if (FB.IsInitialized) {
            // Asks for a 128x128 picture; redirect=false makes the response JSON that holds the
            // URL instead of the image itself.
            FB.API(GetPictureURL(fb_id, 128, 128), HttpMethod.GET, delegate (IGraphResult pictureResult) {
                if (pictureResult.RawResult != null && pictureResult.RawResult != string.Empty) {
                    string data = this.DeserializePictureURLString(pictureResult.RawResult);
                    // A failed parse returns null, which passes this check, and GetImageRoutine
                    // then skips the null URL.
                    if (data != string.Empty) {
                        instance.StartCoroutine(instance.GetImageRoutine(data, callback,fb_id));

                    }
                }
            });
        }
        yield return null;
    }

    private string GetPictureURL(string facebookID, int? width = null, int? height = null, string type = null) {
        // For id 42 at 128x128 this builds /42/picture?g&width=128&height=128&redirect=false.
        string url = string.Format("/{0}/picture", facebookID);
        string query = width != null ? "&width=" + width.ToString() : string.Empty;
        query += height != null ? "&height=" + height.ToString() : string.Empty;
        query += type != null ? "&type=" + type : string.Empty;
        query += "&redirect=false";

        if (query != string.Empty)
            url += ("?g" + query);

        return url;
    }

    public string DeserializePictureURLString(string response) {
        return this.DeserializePictureURLObject(Json.Deserialize(response));
    }

    /// <summary>
    /// Expects {data:{url:...}}. A wrong shape throws inside the try and returns null after
    /// logging, and a missing url returns null.
    /// </summary>
    public string DeserializePictureURLObject(object pictureObj) {
        try {
            var dict = pictureObj as Dictionary<string, object>;
            var data = dict["data"] as Dictionary<string, object>;
            object url = null;
            if (data.TryGetValue("url", out url)) {
                return (string)url;
            }
        } catch {
            Debug.Log("Error loading pic");
        }

        return null;
    }

    public static void GetRemoteImage(string url, Action<Sprite> callback) {
        Sprite sprite = null;
        sprites.TryGetValue(url, out sprite);
        if (sprite == null) {
            instance.StartCoroutine(instance.GetImageRoutine(url, callback));

        } else if(callback!=null){
            callback(sprite);
        }
    }

    private IEnumerator GetImageRoutine(string url, Action<Sprite> callback,string fb_id="") {

        if (url != null && !string.IsNullOrEmpty(url)) {
            Sprite sp = null;
            // A random delay of up to half a second spreads out requests made in the same frame
            // before they queue on the flag.
            yield return new WaitForSeconds(UnityEngine.Random.value * 0.5f);
            yield return new WaitUntil(() => routineInProgress == false);
            routineInProgress = true;
            // Checking the cache again after the wait lets a queued request reuse a sprite that
            // another routine has just fetched.
            sprites.TryGetValue(url, out sp);

            if (sp == null) {
                WWW www = new WWW(url);
				
				yield return www;
				
				Texture2D tex = string.IsNullOrEmpty(www.error) ? www.texture : null;
				// Failed downloads and images 8 pixels or smaller on a side are dropped without a
				// callback, but the flag is still cleared so queued routines continue.
				if(tex != null && tex.width>8 && tex.height>8){
				                    
                    
                    // The (0,0) pivot puts the sprite's origin at its bottom-left corner.
                    sp=Sprite.Create(tex,new Rect(0.0f,0.0f,tex.width,tex.height),new Vector2(0,0));

                    try {
                        sprites.Add(url, sp);
                        if (!string.IsNullOrEmpty(fb_id)) {
                            sprites.Add(""+fb_id, sp);
                        }
                    }catch(Exception e) {
                        Debug.Log("Sprite already on dictionary. Probably requested same sprite several times on the same frame. "+ e);
                    }
                    routineInProgress = false;
                    if (callback!=null && callback.Target!=null) {
                        callback(sp);
                    }
                } else {
                    routineInProgress = false;
                }
            } else {
                routineInProgress = false;
                if (callback!=null && callback.Target!=null) {
                    callback(sp);
                }
            }


        }
    }
}
