using UnityEngine;

/// <summary>
/// The game's start class: the host adds it to the scene object "Main Camera". Its data and rules
/// are in GameManagerRules.cs, its members that work through the UI in GameManagerUI.cs.
/// </summary>
public partial class GameManager : MonoBehaviour {
    private static GameManager _instance;

    public static GameManager GetInstance()
    {
        return _instance;
    }

    void Awake()
    {
        _instance = this;
        LoadData();
        // The start sequence (TestLoginPanel, then StartPanel, then the story or the main menu) begins here.
    }

    partial void LoadData();
}
