/*
 * A component whose Start and Update bodies are empty, so attaching it adds no behaviour.
 */
using UnityEngine;

public class ButtonCardsManager : MonoBehaviour
{

    void Start()
    {

    }
    void Update()
    {

    }
}
