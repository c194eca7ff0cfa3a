/*
 * Loads a text asset by file name from the Resources "Data/" folder and returns its text content.
 */
using UnityEngine;
using System.Security.Cryptography;
using Zenletia.Support;

public class LocalTextReader
{
    public static string GetString(string fileName)
    {
        TextAsset data = Resources.Load<TextAsset>("Data/" + fileName);
        if (null == data)
        {
            Zenletia.Support.Logger.Debug("not found error 404", "Data/" + fileName);
        }
        return data.text;
    }
}
