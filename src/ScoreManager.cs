using UnityEngine;

/// <summary>
/// The match score.
/// </summary>
public class ScoreManager : MonoBehaviour
{
}
