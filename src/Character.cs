/*
 * A character that spins slowly and can be bought with coins, remembering the purchase in
 * PlayerPrefs under its upper-cased name.
 */
using UnityEngine;
using UnityEngine.UI;
using WellaZo;

public class Character : MonoBehaviour 
{
	public int characterSequenceNumber;
	public string characterName;
	public int price;
	public bool isFree;
	
	[HideInInspector]
	public Color color;
	void Awake()
	{
		// Upper-casing keeps the PlayerPrefs key the same however the name is typed in the
		// inspector.
		characterName = characterName.ToUpper();
		color = GetComponent<Renderer> ().material.color;
	}

	void Update()
	{
		transform.Rotate(Vector3.up, Time.deltaTime * 15f);
	}

	public bool IsUnlocked
	{
		get
		{
			return isFree || PlayerPrefs.GetInt(characterName, 0) == 1;
		}
	}
	
	public bool Unlock()
	{
		if (IsUnlocked)	
		{
			return true;
		}
		
		if (CoinManager.Instance.Coins >= price)
		{
			PlayerPrefs.SetInt(characterName, 1);
			PlayerPrefs.Save();
			CoinManager.Instance.RemoveCoins(price);
			return true;
		}
		return false;
	}
}
