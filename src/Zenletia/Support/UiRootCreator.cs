/*
 * When Unity calls Start, loads the "UI Root" GameObject from the subclass's asset bundle and
 * instantiates it under that name, since Instantiate adds "(Clone)"; a null load is skipped.
 */
using UnityEngine;

namespace Zenletia.Support
{
    public abstract class UiRootCreator : MonoBehaviour
    {
        public abstract string GetAssetBundleName();

        void Start()
        {
            var uiRootObject = AssetBundleManager.instance.LoadFrom<GameObject>(GetAssetBundleName(), "UI Root", true);
            if (uiRootObject != null)
            {
                var ui = Instantiate(uiRootObject);
                ui.name = "UI Root";
            }
        }
    }
}
