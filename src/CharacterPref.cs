using UnityEngine;

/// <summary>
/// A car icon in the shop. The unlock rules are Character's; the icon adds its marks and its click.
/// </summary>
public class CharacterPref : Character
{
	public bool isExclusive;

	public GameObject border;
	public GameObject lockMark;

	void Start()
	{
		ChangeStatus();
	}

	public void ShowBorder(bool show)
	{
		border.SetActive(show);
	}

	public void ChangeStatus()
	{
		lockMark.SetActive(!IsUnlocked);
	}

	public void OnClick()
	{
		CharacterManager.Instance.selectedCharacterIdx = characterSequenceNumber;
		CharacterManager.Instance.HideBorderAll();
		CharacterManager.Instance.ShowCarInfo(characterSequenceNumber);
	}
}
