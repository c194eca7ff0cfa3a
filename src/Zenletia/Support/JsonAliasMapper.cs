/*
 * Expands abbreviated JSON keys into full property names and then deserializes the text with
 * LitJson's JsonMapper. The static constructor runs before any member of this class is first used.
 * It registers global importers for int or long to DateTime, int to long, and string to a set of
 * enum types, and it fills the alias table. ToObject copies the input into a StringBuilder and
 * replaces each quoted short key with its quoted long name. It then hands the rewritten text to
 * JsonMapper.ToObject, so the importers are always in place by the time it deserializes. The alias
 * table is the only state and is shared by all calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LitJson;

namespace Zenletia.Support
{
	public static class JsonAliasMapper
	{
		/// <summary>
		/// JsonMapper keeps registered importers globally. Once this constructor has run, they also
		/// apply to JsonMapper calls made elsewhere. A JsonMapper call made before this class is
		/// first touched gets none of them.
		/// </summary>
		static JsonAliasMapper()
		{
			// LitJson hands a JSON integer over as an int or a long depending on its size, so both
			// source types are mapped to DateTime.
			JsonMapper.RegisterImporter<int, DateTime> (intToDateTime);
			JsonMapper.RegisterImporter<long, DateTime> (longToDateTime);
			// Lets a JSON integer small enough to read as an int fill a long member.
			JsonMapper.RegisterImporter<int, long> (intToLong);
			// Each enum member arrives as a string and goes through StringToEnum. An unrecognized
			// name therefore becomes the enum's zero value instead of failing the whole
			// deserialization.
			JsonMapper.RegisterImporter<string, TreasureBoxType> (StringToEnum<TreasureBoxType>);
			JsonMapper.RegisterImporter<string, TreasureStageType> (StringToEnum<TreasureStageType>);
			JsonMapper.RegisterImporter<string, Model.TreasureSkillType> (StringToEnum<Model.TreasureSkillType>);
			JsonMapper.RegisterImporter<string, Model.TreasureType> (StringToEnum<Model.TreasureType>);
			JsonMapper.RegisterImporter<string, Model.CostumeSkillType> (StringToEnum<Model.CostumeSkillType>);
			JsonMapper.RegisterImporter<string, Game.BattleFriend.DebuffType> (StringToEnum<Game.BattleFriend.DebuffType>);
			JsonMapper.RegisterImporter<string, Model.PetSummonType> (StringToEnum<Model.PetSummonType>);
			JsonMapper.RegisterImporter<string, Model.HeartEvent.HeartEventStageType> (StringToEnum<Model.HeartEvent.HeartEventStageType>);
			JsonMapper.RegisterImporter<string, Model.RankingMissionType> (StringToEnum<Model.RankingMissionType>);
			JsonMapper.RegisterImporter<string, Model.RankingMissionDifficulty> (StringToEnum<Model.RankingMissionDifficulty>);
			JsonMapper.RegisterImporter<string, Model.RankingMissionStep> (StringToEnum<Model.RankingMissionStep>);
			JsonMapper.RegisterImporter<string, Model.GrandPrixJoinType> (StringToEnum<Model.GrandPrixJoinType>);
			JsonMapper.RegisterImporter<string, Model.UserGrandPrixMission.GrandPrixMissionType> (StringToEnum<Model.UserGrandPrixMission.GrandPrixMissionType>);
			JsonMapper.RegisterImporter<string, Model.GrandPrixRacerType> (StringToEnum<Model.GrandPrixRacerType>);
			JsonMapper.RegisterImporter<string, Model.BlockCollectionEvent.BlockType> (StringToEnum<Model.BlockCollectionEvent.BlockType>);
			JsonMapper.RegisterImporter<string, Game.StageDetailType> (StringToEnum<Game.StageDetailType>);
			JsonMapper.RegisterImporter<string, Model.Notice.NoticeType> (StringToEnum<Model.Notice.NoticeType>);
			JsonMapper.RegisterImporter<string, Model.CheckAttendanceEvent.CheckAttendanceType>(StringToEnum<Model.CheckAttendanceEvent.CheckAttendanceType>);

            // Both keys and values include the surrounding double quotes, so a key matches only a
            // whole quoted token. For example, "amt" inside a longer name such as "amtx" is not
            // touched. A few entries, such as end, mid, msg, pet and win, map a name to itself and
            // leave the text unchanged. Matching is on raw text, so a string value that is exactly
            // a short key, such as "typ", is rewritten as well.
            aliasDic = new Dictionary<string, string> {
				{ "\"adv\"", "\"adventureModeProfile\"" },
				{ "\"afr\"", "\"activeFrame\"" },
				{ "\"amt\"", "\"amount\"" },
				{ "\"anm\"", "\"atlasName\"" },
				{ "\"asg\"", "\"activeStage\"" },
				{ "\"atk\"", "\"accessToken\"" },
				{ "\"atv\"", "\"active\"" },
				{ "\"awd\"", "\"activeWorld\"" },
				{ "\"avl\"", "\"available\"" },
				{ "\"apt\"", "\"activePets\"" },
				{ "\"bam\"", "\"bonusAmount\"" },
				{ "\"bbt\"", "\"blackBombTime\"" },
				{ "\"bga\"", "\"bundleGoodsAmount\"" },
				{ "\"bgn\"", "\"begin\"" },
				{ "\"bgt\"", "\"bundleGoodsType\"" },
				{ "\"bft\"", "\"baseFactor\"" },
				{ "\"bld\"", "\"blindItem\"" },
				{ "\"bmg\"", "\"bonusStageHeartMileage\"" },
				{ "\"bnm\"", "\"bundleName\"" },
				{ "\"brk\"", "\"bestRanking\"" },
				{ "\"brt\"", "\"bonusRate\"" },
				{ "\"bsp\"", "\"bonusStagePlayable\"" },
				{ "\"bsx\"", "\"bonusStageExpired\"" },
				{ "\"btr\"", "\"becameTopRanker\"" },
				{ "\"acq\"", "\"acqusitions\"" },
				{ "\"ccn\"", "\"clearCoin\"" },
				{ "\"cgc\"", "\"clearGradeCoin\"" },
				{ "\"cgr\"", "\"clearGrade\"" },
				{ "\"cgs\"", "\"clearGrades\"" },
				{ "\"cks\"", "\"checksum\"" },
				{ "\"cld\"", "\"continualLoginDays\"" },
				{ "\"clr\"", "\"cleared\"" },
				{ "\"cnm\"", "\"contentTextureName\"" },
				{ "\"tsp\"", "\"tutorialStep\"" },
				{ "\"chn\"", "\"channel\"" },
				{ "\"cnt\"", "\"count\"" },
				{ "\"cod\"", "\"code\"" },
				{ "\"col\"", "\"color\"" },
				{ "\"cpn\"", "\"companion\"" },
				{ "\"crc\"", "\"companionShareRewardCoin\"" },
				{ "\"ctt\"", "\"content\"" },
				{ "\"cur\"", "\"currentParam\"" },
				{ "\"dmt\"", "\"dailyMissionType\"" },
				{ "\"dnm\"", "\"displayName\"" },
				{ "\"drt\"", "\"discountRate\"" },
				{ "\"eac\"", "\"errorAction\"" },
				{ "\"ehr\"", "\"enableHeartRequest\"" },
				{ "\"ehs\"", "\"enableHeartSend\"" },
				{ "\"ekr\"", "\"enableKeyRequest\"" },
				{ "\"end\"", "\"end\"" },
				{ "\"edm\"", "\"endDtm\"" },
				{ "\"erb\"", "\"expRemovedBlocks\"" },
				{ "\"etp\"", "\"eventType\"" },
				{ "\"fcl\"", "\"firstClear\"" },
				{ "\"fcn\"", "\"freeCoin\"" },
				{ "\"fdm\"", "\"freeDiamond\"" },
				{ "\"fht\"", "\"freeHeart\"" },
				{ "\"fsp\"", "\"freeSpade\"" },
				{ "\"frk\"", "\"friendRankings\"" },
				{ "\"gep\"", "\"gainExp\"" },
				{ "\"gfa\"", "\"goodsFreeAmount\"" },
				{ "\"gfp\"", "\"gameFreezerPurchased\"" },
				{ "\"gfr\"", "\"gameFriend\"" },
				{ "\"gfs\"", "\"gameFriends\"" },
				{ "\"glt\"", "\"goodsList\"" },
				{ "\"gmk\"", "\"gameKey\"" },
				{ "\"goa\"", "\"gateOpenAvailable\"" },
				{ "\"gpa\"", "\"goodsPaidAmount\"" },
				{ "\"gpb\"", "\"gainPetBonusExp\"" },
				{ "\"gpc\"", "\"giftPostCount\"" },
				{ "\"gtp\"", "\"giftPurchased\"" },
				{ "\"gts\"", "\"gatheredStars\"" },
				{ "\"gty\"", "\"goodsType\"" },
				{ "\"grd\"", "\"grade\"" },
				{ "\"hdr\"", "\"hasNewDailyMissionReward\"" },
				{ "\"hfp\"", "\"heartFreePassPeriod\"" },
				{ "\"hfs\"", "\"heartFreePassRemainSec\"" },
				{ "\"hmm\"", "\"hammerItem\"" },
				{ "\"hnt\"", "\"hintItem\"" },
				{ "\"hrs\"", "\"heartGenRemainSeconds\"" },
				{ "\"hxd\"", "\"heartExtended\"" },
				{ "\"ipi\"", "\"iapProductId\"" },
				{ "\"itm\"", "\"itemProducts\"" },
				{ "\"ivc\"", "\"inviteCount\"" },
				{ "\"ivt\"", "\"invited\"" },
				{ "\"lfr\"", "\"lineFriend\"" },
				{ "\"lfs\"", "\"lineFriends\"" },
				{ "\"lft\"", "\"levelFactor\"" },
				{ "\"lms\"", "\"limitedSales\"" },
				{ "\"lnk\"", "\"link\"" },
				{ "\"los\"", "\"lose\"" },
				{ "\"lpf\"", "\"lineProfile\"" },
				{ "\"lst\"", "\"limitedSaleType\"" },
				{ "\"lsw\"", "\"lastStageInWorld\"" },
				{ "\"lup\"", "\"levelUp\"" },
				{ "\"lur\"", "\"levelUpRewards\"" },
				{ "\"lvl\"", "\"level\"" },
				{ "\"lxp\"", "\"levelExp\"" },
				{ "\"mch\"", "\"matchMode\"" },
				{ "\"mck\"", "\"matchKey\"" },
				{ "\"mcs\"", "\"maxClearedStage\"" },
				{ "\"mgr\"", "\"matchGrade\"" },
				{ "\"mkl\"", "\"matchSkills\"" },
				{ "\"mgt\"", "\"masterGift\"" },
				{ "\"mpa\"", "\"multiPlayAp\"" },
				{ "\"mtc\"", "\"matchModeProfile\"" },
				{ "\"mwr\"", "\"multiPlayWinningRate\"" },
				{ "\"mwc\"", "\"multiPlayWinCount\"" },
				{ "\"mlc\"", "\"multiPlayLooseCount\"" },
				{ "\"mxp\"", "\"multiPlayXp\"" },
				{ "\"mid\"", "\"mid\"" },
				{ "\"mld\"", "\"monthlyLoginDays\"" },
				{ "\"mne\"", "\"mine\"" },
				{ "\"mpb\"", "\"matchPlayableActiveStage\"" },
				{ "\"mpr\"", "\"maxProgress\"" },
				{ "\"mrb\"", "\"matchRemovableBlocks\"" },
				{ "\"mrk\"", "\"matchRanking\"" },
				{ "\"msg\"", "\"msg\"" },
				{ "\"ngr\"", "\"nextGrade\"" },
				{ "\"nld\"", "\"newUserLoginDays\"" },
				{ "\"nlv\"", "\"nextLevel\"" },
				{ "\"npa\"", "\"newPostArrived\"" },
				{ "\"npp\"", "\"noticePop\"" },
				{ "\"nsc\"", "\"normalPetSpinCoupon\"" },
				{ "\"nso\"", "\"nextStageOpen\"" },
				{ "\"odr\"", "\"orderId\"" },
				{ "\"oga\"", "\"originalGoodsAmount\"" },
				{ "\"opr\"", "\"originalPrice\"" },
				{ "\"opy\"", "\"originalPriceYen\"" },
				{ "\"opyIos\"", "\"originalPriceYenIos\"" },
				{ "\"opd\"", "\"originalPriceDollar\"" },
				{ "\"opdIos\"", "\"originalPriceDollarIos\"" },
				{ "\"opw\"", "\"originalPriceTwd\"" },
				{ "\"opwIos\"", "\"originalPriceTwdIos\"" },
				{ "\"opm\"", "\"originalPriceMMR\"" },
				{ "\"opt\"", "\"ownPets\"" },
				{ "\"ors\"", "\"gradeOneRequiredStars\"" },
				{ "\"orw\"", "\"gradeOneRewards\"" },
				{ "\"ost\"", "\"gradeOneRewardStatus\"" },
				{ "\"pas\"", "\"postAttachments\"" },
				{ "\"pad\"", "\"promotionApplied\"" },
				{ "\"pat\"", "\"attachmentType\"" },
				{ "\"pbt\"", "\"purpleBombTime\"" },
				{ "\"pcd\"", "\"petCode\"" },
				{ "\"pcn\"", "\"paidCoin\"" },
				{ "\"pdm\"", "\"paidDiamond\"" },
				{ "\"pet\"", "\"pet\"" },
				{ "\"pgp\"", "\"productGroup\"" },
				{ "\"pht\"", "\"paidHeart\"" },
				{ "\"pid\"", "\"productId\"" },
				{ "\"pic\"", "\"postIconType\"" },
				{ "\"pis\"", "\"pruductIds\"" },
				{ "\"plt\"", "\"probList\"" },
				{ "\"pmd\"", "\"purchaseMethod\"" },
				{ "\"pmf\"", "\"factor\"" },
				{ "\"pnt\"", "\"point\"" },
				{ "\"pod\"", "\"postId\"" },
				{ "\"pop\"", "\"popupRequired\"" },
				{ "\"prd\"", "\"product\"" },
				{ "\"prg\"", "\"progress\"" },
				{ "\"psc\"", "\"premiumPetSpinCoupon\"" },
				{ "\"psn\"", "\"progressSplitCount\"" },
				{ "\"psp\"", "\"paidSpade\"" },
				{ "\"psr\"", "\"petScore\"" },
				{ "\"pst\"", "\"pastParam\"" },
				{ "\"ptc\"", "\"petCoin\"" },
				{ "\"ptp\"", "\"promotionType\"" },
				{ "\"pty\"", "\"postType\"" },
				{ "\"qfc\"", "\"questWorldFirstCleared\"" },
				{ "\"qmd\"", "\"questMapId\"" },
				{ "\"qrt\"", "\"questWorldClearRewardType\"" },
				{ "\"qga\"", "\"questWorldClearGoodsAmount\"" },
				{ "\"qgt\"", "\"questWorldClearGoodsType\"" },
				{ "\"qpb\"", "\"questWorldPlayableActiveStage\"" },
				{ "\"ras\"", "\"receivedAttachments\"" },
				{ "\"rbl\"", "\"remainBlocks\"" },
				{ "\"rbs\"", "\"removableBlocks\"" },
				{ "\"rbt\"", "\"redBombTime\"" },
				{ "\"rcv\"", "\"received\"" },
				{ "\"rda\"", "\"rewardedAmount\"" },
				{ "\"rde\"", "\"rewardExists\"" },
				{ "\"rdm\"", "\"rewardAmount\"" },
				{ "\"rdp\"", "\"rewardPet\"" },
				{ "\"rdy\"", "\"ready\"" },
				{ "\"rgd\"", "\"rewardGoodsType\"" },
				{ "\"rgs\"", "\"randomGoods\"" },
				{ "\"rgt\"", "\"rewardedGoodsType\"" },
				{ "\"rkg\"", "\"ranking\"" },
				{ "\"rks\"", "\"rankings\"" },
				{ "\"rku\"", "\"rankUp\"" },
				{ "\"rlm\"", "\"recieveLineMsg\"" },
				{ "\"rnk\"", "\"rank\"" },
				{ "\"rte\"", "\"rate\"" },
				{ "\"rpm\"", "\"recievePushMsg\"" },
				{ "\"rpt\"", "\"rewardPets\"" },
				{ "\"rrc\"", "\"rankupShareRewardCoin\"" },
				{ "\"rsc\"", "\"remainSeconds\"" },
				{ "\"rsn\"", "\"reason\"" },
				{ "\"rst\"", "\"result\"" },
				{ "\"rtp\"", "\"rewardType\"" },
				{ "\"rwd\"", "\"rewards\"" },
				{ "\"rxp\"", "\"relativeExp\"" },
				{ "\"sad\"", "\"stageArriveReward\"" },
				{ "\"sam\"", "\"subAmount\"" },
				{ "\"sar\"", "\"stageArriveRewards\"" },
				{ "\"scr\"", "\"score\"" },
				{ "\"sdt\"", "\"sendDtm\"" },
				{ "\"sfl\"", "\"shuffleItem\"" },
				{ "\"sfp\"", "\"spadeFreePassPeriod\"" },
				{ "\"sfs\"", "\"spadeFreePassRemainSec\"" },
				{ "\"sgn\"", "\"stageNum\"" },
				{ "\"sgt\"", "\"specialGift\"" },
				{ "\"sgr\"", "\"spadeGenRemainSeconds\"" },
				{ "\"sgs\"", "\"specialGifts\"" },
				{ "\"sif\"", "\"stagesInfo\"" },
				{ "\"skl\"", "\"skill\"" },
				{ "\"skt\"", "\"skillType\"" },
				{ "\"slh\"", "\"salesHour\"" },
				{ "\"smg\"", "\"statusMessage\"" },
				{ "\"snd\"", "\"sender\"" },
				{ "\"snk\"", "\"sessionKey\"" },
				{ "\"spr\"", "\"salePrice\"" },
				{ "\"sps\"", "\"specialSales\"" },
				{ "\"spy\"", "\"salePriceYen\"" },
				{ "\"spd\"", "\"salePriceDollar\"" },
				{ "\"spp\"", "\"secondPetSlotPurchased\"" },
				{ "\"tpp\"", "\"thirdPetSlotPurchased\"" },
				{ "\"spw\"", "\"salePriceTwd\"" },
				{ "\"spm\"", "\"salePriceMMR\"" },
				{ "\"srs\"", "\"gradeThreeRequiredStars\"" },
				{ "\"srt\"", "\"subRewardType\"" },
				{ "\"srw\"", "\"gradeThreeRewards\"" },
				{ "\"ssp\"", "\"stageType\"" },
				{ "\"sst\"", "\"gradeThreeRewardStatus\"" },
				{ "\"sta\"", "\"state\"" },
				{ "\"sdm\"", "\"startDtm\"" },
				{ "\"stp\"", "\"shopType\"" },
				{ "\"str\"", "\"star\"" },
				{ "\"stt\"", "\"start\"" },
				{ "\"tag\"", "\"termsAgreed\"" },
				{ "\"tbe\"", "\"timeBlockEnable\"" },
				{ "\"tcn\"", "\"totalCoin\"" },
				{ "\"tdm\"", "\"totalDiamond\"" },
				{ "\"tga\"", "\"totalGoodsAmount\"" },
				{ "\"tht\"", "\"totalHeart\"" },
				{ "\"tit\"", "\"title\"" },
				{ "\"tkn\"", "\"token\"" },
				{ "\"tnm\"", "\"titleTextureName\"" },
				{ "\"tot\"", "\"total\"" },
				{ "\"trd\"", "\"topRankShareRewardDiamond\"" },
				{ "\"typ\"", "\"type\"" },
				{ "\"trs\"", "\"gradeTwoRequiredStars\"" },
				{ "\"trw\"", "\"gradeTwoRewards\"" },
				{ "\"tsd\"", "\"totalSpade\"" },
				{ "\"tst\"", "\"gradeTwoRewardStatus\"" },
				{ "\"tx1\"", "\"timeExtend10Coupon\"" },
				{ "\"tx2\"", "\"timeExtend20Coupon\"" },
				{ "\"umr\"", "\"userMatchRecords\"" },
				{ "\"umt\"", "\"userMatch\"" },
				{ "\"unm\"", "\"userNum\"" },
				{ "\"upt\"", "\"userPet\"" },
				{ "\"url\"", "\"pictureUrl\"" },
				{ "\"vsn\"", "\"version\"" },
				{ "\"win\"", "\"win\"" },
				{ "\"wnm\"", "\"worldNum\"" },
				{ "\"wnr\"", "\"winner\"" },
				{ "\"woc\"", "\"worldOpenCoupon\"" },
				{ "\"xpa\"", "\"expireAt\"" },
				{ "\"crt\"", "\"create\"" },
				{ "\"ctr\"", "\"country\"" },
				{ "\"ard\"", "\"areaRewards\"" },
				{ "\"frd\"", "\"finalRewards\"" },
				{ "\"sct\"", "\"stageCount\"" },
				{ "\"crd\"", "\"clearRewards\"" },
				{ "\"fvt\"", "\"firstVisit\"" },
			};
		}

		/// <summary>
		/// Deserializes JSON whose object keys may be the short forms in aliasDic. For example,
		/// {"amt":5,"typ":"x"} becomes {"amount":5,"type":"x"} before mapping, so it fills members
		/// named amount and type.
		/// </summary>
		public static T ToObject<T>(string json)
		{
			// A StringBuilder lets every alias be replaced in place without building a new string
			// for each of the many entries. A null json gives an empty builder, which JsonMapper
			// is then asked to parse.
			StringBuilder sb = new StringBuilder(json);

			// Dictionary order is not fixed, but no long name in the table contains another quoted
			// short key, so the result does not depend on the order of replacement. The whole text
			// is scanned once per entry, so the cost grows with the entry count times the input
			// length.
			foreach(var item in aliasDic)
			{
				// Every occurrence is replaced. A key that appears in several nested objects is
				// expanded in all of them.
				sb.Replace(item.Key, item.Value);
			}

			// Parsing happens only after all keys are expanded, so JsonMapper sees only long
			// names. Malformed JSON throws from here and is not caught.
			return JsonMapper.ToObject<T>(sb.ToString());
		}

		/// <summary>
		/// Widens the int to long and reuses the tick conversion, so an int value is read as ticks
		/// just like a long.
		/// </summary>
		public static DateTime intToDateTime(int value)
		{
			return longToDateTime(value);
		}

		/// <summary>
		/// new DateTime(long) reads the value as ticks of 100 nanoseconds since midnight, 1 January
		/// of year 1. For example, 10000000 gives one second past that moment. A negative value or
		/// one above DateTime.MaxValue.Ticks throws ArgumentOutOfRangeException.
		/// </summary>
		public static DateTime longToDateTime(long value)
		{
			return new DateTime(value);
		}

		/// <summary>
		/// int to long is an implicit widening conversion, so every int value fits and the value is
		/// unchanged.
		/// </summary>
		public static long intToLong(int value)
		{
			return value;
		}

		/// <summary>
		/// Enum.Parse with ignoreCase true accepts member names in any letter case, such as
		/// "normal" or "NORMAL". It also accepts numeric strings such as "2", even when no member
		/// has that value. A null, empty or unknown string throws inside the try, and the catch
		/// returns default(T), which for an enum is the member with value zero or a bare 0. T is
		/// not constrained to enums, so a non-enum T also ends in default(T).
		/// </summary>
		public static T StringToEnum<T>(string value)
		{
			try
			{
				return (T)Enum.Parse(typeof (T), value, true);
			}
			catch
			{
				return default (T);
			}
		}

		/// <summary>
		/// Filled once by the static constructor and only read afterwards by ToObject. Each key
		/// maps a quoted short name to a quoted full name.
		/// </summary>
		private static Dictionary<string,string> aliasDic;
	}
}
