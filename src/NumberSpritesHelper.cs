/*
 * Serves white, red and green digit sprites from arrays filled in the inspector, through a static
 * instance that survives scene loads.
 */
using UnityEngine;

public class NumberSpritesHelper : MonoBehaviour{

    public static NumberSpritesHelper instance;

    public Sprite[] numbersSprites = new Sprite[10];
    public Sprite[] rednumbersSprites = new Sprite[10];
    public Sprite[] greennumbersSprites = new Sprite[10];
    public Sprite transparentSprite;

	// Use this for initialization
	void Start () {
        // The instance is set in Start, not Awake, so a static getter called before this object's
        // Start finds a null instance.
        instance = this;
    }

    private void Awake() {
        DontDestroyOnLoad(gameObject);
    }

    public static Sprite GetNumberSprite(int number){
        if (number < 0) number = 0;
        // Negatives clamp to 0; with the default ten-entry arrays, values above 9 throw
        // IndexOutOfRangeException.
        return instance.numbersSprites[number];
    }

    public static Sprite GetRedNumberSprite(int number) {
        if (number < 0) number = 0;
        return instance.rednumbersSprites[number];
    }

    public static Sprite GetGreenNumberSprite(int number) {
        if (number < 0) number = 0;
        return instance.greennumbersSprites[number];
    }

    public static Sprite GetTransparentSprite() {
        return instance.transparentSprite;
    }
}
