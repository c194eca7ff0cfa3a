/*
 * Holds the sound asset name for the in-game grand prix music.
 */
using UnityEngine;

public class GrandPrixIngameSoundFileName
{
	public const string BGM 		        = "bgm_ingame_grandprix";		// BGM
}
