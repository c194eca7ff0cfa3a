/*
 * Data classes for spirit metadata, its level and satiety tables, and the user's spirit and
 * background state, as read by SpiritManager.
 */
using System;
using System.Collections.Generic;
using Zenletia.Net.Http;
using Zenletia.Support.Json;


namespace Zenletia.Model
{
	public class Spirit
	{
		public string id;
		public int order;
		public int grade;
		public string name;
		public int maxLevel;
		/// <summary>
		/// SpiritManager matches entries by level and takes the next level's exp as the goal for
		/// the progress ratio.
		/// </summary>
		public List<SpiritLevel> spiritLevels;
		public int maxSatietyStep;
		/// <summary>
		/// SpiritManager searches these in list order and uses the last entry as the upper bound.
		/// </summary>
		public List<SpiritSatiety> spiritSatieties;
		public int dayFoodLimit;
		public string minVersion;
		public DateTime modifyDateTime;
		
		public bool limited;
		public DateTime limitedStartDateTime;
		public DateTime limitedEndDateTime;
		
	}
	
	public class SpiritLevel
	{
		public int level;
		public int exp;
	}
	
	public class SpiritSatiety
	{
		public int step;
		/// <summary>
		/// A threshold in seconds, compared with UserSpirit.satietyRemainSeconds.
		/// </summary>
		public int second;
	}
	
	public class UserSpirit
	{
		public string mid;
		public string id;
		public int level;
		public int exp;
		/// <summary>
		/// SpiritManager's timer lowers this by one each second for the active spirit.
		/// </summary>
		public int satietyRemainSeconds;
		public DateTime satietyEnd;
		public double appearProbability;
		public int todayAppearCount;
		public int todayEatCount;
		public bool isAbleAppear;
		public bool isAbleEat;
		public bool isActive;
	}
	
	public class SpiritBackground
	{
		public string productId;
		public string id;
	}
	
	public class UserSpiritBackground
	{
		public string mid;
		public string productId;
		public string id;
		public bool isActive;
	}
}
