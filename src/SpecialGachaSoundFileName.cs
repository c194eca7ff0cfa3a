using UnityEngine;

/// <summary>
/// Special gacha sound file name.
/// </summary>
public class SpecialGachaSoundFileName
{
	public const string BGM 		        = "gacha_bgm";			// BGM
	public const string BLIND_CLOSE		    = "gacha_change_1";		// 눈꺼풀 닫을 시 나는 효과음
	public const string BLIND_OPEN		    = "gacha_change_2";     // 눈꺼풀 열 시 나는 효과음
	public const string CONTENTS_CHANGE     = "gacha_change";       // 콘텐츠 전환 효과음
	public const string EGG_DROP			= "gacha_egg_drop";     // 알이 나만의 펫 뽑기 타이틀에 튀어나올 시 나는 효과음
	public const string EGG_BREAK_CLICK		= "gacha_break_egg_click";	// 알 스따눙 효과음
	/// <summary>
	/// EGG_BREAK uses a petspin file name, unlike the other gacha sounds, which use the gacha
	/// prefix.
	/// </summary>
	public const string EGG_BREAK		    = "petspin_break_egg";  // 알 깨짐 효과음
}
