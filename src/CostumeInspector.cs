using System.Collections.Generic;
using UnityEngine;
using Zenletia.Extensions;
using Zenletia.Grid;
using Zenletia.Model;
using Zenletia.Support;

/// <summary>
/// The costume catalogue (the server's costume metadata, with its hash that later requests send
/// back), the player's costumes, and the costume assets of the "costume" bundle: the costume's
/// textures ("texture_{id}"), its atlas ("{id}Atlas"), its spine ("{id}") and the per-screen
/// objects ("{prefix}_{id}", e.g. tantanshop_zenletia_spine_ct_3). "ct_0" is the basic look.
/// </summary>
public class CostumeInspector : SingletonGameobject<CostumeInspector>
{
    private const string BUNDLE_NAME = "costume";
    /// <summary>The costume spines draw just above the panel they are shown on.</summary>
    private const int SORTING_ORDER_OFFSET = 1;

    private string _costumeHash;
    private Dictionary<string, Costume> _costumes = new Dictionary<string, Costume>();
    private Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

    /// <summary>Set when the player owns every costume at its top level (the costume spin is closed).</summary>
    public bool costumeAllMax;

    /// <summary>Today's costume login bonus, shown once by CostumeLoginBonusLayer.</summary>
    public Goods costumeLoginReward;

    public string costumeHash
    {
        get { return _costumeHash; }
    }

    private void Awake()
    {
        _dontDestroyOnLoad();
    }

    /// <summary>
    /// Replaces the catalogue with the server's costume metadata; null metadata keeps the old one.
    /// </summary>
    public void Initialize(Costume[] costumeMeta, string costumeHashValue)
    {
        if (costumeMeta == null)
            return;

        _costumeHash = costumeHashValue;
        _costumes.Clear();
        foreach (Costume costume in costumeMeta)
        {
            if (costume == null || string.IsNullOrEmpty(costume.id))
                continue;
            if (_costumes.ContainsKey(costume.id))
            {
                TLog.LogWarning("CostumeInspector> duplicated costume id: ", costume.id);
                continue;
            }
            _costumes.Add(costume.id, costume);
        }
    }

    #region ids
    /// <summary>The id to show for a costume id as received: none means the basic look.</summary>
    public string GetCostumeId(string costumeId)
    {
        return string.IsNullOrEmpty(costumeId) ? CostumeConstant.NONE_COSTUME_ID : costumeId;
    }

    public bool IsDefaultCosumeById(string costumeId)
    {
        return GetCostumeId(costumeId) == CostumeConstant.NONE_COSTUME_ID;
    }

    public bool IsDefaultCosumeByMe()
    {
        return IsDefaultCosumeById(GetMyActiveCostumeId());
    }

    /// <summary>The id of the costume the player wears, or null when none.</summary>
    public string GetMyActiveCostumeId()
    {
        User user = SingletonGameobject<LocalInfo>.instance.User;
        if (user == null || user.activeCostume == null)
            return null;
        return user.activeCostume.costumeId;
    }

    /// <summary>The player's holding of the costume, or null when not owned.</summary>
    public UserCostume GetMyCostume(string costumeId)
    {
        User user = SingletonGameobject<LocalInfo>.instance.User;
        if (user == null || user.ownCostumes == null)
            return null;
        foreach (UserCostume userCostume in user.ownCostumes)
        {
            if (userCostume.costumeId == costumeId)
                return userCostume;
        }
        return null;
    }
    #endregion

    #region text and effects
    public string GetCostumeNameString(string costumeId)
    {
        return ScriptLocalization.Get("Text.Costume." + GetCostumeId(costumeId) + ".Name");
    }

    /// <summary>The catalogue's own (untranslated) name, used in the logs.</summary>
    public string GetCostumeNameInEnglish(string costumeId)
    {
        Costume costume;
        if (costumeId != null && _costumes.TryGetValue(costumeId, out costume))
            return costume.name;
        return string.Empty;
    }

    /// <summary>
    /// The effect of the costume at the given level; past the last level, the last one.
    /// </summary>
    public CostumeEffect GetCostumeEffect(string costumeId, int level)
    {
        Costume costume;
        if (costumeId == null || !_costumes.TryGetValue(costumeId, out costume))
            return null;
        return costume.effects.AtLevel(level, effect => effect.level);
    }
    #endregion

    #region assets
    public Texture GetCostumeTexture(string costumeId)
    {
        string key = "texture_" + GetCostumeId(costumeId);
        Texture texture;
        if (!_textures.TryGetValue(key, out texture) || texture == null)
        {
            texture = AssetBundleManager.instance.LoadFrom<Texture>(BUNDLE_NAME, key);
            _textures[key] = texture;
        }
        return texture;
    }

    public void AttachCostumeTextureById(UITexture uiTexture, string costumeId)
    {
        if (uiTexture != null)
            uiTexture.mainTexture = GetCostumeTexture(costumeId);
    }

    /// <summary>The atlas of the costume's own sprites (named "{id}/...").</summary>
    public UIAtlas GetCostumeAtlas(string costumeId)
    {
        return AssetBundleManager.instance.LoadFrom<UIAtlas>(BUNDLE_NAME, GetCostumeId(costumeId) + "Atlas");
    }

    public string GetCostumeSortingLayerName(string sortingLayerName)
    {
        return string.IsNullOrEmpty(sortingLayerName) ? "Default" : sortingLayerName;
    }

    public int GetCostumeSortingOrder(int sortingOrder)
    {
        return sortingOrder + SORTING_ORDER_OFFSET;
    }

    /// <summary>
    /// Puts the costume's spine under parent, drawn over rootPanel. Null when the costume has none.
    /// </summary>
    public GameObject AttachCostumeSpine(string costumeId, GameObject parent, UIPanel rootPanel)
    {
        return Attach(GetCostumeId(costumeId), parent, rootPanel);
    }

    /// <summary>
    /// Puts the screen's object of the costume (prefix_id) under parent at the given local
    /// position and scale.
    /// </summary>
    public GameObject AttachCostumeObjectById(GameObject parent, string prefix, string costumeId, Vector3 position, Vector3 scale, UIPanel rootPanel = null)
    {
        GameObject go = Attach(prefix + "_" + GetCostumeId(costumeId), parent, rootPanel);
        if (go != null)
        {
            go.transform.localPosition = position;
            go.transform.localScale = scale;
        }
        return go;
    }

    public GameObject AttachCostumeObjectByMe(GameObject parent, string prefix, Vector3 position, Vector3 scale, UIPanel rootPanel = null)
    {
        return AttachCostumeObjectById(parent, prefix, GetMyActiveCostumeId(), position, scale, rootPanel);
    }

    private GameObject Attach(string assetName, GameObject parent, UIPanel rootPanel)
    {
        GameObject prefab = AssetBundleManager.instance.LoadFrom<GameObject>(BUNDLE_NAME, assetName);
        if (prefab == null || parent == null)
            return null;

        GameObject go = NGUITools.AddChild(parent, prefab);
        if (rootPanel != null)
        {
            MeshRenderer meshRenderer = go.GetComponent<MeshRenderer>();
            if (meshRenderer != null)
            {
                meshRenderer.sortingLayerName = GetCostumeSortingLayerName(rootPanel.sortingLayerName);
                meshRenderer.sortingOrder = GetCostumeSortingOrder(rootPanel.sortingOrder);
            }
        }
        return go;
    }
    #endregion
}
