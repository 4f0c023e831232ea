/*
 * Keeps a list of integer keys in save data through _sh, which must be set before use. Unique IDs
 * use system data; others use temp data in the ID's save slot. Check and UnCheck read the list
 * fresh and write it back only when it changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//检查点：记录已解锁的Key，保存在SQL中
[CreateAssetMenu(menuName = "创建检查点")]
public class Checkpoint : ScriptableObjectWithID
{
    [NonSerialized] internal SQLHandler _sh;

    /// <summary>
    /// True once at least one key is stored.
    /// </summary>
    public bool IsComplete => Keys.Count > 0;

    public void Check(int key)
    {
        var keys = Keys;
        if (keys.Contains(key)) return;
        keys.Add(key);
        Save(keys);
    }

    public void UnCheck(int key)
    {
        var keys = Keys;
        if (keys.Remove(key)) Save(keys);
    }

    List<int> Keys => ID.IsUnique ? _sh.GetSystemData(ID.ID, new List<int>()) : _sh.GetTempData(ID.ID, new List<int>(), ID.SaveSlotID);

    void Save(List<int> keys)
    {
        if (ID.IsUnique) _sh.SetSystemData(ID.ID, keys);
        else _sh.SetTempData(ID.ID, keys, ID.SaveSlotID);
    }
}
