using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;

public class GameController : MonoBehaviour
{
    public const string SAVE_FILE_NAME = "/save.dat";
    public const int SAVE_FILE_VERSION = 2;

    public GameObject [] Animals;
    public Pointer pointer;
    public UIController ui;
    public LevelsController levelsController;
    public Background background;

    int currentIndex = 0;
    private GameObject currentAnimal;
    private Dots currentAnimalDots;
    public SavedLevels _levels;
    public SavedLevels Levels { get => _levels; set => _levels = value; }

    void Awake()
    {
        Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
    }
    void Start()
    {
        ui.gameObject.SetActive(true);

        Levels = LoadScoresFromFile();
        levelsController.Init(Levels);

        // delegates
        pointer.onHitDelegate += onPointerHit;
        pointer.onMissDelegate += onPointerMiss;

        pointer.PointerEnabled = false;

        ui.hud.DisablePointerDelegate += onDiablePointerByDevice;
        ui.BuyLevelsDelegate += onBuyLevelSelect;
        ui.RestoreLevelsDelegate += onRestoreLevelsSelect;
        ui.ReplayLevelDelegate += onReplayLevelSelect;
        ui.ToggleDidChangeDelegate += onDifficultyToggleChange;
        IAPPriceUpdate(Billing.instance.Price);

        levelsController.SelectLevelDelegate += onSelectLevel;
        print(_levels.LevelScores);
        if (_levels != null && _levels.LevelScores[0].score != -1)
        {
            ui.ShowLevelSelect();
        } else
        {
            ui.ShowInto();
        }
    }

    public void BeginGame()
    {
        StartCoroutine(BeginGameAfterDelay());
    }
    public IEnumerator BeginGameAfterDelay()
    {
        yield return new WaitForSeconds(0.3f);
        LoadAnimalWithIndex(0);
    }
        

    void onPointerHit(int count)
    {
        ui.introduction.UserDidHit();
    }
    void onPointerMiss()
    {
        PopSoundPlayer.instance.PlayMiss();
#if UNITY_IOS || UNITY_ANDROID
        Handheld.Vibrate();
#endif
        Miss();
    }
    public void onPandaHit()
    {
        ui.hud.Hide(true);
        pointer.PointerEnabled = false;
        StartCoroutine(ShowLevelSelectAfterDelay());

    }
    public IEnumerator ShowLevelSelectAfterDelay()
    {
        yield return new WaitForSeconds(0.5f);
        ui.ShowLevelSelect();
    }
    void onDiablePointerByDevice(bool disabled)
    {
        pointer.PointerEnabledByDevice = !disabled;
    }
    void Miss()
    {
        currentAnimalDots.NumMisses++;
        float life = currentAnimalDots.GetLife();
        ui.hud.Life = life;
        ui.introduction.UserDidMiss();
        if(life <= 0)
        {
            pointer.PointerEnabled = false;
            currentAnimalDots.ResetAfterDelay(1f, false, true);
        }
    }
    void AutoCompleteDidStart()
    {
        ui.hud.Hide(true);
        pointer.PointerEnabled = false;
        SaveLevelScores(currentIndex, currentAnimalDots.GetLife());
    }
    void DotsDidComplete()
    {
        LoadNextAnimal();
    }
    void LoadNextAnimal()
    {
        int nextIndex = currentIndex + 1;
        if (nextIndex >= Animals.Length)
        {
            nextIndex = 0;
            ui.ShowLevelSelect();
            return;
        }
        LoadAnimalWithIndex(nextIndex);
    }
    void DotsDidFail()
    {
        ui.ShowReplayAlert();
    }
    void onSelectLevel(int index)
    {
        Debug.Log(index);
        LoadAnimalWithIndex(index);
    }

    void LoadAnimalWithIndex(int index){
        if (currentAnimal != null)
        {
            Destroy(currentAnimal);
            Resources.UnloadUnusedAssets();
        }
        currentIndex = index;
        currentAnimal = Instantiate(Animals[index]);
        currentAnimal.transform.SetParent(gameObject.transform);
        currentAnimalDots = currentAnimal.GetComponent<Dots>();
        currentAnimalDots.AutoCompleteDidStartDelegate += AutoCompleteDidStart;
        currentAnimalDots.DidCompleteDelegate += DotsDidComplete;
        currentAnimalDots.DidFailDelegate += DotsDidFail;

        currentAnimalDots.HideAllDots();
        ui.hud.Reset();
        ui.hud.SetRotation(currentAnimalDots.requiredOrientation);
        ui.CloseButtons.GetComponent<OrientationSwapper>().setOrientation(currentAnimalDots.requiredOrientation);
        background.SetColour(currentAnimalDots.BackgroundColour);
        currentAnimal.SetActive(true);
        pointer.PointerEnabled = true;
        ui.ShowGame();
    }

    void SaveLevelScores(int index, float life)
    {
        print(string.Format("index:{0}, life:{1}", index, life));

        Levels.LevelScores[index].score = Math.Max(life, Levels.LevelScores[index].score);
        levelsController.UpdateLevels(Levels);

        SaveScoresToFile();
    }
    void SaveScoresToFile()
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Open(Application.persistentDataPath + SAVE_FILE_NAME, FileMode.Create);
        bf.Serialize(file, Levels);
        file.Close();
    }
    SavedLevels LoadScoresFromFile()
    {
        BinaryFormatter bf = new BinaryFormatter();
        bf.Binder = new SavedLevelsBinder();
        FileStream file = null;
        
        SavedLevels loadedLevels = null;
        print("LoadScoresFromFile");
        print(Application.persistentDataPath);
        if (File.Exists(Application.persistentDataPath + SAVE_FILE_NAME)) {
            file = File.Open(Application.persistentDataPath + SAVE_FILE_NAME, FileMode.Open);
            print(Application.persistentDataPath);
            try {
                loadedLevels = (SavedLevels)bf.Deserialize(file);
                loadedLevels.Upgrade(SAVE_FILE_VERSION, Animals);
            }
            catch (SerializationException) {
                // A corrupt or refused save falls back to a fresh one below.
            }
            finally {
                file.Close();
            }

        }
        if (loadedLevels == null)
        {
            print(string.Format("Cant find saved file, making new one from animals array {0}", Animals.Length));
            loadedLevels = new SavedLevels();
            loadedLevels.Init(Animals);
            Levels = loadedLevels;
            SaveScoresToFile();
        }
        else
        {
            print(string.Format("loaded from file {0}", loadedLevels.LevelScores.Count));
        }
        return loadedLevels;
        
    }

    void onBuyLevelSelect()
    {
        Debug.Log("onBuyLevelSelect");
        
        ui.ShowProcessing();
        Billing.instance.Purchase(IAPUpdate);
    }

    void onRestoreLevelsSelect(Action<bool> successCallback, Action<string> errorCallback)
    {
        Debug.Log("onRestoreLevelsSelect");
        Billing.instance.Restore(delegate (bool result) {
            IAPUpdate(result);
            successCallback(result);
        }, errorCallback);
    }

    void IAPUpdate(bool success)
    {

        Debug.Log("IAPUpdate");

        // ON SUCCESS
        if (success)
        {
            Levels.levelSet = SavedLevels.LevelSet.LEVEL_SET_2;
            SaveScoresToFile();
            levelsController.UpdateLevels(Levels);
        }
  
        ui.HideProcessing();
    }
    void IAPPriceUpdate(string price)
    {
        ui.SetIAPPrice(price);
    }

    void onReplayLevelSelect(bool doReplay)
    {
        if(doReplay)
        {
            currentAnimalDots.NumMisses = 0;
            pointer.PointerEnabled = true;
            ui.hud.Reset();
            LoadAnimalWithIndex(currentIndex);
        } else
        {
            ui.ShowLevelSelect();
        }

    }

    void onDifficultyToggleChange(DifficultyToggle.Difficulty difficulty)
    {
        var easySize = new Vector3(0.72f, 0.72f, 0.72f);
        var normalSize = new Vector3(0.5f, 0.5f, 0.5f);
        var hardSize = new Vector3(0.25f, 0.25f, 0.25f);
        switch (difficulty)
        {
            case DifficultyToggle.Difficulty.Easy:
                pointer.gameObject.transform.localScale = easySize;
                break;
            case DifficultyToggle.Difficulty.Normal:
                pointer.gameObject.transform.localScale = normalSize;
                break;
            case DifficultyToggle.Difficulty.Hard:
                pointer.gameObject.transform.localScale = hardSize;
                break;
            default:
                break;
        }
    }
}

sealed class SavedLevelsBinder : SerializationBinder
{
    static readonly Type[] allowedTypes = new Type[]
    {
        typeof(SavedLevels),
        typeof(SavedLevels.LevelSet),
        typeof(SavedLevel),
        typeof(SavedLevel[]),
        typeof(List<SavedLevel>)
    };

    public override Type BindToType(string assemblyName, string typeName)
    {
        Type type = Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
        if (type == null || Array.IndexOf(allowedTypes, type) < 0)
        {
            throw new SerializationException("Unexpected type in save file: " + typeName);
        }
        return type;
    }
}

[Serializable]
public class SavedLevels
{
    public int version = GameController.SAVE_FILE_VERSION;
    public enum LevelSet
    {
        LEVEL_SET_1 = 1,
        LEVEL_SET_2 = 2
    };
    public LevelSet levelSet = LevelSet.LEVEL_SET_1;
    public List<SavedLevel> LevelScores = new List<SavedLevel>();
    public void Init(GameObject [] animals)
    {
        Debug.Log("levelSet init " + animals.Length);
        for (var i = 0; i < animals.Length; i++)
        {
            var animalDots = animals[i].GetComponent<Dots>();
            SavedLevel level = new SavedLevel(-1, animalDots.levelSet);
            LevelScores.Insert(i, level);
        }
    }
    public void Upgrade(int newVersionNumber, GameObject [] animals)
    {
        if(newVersionNumber != version)
        {
            List<SavedLevel> newList = new List<SavedLevel>();
            for (var i = 0; i < animals.Length; i++)
            {
                if(i < LevelScores.Count)
                {
                    newList.Add(LevelScores[i]);
                } else
                {
                    var animalDots = animals[i].GetComponent<Dots>();
                    newList.Add(new SavedLevel(-1, animalDots.levelSet));
                }
            }
            LevelScores = newList;

        }
            
    }
}
[Serializable]
public class SavedLevel
{
    public SavedLevels.LevelSet levelSet;
    public float score = -1;
    public SavedLevel(float score_, SavedLevels.LevelSet levelSet_)
    {
        score = score_;
        levelSet = levelSet_;
    }
}
