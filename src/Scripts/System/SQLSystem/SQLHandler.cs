/*
 * Keeps a key-value store of JSON strings in SQL tables: one system table, plus one table per
 * numbered temporary slot, each with an ID and a VALUE column. Initialize queues InitCoroutine on
 * the CommandHandler, which loads every table into in-memory dictionaries. Reads come from those
 * dictionaries, and writes update them first and then the table. The list of existing slot numbers
 * is itself saved as a system entry, so the slots can be found and reloaded at the next start.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Async;
using UnityEngine;
using Zenject;


public class SQLHandler : IInitializable
{
    [Inject]
    private SQLExecuteHandler _executeHandler;

    [Inject]
    private CommandHandler _ch;

    readonly Settings _settings;
    public readonly SystemSQLTitles SystemTitles;

    /// <summary>
    /// The two-column schema, with ID unique. Each write overwrites both Values, so the list also
    /// serves as the row being written.
    /// </summary>
    List<SQLExecuteHandler.ColData> colDataList;

    /// <summary>
    /// Cache of the system table: ID mapped to a JSON-serialized value.
    /// </summary>
    Dictionary<string, string> SystemDataDic;
    /// <summary>
    /// Slot number mapped to the cache of table TempDataTableTitle + "_" + slot.
    /// </summary>
    Dictionary<int, Dictionary<string, string>> TempDataDic;

    public SQLHandler(Settings settings, SystemSQLTitles systemTitles)
    {
        _settings = settings;
        SystemTitles = systemTitles;

        colDataList = new List<SQLExecuteHandler.ColData>();
        colDataList.Add(new SQLExecuteHandler.ColData() { ColName = "ID", IsUnique = true, Value = "" });
        colDataList.Add(new SQLExecuteHandler.ColData() { ColName = "VALUE", IsUnique = false, Value = "" });
    }


    public void Initialize()
    {
        // Every Get and Set method needs the dictionaries that this queued coroutine creates, or
        // it throws NullReferenceException.
        _ch.ExecuteCommand(Observable.FromMicroCoroutine((_) => InitCoroutine()).AsObservable(), CommandHandler.ExecuteType.AddToQueue);
    }

    IEnumerator InitCoroutine()
    {
        _executeHandler.CreateTable(_settings.SystemDataTableName, colDataList);

        // Yields spread the loading over frames.
        yield return null;

        SystemDataDic = new Dictionary<string, string>();
        foreach (var ColDatas in _executeHandler.GetAllData(_settings.SystemDataTableName, colDataList))
        {
            // Dictionary.Add throws on a repeated ID.
            SystemDataDic.Add(ColDatas[0].Value, ColDatas[1].Value);
            yield return null;
        }

        // For example, a stored "[0,2]" gives slots 0 and 2 with empty caches, which are then
        // filled from tables "<title>_0" and "<title>_2".
        var ExistTempSlots = GetSystemData(SystemTitles.ExistTempDataSlotsTitle, new List<int>());
        TempDataDic = ExistTempSlots.ToDictionary(n => n, n => new Dictionary<string, string>());

        foreach (var Dic in TempDataDic)
        {
            foreach (var ColDatas in _executeHandler.GetAllData(_settings.TempDataTableTitle + "_" + Dic.Key, colDataList))
            {
                Dic.Value.Add(ColDatas[0].Value, ColDatas[1].Value);
                yield return null;
            }
        }
        // Runs last, so each Checkpoint asset under Resources "Data/" gets this handler only after
        // all caches are filled.
        foreach (var checkpoint in Resources.LoadAll<Checkpoint>("Data/"))
        {
            checkpoint._sh = this;
        }
    }

    public void SetSystemData<T>(string ID, T value)
    {
        var serializedValue = JsonConvert.SerializeObject(value);
        // An identical serialized value returns early and skips the table write.
        if (SystemDataDic.ContainsKey(ID))
        {
            if (SystemDataDic[ID] == serializedValue)
            {
                return;
            }
            SystemDataDic[ID] = serializedValue;
        }
        else
        {
            SystemDataDic.Add(ID, serializedValue);
        }

        colDataList[0].Value = ID;
        colDataList[1].Value = serializedValue;
        _executeHandler.AddOrReplaceData(_settings.SystemDataTableName, colDataList);
    }

    /// <summary>
    /// Deserializes the cached JSON as T. An ID that is absent returns defaltValue.
    /// </summary>
    public T GetSystemData<T>(string ID, T defaltValue)
    {
        if (SystemDataDic.ContainsKey(ID))
        {
            return JsonConvert.DeserializeObject<T>(SystemDataDic[ID]);
        }
        else
        {
            return defaltValue;
        }
    }

    public void SetTempData<T>(string ID, T value, int slotID = 0)
    {
        var serializedValue = JsonConvert.SerializeObject(value);
        // On the first write to a new slot, the slot's table is created and the updated slot list
        // is saved, so InitCoroutine reloads the slot later.
        if (!TempDataDic.ContainsKey(slotID))
        {
            _executeHandler.CreateTable(_settings.TempDataTableTitle + "_" + slotID, colDataList);
            TempDataDic.Add(slotID, new Dictionary<string, string>());
            SetSystemData(SystemTitles.ExistTempDataSlotsTitle, TempDataDic.Keys.ToList());
        }

        if (TempDataDic[slotID].ContainsKey(ID))
        {
            if (TempDataDic[slotID][ID] == serializedValue)
            {
                return;
            }
            TempDataDic[slotID][ID] = serializedValue;
        }
        else
        {
            TempDataDic[slotID].Add(ID, serializedValue);
        }

        colDataList[0].Value = ID;
        colDataList[1].Value = serializedValue;
        _executeHandler.AddOrReplaceData(_settings.TempDataTableTitle + "_" + slotID, colDataList);
    }

    public T GetTempData<T>(string ID, T defaltValue, int slotID = 0)
    {
        if (TempDataDic.ContainsKey(slotID))
        {
            if (TempDataDic[slotID].ContainsKey(ID))
            {
                return JsonConvert.DeserializeObject<T>(TempDataDic[slotID][ID]);
            }
            else return defaltValue;
        }
        else return defaltValue;
    }

    public void DeleteTempData(int slotID = 0)
    {
        // An unknown slot is a no-op. Otherwise the table is dropped and the shortened slot list
        // is saved.
        if (TempDataDic.ContainsKey(slotID))
        {
            _executeHandler.DeleteTable(_settings.TempDataTableTitle + "_" + slotID);
            TempDataDic.Remove(slotID);
            SetSystemData(SystemTitles.ExistTempDataSlotsTitle, TempDataDic.Keys.ToList());
        }
    }

    public void DeleteAllTempData()
    {
        // ToList copies the keys first, because DeleteTempData removes entries and enumerating
        // Keys directly would throw.
        foreach (var ID in TempDataDic.Keys.ToList())
        {
            DeleteTempData(ID);
        }
    }

    public void DeleteAllData()
    {
        DeleteAllTempData();
        // The slot list written by DeleteAllTempData is dropped with this table, so after this
        // GetSystemData returns the given default for it.
        _executeHandler.DeleteTable(_settings.SystemDataTableName);
        _executeHandler.CreateTable(_settings.SystemDataTableName, colDataList);
        SystemDataDic.Clear();
    }

    [System.Serializable]
    public class Settings
    {
        public string SystemDataTableName;
        public string TempDataTableTitle;
    }

    /// <summary>
    /// IDs used as keys in the system table.
    /// </summary>
    [System.Serializable]
    public class SystemSQLTitles
    {
        public string ExistTempDataSlotsTitle;
        public string ADLocationCodeTitle;
        public string BackgroundMusicVolumeTitle;
        public string EffectSoundVolumeTitle;
    }
}
