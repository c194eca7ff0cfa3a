/*
 * Points the inherited UiRootCreator at the "loading" asset bundle by overriding
 * GetAssetBundleName.
 */
using UnityEngine;
using Zenletia.Support;

namespace Zenletia.Loading
{
    public class LoadingUiRootCreator : UiRootCreator
    {
        public override string GetAssetBundleName()
        {
            return "loading";
        }
    }
}
