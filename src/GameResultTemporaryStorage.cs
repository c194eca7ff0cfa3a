/*
 * Holds one game result as an encrypted JSON string in PlayerPrefs so it can be sent later.
 * SaveResultData prefixes and encrypts the JSON under a single key. RestoreResultData decrypts
 * that value, posts it with a save-game request, and deletes the key only inside that request's
 * success handler. Every failure path in restore that reaches the catch still invokes the caller's
 * callback.
 */
using System;
using LitJson;

public static class GameResultTemporaryStorage
{
    private const string PLAYER_PREFS_SAVE_KEY = "RecentResult";
    private const string IvKey = "HELLOWORLDTHISIS";

    // ゲームリザルトデータを暗号化してPlayerPrefsに保存
    public static void SaveResultData(string jsonData)
    {
        // Any exception is swallowed, so the caller gets no signal that saving failed.
        try
        {
            SimpleAes simpleAes = new SimpleAes();
            // The fixed prefix fills the first 16-byte block, which SimpleAes.Decrypt drops on
            // restore.
            jsonData = IvKey + jsonData;
            string encryptedData = simpleAes.Encrypt(jsonData);
            simpleAes.Dispose();

            UnityEngine.PlayerPrefs.SetString(PLAYER_PREFS_SAVE_KEY, encryptedData);
            UnityEngine.PlayerPrefs.Save();
        }
        catch
        {
        }
    }

    // ゲームリザルトデータを送信する
    public static void RestoreResultData(System.Action callback)
    {
        try
        {
            // A missing key yields the null default, and the check below treats null and empty
            // alike as "nothing stored".
            string encryptedData = UnityEngine.PlayerPrefs.GetString(PLAYER_PREFS_SAVE_KEY, null);
            if (string.IsNullOrEmpty(encryptedData))
            {
                // Throwing here routes to the catch, which still runs the callback.
                throw new Exception("No Pref Data");
            }
            string jsonData = null;
            SimpleAes simpleAes = new SimpleAes();
            jsonData = simpleAes.Decrypt(encryptedData);
            simpleAes.Dispose();
            if (string.IsNullOrEmpty(jsonData))
            {
                throw new Exception("No Json Data");
            }

            // Deletion and the callback happen only in this success handler; the other two
            // handlers are passed as null. Until it runs, the encrypted result stays in
            // PlayerPrefs.
            Zenletia.Support.ApiRequest.SaveGame(null, false)
                .SetRawData(jsonData)
                .Call(a =>
                {
                    // 送信するとPlayerPrefsのデータを削除
                    DeleteResultData();
                    DoCallback(callback);
                }, null, null);
        }
        catch (Exception)
        {
            // Also reached when decryption throws or yields an empty string.
            DoCallback(callback);
        }
    }

    // ゲームリザルトデータを削除(ゲームを中断したり、リザルトの送信に成功した場合に削除してください)
    public static void DeleteResultData()
    {
        UnityEngine.PlayerPrefs.DeleteKey(PLAYER_PREFS_SAVE_KEY);
        UnityEngine.PlayerPrefs.Save();
    }

    // コールバック処理を実行する
    static void DoCallback(System.Action callback)
    {
        // A null callback is allowed and simply skipped.
        if (callback != null)
        {
            callback();
        }
    }
}
