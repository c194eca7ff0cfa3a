/*
 * Persistent singleton that asks the server for the treasure book, either at once or after four
 * seconds, unless TreasureInspector already holds a non-empty list.
 */
using UnityEngine;
using Zenletia.Support;

public class LoadData : SingletonGameobject<LoadData>
{
    private static System.Action<Zenletia.Model.Result> _success_action;
    private static System.Action<ApiErrorType> _error_action;

    private void Awake()
    {
        _dontDestroyOnLoad();
    }

    public void UpdateTreasureBook(bool instant = false)
    {
        // Invoke looks the method up by its name string, so renaming LoadTreasureBook breaks this
        // call without a compile error.
        Invoke("LoadTreasureBook", instant ? 0 : 4);
    }

    private void LoadTreasureBook()
    {
        if (TreasureInspector.instance != null && TreasureInspector.instance.treasureBookList != null && TreasureInspector.instance.treasureBookList.Length > 0)
            return;

        // Both callbacks are empty, so nothing in this class reacts to the response.
        Zenletia.Support.ApiRequest.TreasureBook().Call((Zenletia.Model.Result result) => { }, (ApiErrorType obj) => { }, null);
    }
}
