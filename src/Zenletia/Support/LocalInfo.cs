/*
 * Persistent singleton that holds the client version, login data and the current user. Initialize
 * reads the version text from Resources and only then marks the object persistent, because Awake
 * does nothing. SetLoginInfo and ResetLoginInfo fill and clear the credentials. SetUser stores a
 * new user record but fills its empty profile fields, and all reserved values, from the previous
 * record.
 */
using UnityEngine;

using Zenletia.Support;

namespace Zenletia.Support
{
    public class LocalInfo : SingletonGameobject<LocalInfo>
    {
        public Zenletia.Model.User User { get; private set; }
        public bool HasLoginInfo { get; private set; }
        public bool IsGuestUser { get; private set; }
        public string AccessToken { get; private set; }
        public string EncryptedInfo { get; private set; }
        public string AppVersion { get; private set; }
        public string MarketAppLink { get; private set; }
        
        private void Awake()
        {
        }
        
        // Use this for initialization
        public void Initialize()
        {
            TextAsset txt = Resources.Load<TextAsset>("_ClientVersion");
            // A missing "_ClientVersion" asset makes this throw before the object is made
            // persistent.
            AppVersion = txt.text.Trim();

            _dontDestroyOnLoad();
        }

        public void SetLoginInfo(bool isGuestUser, string accessToken, string encryptedInfo, string marketAppLink)
        {
            IsGuestUser = isGuestUser;
            AccessToken = accessToken;
            EncryptedInfo = encryptedInfo;
            MarketAppLink = marketAppLink;
            HasLoginInfo = true;

            // A guest's stored profile text is blanked, but only if a user is already set.
            if (IsGuestUser && User != null)
            {
                User.displayName = string.Empty;
                User.pictureUrl = string.Empty;
                User.statusMessage = string.Empty;
            }
        }

        public void ResetLoginInfo()
        {
            // IsGuestUser and User are left as they are.
            AccessToken = null;
            EncryptedInfo = null;
            MarketAppLink = null;            
            HasLoginInfo = false;
        }

        public void SetUser(Zenletia.Model.User newUser)
        {
            //どんどん入れていってないと、update ステータスで情報が消えるものはサーバ側でdefault値が入っている場合nullか空文字が返ってくるので、一旦ローカルの古いVALUEで補填してあげる。

			if(newUser == null)
			{
				// A null user is ignored with a warning, and the stored User stays unchanged.
				TLog.LogWarning("LocalInfo:SetUser> new user is null.");
				return;
			}

            if(User != null)
            {
                // For example, an incoming empty pictureUrl with a stored "a.png" keeps "a.png".
                if(string.IsNullOrEmpty(newUser.pictureUrl))
                {
                    newUser.pictureUrl = User.pictureUrl;
                }

                if (string.IsNullOrEmpty(newUser.displayName))
                {
                    newUser.displayName = User.displayName;
                }
                
                if (string.IsNullOrEmpty(newUser.statusMessage))
                {
                    newUser.statusMessage = User.statusMessage;
                }

                // Reserved coin, diamond and heart are always copied from the previous record,
                // replacing whatever the new one holds.
                newUser.reservedCoin = User.reservedCoin;
                newUser.reservedDiamond = User.reservedDiamond;
                newUser.reservedHeart = User.reservedHeart;
            }

            User = newUser;
        }

        private string RemoveNewLineCharacters(string str)
        {
            str = str.Replace("\n", string.Empty);
            str = str.Replace("\r", string.Empty);

            return str;
        }
    }
}
