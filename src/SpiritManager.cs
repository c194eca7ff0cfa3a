/*
 * Loads spirit assets from the "spirit" asset bundle, builds their prefab, texture, sprite and
 * localization key names from ids and levels, and holds the user's active spirit and background.
 * SetUserActiveSpirit stores the spirit, resolves its metadata from spiritList and restarts a
 * one-second satiety countdown. The satiety and experience queries read that active spirit and its
 * metadata, so spiritList must be filled before the active spirit is set. Otherwise the lookups
 * return null or 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Spirit;
using Zenletia.Support;

public class SpiritManager : SingletonGameobject<SpiritManager> {
	
	public const string DEFAULT_SPIRIT_ID				= "sp_0";
	public const string DEFAULT_SPIRIT_GROUND_ID		= "sg_0";
	public const string DEFAULT_SPIRIT_FEED_ID			= "sf_0";
	
	
	public List<Spirit> spiritList;

	private string _spiritHash;
	public string spiritHash
	{
		get { return _spiritHash; }
		set { _spiritHash = value; }
	}
	
	public UserSpirit userActiveSpirit							{ get; private set; }
	public UserSpiritBackground userActiveSpiritBackground		{ get; private set; }
	
	public bool isFirstSpiritEvent;
	public bool isExistSpiritPresent;

	public Spirit activeSpiritMeta;
	
	private void Awake()
	{
		_dontDestroyOnLoad();
	}
	
	public SpiritBaseModel AttachBaseModel(GameObject parent)
	{
		GameObject original = AssetBundleManager.instance.LoadFrom<GameObject>("spirit", "SpiritBaseModel", true);
		return NGUITools.AddChild(parent, original).GetComponent<SpiritBaseModel>();
	}

	/// <summary>
	/// The prefab name is "spirit_{id}_{level}", so each spirit level has its own Spine prefab.
	/// </summary>
	public GameObject GetSpinePrefab(UserSpirit userSpirit)
	{
		string prefabName = string.Format("{0}_{1}_{2}", "spirit", userSpirit.id, userSpirit.level);
		return AssetBundleManager.instance.LoadFrom<GameObject>("spirit", prefabName, true);
	}

	/// <summary>
	/// Takes the sorting layer from the nearest UIPanel at or above parent.
	/// </summary>
	public GameObject AttachSpine(UserSpirit userSpirit, GameObject parent)
	{
		return AttachSpine(userSpirit, parent, parent.GetComponentInParent<UIPanel>());
	}

	public GameObject AttachSpine(UserSpirit userSpirit, GameObject parent, UIPanel rootPanel)
	{
		GameObject prefab = GetSpinePrefab (userSpirit);
		if (prefab == null)
			return null;

		// 메쉬렌더 설정
		MeshRenderer mr = prefab.GetComponent<MeshRenderer>();
		mr.sortingLayerName = rootPanel.sortingLayerName;
		mr.sortingOrder = 3;

		GameObject spritSpine = NGUITools.AddChild(parent, prefab);
		spritSpine.transform.localScale = new Vector3 (100f, 100f, 1f);
		return spritSpine;
	}

	public Texture GetSpiritTexture(string spiritID, int level, bool isSilhouette = false)
	{
		// For example, ("sp_0", 2, true) gives "texture_spirit_sp_0_2_sh", and without the
		// silhouette flag the name is "texture_spirit_sp_0_2".
		string textureName = string.Format("{0}_{1}_{2}{3}", "texture_spirit", spiritID, level, isSilhouette ? "_sh" : string.Empty);
		return AssetBundleManager.instance.LoadFrom<Texture>("spirit", textureName, true);
	}
	
	public Texture GetGroundTexture(string groundID)
	{
		string textureName = string.Format("{0}_{1}", "texture_spirit_ground", groundID);
		return AssetBundleManager.instance.LoadFrom<Texture>("spirit", textureName, true);
	}

	public void AttachFeedPrefab(GameObject parent, string feedID, int amount, float scale = 1.0f)
	{
		GameObject baseObject       = AssetBundleManager.instance.LoadFrom<GameObject>("spirit", "SpiritFeedModel", true);
		GameObject original         = NGUITools.AddChild(parent, baseObject);

		SpiritFeedModel SpiritFeedModel = original.GetComponent<SpiritFeedModel>();
		
		SpiritFeedModel.SetSpiritFeedInfo(feedID, amount, scale);
	}
	
	public void SetSpiritFeedIcon(UISprite spiritFeedIcon, string feedID)
	{
		// The feed id is lowercased here and in GetSpiritFeedName, but GetSpiritName uses its id
		// unchanged.
		spiritFeedIcon.spriteName		= string.Format("item_feed_{0}", feedID.ToLower());
	}
	
	public string GetSpiritFeedName(string feedID)
	{
		return ScriptLocalization.Get(string.Format("Text.Spirit.Item.{0}.Name", feedID.ToLower()));
	}

	public void AttachNoticePrefab()
	{
		GameObject parentObject = SceneManager.instance.layerParent;
		
		GameObject original = AssetBundleManager.instance.LoadFrom<GameObject>("spirit", "SpiritNoticePopup", true);
		NGUITools.AddChild(parentObject, original);
	}

	/// <summary>
	/// Order matters: the metadata is resolved before the timer restarts, because each timer tick
	/// calls GetSpiritSatietyStep, which needs matching metadata.
	/// </summary>
	public void SetUserActiveSpirit( UserSpirit userActiveSpirit )
	{
		this.userActiveSpirit	= userActiveSpirit;
		SetActiveSpiritMeta (userActiveSpirit);
		StartTimerUserActiveSpiritSatiety();
	}
	
	public void SetActiveSpiritMeta(UserSpirit userActiveSpirit)
	{
		if (userActiveSpirit == null)
			return;
		// Skips the list search when the metadata already belongs to this spirit id. If the search
		// finds nothing, activeSpiritMeta becomes null.
		if (activeSpiritMeta != null && activeSpiritMeta.id == userActiveSpirit.id)
			return;
		// With an empty or missing spiritList the previous metadata is kept, and the id checks in
		// the satiety methods then reject it.
		if (spiritList != null && spiritList.Count > 0) {
			activeSpiritMeta = spiritList.Find (l=> l.id == userActiveSpirit.id);
		}
	}
	
	public Spirit GetSpiritMeta(UserSpirit userSpirit)
	{
		if (spiritList != null && spiritList.Count > 0) {
			return spiritList.Find (l => l.id == userSpirit.id);
		}
		return null;
	}
	
	public string GetSpiritName(string id)
	{
		return ScriptLocalization.Get(string.Format("Text.Spirit.Item.{0}.Name", id));
	}

	public string GetSpiritDescription(string id)
	{
		return ScriptLocalization.Get(string.Format("Text.Spirit.Item.{0}.Description", id));
	}

	public void SetUserActiveSpiritBackground( UserSpiritBackground userActiveSpiritBackground )
	{
		this.userActiveSpiritBackground	= userActiveSpiritBackground;
	}
	
	/// <summary>
	/// Returns the first satiety step in list order whose seconds are at or above the remaining
	/// seconds. For example, with steps of 3600 and 7200 and 5000 seconds left, the 7200 step is
	/// returned. If the remaining seconds exceed every step, the last step is returned.
	/// </summary>
	public SpiritSatiety GetSpiritSatietyStep()
	{
		if (userActiveSpirit == null)
			return null;
		
		if (activeSpiritMeta != null && activeSpiritMeta.id == userActiveSpirit.id && 
		    activeSpiritMeta.spiritSatieties != null && activeSpiritMeta.spiritSatieties.Count > 0) 
		{
			SpiritSatiety target = activeSpiritMeta.spiritSatieties.Find(l => userActiveSpirit.satietyRemainSeconds <= l.second);
			if (target != null)
				return target;
			
			return activeSpiritMeta.spiritSatieties[activeSpiritMeta.spiritSatieties.Count - 1];
		}
		return null;
	}
	
	/// <summary>
	/// Divides the remaining seconds by the last step's seconds, for example 3600 / 7200 = 0.5. The
	/// result is not clamped.
	/// </summary>
	public float GetSpiritSatietyRatio()
	{
		if (userActiveSpirit == null)
			return 0f;
		
		if (activeSpiritMeta != null && activeSpiritMeta.id == userActiveSpirit.id && 
		    activeSpiritMeta.spiritSatieties != null && activeSpiritMeta.spiritSatieties.Count > 0) 
		{
			SpiritSatiety target = activeSpiritMeta.spiritSatieties[activeSpiritMeta.spiritSatieties.Count - 1];
			if (target != null)
				return userActiveSpirit.satietyRemainSeconds / (float)target.second;
		}
		
		return 0f;
	}

	/// <summary>
	/// Gives progress from the current level's exp to the next level's. With level 2 at 100, level
	/// 3 at 300 and a user exp of 200, it returns (200-100)/(300-100) = 0.5. At or above maxLevel
	/// it returns 1. It returns 0 when the metadata or the next level is missing.
	/// </summary>
	public float GetSpiritExpRatio(UserSpirit userSpirit)
	{
		Spirit spirit = GetSpiritMeta(userSpirit);
		
		if (spirit != null)
		{
			if (spirit.maxLevel <= userSpirit.level)
				return 1f;
			
			if (spirit.spiritLevels != null && spirit.spiritLevels.Count > 0)
			{
				SpiritLevel cSpiritLevel = spirit.spiritLevels.Find(l => l.level == userSpirit.level);
				
				// A missing current-level entry is treated as a base of 0 exp.
				if (cSpiritLevel == null)
				{
					cSpiritLevel = new SpiritLevel();
					cSpiritLevel.level = 1;
					cSpiritLevel.exp = 0;
				}
				
				SpiritLevel nSpiritLevel = spirit.spiritLevels.Find(l => l.level == userSpirit.level + 1);
				
				if (nSpiritLevel != null)
				{
					int nLevelExp = nSpiritLevel.exp - cSpiritLevel.exp;
					int nUserExp = userSpirit.exp - cSpiritLevel.exp;
					
					return nUserExp / (float)nLevelExp;
				}
			}
		}
		
		return 0f;
	}
	
	/// <summary>
	/// Invoked once per second while satiety remains and a satiety step resolves.
	/// </summary>
	public System.Action onTimerCallbackFunc;
	
	public void StartTimerUserActiveSpiritSatiety()
	{
		// The coroutine is started by name so that this string-based StopCoroutine can stop it,
		// and stopping first prevents two countdowns from running.
		StopCoroutine("TimerUserActiveSpiritSatiety");
		StartCoroutine("TimerUserActiveSpiritSatiety");
	}
	
	public void StopTimerUserActiveSpiritSatiety()
	{
		StopCoroutine("TimerUserActiveSpiritSatiety");
	}
	
	IEnumerator TimerUserActiveSpiritSatiety()
	{
		// The callback runs before the decrement, so it sees the value before that second passes.
		// When satiety reaches 0 or no spirit is active, the loop checks again every 60 seconds
		// instead of ending.
		while (true) {
			if (userActiveSpirit != null) {
				if (userActiveSpirit.satietyRemainSeconds > 0) {
					SpiritSatiety currentSpiritSatiety = GetSpiritSatietyStep();
					if (currentSpiritSatiety != null && onTimerCallbackFunc != null) {
						onTimerCallbackFunc ();
					}
					
					userActiveSpirit.satietyRemainSeconds--;
					yield return new WaitForSeconds (1);
				}
				else {
					yield return new WaitForSeconds (60);
				}
			} else {
				yield return new WaitForSeconds	(60);
			}
		}
	}
}
