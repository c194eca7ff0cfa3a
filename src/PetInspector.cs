/*
 * Builds an in-memory pet catalog from pet and skill metadata dictionaries and answers lookups
 * about pets, their skills, grade groups, textures and the user's owned and slotted pets. A single
 * instance is created lazily by `instance`, whose `_init` allocates the lists and texture cache
 * once, so `Initialize` and the lookups depend on going through that getter first. `Initialize`
 * clears and rebuilds `_petsMap`, `_petList` and the three grade lists; most lookups then resolve
 * codes through `_petsMap` and fall back to a freshly built dummy pet. Textures come from the
 * "pet" asset bundle, keyed by pet name plus a size suffix, and are cached in `_textures`, which
 * the sync, async and grayscale paths share. Slot queries read
 * `LocalInfo.instance.User.activePets`, where index 0 is the world or equip slot and indices 1 to
 * 3 are battle slots.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

public class PetInspector
{
    /// <summary>
    /// Marks "no pet"; the dummy pet's num and empty slots use the same -1, though the slot methods
    /// compare against the literal.
    /// </summary>
    public const int PET_CODE_NONE = -1;

    private static PetInspector _instance;

    /// <summary>
    /// Set by `Initialize` and only handed back through `petHash`; nothing in this class compares
    /// it.
    /// </summary>
    private string _petHash;
	private List<Pet> _petList;
    /// <summary>
    /// Normal and premium groups hold pet codes, while the super premium group holds the `Pet`
    /// objects; all three are refilled by `Initialize`.
    /// </summary>
    private List<int> _normalPetList;
    private List<int> _premiumPetList;
    private List<Pet> _superPremiumPetList;
    private bool _initialized;
    /// <summary>
    /// Reused four-element buffer that `activePets` refills from the user data on every read.
    /// </summary>
    private UserPet[] _userPets;
    private Dictionary<int, Pet> _petsMap = new Dictionary<int, Pet>();
    /// <summary>
    /// This class only stores these spin flags, summon types and bonus counts for callers; none of
    /// its own methods read or change them.
    /// </summary>
    private bool _petNormalSpinAllMax = false;
    private bool _petPremiumSpinAllMax = false;
    private bool _petSuperPremiumSpinAllMax = false;
    private bool _petNormalSixSpinAllMax = false;
    private bool _petPremiumSixAllMax = false;
    private PetSummonType _petPremiumSummonType;
    private PetSummonType _petSuperPremiumSummonType;
    private int _displayBonusPlatinumPetNums;
    private int _bonusPlatinumPetNums;

    /// <summary>
    /// Texture cache keyed by name plus suffix, e.g. "default_l"; created in `_init` and written by
    /// `_getTexture`, `_getTextureByAsync` and the grayscale branch of `GetTextureVS`.
    /// </summary>
    private Dictionary<string, Texture> _textures{get;set;}

	/// <summary>
	/// Creates the instance on first access and calls `_init` on every access; `_init` returns at
	/// once after its first run, so repeated reads allocate nothing.
	/// </summary>
	public static PetInspector instance{
		get{
			if(_instance == null){
				_instance = new PetInspector();
			}

	        _instance._init();
			return _instance;
		}
	}
        
    public string petHash
    {
        get
        {
            return _petHash;
        }
    }

    public bool petNormalSpinAllMax
    {
        get
        {
            return _petNormalSpinAllMax;
        }
        set
        {
            _petNormalSpinAllMax = value;
        }
    }

    public bool petPremiumSpinAllMax
    {
        get
        {
            return _petPremiumSpinAllMax;
        }
        set
        {
            _petPremiumSpinAllMax = value;
        }
    }

    public bool petSuperPremiumSpinAllMax
    {
        get
        {
            return _petSuperPremiumSpinAllMax;
        }
        set
        {
            _petSuperPremiumSpinAllMax = value;
        }
    }

    public bool petNormalSixSpinAllMax
    {
        get
        {
            return _petNormalSixSpinAllMax;
        }
        set
        {
            _petNormalSixSpinAllMax = value;
        }
    }

    public bool petPremiumSixAllMax
    {
        get
        {
            return _petPremiumSixAllMax;
        }
        set
        {
            _petPremiumSixAllMax = value;
        }
    }

    public PetSummonType petPremiumSummonType
    {
        get
        {
            return _petPremiumSummonType;
        }
        set
        {
            _petPremiumSummonType = value;
        }
    }

    public PetSummonType petSuperPremiumSummonType
    {
        get
        {
            return _petSuperPremiumSummonType;
        }
        set
        {
            _petSuperPremiumSummonType = value;
        }
    }

    public int displayBonusPlatinumPetNums
    {
        get{ return _displayBonusPlatinumPetNums; }
        set{ _displayBonusPlatinumPetNums = value; }
    }

    public int bonusPlatinumPetNums
    {
        get{ return _bonusPlatinumPetNums; }
        set{ _bonusPlatinumPetNums = value; }
    }

	#region Initialize

	/// <summary>
	/// If either dictionary is null nothing changes, not even the hash. Otherwise the map and the
	/// four lists are cleared in place and rebuilt, so callers holding references to those lists
	/// see them emptied and refilled. When two entries share a code, the first one enumerated is
	/// kept and the rest are logged and skipped.
	/// </summary>
	public void Initialize(Dictionary<string, PetMeta> petMetas, Dictionary<string, PetSkillMeta> petSkillMetas, string petHashValue)
    {
        if (petMetas == null || petSkillMetas == null)
        {
            return;
        }

        this._petHash = petHashValue;

        this._petsMap.Clear();

        this._petList.Clear();
        this._superPremiumPetList.Clear();
        this._premiumPetList.Clear();
        this._normalPetList.Clear();

		// The dictionary key becomes the pet string that texture lookups and `HasPet` use, while
		// the numeric code comes from the meta value.
		foreach (KeyValuePair<string, PetMeta> kv in petMetas)
        {
            int petCode = kv.Value.code;

            if (this._petsMap.ContainsKey(petCode))
            {
                TLog.LogWarning("PetInspector> duplicated pet code: ", petCode.ToString());
                continue;
            }

			Pet petInfo = new Pet();
            petInfo.num = petCode;
			petInfo.order = kv.Value.order;
            petInfo.petString = kv.Key;

			// The meta is looked up again by `kv.Key`, so it is found here and grade, skills, type
			// and dates get filled before the pet is listed.
			this._completePetInfo(petInfo, petMetas, petSkillMetas);

            this._petList.Add(petInfo);
            this._petsMap.Add(petCode, petInfo);
		}

        // The ranges compare underlying enum values, so membership follows PET_GRADE's declaration
        // order: premium takes PLATINUM through SILVER, normal GOLD through BRONZE, super premium
        // PLATINUM through GOLD plus LEGEND. The ranges overlap, so one pet can land in several
        // groups.
        for (int i=0; i < this._petList.Count; i++){
            if ((int)PET_GRADE.PLATINUM <= (int)this._petList[i].grade && (int)this._petList[i].grade <= (int)PET_GRADE.SILVER){
                this._premiumPetList.Add(this._petList[i].num);
            }

            if ((int)PET_GRADE.GOLD <= (int)this._petList[i].grade && (int)this._petList[i].grade <= (int)PET_GRADE.BRONZE){
                this._normalPetList.Add(this._petList[i].num);
            }

            if (((int)PET_GRADE.PLATINUM <= (int)this._petList[i].grade && (int)this._petList[i].grade <= (int)PET_GRADE.GOLD) || this._petList[i].grade == PET_GRADE.LEGEND){
                this._superPremiumPetList.Add(this._petList[i]);
            }
        }
        TLog.LogFormat("PetInspector> refresh data... total: {0}, normal: {1}, premium: {2}, superPremium: {3}, hash: {4}", this._petList.Count.ToString(), this._normalPetList.Count.ToString(), this._premiumPetList.Count.ToString(), this._superPremiumPetList.Count.ToString(), petHashValue);
	}
    #endregion // Initialize

    /// <summary>
    /// These three properties return the internal lists themselves, not copies; edits made by
    /// callers change the catalog until the next `Initialize`.
    /// </summary>
    public List<int> NormalPetList
    {
        get{ return this._normalPetList; }
    }

    public List<int> PremiumPetList
    {
        get{ return this._premiumPetList; }
    }

    public List<Pet> SuperPremiumPetList
    {
        get{ return this._superPremiumPetList; }
    }

	#region GetPetList
	public List<Pet> GetPetList()
	{
		return this._petList;
	}

    /// <summary>
    /// Unlike `GetPetInfo`, an unknown code gives null here rather than a dummy.
    /// </summary>
    public Pet GetPetListByNum(int petCode)
    {
        if (this._petsMap.ContainsKey(petCode))
        {
            return this._petsMap[petCode];
        }
		return null;
    }
        
    /// <summary>
    /// Each owned entry is resolved with the dummy fallback, so the result has exactly
    /// `ownPets.Count` items and unknown codes show up as dummy pets instead of being dropped.
    /// </summary>
    public List<Pet> GetOwnedPetList()
    {
        var ownedPets = new List<Pet>();
        for (var i = 0; i < LocalInfo.instance.User.ownPets.Count; ++i){
            ownedPets.Add(GetPetInfo(LocalInfo.instance.User.ownPets[i].pet));
        }
        return ownedPets; 
    }
	#endregion // GetPetList

	/// <summary>
	/// A known code returns the shared catalog object; an unknown code returns a new dummy (num -1,
	/// grade BRONZE) on each call when `useDummy` is true, otherwise null.
	/// </summary>
	public Pet GetPetInfo(int num, bool useDummy = true)
	{
		var petInfo = this._GetPetInfo(num);

        if (petInfo != null)
        {
            return petInfo;
        }

        if (useDummy)
        {
            return this._getDummyPet();
        }

        return null;
	}

    private Pet _GetPetInfo(int num)
    {	
        Pet petInfo = null;
        this._petsMap.TryGetValue(num, out petInfo);

        return petInfo;
    }

	/// <summary>
	/// Builds a localization key from the code, e.g. petNum 12 gives "Text.Pet.12.Name".
	/// </summary>
	public string GetName(int petNum)
	{
		return ScriptLocalization.Get ("Text.Pet."+petNum+".Name");
	}

	/// <summary>
	/// Null and the dummy's name "dummy" are mapped to "default" so placeholder pets still get art;
	/// e.g. "dummy" loads key "default_l".
	/// </summary>
	public Texture GetTextureLarge(string petName)
	{
		if(petName == null || "dummy" == petName){
			petName = "default";
		}
        return this._getTexture(petName + "_l");
	}

    /// <summary>
    /// The callback runs at once when the texture is already cached, otherwise when the bundle load
    /// finishes.
    /// </summary>
    public void GetTextureLargeByAsync(string petName, Action<Texture> onEnd)
    {
        if(petName == null || "dummy" == petName){
            petName = "default";
        }
        this._getTextureByAsync(petName+"_l", onEnd);
    }

	public Texture GetTextureMedium(string petName)
	{
		if(petName == null || "dummy" == petName){
			petName = "default";
		}
        // The cached texture is cast to Texture2D, so a texture of another kind comes back as null
        // here.
        return (this._getTexture(petName + "_m") as Texture2D);
	}

    public void GetTextureMediumByAsync(string petName, Action<Texture> onEnd)
    {
        if(petName == null || "dummy" == petName){
            petName = "default";
        }
        this._getTextureByAsync(petName + "_m", onEnd);
    }
        
	public Texture GetTextureSmall(string petName)
	{
		if(petName == null || "dummy" == petName){
			petName = "default";
		}
        return this._getTexture(petName + "_s");
	}

    public void GetTextureSmallByAsync(string petName, Action<Texture> onEnd)
    {
        if(petName == null || "dummy" == petName){
            petName = "default";
        }
        this._getTextureByAsync(petName + "_s", onEnd);
    }   

    public Texture GetTextureSilhouette(string petName)
    {
        if (petName == null || "dummy" == petName)
        {
            petName = "default";
        }
        return this._getTexture(petName + "_sh");
    }

    public void GetTextureSilhouetteByAsync(string petName, Action<Texture> onEnd)
    {
        if (petName == null || "dummy" == petName)
        {
            petName = "default";
        }
        this._getTextureByAsync(petName + "_sh", onEnd);
    }

    /// <summary>
    /// The grayscale copy is cached under the caller's raw name plus "_vs_grayscale" and only
    /// stored when that key is missing or holds null; a null VS texture yields a null copy.
    /// </summary>
    public Texture GetTextureVS(string petName, bool grayScale)
    {
        Texture texVS = this.GetTextureVS(petName);
        if (grayScale)
        {
            string keyGrayscale = petName + "_vs_grayscale";
            Texture grayTex = _createGrayscale(texVS as Texture2D);
            if (!this._textures.ContainsKey(keyGrayscale))
            {
                this._textures.Add(keyGrayscale, grayTex);
            }

            if (null == this._textures[keyGrayscale])
            {
                this._textures.Remove(keyGrayscale);
                this._textures.Add(keyGrayscale, grayTex);
            }
            return this._textures[keyGrayscale];
        }
        else
        {
            return texVS;
        }
    }

    public Texture GetTextureVS(string petName)
    {
        if(petName == null || "dummy" == petName){
            petName = "default";
        }
        return this._getTexture(petName + "_vs");
    }

    public Texture GetTextureBadge(string petName)
    {
        if (petName == null || "dummy" == petName)
        {
            petName = "default";
        }
        return this._getTexture(petName + "_b");
    }
    /// <summary>
    /// Placeholder names fall back to "aguila" here, not to "default" as in the other getters.
    /// </summary>
    public Texture GetTextureSkill(string petName)
    {
        if (petName == null || "dummy" == petName)
        {
            petName = "aguila";
        }
        return this._getTexture(petName + "_sk");
    }

    /// <summary>
    /// Scans battle slots 1 to 3 only, skipping the world slot at 0, and returns the first code
    /// that is not -1; if all three are empty it returns -1.
    /// </summary>
    public int GetMainPet()
    {
        for(int i = 1; i < this.activePets.Length; ++i)
        {
            if ( this.activePets[i].pet != -1 )
            {
                return this.activePets[i].pet;
            }
        }

        return -1;
    }

    /// <summary>
    /// Passing -1 returns true when every battle slot is empty, since `GetMainPet` then also
    /// returns -1.
    /// </summary>
    public bool IsMainPet(int nPetCode)
    {
        if (nPetCode == this.GetMainPet()) return true;
        return false;
    }

    /// <summary>
    /// `GetPetInfo` falls back to the dummy pet here, so an unknown code gets the dummy's BRONZE
    /// sprite, "psm_bg_bronze".
    /// </summary>
    public string GetGradeSpriteName(int num)
    {
        Pet pi = this.GetPetInfo(num);
        if (null == pi) return null;

        return this.GetGradeSpriteName(pi.grade);
    }
        
    /// <summary>
    /// Grades without a case, including any added later, return null.
    /// </summary>
    public string GetGradeSpriteName(PET_GRADE grade)
    {
        switch (grade)
        {
            case PET_GRADE.PLATINUM: return "psm_bg_plat";
            case PET_GRADE.GOLD: return "psm_bg_gold";
            case PET_GRADE.SILVER: return "psm_bg_silver";
            case PET_GRADE.BRONZE: return "psm_bg_bronze";
            case PET_GRADE.UNIQUE: return "psm_bg_unique";
            case PET_GRADE.LEGEND: return "psm_bg_legend";
            default: return null;
        }
    }
        
    /// <summary>
    /// Linear search of the owned list; returns the first entry with a matching code, or null when
    /// the list is null, empty or lacks it.
    /// </summary>
    public UserPet GetUserPet(int petNum)
    {
        List<UserPet> ownPets = LocalInfo.instance.User.ownPets;
        if (null == ownPets || ownPets.Count == 0) return null;

        for (int i = 0; i < ownPets.Count; ++i)
        {
            if (ownPets[i].pet == petNum) return ownPets[i];
        }
        return null;
    }

    /// <summary>
    /// Only index 0, the world slot, is compared; every other index is skipped.
    /// </summary>
    public bool IsWorldSlotPet(int nPetCode)
    {
        for (var i = 0; i < this.activePets.Length; ++i)
        {
            if ( 0 != i) continue;

            if (null != this.activePets[i] && nPetCode == this.activePets[i].pet)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Compares battle slots 1 to 3 and skips the world slot at 0.
    /// </summary>
    public bool IsBattleSlotPet(int nPetCode)
    {
        for(var i = 0; i < this.activePets.Length; ++i)
        {
            if ( 0 == i) continue;

            if (null != this.activePets[i] && nPetCode == this.activePets[i].pet)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// `useDummy` is overwritten to true, so the argument has no effect. `nSlot` must be 0 to 3 and
    /// its entry is read before any null check, so it must be non-null. An empty slot (-1) or an
    /// unknown code both yield a dummy pet.
    /// </summary>
    public Pet GetPetBySlotIndex(int nSlot, bool useDummy = true)
    {
        useDummy = true;

        var petInfo = this.activePets[nSlot];

        if (petInfo.pet == -1)
        {
            return this._getDummyPet();
        }

        if (null == petInfo && useDummy )
        {
            return this._getDummyPet();
        }

        var pi = this.GetPetInfo(petInfo.pet);

        if (null == pi && useDummy )
        {
            return this._getDummyPet();
        }

        return pi;
    }

    /// <summary>
    /// Slot 1 is always available, slots 2 and 3 depend on the user's purchase flags, and any other
    /// number, including the world slot 0, returns false.
    /// </summary>
    public bool HasBattlePetSlot(int nSlot)
    {
        switch (nSlot)
        {
        case 1:
            return true;
        case 2:
            return LocalInfo.instance.User.secondPetSlotPurchased;
        case 3:
            return LocalInfo.instance.User.thirdPetSlotPurchased;
        default:
            return false;
        }
    }

    /// <summary>
    /// Returns the first active slot index holding the code (0 for the world slot), or -1 when the
    /// user owns nothing or no slot matches. Unknown codes resolve to the dummy pet whose num is
    /// -1, which equals an empty slot's -1.
    /// </summary>
    public int IndexOfPetSlot(int nPetCode)
    {
        var user = LocalInfo.instance.User;
        var ownPets = user.ownPets;
        if (ownPets == null || ownPets.Count == 0)
        {
            return -1;
        }

        var pet = PetInspector.instance.GetPetInfo(nPetCode);
        if (pet == null)
            return -1;

        var activePets = user.activePets;
        for (int i=0; i < activePets.Length; i++)
        {
            if (pet.num == activePets[i].pet)
                return i;
        }
        return -1;
    }

    public enum PetUsedType
    {
        None,
        Normal,
        Battle,
        Explore
    }

    /// <summary>
    /// A battle slot gives Battle with its 1 to 3 index. Slot 0 sets Normal, but the else branch
    /// still runs for it, so a world-slot pet found in an explore slot ends as Explore.
    /// `slotNumber` takes the explore lookup's result even when it is not positive, while the type
    /// stays as set.
    /// </summary>
    public void GetPetUsedInfo(int petCode, out PetUsedType petUsedType, out int slotNumber)
    {
        petUsedType = PetUsedType.None;
        slotNumber = 0;

        int slot = this.IndexOfPetSlot(petCode);
        if (slot == 0)
        {
            petUsedType = PetUsedType.Normal;
        }

        if (slot > 0)
        {
            petUsedType = PetUsedType.Battle;
            slotNumber = slot;
        }
        else 
        {
            ExploreInfo exploreInfo = SharedData.instance.exploreInfo;
            if (exploreInfo != null)
            {
                slotNumber = exploreInfo.FindExploreSlotNumber(petCode);
                if (slotNumber > 0)
                {
                    petUsedType = PetUsedType.Explore;
                }
            }
        }
    }

    /// <summary>
    /// Does nothing when no explore data is loaded.
    /// </summary>
    public void RemovePetInExplore(Pet pet)
    {
        ExploreInfo exploreInfo = SharedData.instance.exploreInfo;
        if (exploreInfo != null)
        {
            exploreInfo.RemovePetSlot(pet);
        }
    }



    #region Property
    /// <summary>
    /// Copies four references from the user's array into one reused buffer on every read, so the
    /// user array needs at least four entries and a caller's held array changes on the next read.
    /// </summary>
    public UserPet[] activePets
    {
        get
        {
            if ( null == this._userPets )
            {
                this._userPets = new UserPet[4];
            }

            var user = LocalInfo.instance.User;
            this._userPets[0] = user.activePets[0];
            this._userPets[1] = user.activePets[1];
            this._userPets[2] = user.activePets[2];
            this._userPets[3] = user.activePets[3];

            return this._userPets;
        }
    }

    /// <summary>
    /// Allocates a new three-element array per call, with user slots 1 to 3 shifted to indices 0 to
    /// 2.
    /// </summary>
    public UserPet[] battlePets
    {
        get
        {
            UserPet[] battlePets = new UserPet[3];

            var user = LocalInfo.instance.User;
            battlePets[0] = user.activePets[1];
            battlePets[1] = user.activePets[2];
            battlePets[2] = user.activePets[3];

            return battlePets;
        }
    }
    #endregion // Property

    /// <summary>
    /// Treats a skill type whose underlying value is above 100 as PvP; 100 itself is not.
    /// `IsPetBattleSkill` decides by table instead.
    /// </summary>
    public bool IsPvpSkill(PetSkill skill)
    {
        if (null == skill) return false;
        if (100 < (int)skill.skillType) return true;
        return false;
    }

    /// <summary>
    /// Result is baseFactor + levelFactor × (level − 1); an unowned pet counts as level 1, so only
    /// the base counts. E.g. base 5, levelFactor 0.5, level 3 gives 5 + 0.5 × 2 = 6. A null skill
    /// or an index past the end gives 0, and the index must not be negative.
    /// </summary>
    public double GetPetSkillPoint(int nPetCode, int nSkillIndex, bool isBattleMode)
    {
        var petInfo = this.GetPetInfo(nPetCode);
        if (null == petInfo) return 0;

        var ownPetInfo = this.GetUserPet(nPetCode);

        if (null == ownPetInfo) ownPetInfo = new UserPet(){level = 1};

        PetSkill[] skills;

        if (isBattleMode)
        {
            skills = petInfo.matchSkills;
        }else{
            skills = petInfo.petSkills;
        }

        if (null == skills || 0 == skills.Length || nSkillIndex >= skills.Length || null == skills[nSkillIndex]) return 0;
        var skill = skills[nSkillIndex];
        return Convert.ToDouble(skill.baseFactor) + Convert.ToDouble(skill.levelFactor) * (ownPetInfo.level - 1);
    }

    /// <summary>
    /// Every matching entry overwrites `foundedSkill`, so when a type appears twice the last one is
    /// used; the same formula as the index overload is cast to float.
    /// </summary>
    public float GetPetSkillPoint(int nPetCode, PET_SKILL_TYPE petSkillType, bool isBattleMode = true)
    {
        var petInfo = this.GetPetInfo(nPetCode);
        if (null == petInfo) return 0;

        var ownPetInfo = this.GetUserPet(nPetCode);
        if (null == ownPetInfo) ownPetInfo = new UserPet(){level = 1};
        PetSkill[] skills;

        if (isBattleMode)
        {
            skills = petInfo.matchSkills;
        }else{
            skills = petInfo.petSkills;
        }

        if (null == skills || 0 == skills.Length) return 0;
        PetSkill foundedSkill = null;
        for (var i=0; i < skills.Length; i++)
        {
            if (null != skills[i] && petSkillType == skills[i].skillType) 
                foundedSkill = skills[i];
            else continue;
        }
        if (null == foundedSkill) return 0;
        return (float)(Convert.ToDouble(foundedSkill.baseFactor) + Convert.ToDouble(foundedSkill.levelFactor) * (ownPetInfo.level - 1));
    }

    /// <summary>
    /// The callee sets `useDummy` to true on entry, so the false passed here still gets the
    /// dummy-skill fallback.
    /// </summary>
    public PetSkill[] GetPetSkills(int nPetCode, bool isBattleMode = true)
    {
        return GetPetSkills(nPetCode, isBattleMode, false);
    }

    /// <summary>
    /// A pet with skills gets its own catalog array back, not a copy; an unknown pet or an empty or
    /// null array gets a new one-element array holding a dummy skill.
    /// </summary>
    public PetSkill[] GetPetSkills(int nPetCode, bool isBattleMode, bool useDummy = true)
    {
        var petInfo = this.GetPetInfo(nPetCode);
        useDummy = true;

        if (isBattleMode)
        {
            if (useDummy)
            {
                if (null == petInfo || null == petInfo.matchSkills || 0 == petInfo.matchSkills.Length)
                {
                    return new PetSkill[]{this._getDummySkill()};
                }
            }
            return petInfo.matchSkills;
        }

        if (useDummy)
        {
            if (null == petInfo || null == petInfo.petSkills || 0 == petInfo.petSkills.Length)
            {
                return new PetSkill[]{this._getDummySkill()};
            }
        }
        return petInfo.petSkills;
    }

    /// <summary>
    /// Matches by pet string across the rebuilt owned list. An unknown code resolves to "dummy",
    /// which matches any owned entry that also resolved to the dummy.
    /// </summary>
    public bool HasPet(int nPetCode)
    {
        var petInfo = this.GetPetInfo(nPetCode);
        List<Pet> ownedPets = this.GetOwnedPetList();

        for(int i = 0; i<ownedPets.Count; ++i)
        {
            if ( ownedPets[i].petString == petInfo.petString )
            {
                return true;
            }
        }

        return false;
    }
    
    /// <summary>
    /// A collaboration pet counts when the current time lies within its start and end, both ends
    /// inclusive.
    /// </summary>
    public List<Pet> GetCollaboPets()
    {
        List<Pet> collaboPets = new List<Pet>();
        for (int i=0; i < this._petList.Count; i++)
        {
            if (this._petList[i].type == PET_TYPE.COLLABO 
                && SharedData.instance.currentMillis >= this._petList[i].startDtm
                && SharedData.instance.currentMillis <= this._petList[i].endDtm)
            {
                collaboPets.Add(this._petList[i]);
            }
        }
        return collaboPets;
    }


    /// <summary>
    /// The world slot is returned only while its active flag is set, whereas the battle slots below
    /// pass `checkActive` false and ignore that flag.
    /// </summary>
    public UserPet GetEquipPet()
    {
        return GetActivePet(0);
    }

    public UserPet[] GetBattlePets()
    {
        return new UserPet[]
        {
            GetActivePet(1, false),
            GetActivePet(2, false),
            GetActivePet(3, false)
        };
    }

    /// <summary>
    /// Returns null for a negative index, a missing or too-short array, or an empty slot (pet below
    /// 0).
    /// </summary>
    UserPet GetActivePet(int petIndex, bool checkActive = true)
    {
        if (petIndex >= 0)
        {
            UserPet[] activePets = LocalInfo.instance.User.activePets;
            if (activePets != null && petIndex < activePets.Length)
            {
                var up = activePets[petIndex];
                if (up.pet >= 0)
                {
                    if (false == checkActive || up.active) return up;
                }
            }
        }
        return null;
    }

	/// <summary>
	/// Builds a new object each call, so callers may edit it without touching other results.
	/// </summary>
	private PetSkill _getDummySkill()
	{
		return new PetSkill()
		{
			skillType = PET_SKILL_TYPE.NONE,
			name = "dummy",
			baseFactor = 1,
			levelFactor = 1,
			description = "Text.Pet.Skill.DUMMY",
			spriteName = "prep_pet_inc_01"
		};
	}

	/// <summary>
	/// Each call returns a new placeholder: num -1 like PET_CODE_NONE, petString "dummy" so the
	/// texture getters swap in default art, and one dummy skill in each skill array.
	/// </summary>
	private Pet _getDummyPet()
	{
		return new Pet(){
			grade = PET_GRADE.BRONZE,
			petString = "dummy",
			num = -1,
			petSkills = new PetSkill[]{
				new PetSkill(){
					skillType = PET_SKILL_TYPE.NONE,
					name = "dummy",
					spriteName = "prep_pet_inc_01",
					description = "Text.Pet.Skill.DUMMY",
					baseFactor = 1,
					levelFactor = 1
				}
			},
			matchSkills = new PetSkill[]{
				new PetSkill(){
					skillType = PET_SKILL_TYPE.NONE,
					name = "dummy",
					spriteName = "prep_pet_inc_01",
					description = "Text.Pet.Skill.DUMMY",
					baseFactor = 1,
					levelFactor = 1
				}
			},
            order = 0,
            acqusitions = new PET_ACQUSITION[1],
            type = PET_TYPE.NORMAL,
            startDtm = -1,
            endDtm = -1

		};
	}

    /// <summary>
    /// On a miss the texture is loaded and stored even if the load returns null. A cached entry
    /// comparing equal to null, which under Unity's equality includes destroyed textures, is
    /// removed and loaded again.
    /// </summary>
    private Texture _getTexture(string key)
    {
        if(!this._textures.ContainsKey(key))
        {
            this._textures.Add(key, AssetBundleManager.instance.LoadFrom<Texture>("pet", key));
        }

        if (null == this._textures[key]) 
        {
            this._textures.Remove(key);
            this._textures.Add(key, AssetBundleManager.instance.LoadFrom<Texture>("pet", key));
        }
        return this._textures[key];
    }

    /// <summary>
    /// A cached non-null texture is handed to the callback synchronously. Otherwise a load starts,
    /// and its result, null included, overwrites the cache entry before the callback runs, so
    /// simultaneous requests for one key each start a load.
    /// </summary>
    private void _getTextureByAsync(string key, Action<Texture> onEnd)
    {
        Texture retTex;
        if (this._textures.TryGetValue(key, out retTex) && null != retTex)
        {
            if (null != onEnd) onEnd(retTex);
            return;
        }
        AssetBundleManager.instance.LoadFileAsync<Texture>("pet", key, (Texture recvTex) => 
        {
            this._textures[key] = recvTex;
            if (null != onEnd) onEnd(recvTex);
        });
    }

    /// <summary>
    /// Keeps each pixel's alpha and replaces RGB with Unity's grayscale value; `GetPixels` needs
    /// the source to be CPU-readable.
    /// </summary>
    private Texture2D _createGrayscale(Texture2D originalTexture)
    {
        if (null == originalTexture)
        {
            return null;
        }
        Texture2D grayscaleTexture = new Texture2D(originalTexture.width, originalTexture.height);
        Color[] pixels = originalTexture.GetPixels();

        for (var i = 0; i < pixels.Length; i++)
        {
            var col = pixels[i].grayscale;
            pixels[i] = new Color(col, col, col, pixels[i].a);
        }
        grayscaleTexture.SetPixels(pixels);
        grayscaleTexture.Apply();
        return grayscaleTexture;
    }

    /// <summary>
    /// Runs once; later calls return immediately because `_initialized` stays true.
    /// </summary>
    private void _init()
    {
        if (this._initialized) return;

        this._petList = new List<Pet>();
        this._superPremiumPetList = new List<Pet>();
        this._premiumPetList = new List<int>();
        this._normalPetList = new List<int>();

        this._textures = new Dictionary<string, Texture>();
        this._initialized = true;
    }

    /// <summary>
    /// If the pet has no meta, it keeps its defaults and gets no skills or grade. Each skill's name
    /// is set to its skill code as a string, which is how the meta table is keyed.
    /// </summary>
    private void _completePetInfo(Pet pet, Dictionary<string, PetMeta> petMetas, Dictionary<string, PetSkillMeta> petSkillMetas)
    {
        PetMeta petMeta = this._getPetMeta(petMetas, pet.petString);
        if (null == petMeta) return;
        if (null != petMeta.skill)
        {
            pet.petSkills = new PetSkill[petMeta.skill.Length];
        }
        else
        {
            pet.petSkills = new PetSkill[0];
        }

        if (null != petMeta.matchSkills)
        {
            pet.matchSkills = new PetSkill[petMeta.matchSkills.Length];
        }
        else
        {
            pet.matchSkills = new PetSkill[0];
        }

        PetSkillMeta psm;
        for (int i = 0; i < pet.petSkills.Length; i++)
        {
            // Each skill code listed on the pet is looked up as a string key; a code with no skill
            // meta is skipped, and its empty slot is dropped after the loop.
            psm = this._getPetSkillMeta(petSkillMetas, petMeta.skill[i].ToString());
            if (null == psm) continue;
            pet.petSkills [i] = this._adoptSkill(psm);
            pet.petSkills [i].name = petMeta.skill[i].ToString();
        }
        pet.petSkills = Array.FindAll(pet.petSkills, s => null != s);
        pet.grade = petMeta.grade;

        // Unlike `petSkills`, this array is not compacted, so a missing skill meta leaves a null
        // entry that the skill-point methods treat as 0 or skip.
        for (int i = 0; i < pet.matchSkills.Length; i++)
        {
            psm = this._getPetSkillMeta(petSkillMetas, petMeta.matchSkills[i].ToString());
            if (null == psm) continue;
            pet.matchSkills [i] = this._adoptSkill(psm);
            pet.matchSkills [i].name = petMeta.matchSkills[i].ToString();
        }
        pet.type = petMeta.type;
        pet.acqusitions = petMeta.acqusitions;
        pet.startDtm = petMeta.startDtm;
        pet.endDtm = petMeta.endDtm;
        pet.petSpeechBubbleType = petMeta.petSpeechBubbleType;
    }

    /// <summary>
    /// Copies the factors and type from the meta, uses one fixed sprite name, and takes the
    /// description key from the skill type.
    /// </summary>
    private PetSkill _adoptSkill(PetSkillMeta psm)
    {
        PetSkill petSkill = new PetSkill ();
        petSkill.baseFactor = psm.baseFactor;
        petSkill.skillType = psm.skillType;
        petSkill.levelFactor = psm.levelFactor;
        petSkill.spriteName = "prep_pet_inc_01";
        petSkill.description = this.GetPetSkillDescription(petSkill.skillType);

        return petSkill;
    }

    /// <summary>
    /// Maps each skill type to its localization key; types not listed return an empty string.
    /// </summary>
    public string GetPetSkillDescription(PET_SKILL_TYPE petSkillType)
    {
        switch (petSkillType)
        {
            case PET_SKILL_TYPE.COIN: return "Text.Pet.Skill.Coin.Bonus";
            case PET_SKILL_TYPE.SCORE: return "Text.Pet.Skill.Score.Bonus";
            case PET_SKILL_TYPE.TIME: return "Text.Pet.Skill.Time.Bonus";
            case PET_SKILL_TYPE.HINT: return "Text.Pet.Skill.Hint.Bonus";
            case PET_SKILL_TYPE.DESTROY: return "Text.Pet.Skill.Destroy.Bonus";
            case PET_SKILL_TYPE.CREATE_HAMMER: return "Text.Pet.Skill.CreateHammer.Bonus";
            case PET_SKILL_TYPE.CREATE_HINT: return "Text.Pet.Skill.CreateHint.Bonus";
            case PET_SKILL_TYPE.CREATE_SHUFFLE: return "Text.Pet.Skill.CreateShuffle.Bonus";
            case PET_SKILL_TYPE.PVP_EXP: return "Text.Pet.Skill.PVP_EXP";
            case PET_SKILL_TYPE.PVP_COMBO: return "Text.Pet.Skill.PVP_COMBO";
            case PET_SKILL_TYPE.PVP_CREATE_HINT: return "Text.Pet.Skill.PVP_CREATE_HINT";
            case PET_SKILL_TYPE.PVP_BOMB_ATTACK: return "Text.Pet.Skill.PVP_BOMB_ATTACK";
            case PET_SKILL_TYPE.PVP_NPC_ATTACK: return "Text.Pet.Skill.PVP_NPC_ATTACK";
            case PET_SKILL_TYPE.COLLABO_HINT: return "Text.Pet.Skill.COLLABO_HINT";
            case PET_SKILL_TYPE.PVP_TUTU_BLOCK: return "Text.Pet.Skill.PVP_TUTU_BLOCK";
            case PET_SKILL_TYPE.BLINKING : return "Text.Pet.Skill.BLINKING";
            case PET_SKILL_TYPE.TREASURE : return "Text.Pet.Skill.TREASURE";
            case PET_SKILL_TYPE.QUESTION : return "Text.Pet.Skill.QUESTION";
            case PET_SKILL_TYPE.BLINKING_BLOCK : return "Text.Pet.Skill.BLINKING_BLOCK";
            case PET_SKILL_TYPE.MASTER_NPC : return "Text.Pet.Skill.MASTER_NPC";
            case PET_SKILL_TYPE.PvP_FEVER_TIME : return "Text.Pet.Skill.PvP_FEVER_TIME";
            default: return string.Empty;
        }
    }

    private PetSkillMeta _getPetSkillMeta(Dictionary<string, PetSkillMeta> petSkillMetas, string skillNum)
    {
        PetSkillMeta retValue = null;
        petSkillMetas.TryGetValue(skillNum, out retValue);

        return retValue;
    }
    private PetMeta _getPetMeta(Dictionary<string, PetMeta> petMetas, string petName)
    {
        PetMeta retValue = null;
        petMetas.TryGetValue(petName, out retValue);

        return retValue;
    }

    /// <summary>
    /// Linear search of the normal group by code; a code can also be in the other groups.
    /// </summary>
    public bool IsNormalPet(int pet){
        if (this._normalPetList.FindIndex(r => r == pet) > -1){
            return true;
        }
        return false;
    }

    public bool IsPremiumPet(int pet){
        if (this._premiumPetList.FindIndex(r => r == pet) > -1){
            return true;
        }
        return false;
    }

    //Pet Skill List
    public enum PetSkillCategory
    {
        None = 0,

        HintEffect = 10,
        ScoreBlock = 11,
        CoinBlock = 12,
        TimeBlock = 13,
        BlockDeleter = 14,
        PetBlock = 15,
        TreasureDrop = 16,
        BlockChange = 17,
        MasterHelp = 18,

        BonusExp = 50,
        ComboTimeExtension = 51,
        BombAttack = 52,
        TutuAttack = 53,
        NinjaTutuAttack = 54,
        FeverTime = 55
    }


    /// <summary>
    /// Builds a localization key from the enum name, e.g. HintEffect gives
    /// "Text.Pet.SkillCatetory.HintEffect", so renaming a member changes its key.
    /// </summary>
    public static string GetPetSkillCategoryName(PetSkillCategory category)
    {
        return string.Format("Text.Pet.SkillCatetory.{0}", category.ToString());
    }


    /// <summary>
    /// Immutable pair recording whether a skill type is a battle skill and which category it
    /// belongs to.
    /// </summary>
    private class PetSkillMetaInfo
    {
        public PetSkillMetaInfo(bool isBattleSkill, PetSkillCategory skillCategory)
        {
            this.IsBattleSkill = isBattleSkill;
            this.SkillCategory = skillCategory;
        }

        public bool IsBattleSkill
        {
            get;
            private set;
        }

        public PetSkillCategory SkillCategory
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Types absent from this table, such as CREATE_HAMMER, CREATE_SHUFFLE, BLINKING and NONE, get
    /// category None and count as non-battle.
    /// </summary>
    private static Dictionary<PET_SKILL_TYPE, PetSkillMetaInfo> petSkillMetaTable = new Dictionary<PET_SKILL_TYPE, PetSkillMetaInfo>()
    {
        {PET_SKILL_TYPE.HINT, new PetSkillMetaInfo(false, PetSkillCategory.HintEffect)},
        {PET_SKILL_TYPE.SCORE, new PetSkillMetaInfo(false, PetSkillCategory.ScoreBlock)},
        {PET_SKILL_TYPE.COIN, new PetSkillMetaInfo(false, PetSkillCategory.CoinBlock)},
        {PET_SKILL_TYPE.TIME, new PetSkillMetaInfo(false, PetSkillCategory.TimeBlock)},
        {PET_SKILL_TYPE.DESTROY, new PetSkillMetaInfo(false, PetSkillCategory.BlockDeleter)},
        {PET_SKILL_TYPE.CREATE_HINT, new PetSkillMetaInfo(false, PetSkillCategory.HintEffect)},
        {PET_SKILL_TYPE.COLLABO_HINT, new PetSkillMetaInfo(false, PetSkillCategory.PetBlock)},
        {PET_SKILL_TYPE.TREASURE, new PetSkillMetaInfo(false, PetSkillCategory.TreasureDrop)},
        {PET_SKILL_TYPE.QUESTION, new PetSkillMetaInfo(false, PetSkillCategory.BlockChange)},
        {PET_SKILL_TYPE.BLINKING_BLOCK, new PetSkillMetaInfo(false, PetSkillCategory.BlockChange)},
        {PET_SKILL_TYPE.MASTER_NPC, new PetSkillMetaInfo(false, PetSkillCategory.MasterHelp)},

        {PET_SKILL_TYPE.PVP_EXP, new PetSkillMetaInfo(true, PetSkillCategory.BonusExp)},
        {PET_SKILL_TYPE.PVP_COMBO, new PetSkillMetaInfo(true, PetSkillCategory.ComboTimeExtension)},
        {PET_SKILL_TYPE.PVP_CREATE_HINT, new PetSkillMetaInfo(true, PetSkillCategory.HintEffect)},
        {PET_SKILL_TYPE.PVP_BOMB_ATTACK, new PetSkillMetaInfo(true, PetSkillCategory.BombAttack)},
        {PET_SKILL_TYPE.PVP_NPC_ATTACK, new PetSkillMetaInfo(true, PetSkillCategory.TutuAttack)},
        {PET_SKILL_TYPE.PVP_TUTU_BLOCK, new PetSkillMetaInfo(true, PetSkillCategory.NinjaTutuAttack)},
        {PET_SKILL_TYPE.PvP_FEVER_TIME, new PetSkillMetaInfo(true, PetSkillCategory.FeverTime)},
    };
    


    /// <summary>
    /// Unknown or unlisted skill types return None.
    /// </summary>
    public static PetSkillCategory GetPetSkillCategory(PET_SKILL_TYPE petSkillType)
    {
        PetSkillMetaInfo petSkillMetaInfo = null;
        if (PetInspector.petSkillMetaTable.TryGetValue(petSkillType, out petSkillMetaInfo))
        {
            return petSkillMetaInfo.SkillCategory;
        }
        else
        {
            return PetSkillCategory.None;
        }
    }

    /// <summary>
    /// Collects distinct categories for one side of the table in its enumeration order: nine for
    /// false, since HintEffect and BlockChange repeat, and seven for true.
    /// </summary>
    public static List<PetSkillCategory> GetPetSkillCategories(bool battleSkill)
    {
        var ret = new List<PetSkillCategory>();
        foreach (var entry in PetInspector.petSkillMetaTable)
        {
            if (entry.Value.IsBattleSkill == battleSkill 
                && false == ret.Contains(entry.Value.SkillCategory))
            {
                ret.Add(entry.Value.SkillCategory);
            }
        }
        return ret;
    }

    /// <summary>
    /// Returns all sixteen enum values, None included, unlike the table-based list above.
    /// </summary>
    public static List<PetSkillCategory> GetPetSkillCategoryAll()
    {
        var ret = new List<PetSkillCategory>();
        Array values = Enum.GetValues(typeof(PetSkillCategory));
        if (values != null && values.Length > 0)
        {
            foreach (var i in values)
            {
                ret.Add((PetSkillCategory)i);
            }
        }

        return ret;
    }


    /// <summary>
    /// Decides battle status by table membership; an unlisted type gives false whatever its numeric
    /// value.
    /// </summary>
    public bool IsPetBattleSkill(PET_SKILL_TYPE skillType)
    {
        PetSkillMetaInfo petSkillMetaInfo = null;
        if (PetInspector.petSkillMetaTable.TryGetValue(skillType, out petSkillMetaInfo))
        {
            return petSkillMetaInfo.IsBattleSkill;
        }

        return false;
    }
}
