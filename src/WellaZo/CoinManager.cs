using UnityEngine;

namespace WellaZo
{
	/// <summary>
	/// The player's coins are GlobalVars.TotalCoins, kept under the PlayerPrefs key that LoadData reads.
	/// </summary>
	public class CoinManager : MonoBehaviour
	{
		public static CoinManager Instance;

		void Awake()
		{
			Instance = this;
		}

		public int Coins
		{
			get { return GlobalVars.Instance.TotalCoins; }
		}

		public void AddCoins(int amount)
		{
			SaveCoins(GlobalVars.Instance.TotalCoins + amount);
		}

		public void RemoveCoins(int amount)
		{
			SaveCoins(GlobalVars.Instance.TotalCoins - amount);
		}

		private void SaveCoins(int coins)
		{
			GlobalVars.Instance.TotalCoins = coins;
			PlayerPrefs.SetInt("snowflakes", coins);
			PlayerPrefs.Save();
		}
	}
}
