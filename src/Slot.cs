/*
 * Records which card object fills a hand slot; unset means empty.
 */
using UnityEngine;

public class Slot : MonoBehaviour
{

    public GameObject card;

    public void SetCard(GameObject c)
    {
        card = c;
    }

}
