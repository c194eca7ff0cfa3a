using UnityEngine;

// 매직타워 이벤트 사운드 파일명
public class MagicTowerSoundFileNames
{
	/// <summary>
	/// Only the background music name is defined for the magic tower event.
	/// </summary>
	public const string MAGICTOWER_BGM 		= "tower_bgm";		// 매직타워 BGM
}
