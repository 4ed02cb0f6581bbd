/*
 * Defines a chat menu section that adds nothing to MenuSection.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using SimpleJSON;

public class ChatSection : MenuSection {
}
