/*
 * Fills a popup with one goods entry, giving its icon, its name with a line break and an "x"
 * amount, or hides the item area when no goods are given. Awake caches the child widgets and
 * copies the scene's sorting layer name onto the panel, so ShowPopup can be called at any time
 * after that.
 */
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
    public class GetItemPopup : MonoBehaviour
    {
        private Goods goods;

        private GameObject item;
        private UISprite itemIcon;
        private UILabel  itemDesc;
        private UILabel itemAmount;
        

        private void Awake()
        {
            SetRefObject();
            // Uses the scene manager's sorting layer so the popup renders in the same layer as the
            // current scene.
            this.GetComponent<UIPanel>().sortingLayerName = SceneManager.instance.GetSortingLayerName();
        }

        public void ShowPopup(Goods goods)
        {
            this.goods = goods;

            // Null goods hide the item area; for example, 5 goods show "x5".
            if(goods != null) 
            {
                ShowItem();
            }
            else 
            {
                ShowPet();
            }
        }

        private void SetRefObject()
        {
            item = transform.Find("Item").gameObject;
            itemIcon = transform.Find("Item/Icon").GetComponent<UISprite>();
            itemDesc = transform.Find("Item/Desc").GetComponent<UILabel>();
            itemAmount = transform.Find("Item/Amount").GetComponent<UILabel>();
        }
        
        private void ShowItem()
        {
            item.SetActive(true);

            ItemManager.SetItemIcon(itemIcon, goods.goodsType);
            ItemManager.SetItemNameWithNewLine(itemDesc, goods.goodsType);
            itemAmount.text = "x" + goods.amount.ToString();
        }

        private void ShowPet()
        {
            item.SetActive(false);
        }

        private void Close()
        {
            // Destroys the whole popup object rather than just hiding it.
            Destroy(gameObject);
        }
    }
}
