using UnityEngine;

public class SpiritSoundFileName
{
	public const string BGM 					= "spirit_bgm";					
	public const string SPIRIT_EAT 				= "spirit_yummy";
	/// <summary>
	/// The exp-up, level-up and fullness-up sounds use file names without the spirit prefix.
	/// </summary>
	public const string SPIRIT_EXP_UP 			= "se_new_grade_2";
	public const string SPIRIT_LEVEL_UP 		= "se_level_up_2";
	public const string SPIRIT_SATIETY_UP 		= "boss_bonus_acquire";
	public const string BOX_READY       	    = "box_ready";	// Card or Item Box Ready
	public const string BOX_OPEN				= "box_open";		// Card or Item Box Open, 공통
}
