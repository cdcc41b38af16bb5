using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Downloads books of sheets from the cloud on a hidden runner object and keeps them. A book is a
/// JSON object whose fields are sheets, each an array of rows; ReadSheet turns one sheet's rows
/// into objects by public field name.
/// </summary>
public class LANRIDORCloud : MonoBehaviour
{
    private const string BookUrl = "http://sheets.cloud.example/books/{0}.json";

    private static LANRIDORCloud runner;
    private static readonly Dictionary<string, JSONObject> books = new Dictionary<string, JSONObject>();

    public static void FetchBook(string bookId, Action<string, bool> onLoad)
    {
        if (runner == null)
        {
            GameObject go = new GameObject("LANRIDORCloud");
            DontDestroyOnLoad(go);
            runner = go.AddComponent<LANRIDORCloud>();
        }

        runner.StartCoroutine(runner.Fetch(bookId, onLoad));
    }

    private IEnumerator Fetch(string bookId, Action<string, bool> onLoad)
    {
        WWW request = new WWW(string.Format(BookUrl, bookId));

        yield return request;

        bool ok = string.IsNullOrEmpty(request.error);

        if (ok)
        {
            JSONObject book = new JSONObject(request.text);
            ok = book.type == JSONObject.Type.OBJECT;

            if (ok)
            {
                books[bookId] = book;
            }
        }

        if (!ok)
        {
            Debug.Log("LANRIDORCloud: book " + bookId + " could not be fetched: " + request.error);
        }

        onLoad(bookId, ok);
    }

    /// <summary>
    /// An unknown book or sheet gives no rows; a cell that is missing leaves the field as it is.
    /// </summary>
    public static T[] ReadSheet<T>(string bookId, string sheet) where T : new()
    {
        JSONObject book;
        JSONObject rows = books.TryGetValue(bookId, out book) ? book.GetField(sheet) : null;

        if (rows == null)
        {
            return new T[0];
        }

        T[] result = new T[rows.Count];

        for (int i = 0; i < rows.Count; i++)
        {
            result[i] = new T();

            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                JSONObject cell = rows[i].GetField(field.Name);

                if (cell != null)
                {
                    field.SetValue(result[i], CellValue(cell, field.FieldType));
                }
            }
        }

        return result;
    }

    private static object CellValue(JSONObject cell, Type type)
    {
        string text = cell.type == JSONObject.Type.STRING ? cell.str : null;

        if (type == typeof(int))
        {
            return text != null ? int.Parse(text, CultureInfo.InvariantCulture) : (int)cell.i;
        }
        if (type == typeof(float))
        {
            return text != null ? float.Parse(text, CultureInfo.InvariantCulture) : cell.n;
        }
        if (type == typeof(bool))
        {
            return text != null ? bool.Parse(text) : cell.b;
        }

        return text ?? cell.n.ToString(CultureInfo.InvariantCulture);
    }
}
