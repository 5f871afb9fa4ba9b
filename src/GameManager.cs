using UnityEngine;

/// <summary>
/// The game's start class: the host adds it to the scene object "Main Camera".
/// </summary>
public class GameManager : MonoBehaviour {
}
