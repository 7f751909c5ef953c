using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using PrineVia;

/// <summary>
/// Keeps three save slots in memory and mirrors each to its own file through TBData.
/// </summary>
public class SaveManager : MonoBehaviour
{
    public static bool useSaving = true;
    public static string baseFilename = "SaveData_Slot";

    public static SaveManager instance;
    
    private static string[] _filenames;
    /// <summary>
    /// Both arrays in Awake and the file names follow this count.
    /// </summary>
    private static int _numSaveSlots = 3; //this shouldn't change to ensure compatibility with other save files. Changing this requires a For-Each of all other files.
    private float _timeSinceLastSave;
    private SaveData[] _saveDataSlots;

    private void Awake()
    {
        instance = this;
        _saveDataSlots = new SaveData[_numSaveSlots];
        _filenames = new string[_numSaveSlots];

        for (int i = 0; i < _numSaveSlots; i++)
        {
            _saveDataSlots[i] = new SaveData();
            
            // With saving off, file names stay null and slots keep empty SaveData.
            if (useSaving) {
                    // Slot 0 becomes "SaveData_Slot0.json".
                    _filenames[i] = baseFilename + i + ".json";
                    InitializeFromData(i);
            }
        }
    }

    private void InitializeFromData(int slot)
    {
        if (TBData.HasDataFile(_filenames[slot]))
        {
            SaveData savedData = TBData.DeserializeFromFile<SaveData>(_filenames[slot]);

            // When the saved scene count differs from the current lookup, entries are copied by
            // index onto a fresh list; saved scenes past the end of the lookup are dropped.
            if (savedData.sceneSaveDataList.Count != SceneLookup.NewSceneSaveDataList().Count)
            {
                List<SceneLookup.SceneSaveData> transferredSaveData = SceneLookup.NewSceneSaveDataList();

                for (var i = 0; i < savedData.sceneSaveDataList.Count && i < transferredSaveData.Count; i++)
                {
                    transferredSaveData[i] = savedData.sceneSaveDataList[i];
                }

                savedData.sceneSaveDataList = transferredSaveData;
            }

            Debug.Log("<color=green><b>Save data for slot " + slot + " found!</b></color>");
            _saveDataSlots[slot] = savedData;
            
        }
        else
        {
            // Writes a fresh save file at once, so the slot exists on disk from then on.
            SetupNewSaveData(slot);
            Debug.Log("<color=yellow><b>No save data for slot " + slot + " found.</b></color>");
        }
    }

    private void SetupNewSaveData(int slot)
    {
        _saveDataSlots[slot] = new SaveData();
        _saveDataSlots[slot].sceneSaveDataList = SceneLookup.NewSceneSaveDataList();
        Save(slot, _saveDataSlots[slot]);
    }

    public SaveData GetSaveDataFromSlot(int slot)
    {
        return _saveDataSlots[slot];
    }

    public void ClearSaveDataFromSlot(int slot)
    {
        SetupNewSaveData(slot);
    }

    /// <summary>
    /// Logs before writing. With saving off, the file name is null.
    /// </summary>
    public void Save(int slot, SaveData data = null)
    {
        Debug.Log("Data saved to JSON file: " + _filenames[slot]);

        // if data is null, the slot takes the current session data
        if (data == null)
        {
            // With no data given, the slot takes the session data object itself.
            if (!_saveDataSlots[slot].Equals(SessionManager.instance.GetSessionData()))
            {
                _saveDataSlots[slot] = SessionManager.instance.GetSessionData();
            }
        }
        else //otherwise, the slot takes the given data
        {
            _saveDataSlots[slot] = data;
        }

        // serialize the object into JSON and save string to a file
        TBData.SerializeObjectToFile(_saveDataSlots[slot], _filenames[slot]);
    }

    public static int GetNumSlots()
    {
        return _numSaveSlots;
    }

}
