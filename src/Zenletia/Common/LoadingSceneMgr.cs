/*
 * Declares LoadingSceneMgr with only an empty constructor and no state.
 */
using Zenletia.UI;
using Zenletia.Util;
using UnityEngine;

namespace Zenletia.Common
{
    public class LoadingSceneMgr
    {
        public LoadingSceneMgr()
        {
        }
        
	}
}
