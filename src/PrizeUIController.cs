/*
 * Credits the claimed prize as coins when the panel enables, shows the amount, then clears the
 * claim; a non-numeric prize makes Parse throw.
 */
using System;
using WellaZo;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PrizeUIController : MonoBehaviour
{
    public Text PrizeText;
    private void OnEnable()
    {
        CoinManager.Instance.AddCoins(Int32.Parse(GlobalVars.Instance.ClaimedPrize));
        PrizeText.text = GlobalVars.Instance.ClaimedPrize + " Coins";
        GlobalVars.Instance.PrizeClaimID = string.Empty;
        // Saves after the claim ID is cleared but before ClaimedPrize resets to "0".
        GlobalVars.Instance.SaveData();
        GlobalVars.Instance.ClaimedPrize = "0";
    }

    public void OnPrizeClose()
    {
    }
}
