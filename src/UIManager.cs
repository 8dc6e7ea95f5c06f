using UnityEngine;

public class UIManager : MonoBehaviour
{
    public GameObject PrizePanel;

    /// <summary>
    /// Opens the prize panel; its PrizeUIController pays out the claimed prize on enable.
    /// </summary>
    public void ShowPrizeUI()
    {
        PrizePanel.SetActive(true);
    }
}
