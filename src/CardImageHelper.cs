/*
 * Keeps card artwork for the whole session and gives the rest of the UI static getters by id,
 * rarity, effect or box type. When LoadingEventManager reports that data loading finished and a
 * user exists, it fills the static sprite dictionaries from inspector arrays, using
 * CollectionManager's card lists for player and magic ids, and then raises the
 * image-loading-finished event. The rarity, skill, stat and box-background getters read inspector
 * fields through the static instance, which is set only in Start. The dictionary getters return
 * null for a missing key.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using AssemblyCSharp;

public class CardImageHelper : MonoBehaviour {

    /// <summary>
    /// Static, so the sprites outlive this component and are shared by every instance; its Count
    /// also shows whether loading has already run.
    /// </summary>
    public static Dictionary<int, Sprite> playerSprites = new Dictionary<int, Sprite>();
    /// <summary>
    /// Filled in the inspector; index i holds the face for player id i + 1.
    /// </summary>
    public Sprite[] playerSpritesEditor;

    public static Dictionary<int, Sprite> magicSprites = new Dictionary<int, Sprite>();
    /// <summary>
    /// Index i holds the image for magic id firstMagicId + i.
    /// </summary>
    public Sprite[] magicSpritesEditor;

    public static Dictionary<int, Sprite> keeperSprites = new Dictionary<int, Sprite>();
    /// <summary>
    /// Index i becomes keeper number i + 1.
    /// </summary>
    public Sprite[] keeperSpritesEditor;

    public Sprite levelBarUpgrade;

    public static CardImageHelper instance;

    public Sprite attackBg;
    public Sprite defenseBg;

    public Sprite[] levelBarRarity = new Sprite[4];//aca ponemos las imágenes por rareza
    public Sprite[] rarityBg = new Sprite[4];//aca ponemos las imágenes por rareza
    public Sprite[] rarityBgColors = new Sprite[4];//aca ponemos las imágenes por rareza
    public Sprite[] rarityBordersColors = new Sprite[4];//aca ponemos las imágenes por rareza
    public Sprite[] rarityLevelFrames = new Sprite[4];//aca ponemos las imágenes por rareza
    /// <summary>
    /// Has one more slot than the other rarity arrays, but is read the same way, with a 1-based
    /// rarity where number - 1 picks the slot.
    /// </summary>
    public Sprite[] rarityMagicBorders = new Sprite[5];//aca ponemos las imágenes por rareza
    public Sprite[] skillIcons = new Sprite[4];
    public Sprite[] boxBgImages = new Sprite[3];

    public static Dictionary<BoxType, Sprite> boxes = new Dictionary<BoxType, Sprite>();

    public static Dictionary<int, Color> rarityColorTints = new Dictionary<int, Color>();

    int firstMagicId = 101;//order of magic id

    void OnEnable()
    {
        LoadingEventManager.GetDataDidFinish += OnGetDataDidFinish;
    }

    void OnDisable()
    {
        LoadingEventManager.GetDataDidFinish -= OnGetDataDidFinish;
    }

    /// <summary>
    /// Keeps this object, and the event subscription made in OnEnable, alive across scene loads.
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        // The static getters that read inspector fields go through this reference, so they need
        // Start to have run before they are called.
        instance = this;
    }

    /// <summary>
    /// Loads only when a user exists and the player dictionary is still empty, so a repeated event
    /// never calls Dictionary.Add with keys already present. The finished event is raised either
    /// way.
    /// </summary>
    void OnGetDataDidFinish(bool hasUser)
    {
        if (hasUser && playerSprites.Count <= 0)
        {
            LoadPlayerFaces();
            LoadMagicImages();
            LoadRarityColorTints();
            LoadBoxes();
            LoadKeeperFaces();
        }

        LoadingEventManager.ImageLoadingDidFinishEvent();
    }

    public static Sprite GetKeeperSprite(int number)
    {
        Sprite s = null;
        keeperSprites.TryGetValue(number, out s);

        return s;
    }

    public static Sprite GetPlayerSprite(int number)
    {
        Sprite s = null;
        playerSprites.TryGetValue(number, out s);
        if (!s)
        {
            Debug.LogWarning("Failed getting player image with id " + number);
        }
        return s;
    }

    public static Texture2D GetPlayerTexture(int number)
    {
        Sprite s = null;
        playerSprites.TryGetValue(number, out s);
        return ConvertSpriteToTexture(s);
    }

    /// <summary>
    /// When the sprite covers only part of its texture, which shows up as a width mismatch, copies
    /// that region's pixels into a new texture of the sprite's size. Otherwise it returns the
    /// sprite's own texture. If reading the pixels throws, it falls back to the whole texture.
    /// </summary>
    private static Texture2D ConvertSpriteToTexture(Sprite sprite)
    {

        try {
            if (sprite.rect.width != sprite.texture.width)
            {
                Texture2D newText = new Texture2D((int)sprite.rect.width, (int)sprite.rect.height);
                Color[] newColors = newText.GetPixels();
                // Fractional rect coordinates are rounded up to whole pixels before the pixels are
                // read.
                Color[] colors = sprite.texture.GetPixels(Mathf.CeilToInt(sprite.textureRect.x),
                                                              Mathf.CeilToInt(sprite.textureRect.y),
                                                              Mathf.CeilToInt(sprite.textureRect.width),
                                                              Mathf.CeilToInt(sprite.textureRect.height));
                Debug.Log(newColors.Length + "_" + colors.Length);
                newText.SetPixels(colors);
                // Apply uploads the changed pixels; without it the new texture would not show
                // them.
                newText.Apply();
                
                return newText;
            }
            else
                return sprite.texture;
        }
        catch
        {
            return sprite.texture;
        }
    }

    public static Sprite GetMagicImage(int number)
    {
        Sprite s = null;
        magicSprites.TryGetValue(number, out s);
        if (!s)
        {
            Debug.LogWarning("Failed getting magic image with id " + number);
        }
        return s;
    }

    /// <summary>
    /// Rarities 1 to 4 read levelBarRarity[rarity - 1], so rarity 3 reads index 2. The value 5
    /// returns the upgrade-available bar instead.
    /// </summary>
    public static Sprite GetRarityBar(int number)
    {

        if (number == 5)
        {
            return instance.levelBarUpgrade;
        }
        Sprite s = instance.levelBarRarity[number - 1];
        if (!s)
        {
            Debug.LogWarning("Failed getting rarity bg image with id " + number);
        }
        return s;
    }

    /// <summary>
    /// Uses the same 1-based lookup as GetRarityBar; 0, or a value past the array length, throws
    /// IndexOutOfRangeException before the null warning runs.
    /// </summary>
    public static Sprite GetRarityBg(int number)
    {
        Sprite s = instance.rarityBg[number - 1];
        if (!s)
        {
            Debug.LogWarning("Failed getting rarity bar image with id " + number);
        }
        return s;
    }
    public static Sprite GetRarityBgColors(int number)
    {
        Sprite s = instance.rarityBgColors[number - 1];
        if (!s)
        {
            Debug.LogWarning("Failed getting rarity bar image with id " + number);
        }

        return s;
    }

    public static Sprite GetRarityBorderImages(int number)
    {
        Sprite s = instance.rarityBordersColors[number - 1];
        if (!s)
        {
            Debug.LogWarning("Failed getting rarity border image with id " + number);
        }
        return s;
    }

    public static Sprite GetRarityLevelFrameImages(int number)
    {
        Sprite s = instance.rarityLevelFrames[number - 1];
        if (!s)
        {
            Debug.LogWarning("Failed getting rarity level frame image with id " + number);
        }
        return s;
    }

    public static Sprite GetRarityMagicBorderImage(int number)
    {
        Sprite s = instance.rarityMagicBorders[number - 1];
        if (!s)
        {
            Debug.LogWarning("Failed getting rarity magic border image with id " + number);
        }
        return s;
    }

    /// <summary>
    /// For an unknown rarity, TryGetValue writes the default Color, and that is what is returned.
    /// </summary>
    public static Color GetRarityTintColor(int rarity)
    {
        Color color = new Color();
        rarityColorTints.TryGetValue(rarity, out color);
        return color;
    }

    /// <summary>
    /// A skill with more than one effect gets the combined icon at index 8. Otherwise the single
    /// effect's type picks the icon, and attack and defense boosts share index 0. An empty effect
    /// list, or a type not listed, returns null.
    /// </summary>
    public static Sprite GetSkillIcon(Skill s)
    {
        if (s.effectList.Count > 1)
        {
            return instance.skillIcons[8];
        }
        foreach (StateEffectBase se in s.effectList)
        {
            if (se is AttackBoostEffect)
            {
                return instance.skillIcons[0];
            }

            if (se is DefenseBoostEffect)
            {
                return instance.skillIcons[0];
            }

            if (se is DoubleStrikeEffect)
            {
                return instance.skillIcons[1];
            }

            if (se is HealEffect)
            {
                return instance.skillIcons[2];
            }

            if (se is HasteEffect)
            {
                return instance.skillIcons[3];
            }

            if (se is DamageEffect)
            {
                return instance.skillIcons[4];
            }

            if (se is SilenceEffect)
            {
                return instance.skillIcons[5];
            }

            if (se is TauntEffect)
            {
                return instance.skillIcons[6];
            }

            if (se is FreezeEffect)
            {
                return instance.skillIcons[7];
            }
            if(se is AttackOvertimeEffect)
            {
                return instance.skillIcons[9];
            }
            if(se is DefenseOvertimeEffect)
            {
                return instance.skillIcons[10];
            }
        }

        return null;
    }

    /// <summary>
    /// Uses the same type-to-index mapping as GetSkillIcon for a single effect, but a type not
    /// listed falls back to index 0 instead of null.
    /// </summary>
    public static Sprite GetEffectIcon(StateEffectBase item)
    {
        if (item is AttackBoostEffect)
        {
            return instance.skillIcons[0];
        }

        if (item is DefenseBoostEffect)
        {
            return instance.skillIcons[0];
        }

        if (item is DoubleStrikeEffect)
        {
            return instance.skillIcons[1];
        }

        if (item is HealEffect)
        {
            return instance.skillIcons[2];
        }

        if (item is HasteEffect)
        {
            return instance.skillIcons[3];
        }

        if (item is DamageEffect)
        {
            return instance.skillIcons[4];
        }

        if (item is SilenceEffect)
        {
            return instance.skillIcons[5];
        }

        if (item is TauntEffect)
        {
            return instance.skillIcons[6];
        }

        if (item is FreezeEffect)
        {
            return instance.skillIcons[7];
        }
        if (item is AttackOvertimeEffect)
        {
            return instance.skillIcons[9];
        }
        if (item is DefenseOvertimeEffect)
        {
            return instance.skillIcons[10];
        }

        return instance.skillIcons[0];
    }

    public static Sprite GetStatBgImage(bool isAttack)
    {
        if (isAttack)
        {
            return instance.attackBg;
        }
        else
        {
            return instance.defenseBg;
        }
    }

    /// <summary>
    /// Reuses the damage effect icon at index 4.
    /// </summary>
    public static Sprite GetTargetSkillIcon()
    {
        return instance.skillIcons[4];
    }

    /// <summary>
    /// status is 1-based like the rarity getters: status 1 reads boxBgImages[0].
    /// </summary>
    public static Sprite GetBoxBG(int status)
    {
        Sprite s = instance.boxBgImages[status - 1];
        if (!s)
        {
            Debug.LogWarning("Failed getting box bg image with status " + status);
        }
        return s;
    }

    public static Sprite GetRarityBarUpgradeAvailable()
    {
        return instance.levelBarUpgrade;
    }

    public static Sprite GetBox(BoxType type)
    {
        Sprite s = null;
        boxes.TryGetValue(type, out s);
        return s;
    }

    /// <summary>
    /// Loads from Resources on every call without caching; id 3 looks for Cash/item_cash_3, and
    /// Resources.Load returns null if nothing is at that path.
    /// </summary>
    public static Sprite GetCashImage(int id)
    {
        Sprite sp = null;
        sp =  Resources.Load<Sprite>("Cash/item_cash_"+id);
        return sp;
    }

    public static Sprite GetCoinsImage(int id)
    {
        Sprite sp = null;
        sp = Resources.Load<Sprite>("Coins/item_coins_" + id);
        return sp;
    }

    /// <summary>
    /// Each player id must be between 1 and playerSpritesEditor.Length, because id 7 reads index 6.
    /// An id outside that range throws, and so does a repeated id in Dictionary.Add.
    /// </summary>
    void LoadPlayerFaces()
    {
        CollectionManager cm = FindObjectOfType<CollectionManager>();
        List<CardData> allPlayers = cm.GetAllPlayers();

        foreach (CardData s in allPlayers)
        {
            playerSprites.Add(s.id, playerSpritesEditor[s.id - 1]);
        }
    }

    void LoadMagicImages()
    {
        CollectionManager cm = FindObjectOfType<CollectionManager>();
        List<CardData> allMagicCards = cm.GetAllMagicCards();

        foreach (CardData s in allMagicCards)
        {
            // Magic id 101 maps to index 0 and 105 to index 4, so the inspector array must follow
            // id order with no gaps.
            magicSprites.Add(s.id, magicSpritesEditor[s.id - firstMagicId]);
        }
    }

    void LoadKeeperFaces()
    {
        for (int i = 0; i < keeperSpritesEditor.Length; i++)
        {
            // Keys start at 1, so keeper 1 is the first inspector entry.
            keeperSprites.Add(i + 1, keeperSpritesEditor[i]);
        }
    }

    void LoadBoxes()
    {

        // The loop counter is cast to box types 1 to 10; box 4 loads Boxes/open_anim/box_4_1. A
        // missing resource is stored as null, which GetBox then returns.
        for (int box = 1; box <= 10; box++)
        {
            string path = "Boxes/open_anim/box_" + box + "_1";
            Sprite sprite = Resources.Load<Sprite>(path);
            boxes.Add((BoxType)box, sprite);
        }
    }

    /// <summary>
    /// Each tint is parsed from an HTML color string and stored under rarity keys 1 to 4, the same
    /// keys GetRarityTintColor reads.
    /// </summary>
    void LoadRarityColorTints()
    {
        Color color;

        color = new Color();
        ColorUtility.TryParseHtmlString("#E1EDF2FF", out color);
        rarityColorTints.Add(1, color);

        color = new Color();
        ColorUtility.TryParseHtmlString("#20C0EBFF", out color);
        rarityColorTints.Add(2, color);

        color = new Color();
        ColorUtility.TryParseHtmlString("#0BD3A4FF", out color);
        rarityColorTints.Add(3, color);

        color = new Color();
        ColorUtility.TryParseHtmlString("#FFD947FF", out color);
        rarityColorTints.Add(4, color);
    }
}
