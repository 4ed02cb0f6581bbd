/*
 * Shows one creature card during the mulligan and animates it in and out. Init fills the labels
 * and sprites from a CardData and keeps it in cd. OnClicked, when the card is interactable, raises
 * MulliganCardSelectedEvent and flips the discarded flag along with its overlay and cross.
 * MoveAway and MoveIn only set a start, a target and a start time; Update then moves the card each
 * frame until AlmostEquals reports it within 1 unit of the target.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class MulliganCard : MonoBehaviour
{
    public TextMeshProUGUI manaCost;
    public TextMeshProUGUI attack;
    public TextMeshProUGUI defense;
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI team;
    public GameObject discardedOverlay;
    public GameObject discardedCross;
    public Image face;
    public Image rarity;
    public Image rarityBorder;
    public bool isDiscarded;

    public CardData cd;

    private Vector3 initialPos;
    private float speed = 800f;
    private float journeyLength;
    private float startTime;
    private Vector3 finalPosition;
    private bool keepMoving;
    private bool interactable;

    protected CollectionManager cm = null;

    private void Awake()
    {
        cm = FindObjectOfType<CollectionManager>();
    }

    public void Init(CardData cd)
    {
        manaCost.text = cd.mana.ToString();
        nameText.text = string.Empty;
        team.text = string.Empty;

        // The skill description goes to nameText when the skill targets Self, and to team
        // otherwise, including when there is no skill; the other label stays empty.
        if (cd.skill != null && cd.skill.target == TargetType.Self)
        {
            nameText.text = cd.skillDesc;
            team.text = string.Empty;
        }
        else
        {
            nameText.text = string.Empty;
            team.text = cd.skillDesc;
        }

        Sprite sprite;
        sprite = CardImageHelper.GetPlayerSprite(cd.id);
        rarity.sprite = CardImageHelper.GetRarityBgColors((int)cd.rarity);
        rarityBorder.sprite = CardImageHelper.GetRarityBorderImages((int)cd.rarity);
        face.sprite = sprite;

        attack.text = cd.attack.ToString();
        defense.text = cd.defense.ToString();

        this.cd = cd;
    }

    public void SetDiscarded(bool discarded=false)
    {
        isDiscarded = discarded;
        discardedOverlay.SetActive(isDiscarded);
        discardedCross.SetActive(isDiscarded);
    }

    public void SetInteractable(bool inter = false) 
    {
        interactable = inter;
    }
    public void OnClicked()
    {
        if(interactable)
        {
            GameEventManager.MulliganCardSelectedEvent();
            SetDiscarded(!isDiscarded);
        }
    }

    public void MoveAway()
    {
        if(isDiscarded)
        {
            // Only discarded cards leave, going 500 units up in local space from where they sit.
            Vector3 finalPos = new Vector3(transform.localPosition.x, transform.localPosition.y + 500f, transform.localPosition.z);

            finalPosition = finalPos;
            initialPos = transform.localPosition;
            startTime = Time.time;
            journeyLength = Vector3.Distance(initialPos, finalPosition);
            keepMoving = true;
        }
    }

    public void MoveIn()
    {
        // finalPosition is read from the current position before the card is moved, so the card
        // starts 500 units above its slot spot and slides back down to it.
        Vector3 initPos = new Vector3(transform.localPosition.x, transform.localPosition.y + 500f, transform.localPosition.z);
        finalPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z);

        transform.localPosition = initPos;
        initialPos = transform.localPosition;
        startTime = Time.time;
        journeyLength = Vector3.Distance(initialPos, finalPosition);
        keepMoving = true;
    }


    void Update()
    {
        if (keepMoving)
        {
            LerpTowardsPosition();
            if(transform.localPosition.AlmostEquals(finalPosition, 1f))
            {
                keepMoving = false;
            }
        }
    }

    void LerpTowardsPosition()
    {
        // At 800 units per second the 500 unit trip takes 0.625 seconds: after 0.3125 s
        // fracJourney is 0.5, and Vector3.Lerp clamps values above 1, so the card never
        // overshoots.
        float distCovered = (Time.time - startTime) * speed;
        float fracJourney = distCovered / journeyLength;
        transform.localPosition = Vector3.Lerp(initialPos, finalPosition, fracJourney);
    }
}
