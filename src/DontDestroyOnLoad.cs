/*
 * Marks its own GameObject to survive scene loads when it wakes.
 */
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour {
    private void Awake() {
        DontDestroyOnLoad(gameObject);
    }
}
