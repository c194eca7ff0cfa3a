using System.Collections.Generic;
using UnityEngine;
using Zenletia.Extensions;
using Zenletia.Model;

namespace Zenletia.Support
{
    /// <summary>
    /// The treasure catalogue (the server's treasure book) with its lookups, the player's own
    /// treasures, and the treasure textures of the "treasure" bundle. Ids look like "tr_1" (reward
    /// treasures) or "tm_1" (mile treasures); text comes from "Text.Treasure.{id}.Name" and
    /// "Text.Treasure.Skill.{skill type}".
    /// </summary>
    public class TreasureInspector
    {
        private const string BUNDLE_NAME = "treasure";

        private static TreasureInspector _instance;

        private Treasure[] _treasureBookList;
        private List<Treasure> _magicTreasureList = new List<Treasure>();
        private List<Treasure> _rewardTreasureList = new List<Treasure>();
        private Dictionary<string, Treasure> _treasures = new Dictionary<string, Treasure>();
        private Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

        public static TreasureInspector instance
        {
            get
            {
                if (_instance == null)
                    _instance = new TreasureInspector();
                return _instance;
            }
        }

        /// <summary>All treasures of the book in display order; null until the book is loaded.</summary>
        public Treasure[] treasureBookList
        {
            get { return _treasureBookList; }
        }

        /// <summary>Treasures won in the magic match (type MAGIC_MATCH) and those of no type (NONE), as TreasureInfoPanel reads them.</summary>
        public List<Treasure> magicTreasureList
        {
            get { return _magicTreasureList; }
        }

        /// <summary>Every other treasure of the book.</summary>
        public List<Treasure> rewardTreasureList
        {
            get { return _rewardTreasureList; }
        }

        /// <summary>
        /// Replaces the catalogue with the server's treasure book; only treasures flagged for
        /// display enter the book lists, sorted by their order. A null book keeps the old one.
        /// </summary>
        public void Initialize(Treasure[] treasureBook)
        {
            if (treasureBook == null)
                return;

            _treasures.Clear();
            _magicTreasureList.Clear();
            _rewardTreasureList.Clear();

            List<Treasure> book = new List<Treasure>();
            foreach (Treasure treasure in treasureBook)
            {
                if (treasure == null || string.IsNullOrEmpty(treasure.id))
                    continue;
                _treasures[treasure.id] = treasure;
                if (treasure.display)
                    book.Add(treasure);
            }
            book.Sort((a, b) => a.order.CompareTo(b.order));

            foreach (Treasure treasure in book)
            {
                if (treasure.type == TreasureType.MAGIC_MATCH || treasure.type == TreasureType.NONE)
                    _magicTreasureList.Add(treasure);
                else
                    _rewardTreasureList.Add(treasure);
            }
            _treasureBookList = book.ToArray();
        }

        public Treasure GetTreasureByID(string id)
        {
            Treasure treasure = null;
            if (id != null)
                _treasures.TryGetValue(id, out treasure);
            return treasure;
        }

        /// <summary>
        /// The effect of the treasure at the given level; past the last level, the last one.
        /// </summary>
        public TreasureEffect GetTreasureEffect(string id, int level)
        {
            Treasure treasure = GetTreasureByID(id);
            return treasure != null ? treasure.effects.AtLevel(level, effect => effect.level) : null;
        }

        /// <summary>The player's holding of the treasure, or null when not owned.</summary>
        public UserTreasure GetMyTreasure(string id)
        {
            User user = SingletonGameobject<LocalInfo>.instance.User;
            if (user == null || user.ownTreasures == null)
                return null;
            foreach (UserTreasure userTreasure in user.ownTreasures)
            {
                if (userTreasure.treasureId == id)
                    return userTreasure;
            }
            return null;
        }

        #region text
        /// <summary>
        /// The localized name; with newLine, its words are laid out one per line.
        /// </summary>
        public string GetTreasureNameString(string id, bool newLine = false)
        {
            string name = ScriptLocalization.Get("Text.Treasure." + id + ".Name");
            return newLine ? name.Replace(" ", "\n") : name;
        }

        public string GetTreasureFragmentName(string id)
        {
            return ScriptLocalization.Get("Text.Treasure." + id + ".Fragment");
        }

        /// <summary>The catalogue's own (untranslated) name, used in the logs.</summary>
        public string GetTreasureNameInEnglish(string id)
        {
            Treasure treasure = GetTreasureByID(id);
            return treasure != null ? treasure.name : string.Empty;
        }

        /// <summary>The effect text of the treasure at the level, with its value filled in.</summary>
        public string GetTreasureSkillString(string id, float level)
        {
            TreasureEffect effect = GetTreasureEffect(id, (int)level);
            if (effect == null)
                return string.Empty;
            return string.Format(ScriptLocalization.Get("Text.Treasure.Skill." + effect.skillType), effect.val, effect.unit);
        }
        #endregion

        #region textures
        public Texture GetTextureLarge(string id)
        {
            return GetTexture(id);
        }

        public Texture GetTextureFragment(string id)
        {
            return GetTexture(id + "_fragment");
        }

        public Texture GetTextureFragmentBackground(int grade)
        {
            return GetTexture("fragment_bg_" + grade);
        }

        public Texture GetTextureGrade(int grade)
        {
            return GetTexture("grade_" + grade);
        }

        private Texture GetTexture(string key)
        {
            Texture texture;
            if (!_textures.TryGetValue(key, out texture) || texture == null)
            {
                texture = AssetBundleManager.instance.LoadFrom<Texture>(BUNDLE_NAME, key);
                _textures[key] = texture;
            }
            return texture;
        }
        #endregion
    }
}
