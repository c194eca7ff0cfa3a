using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
    /// <summary>
    /// Base of the popups the world map shows one after another when it opens (notices, login
    /// rewards, rankings...). WorldInitializer shows the first with the names of the rest in
    /// param[0] (a List&lt;string&gt;); Close hides this popup and shows the next one, and after
    /// the last the world goes on with its gate or opening animation. Opened any other way (no
    /// list), Close only hides it.
    /// </summary>
    public class WorldPopupLayer : LayerManager
    {
        private List<string> nextLayerNames;

        public override void Initialize(params object[] param)
        {
            nextLayerNames = null;
            if (param != null && param.Length > 0)
                nextLayerNames = param[0] as List<string>;

            base.Initialize(param);
        }

        protected virtual void Show()
        {
            Show(null, null);
        }

        /// <summary>
        /// The rewards in the popup's slots "Reward/1".., each its goods' icon and amount.
        /// </summary>
        protected void ShowRewards(List<Goods> rewards)
        {
            for (int i = 0; i < rewards.Count; i++)
            {
                ItemManager.SetItemIcon(transform.Find("Reward/" + (i + 1) + "/Item").GetComponent<UISprite>(), rewards[i]);
                transform.Find("Reward/" + (i + 1) + "/Amount").GetComponent<UILabel>().text = string.Format("x{0}", rewards[i].amount);
            }
        }

        protected virtual void Close()
        {
            List<string> next = nextLayerNames;
            nextLayerNames = null;
            SceneManager.instance.HideLayer(() => ShowNextLayer(next));
        }

        private static void ShowNextLayer(List<string> next)
        {
            if (next == null)
                return;

            if (next.Count > 0)
            {
                string layerName = next[0];
                next.RemoveAt(0);
                SceneManager.instance.ShowLayer(layerName, SceneManager.HidePrevLayerType.NONE, new object[] { next });
                return;
            }

            if (WorldInitializer.instance == null)
                return;
            if (SharedData.instance.isOpenGate)
                WorldInitializer.instance.ShowLockEnable();
            else
                WorldInitializer.instance.InitializeOpeningAnimation();
        }
    }
}
