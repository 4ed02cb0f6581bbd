/*
 * Applies the same display and motion logic as the creature mulligan card, here for a magic card.
 * Init shows the mana, description, title, art and rarity border. A click while the card is
 * interactable raises MulliganCardSelectedEvent and toggles the discarded overlay. MoveAway or
 * MoveIn sets up a 500 unit vertical slide that Update plays until the card is within 1 unit of
 * its target.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class MulliganMagicCard : MonoBehaviour
{
    public TextMeshProUGUI manaCost;
    public TextMeshProUGUI description;
    public TextMeshProUGUI title;
    public GameObject discardedOverlay;
    public GameObject discardedCross;
    public Image face;
    public Image rarityBorder;
    public bool isDiscarded;

    public CardMagic card;

    private Vector3 initialPos;
    private float speed = 800f;
    private float journeyLength;
    private float startTime;
    private Vector3 finalPosition;
    private bool keepMoving;
    private bool interactable;

    public void Init(CardMagic card)
    {
        // Reads the display values through getCardData(), but the image and rarity through
        // card.data.
        manaCost.text = card.getCardData().mana.ToString();
        description.text = card.getCardData().description;

        Sprite sprite;
        sprite = CardImageHelper.GetMagicImage(card.data.id);
        rarityBorder.sprite = CardImageHelper.GetRarityBorderImages((int)card.data.rarity);
        title.text = card.getCardData().name;

        face.sprite = sprite;

        this.card = card;
    }

    public void Init(CardData card)
    {
        manaCost.text = card.mana.ToString();
        description.text = card.description;

        Sprite sprite;
        sprite = CardImageHelper.GetMagicImage(card.id);
        rarityBorder.sprite = CardImageHelper.GetRarityBorderImages((int)card.rarity);
        title.text = card.name;

        face.sprite = sprite;

        // This overload only displays the data, so card is left null, and anything that reads
        // card, such as GetHandMagicCards in the manager, gets null for this card.
        this.card = null;
    }

    public void SetDiscarded(bool discarded = false)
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
        if (interactable)
        {
            GameEventManager.MulliganCardSelectedEvent();
            // The event fires before the flag flips, so a handler that reads isDiscarded still
            // sees the old value.
            SetDiscarded(!isDiscarded);
        }
    }

    public void MoveAway()
    {
        if (isDiscarded)
        {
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
        // The target is taken from the current position before the jump, so the card appears 500
        // units above and slides back to where it was placed.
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
            if (transform.localPosition.AlmostEquals(finalPosition, 1f))
            {
                keepMoving = false;
            }
        }
    }

    void LerpTowardsPosition()
    {
        // Progress is elapsed time times 800 divided by the 500 unit journey, so after 0.25 s the
        // card is 40% of the way and it arrives at 0.625 s.
        float distCovered = (Time.time - startTime) * speed;
        float fracJourney = distCovered / journeyLength;
        transform.localPosition = Vector3.Lerp(initialPos, finalPosition, fracJourney);
    }
}
