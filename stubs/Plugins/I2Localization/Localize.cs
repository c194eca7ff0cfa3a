// Stand-in for I2 Localization's Localize component: it puts its term's translation into the label's text, or the sprite's name, on its object.
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        [SerializeField] string mTerm = string.Empty;
        [SerializeField] string mTermSecondary = string.Empty;

        public string Term
        {
            get { return mTerm; }
            set { SetTerm(value); }
        }

        /// <summary>
        /// The font's term; fonts are not rebuilt, so it is only kept.
        /// </summary>
        public string SecondaryTerm
        {
            get { return mTermSecondary; }
            set { mTermSecondary = value; }
        }

        static readonly List<Localize> enabledOnes = new List<Localize>();

        void OnEnable()
        {
            enabledOnes.Add(this);
            OnLocalize();
        }

        void OnDisable()
        {
            enabledOnes.Remove(this);
        }

        /// <summary>
        /// Re-applies every enabled Localize, after the language changed.
        /// </summary>
        internal static void LocalizeAll()
        {
            foreach (Localize localize in enabledOnes.ToArray())
            {
                localize.OnLocalize();
            }
        }

        public void SetTerm(string primary)
        {
            mTerm = primary;
            OnLocalize();
        }

        public void SetTerm(string primary, string secondary)
        {
            mTermSecondary = secondary;
            SetTerm(primary);
        }

        /// <summary>
        /// A term with no translation leaves the target as it is. It always applies, so Force changes nothing.
        /// </summary>
        public void OnLocalize(bool Force = false)
        {
            if (string.IsNullOrEmpty(mTerm))
            {
                return;
            }
            string translation = LocalizationManager.GetTermTranslation(mTerm);
            if (string.IsNullOrEmpty(translation))
            {
                return;
            }
            UILabel label = GetComponent<UILabel>();
            if (label != null)
            {
                label.text = translation;
                return;
            }
            UISprite sprite = GetComponent<UISprite>();
            if (sprite != null)
            {
                sprite.spriteName = translation;
            }
        }
    }
}
