/*
 * Holds an end time and a luck value for each of the gold, silver and bronze tiers, plus the
 * assigned pets.
 */
using System.Collections.Generic;
namespace Zenletia.Model
{
    public class UserExplore
    {
        //終了時刻解放時間
        public long goldEndTime;
        //終了時刻
        public long silverEndTime;
        public long bronzeEndTime;

        //ラッキー
        public int goldLucky;
        public int silverLucky;
        public int bronzeLucky;

        public List<UserExplorePet> userExplorePet;
    }
}
