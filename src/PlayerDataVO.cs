using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// The saved game, kept as JSON in PlayerPrefs. Car ids start at 1, map ids at 10000 and
/// achievement ids at 20000; all owned ones are in allUnlock.
/// </summary>
[System.Serializable]
public class PlayerDataVO
{
    const string saveKey = "PlayerDataVO";
    public bool isInit;
    public int gold;
    public float volume;
    public bool isSFXOff;
    public bool isBGMOff;
    public int currentCar;
    public int currentMap;
    public List<int> allUnlock = new List<int>();
    public int peopleSend;
    public int carHit;
    public int turboUsed;

    public void Load(System.Action callback)
    {
        string json = PlayerPrefs.GetString(saveKey, "");
        if (json != "")
        {
            JsonUtility.FromJsonOverwrite(json, this);
        }
        GameController.lastSaveString = json;
        callback();
    }
    public void Save(System.Action callback)
    {
        string json = JsonUtility.ToJson(this);
        PlayerPrefs.SetString(saveKey, json);
        GameController.lastSaveString = json;
        callback();
    }
}
