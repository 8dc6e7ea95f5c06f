/*
 * Each time the object is enabled, sizes, places and labels the promo button from the OOLPromo
 * entry at OOLPromoIndex, and builds a sprite from that entry's texture when one is present.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class OOLPromoController : MonoBehaviour
{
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

    private void OnEnable()
    {
        RectTransform rt = PromoButton.GetComponent<RectTransform>();

        // The sizeDelta values match the on-screen size only when the button's anchors meet at one
        // point.
        rt.sizeDelta = new Vector2(GlobalVars.Instance.OOLPromo[GlobalVars.Instance.OOLPromoIndex].PromoButtonWidth, GlobalVars.Instance.OOLPromo[GlobalVars.Instance.OOLPromoIndex].PromoButtonHeight);
        rt.anchoredPosition = new Vector2(GlobalVars.Instance.OOLPromo[GlobalVars.Instance.OOLPromoIndex].PromoButtonX, GlobalVars.Instance.OOLPromo[GlobalVars.Instance.OOLPromoIndex].PromoButtonY);

        PromoButtonText.text = GlobalVars.Instance.OOLPromo[GlobalVars.Instance.OOLPromoIndex].PromoButtonText;
        if (GlobalVars.Instance.OOLPromo[GlobalVars.Instance.OOLPromoIndex].PromoImage != null)
        {
            if (promoSprite != null)
            {
                // Sprite.Create makes a new sprite on every enable; destroying the old one keeps
                // them from piling up.
                Destroy(promoSprite);
            }
            // The rectangle covers the whole texture, with the pivot at its bottom-left corner.
            PromoImage.sprite = promoSprite = Sprite.Create(GlobalVars.Instance.OOLPromo[GlobalVars.Instance.OOLPromoIndex].PromoImage, new Rect(0.0f, 0.0f, GlobalVars.Instance.OOLPromo[GlobalVars.Instance.OOLPromoIndex].PromoImage.width, GlobalVars.Instance.OOLPromo[GlobalVars.Instance.OOLPromoIndex].PromoImage.height), new Vector2(0.0f, 0.0f));
        }
    }
}
