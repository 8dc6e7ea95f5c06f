/*
 * Each time the promo panel enables, it sizes, places and labels its button and builds a sprite
 * from the texture of the GlobalVars promo entry at PromoIndex.
 */
using WellaZo;
using UnityEngine;
using UnityEngine.UI;

public class PromoController : MonoBehaviour
{
    public Button PromoButton;
    public Text PromoButtonText;
    public Image PromoImage;
    // The sprite made on the last enable, destroyed when the next one replaces it.
    private Sprite promoSprite;
    private void Awake()
    {
    }

    private void OnDestroy()
    {
    }

    private void OnEnable()
    {
        RectTransform rt = PromoButton.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(GlobalVars.Instance.Promo[GlobalVars.Instance.PromoIndex].PromoButtonWidth,
            GlobalVars.Instance.Promo[GlobalVars.Instance.PromoIndex].PromoButtonHeight);
        rt.anchoredPosition = new Vector2(GlobalVars.Instance.Promo[GlobalVars.Instance.PromoIndex].PromoButtonX,
            GlobalVars.Instance.Promo[GlobalVars.Instance.PromoIndex].PromoButtonY);
        PromoButtonText.text = GlobalVars.Instance.Promo[GlobalVars.Instance.PromoIndex].PromoButtonText;
        if (GlobalVars.Instance.Promo[GlobalVars.Instance.PromoIndex].PromoImage != null)
        {
            // The old sprite is destroyed only when a new one replaces it, so a promo without an
            // image keeps the previous sprite showing.
            if (promoSprite != null)
            {
                Destroy(promoSprite);
            }
            // The rect spans the whole texture and pivot (0,0) is the bottom-left, e.g. 256x128
            // gives Rect(0,0,256,128).
            PromoImage.sprite = promoSprite = Sprite.Create(GlobalVars.Instance.Promo[GlobalVars.Instance.PromoIndex].PromoImage,
            new Rect(0, 0, GlobalVars.Instance.Promo[GlobalVars.Instance.PromoIndex].PromoImage.width,
            GlobalVars.Instance.Promo[GlobalVars.Instance.PromoIndex].PromoImage.height), new Vector2(0, 0));
        }
    }
}
