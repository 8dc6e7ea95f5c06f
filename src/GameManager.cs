using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance;

    /// <summary>
    /// The player's car, whose mesh and material the car shop replaces.
    /// </summary>
    public GameObject playerController;

    void Awake()
    {
        Instance = this;
    }
}
