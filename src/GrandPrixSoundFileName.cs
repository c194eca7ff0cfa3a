using UnityEngine;

/// <summary>
/// Sound file names used on the grand prix world screens.
/// </summary>
public class GrandPrixSoundFileName
{
	public const string BGM 		        = "bgm_world_grandprix";		// BGM
	public const string JOIN				= "grandprix_join";				// 대회 참여
	public const string START_GAME			= "grandprix_startgame";		// 게임 시작
}
