/*
 * Holds a player's sticker goal progress: a follow link and flag, the current and highest cleared
 * stage, a completion flag, and the sticker's link and id.
 */
namespace Zenletia.Model
{
    public class UserLineSticker
    {
        /* follow Urlを返す */
        public string followUrl;
        /* 既読フラグを返す（trueは既読） */
        public bool isFollowed;
        /* 現在のステージ数を返す */
        public int currentStageNum;
        /* 最高クリアステージ番号を返す */
        public int maxClearStageNum;
        /* 目標達成フラグを返す（trueは達成） */
        public bool isComplete;
        /* 目標達成後にLINEスタンプのURLを返す */
        public string stickerUrl;
        /* 目標達成後にLINEスタンプのIDを返す */
        public string stickerId;
    }
}
