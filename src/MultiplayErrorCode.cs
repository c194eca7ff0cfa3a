/*
 * Holds only constants: error codes numbered 10001 to 10012, kept apart from the 200 success value
 * that BaseWebSocketMessage.isSuccess checks.
 */
using LitJson;
using Zenletia.Model;
using Zenletia.Support;
using UnityEngine;

/// <summary>
/// The class has no instance members. Its values are compile-time constants copied into callers, so
/// renumbering one requires rebuilding every user.
/// </summary>
public class MultiplayErrorCode
{
	public const int MP_UNSUPPORTED_PROTOCOL_VERSION = 10001; // 対応していないプロトコルバージョン
	public const int MP_PARAMETER_MISSED = 10002; // パラメータ不足
	public const int MP_INVAILD_OR_EXPIRED_TOKEN = 10003; // 認証トークンが不正もしくは有効期限切れ 
	public const int MP_ALREADY_LOGIN = 10004; // 多重ログイン 
	public const int MP_METHOD_NOT_ALLOWED = 10005; // 許可されていないメソッド 
	public const int MP_MATCH_IS_CANCELED = 10006; // 対戦がキャンセルされた 
	public const int MP_MATCH_IS_FULL = 10007; // 対戦成立済み 
	public const int MP_MATCH_IS_END = 10008; // 対戦終了済み 
	public const int MP_NOT_MATCH_PLAYER = 10009; // 対戦者ではないユーザからのリクエスト 
	public const int MP_POSITION_IS_FULL = 10010; // 指定ポジションにすでにユーザが登録済み 
	public const int MP_INVALID_HOST = 10011; // 受け付けないホスト名(Host:) 
	public const int MP_REQUIRES_LOGIN = 10012; // WSログインが必要
}
