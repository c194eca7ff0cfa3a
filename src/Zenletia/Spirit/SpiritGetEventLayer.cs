/*
 * A popup layer that opens at once, with no direction and zero duration, and keeps no child
 * references of its own. ShowSpirit opens SpiritGetResultLayer and passes the active spirit as the
 * first parameter, which that layer reads as the spirit to reveal.
 */
using System.Collections;
using Zenletia.Support;
using Zenletia.Model;
using Zenletia.World;
using Zenletia.Spirit;

namespace Zenletia.Spirit
{
    public class SpiritGetEventLayer : WorldPopupLayer
    {
        public override void Initialize(object[] param)
        {
            base.Initialize(param);
            Show();
        }

        protected override void GetRefObject()
        {
        }

        protected override void SetActiveStatus()
        {
        }

        protected override void Show()
        {
            Hashtable hashtable = new Hashtable();
            hashtable.Add("direction", Direction.NONE);
            hashtable.Add("duration", 0f);
            Show(null, hashtable);
        }

        void ShowSpirit()
        {
            SceneManager.instance.ShowLayer("SpiritGetResultLayer", SceneManager.HidePrevLayerType.ONE, new object[] { SpiritManager.instance.userActiveSpirit });
        }

        protected override void Close()
        {
            base.Close();
        }
    }

}
