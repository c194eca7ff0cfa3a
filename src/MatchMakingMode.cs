using System.Collections;
using Zenletia.Model;
using Zenletia.Support;

/// <summary>
/// Random match side. Asks the server for a match of the difficulty and number of players; the
/// server puts the player into a waiting match or opens one.
/// </summary>
public class MatchMakingMode : MatchMode {
	public MatchDifficulty difficulty { get; private set; }
	public int maxPlayer { get; private set; }

	// factory
	private static Hashtable MatchMakingParam(MatchDifficulty difficulty, int maxPlayer) {
		var param = new Hashtable();
		param.Add("difficulty", difficulty.ToString().ToLower());
		param.Add("maxPlayer", maxPlayer);
		return param;
	}

	// interfaces
	public void MatchMaking(MatchDifficulty difficulty, int maxPlayer) {
		this.difficulty = difficulty;
		this.maxPlayer = maxPlayer;
		CreateClient(CreateTokenApiRequest, true);
	}

	// privates
	private ApiRequest CreateTokenApiRequest() {
		return ApiRequest.CreateMatch(MatchMakingParam(difficulty, maxPlayer));
	}

	protected override void OnError(MatchClientErrorType type, int code, string msg) {
		MatchLobby.instance.OnError(code, msg);
	}

	protected override void OnDuplicatedUser() {
		MatchLobby.instance.OnDuplicatedUser();
	}
}
