/*
 * One store item cell with an item icon, price label, price icon and equipped marker. Awake
 * records the label's width and x position and its parent's width. UpdateTxtSize uses these to
 * switch between a left-aligned label beside the price icon and a centred label spanning the
 * parent width when the icon is hidden, as for owned or default items.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Biped
{
    public class StoreUIItem : MonoBehaviour
    {
        public Image equipedIcon;
        public Image itemIcon;
        public Image priceIcon;
        public TextMeshProUGUI priceTxt;

        private float totalWidth;
        private float defaultWidth;
        private float defaultX;

        private Animator anim;

        /// <summary>
        /// Read only by SetPrice; SetSelected does not repaint, so a colour change needs another
        /// SetPrice call.
        /// </summary>
        private bool isSelect = false;

        public void Awake()
        {
            itemIcon.sprite = null;

            totalWidth = priceTxt.transform.parent.GetComponent<RectTransform>().sizeDelta.x;
            defaultWidth = priceTxt.transform.GetComponent<RectTransform>().sizeDelta.x;
            defaultX = priceTxt.GetComponent<RectTransform>().anchoredPosition.x;

            anim = GetComponent<Animator>();
        }

        public void SetGender(int gender) { }

        public void SetPrice(int price, bool afford)
        {
            // An affordable price is white when selected and black otherwise; an unaffordable
            // price is always red.
            priceTxt.color = afford ? (isSelect ? Color.white : Color.black) : Color.red;
            priceTxt.text = "x" + price;
        }

        public void SetSelected(bool value)
        {
            isSelect = value;
        }

        public void SetEquiped(bool equiped)
        {
            equipedIcon.gameObject.SetActive(equiped);
        }

        public void SetUnlocked(bool owned)
        {
            priceIcon.gameObject.SetActive(!owned);
            // An owned item shows localized text. Otherwise the label keeps whatever SetPrice last
            // wrote.
            priceTxt.text = owned ? SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Store_Owned") : priceTxt.text;
            UpdateTxtSize();
        }

        private void UpdateTxtSize()
        {
            // Uses activeInHierarchy, so when the item itself is inactive the icon counts as
            // hidden and the label is centred at full width.
            priceTxt.alignment = priceIcon.gameObject.activeInHierarchy ? TextAlignmentOptions.Left : TextAlignmentOptions.Center;
            priceTxt.GetComponent<RectTransform>().sizeDelta = !priceIcon.gameObject.activeInHierarchy ? new Vector2(totalWidth, priceTxt.GetComponent<RectTransform>().sizeDelta.y) : new Vector2(defaultWidth, priceTxt.GetComponent<RectTransform>().sizeDelta.y);
            priceTxt.GetComponent<RectTransform>().anchoredPosition = !priceIcon.gameObject.activeInHierarchy ? new Vector2(0, priceTxt.GetComponent<RectTransform>().anchoredPosition.y) : new Vector2(defaultX, priceTxt.GetComponent<RectTransform>().anchoredPosition.y);
        }

        public void SetDefault()
        {
            priceTxt.text = SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Store_None");
            priceIcon.gameObject.SetActive(false);
            UpdateTxtSize();
        }

        public void SetIcon(string icon)
        {
            // Looks up the sprite under the Icon/Store/ path in the Store group.
            itemIcon.sprite = IconLoader.GetIcon("Icon/Store/" + icon, "Store");
        }
    }
}
