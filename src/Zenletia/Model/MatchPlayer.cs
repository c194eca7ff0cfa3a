using System;
using System.Security.Cryptography;
using System.Text;
using Zenletia.Game;
using Zenletia.Support;

namespace Zenletia.Model
{
    /// <summary>
    /// 대결에 참가한 각각의 플레이어를 나타내는 정보
    /// </summary>
    public class MatchPlayer
    {
        /// <summary>
        /// user mid
        /// </summary>
        public string mid;

        /// <summary>
        /// 준비 상태
        /// </summary>
        public bool ready;

        /// <summary>
        /// 온라인 여부
        /// </summary>
        public bool online;

        /// <summary>
        /// 제거한 블록 수
        /// </summary>
        public int removedBlocks;

        /// <summary>
        /// 경기 시간
        /// </summary>
        public long playTime;

        /// <summary>
        /// 승리 여부
        /// </summary>
        public bool winner;

        /// <summary>
        /// 기타 추가 정보(Base64 암호화)
        /// </summary>
        public string encryptedInfo;


        // Ad-hoc properties

        public string userMatchJson;
        /// <summary>
        /// Filled from encryptedInfo by Decrypt.
        /// </summary>
        public UserMatch userMatch;

        public string readyParam;

        /// <summary> 블록을 모두 제거하였는지에 대한 상태여부 </summary>
        public bool over;

        /// <summary> 게임 진행중에 블록 생성된 누적 </summary>
        public int addedBlocks;

        /// <summary>
        /// Decrypts only once: after userMatchJson is set, later calls do nothing. Input is Base64,
        /// then decrypted, then read as UTF-8 JSON.
        /// </summary>
        public void Decrypt(ICryptoTransform decryptor)
        {
            // A null decryptor or missing data leaves userMatch unset instead of throwing.
            if (decryptor != null && encryptedInfo != null && userMatchJson == null)
            {
                var encBytes = Convert.FromBase64String(encryptedInfo);
                // Malformed Base64 or ciphertext throws here before any field is set, so a later
                // call can retry.
                var decBytes = decryptor.TransformFinalBlock(encBytes, 0, encBytes.Length);
                userMatchJson = Encoding.UTF8.GetString(decBytes);
                userMatch = JsonAliasMapper.ToObject<UserMatch>(userMatchJson);
            }
        }
    }
}
