using UnityEngine;
using Zenletia.Model;
using System;
using System.Collections.Generic;


namespace Zenletia.Support.Bundle
{
    //ビルド時以外の挙動を制御するアセットバンドルクラス
    internal class NormalFileLoader : IAssetFileLoader
    {

        public NormalFileLoader()
        {
        }


        public void Initialize(MonoBehaviour monoBehaviour, IAssetBundleFileEvent assetBundleFileEvent)
        {
            TLog.Log("Bundle.NormalFileLoader init");
        }

        public void Clear()
        {
        }

        public void PreloadFiles(Action onEnd)
        {
            //何もせずに終了
            if (onEnd != null) onEnd();
        }

        public List<AssetBundleInfo> GetExpiredAssetBundleInfos()
        {
            return new List<AssetBundleInfo>();
        }

        public void SetAssetBundleInfos()
        {
        }

        public void DownloadAssetBundle(AssetBundleInfo assetBundleInfo, Action<float> progressCallback, Action<AssetBundleInfo> successCallback, Action<Exception> errorCallback)
        {
            progressCallback(1.0f);
            successCallback(assetBundleInfo);
        }

        public void LoadLevelSceneStart(string sceneName)
        {
        }

        public void LoadLevelDone(string sceneName)
        {
        }

        public bool LoadAssetBundle(string assetBundleName, bool printLog)
        {
            return true;
        }

        public T LoadFrom<T>(string assetBundleName, string objectName, bool printLog) where T : UnityEngine.Object
        {
            #if UNITY_EDITOR
            string filepath = GetAssetFilePath(assetBundleName, objectName);
            T file = (T)UnityEditor.AssetDatabase.LoadAssetAtPath(filepath, typeof(T));
            if (printLog) {
                if (file != null)
                    TLog.Log("\t Assets.load() file=" + file.name + ", filepath=" + filepath);
                else {
                    TLog.Log("\t Cannot exist file on Assets, filepath=" + filepath);
                }
            }
            return file;
            #else
            return default(T);
            #endif
        }

        public void LoadFileAsync<T>(string assetBundleName, string objectName, Action<T> onEnd) where T : UnityEngine.Object
        {
            T file = LoadFrom<T>(assetBundleName, objectName, true);
            if (onEnd != null)
                onEnd(file);
        }

        public void RemoveAsyncLoadBundleFiles(string assetBundleName)
        {
        }

        public void RemoveAsyncLoadFile(string assetBundleName, string objectName)
        {
        }

        public void ReleaseAssetBundle(string bundleName, bool unloadAllLoadedObjects)
        {
        }

        public void ReleaseAllAssetBundle()
        {
        }

        public List<string> GetLoadedAssetBundleNames()
        {
            return null;
        }

        private string GetAssetFilePath(string assetBundleName, string objectName)
        {
            string assetFilePath = null;
            assetBundleName = assetBundleName.ToLower();

            if (assetBundleName.Equals("data"))
            {
                assetFilePath = "Assets/AssetBundles/Work/" + assetBundleName + "/" + objectName + ".txt";
            }
            else if (assetBundleName.Equals("i18n"))
            {
                if(objectName.EndsWith("Atlas"))
                {
                    assetFilePath = "Assets/AssetBundles/Work/" + assetBundleName + "/Atlas/" + objectName + ".prefab";
                }
                else{
                    assetFilePath = "Assets/AssetBundles/Work/" + assetBundleName + "/" + objectName + ".prefab";
                }
            }
            else if (assetBundleName.Equals("sound"))
            {
                assetFilePath = "Assets/AssetBundles/Work/" + assetBundleName + "/" + objectName + ".mp3";
            }
            else if (assetBundleName.Equals("worldbg"))
            {
                assetFilePath = "Assets/AssetBundles/Work/WorldBg/" + objectName + ".png";
            }
            else if (assetBundleName.Equals("questworldbg"))
            {
                assetFilePath = "Assets/AssetBundles/Work/QuestWorldBg/" + objectName + ".png";
            }
            else if(assetBundleName.Equals("notice"))
            {   
                if (objectName.StartsWith("event")) {
                    assetFilePath = "Assets/AssetBundles/Work/" + assetBundleName + "/Texture/" + objectName + ".png";
                } else {
                    assetFilePath = "Assets/AssetBundles/Work/" + assetBundleName + "/Prefab/" + objectName + ".prefab";
                }
            }
            else if(assetBundleName.Equals("pet"))
            {   
                assetFilePath = "Assets/AssetBundles/Work/Pet/" + objectName + ".png";
            }
            else if(assetBundleName.Equals("treasure"))
            {   
                assetFilePath = "Assets/AssetBundles/Work/Treasure/" + objectName + ".png";
            }
            else if(assetBundleName.Equals("battle"))
            {
                if(objectName.StartsWith("Tutorial"))
                {
                    assetFilePath = "Assets/AssetBundles/Work/Battle/" + objectName + ".png";
                }
                else
                {
                    if(objectName.EndsWith("Atlas"))
                    {
                        assetFilePath = "Assets/AssetBundles/Work/" + assetBundleName + "/Prefab/Atlas/" + objectName + ".prefab";
                    }
                    else{
                        assetFilePath = "Assets/AssetBundles/Work/" + assetBundleName + "/Prefab/" + objectName + ".prefab";
                    }
                }
            }
            else if(assetBundleName.Equals("intro"))
            {   
                if(objectName == "IntroAtlas") {
                    assetFilePath = "Assets/Resources/Intro/Prefab/Atlas/" + objectName + ".prefab";
                } else if(objectName.EndsWith("Atlas")){
                    assetFilePath = "Assets/AssetBundles/Work/" + assetBundleName + "/Prefab/Atlas/" + objectName + ".prefab";
                } else if (objectName.EndsWith("Prefab")) {
                    assetFilePath = "Assets/AssetBundles/Work/" + assetBundleName + "/Prefab/" + objectName + ".prefab";
                } else {
                    assetFilePath = "Assets/AssetBundles/Work/" + assetBundleName + "/Texture/" + objectName + ".png";
                }
            }
            else if(assetBundleName.Equals("loading"))
            {   
                if(objectName.EndsWith("Atlas"))
                {
                    assetFilePath = "Assets/AssetBundles/Work/" + assetBundleName + "/Prefab/Atlas/" + objectName + ".prefab";
                }
                else{
                    assetFilePath = "Assets/AssetBundles/Work/" + assetBundleName + "/Prefab/" + objectName + ".prefab";
                }
            }
            else if(assetBundleName.Equals("costume"))
            {   
                if(objectName.StartsWith("texture"))
                {
                    assetFilePath = "Assets/AssetBundles/Work/Costume/Texture/" + objectName + ".png";
                }
                else if(objectName.EndsWith("Atlas"))
                {
                    assetFilePath = "Assets/AssetBundles/Work/" + assetBundleName + "/Prefab/Atlas/" + objectName + ".prefab";
                }
                else if(objectName.StartsWith("tantanshop_zenletia_spine_"))
                {
                    assetFilePath = "Assets/AssetBundles/Work/Costume/Prefab/SpineZenletiaShop/" + objectName + ".prefab";
                }
                else if(objectName.StartsWith("result_panda_"))
                {
                    assetFilePath = "Assets/AssetBundles/Work/Costume/Prefab/SpineResultPanda/" + objectName + ".prefab";
                }
                else if(objectName.StartsWith("fa_pan_ani_"))
                {
                    assetFilePath = "Assets/AssetBundles/Work/Costume/Prefab/SpineResultFail/" + objectName + ".prefab";
                }
                else if(objectName.StartsWith("to_cha_spine_"))
                {
                    assetFilePath = "Assets/AssetBundles/Work/Costume/Prefab/SpineTimeOver/" + objectName + ".prefab";
                }
                else{
                    assetFilePath = "Assets/AssetBundles/Work/Costume/Prefab/" + objectName + ".prefab";
                }
            }
            else if(assetBundleName.Equals("world")) {
                if(objectName.StartsWith("Tutorial"))
                {
                    assetFilePath = "Assets/AssetBundles/Work/World/" + objectName + ".png";
                }
                else if(objectName.EndsWith("Atlas"))
                {
                    assetFilePath = "Assets/AssetBundles/Work/" + assetBundleName + "/Prefab/Atlas/" + objectName + ".prefab";
                }
                else{
                    assetFilePath = "Assets/AssetBundles/Work/World/Prefab/" + objectName + ".prefab";
                }
            }
            else if(assetBundleName.Equals("collabo")) {
                if(objectName.StartsWith("ui_loading_"))
                {
                    assetFilePath = "Assets/AssetBundles/Work/" + assetBundleName + "/Texture/Loading/" + objectName + ".png";
                }
                else if(objectName.StartsWith("QuestBg_"))
                {
                    assetFilePath = "Assets/AssetBundles/Work/" + assetBundleName + "/Texture/QuestWorldBg/" + objectName + ".png";
                }
                else if(objectName.StartsWith("li_bg_backimage"))
                {
                    assetFilePath = "Assets/AssetBundles/Work/" + assetBundleName + "/Texture/Intro/" + objectName + ".png";
                }
                else if(objectName.EndsWith("Atlas"))
                {
                    assetFilePath = "Assets/AssetBundles/Work/" + assetBundleName + "/Prefab/Atlas/" + objectName + ".prefab";
                }
                else if(objectName.StartsWith("bgm_collabo_"))
                {
                    assetFilePath = "Assets/AssetBundles/Work/" + assetBundleName + "/Sound/" + objectName + ".mp3";
                }
                else{
                    assetFilePath = "Assets/AssetBundles/Work/" + assetBundleName + "/Prefab/" + objectName + ".prefab";
                }
            } else if(assetBundleName.Equals("petcollection")) {
                assetFilePath = "Assets/AssetBundles/Work/PetCollection/Prefab/" + objectName + ".prefab";
            } else if(assetBundleName.Equals("ingame")) {
                if(objectName.EndsWith("Atlas"))
                {
                    assetFilePath = "Assets/AssetBundles/Work/" + assetBundleName + "/Atlas/Prefab/" + objectName + ".prefab";
                } else {
                    assetFilePath = "Assets/AssetBundles/Work/" + assetBundleName + "/Prefab/" + objectName + ".prefab";
                }
            } else if(assetBundleName.Equals("ingameblock")) {
                if(objectName.EndsWith("Atlas")) {
                    assetFilePath = "Assets/AssetBundles/Work/" + assetBundleName + "/Atlas/Prefab/" + objectName + ".prefab";
                } else {
                    assetFilePath = "Assets/AssetBundles/Work/" + assetBundleName + "/Prefab/" + objectName + ".prefab";
                }
            } else if(assetBundleName.Equals("inventory")) {
                if(objectName.EndsWith("Atlas")) {
                    assetFilePath = "Assets/AssetBundles/Work/" + assetBundleName + "/Atlas/Prefab/" + objectName + ".prefab";
                } else {
                    assetFilePath = "Assets/AssetBundles/Work/" + assetBundleName + "/Prefab/" + objectName + ".prefab";
                }
            } else if(assetBundleName.Equals("loginevent")) {
                if (objectName.EndsWith("Atlas")) {
                    assetFilePath = "Assets/AssetBundles/Work/LoginEvent/Atlas/Prefab/" + objectName + ".prefab";
                } else if (objectName.StartsWith("stamp_banner")) {
                    assetFilePath = "Assets/AssetBundles/Work/LoginEvent/Texture/" + objectName + ".png";
                } else {
                    assetFilePath = "Assets/AssetBundles/Work/LoginEvent/Prefab/" + objectName + ".prefab";
                }
            } else if(assetBundleName.Equals("tutorial")) {
                if (objectName.EndsWith("Atlas")) {
                    assetFilePath = "Assets/AssetBundles/Work/" + assetBundleName + "/Prefab/Atlas/" + objectName + ".prefab";
                } else if (objectName.StartsWith("tutorial_")) {
                    assetFilePath = "Assets/AssetBundles/Work/" + assetBundleName + "/Texture/" + objectName + ".png";
                } else {
                    assetFilePath = "Assets/AssetBundles/Work/" + assetBundleName + "/Prefab/" + objectName + ".prefab";
                }
            } else if(assetBundleName.Equals("minimini")) {
                if (objectName.EndsWith("Atlas")) {
                    assetFilePath = "Assets/AssetBundles/Work/MiniMini/Prefab/Atlas/" + objectName + ".prefab";
                } else if (objectName.StartsWith("mini_")) {
                    assetFilePath = "Assets/AssetBundles/Work/MiniMini/Texture/" + objectName + ".png";
                } else {
                    assetFilePath = "Assets/AssetBundles/Work/MiniMini/Prefab/" + objectName + ".prefab";
                }
            } else if(assetBundleName.Equals("spirit")) {
                if (objectName.EndsWith("Atlas")) {
                    assetFilePath = "Assets/AssetBundles/Work/Spirit/Atlas/Prefab/" + objectName + ".prefab";
                } else if (objectName.StartsWith("texture_spirit_ground_")) {
                    assetFilePath = "Assets/AssetBundles/Work/Spirit/Ground/" + objectName + ".png";
                } else if (objectName.StartsWith("texture_spirit_")) {
                    string[] splitName = objectName.Split('_');
                    assetFilePath = "Assets/AssetBundles/Work/Spirit/Spirit/Spirit_" + splitName[3] + "/" + objectName + ".png";
                } else if (objectName.StartsWith("spirit_sp_")) {
                    string[] splitName = objectName.Split('_');
                    assetFilePath = "Assets/AssetBundles/Work/Spirit/Spirit/Spirit_" + splitName[2] + "/" + objectName + ".prefab";
                } else {
                    assetFilePath = "Assets/AssetBundles/Work/Spirit/Prefab/" + objectName + ".prefab";
                }
            } else { // デフォルト
                if(objectName.EndsWith("Atlas")) {
                    assetFilePath = "Assets/AssetBundles/Work/" + assetBundleName + "/Prefab/Atlas/" + objectName + ".prefab";
                } else if(objectName.StartsWith("collabo_notice")) {
                    assetFilePath = "Assets/AssetBundles/Work/" + assetBundleName + "/Texture/" + objectName + ".png";
                } else {
                    assetFilePath = "Assets/AssetBundles/Work/" + assetBundleName + "/Prefab/" + objectName + ".prefab";
                }
            }
            return assetFilePath;
        }
    }
}
