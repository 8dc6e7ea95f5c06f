/*
 * Sizes, places and labels the promo button from the first promo entry in GlobalVars each time the
 * object is enabled, and swaps in that entry's texture as the promo image when one exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class IntroPromoController : MonoBehaviour {
	public Button PromoButton;
	public Text PromoButtonText;
	public Image PromoImage;
	// The sprite made on the last enable, destroyed when the next one replaces it.
	private Sprite promoSprite;

	void Awake()
	{				
				
	}
	void OnDestroy()
	{
		
	}	
	void OnEnable()
	{
		RectTransform rectTransform = PromoButton.GetComponent<RectTransform>();
		// Requires at least one promo entry.
		rectTransform.sizeDelta = new Vector2(GlobalVars.Instance.Promo[0].PromoButtonWidth, GlobalVars.Instance.Promo[0].PromoButtonHeight);
		rectTransform.anchoredPosition = new Vector2(GlobalVars.Instance.Promo[0].PromoButtonX, GlobalVars.Instance.Promo[0].PromoButtonY);
		PromoButtonText.text = GlobalVars.Instance.Promo[0].PromoButtonText;
		if(GlobalVars.Instance.Promo[0].PromoImage != null) {
			if (promoSprite != null)
			{
				Destroy(promoSprite);
			}
			// The sprite covers the whole texture, with its pivot at the bottom-left corner.
			PromoImage.sprite = promoSprite = Sprite.Create(GlobalVars.Instance.Promo[0].PromoImage, new Rect(0.0f, 0.0f, GlobalVars.Instance.Promo[0].PromoImage.width, GlobalVars.Instance.Promo[0].PromoImage.height), new Vector2(0,0));
		}
	}	
}
