/*
 * Runs a true-or-false fact quiz: on start it reads fact layouts from a JSON text resource,
 * registers four scene roots, shows the menu, and starts two coroutines, one caching remote fact
 * images and one playing a video ad once it is prepared. Each fact alternates between a question
 * phase, with cover blocks over parts of the image, and an answer phase that shows a colored
 * localized verdict, plays a sound and updates the score. Progress and the ad-free allowance
 * persist in PlayerPrefs: the highest fact reached lets play resume, and a counter of free facts
 * is spent once the player moves past that mark. Scenes switch through a static list, so other
 * scripts can change scene by name.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Text is a localization key, not the shown text; Position and Size place and size the label
/// inside the facts scene.
/// </summary>
[System.Serializable]
public class Dialog
{
    public string Text;
    public Vector2 Position;
    public Vector2 Size;
}

[System.Serializable]
public class HideCoordinates
{
    /// <summary>
    /// Local position and x/y scale of one cover block placed over the fact image during the
    /// question phase.
    /// </summary>
    public Vector2 Position;
    public Vector2 Scale;
}

[System.Serializable]
public class FactInfo
{
    /// <summary>
    /// Sprite names an asset under Resources/Facts and is only used for facts numbered below
    /// StartingDownloadImageId.
    /// </summary>
    public int Index;
    public string Sprite;
    public HideCoordinates[] HideCoordinates;
    public Dialog[] Dialogs;
}

[System.Serializable]
public class FactsArray
{
    /// <summary>
    /// Root object for the JSON, because JsonUtility cannot parse a bare top-level array.
    /// </summary>
    public FactInfo[] Facts;
}

public class Main : MonoBehaviour
{
    public const string QuestionTag = "question_tag";
    public const string DialogTag = "dialog_tag";
    /// <summary>
    /// PlayerPrefs key for the highest 1-based fact number whose answer has been shown.
    /// </summary>
    public const string MaxFactNumber = "max_fact_number";
    public FactInfo[] Facts;
    public Color SuccessColor = new Color32(65, 215, 65, 255);
    public Color FailColor = new Color32(207, 31, 77, 255);
    public Color DefaultColor = new Color32(50, 50, 50, 255);
    public GameObject ImageFact;
    public GameObject HideQuestionObject;
    public GameObject DialogObject;
    /// <summary>
    /// True while the current fact is in its question phase; OnNextFact flips it before deciding
    /// what to do.
    /// </summary>
    public bool IsShowQuestion { get; set; }
    public TextLocalize CurrentFactTextLocalize;
    public Text CurrentFactText;
    public Text CurrentFactNumberText;
    private int _correctAnswersCount;
    public string FactsUrl = "http://files.example/apps/facts/";
    /// <summary>
    /// Facts numbered at or above this are read from downloaded files in persistentDataPath; lower
    /// numbers use bundled sprites.
    /// </summary>
    public int StartingDownloadImageId = 11;
    public ShowAdOnStart AdScript;
    public GameObject FalseBtn;
    public GameObject TrueBtn;
    public GameObject NextBtn;
    public Text TrueBtnText;
    public Text NextBtnText;
    /// <summary>
    /// Hex forms of the colors, used inside rich-text color tags in OnShowAnswer.
    /// </summary>
    public string SuccessHexColor = "41d741";
    public string FailHexColor = "cf1f4d";

    public AudioClip SuccessAudio;
    public AudioClip FailAudio;
    public AudioClip ClickAudio;
    public AudioSource AudioSFXSource;
    public int TotalAnswers;
    
    public GameObject MenuScene;
    public GameObject FactsScene;
    public GameObject FinishScene;
    public GameObject WaitOrBuyScene;

    public static string CurrentScene;
    /// <summary>
    /// Static so ActivateSceneByString can be called without an instance; it stays empty until
    /// Start fills it.
    /// </summary>
    public static List<GameObject> AllScenes = new List<GameObject>();

    public GameObject StartOrResumePanel;
    public GameObject FreeFactsWindow;
    public VideoAdsPlayer AdsPlayer;
    public int FreeFactsDefault = 20;
    /// <summary>
    /// Zero-based index into Facts; the shown fact number, file names and localization keys all use
    /// this value plus one.
    /// </summary>
    public int _currentImageId = -1;

    #region properties

    public int CorrectAnswersCount
    {
        get { return _correctAnswersCount; }
        set { _correctAnswersCount = value; }
    }

    public int CurrentImageId
    {
        get { return _currentImageId; }
        set { _currentImageId = value; }
    }

    #endregion

    // Use this for initialization
    void Start()
    {
        // Default free facts are granted only when the key has never been written, so a spent
        // count is not reset on every launch.
        if (!NoAdsKeyExists())
        {
            SetNoAdsFacts(FreeFactsDefault);
        }
        LoadLanguage();
        Debug.Log(System.DateTime.Now.ToString("yyMMddHHmm"));
        
        TextAsset targetFile = Resources.Load("facts") as TextAsset;
        FactsArray jsonResult = JsonUtility.FromJson<FactsArray>(targetFile.text);

        Facts = jsonResult.Facts;
        Debug.Log("Total facts: " + Facts.Length);

        AllScenes.Add(MenuScene);
        AllScenes.Add(FactsScene);
        AllScenes.Add(FinishScene);
        AllScenes.Add(WaitOrBuyScene);
        IncreaseFreeFacts();
        AdScript = gameObject.GetComponent<ShowAdOnStart>();

        // Called after all four roots are registered, since ActivateScene can only hide scenes
        // that are in AllScenes.
        ActivateScene(MenuScene);
        StartCoroutine(DownloadImages());
        StartCoroutine(ShowMyAds());
    }

    private IEnumerator ShowMyAds()
    {
        // Polls once per second until the ad is prepared, plays it once and then ends.
        while (true)
        {
            if (AdsPlayer.IsPrepared)
            {
                AdsPlayer.PlayAds();
                break;
            }
            yield return new WaitForSeconds(1);
        }
    }

    private IEnumerator DownloadImages()
    {
        // File numbers are 1-based, so the loop runs to Facts.Length inclusive; with 30 facts and
        // a start of 11, files 11 to 30 are checked. Non-empty cached files are skipped, and a
        // failed download writes nothing, so that file is tried again on the next launch.
        for (var i = StartingDownloadImageId; i <= Facts.Length; i++)
        {
            var url = string.Concat(FactsUrl, i, ".jpg");
            var path = Application.persistentDataPath + "/" + i + ".jpg";

            if (File.Exists(path) && new FileInfo(path).Length > 0)
            {
                continue;
            } 
  
            var www = new WWW(url);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
                File.WriteAllBytes(path, www.bytes);
            www.Dispose();
        }
        yield return null;
    }

    private void LoadLanguage()
    {
        var lang = Application.systemLanguage.ToString();
        // Falls back to English when the system language name is not among the known languages.
        var languageCode = Localization.knownLanguages.Contains(lang) ? lang : SystemLanguage.English.ToString() ;
        Localization.language = languageCode;
    }

    private void CreateNotification()
    {

    }

    void IncreaseFreeFacts()
    {
        if (PlayerPrefs.GetString("is_full_game") == "true")
            return;
    }

    int getDate()
    {
        return int.Parse(System.DateTime.Now.ToString("yyMMddHHmm"));
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Activates only the given object among registered scenes and records its name; an object not
    /// in AllScenes deactivates every registered scene while still becoming CurrentScene.
    /// </summary>
    public static void ActivateScene(GameObject scene)
    {
        CurrentScene = scene.name;
        foreach (var item in AllScenes)
        {
            item.SetActive(item == scene);
        }
    }

    /// <summary>
    /// First registered scene with a matching name wins; an unknown name changes nothing.
    /// </summary>
    public static void ActivateSceneByString(string name)
    {
        foreach (var item in AllScenes)
        {
            if (item.name.Equals(name))
            {
                ActivateScene(item);
                return;
            }
        }
    }

    public void OnFactTrue()
    {
        OnNextFact(true);
    }

    public void OnFactFalse()
    {
        OnNextFact(false);
    }

    /// <summary>
    /// Truth of fact N comes from the localization extra of key "fact_N": "1" means true, any other
    /// value false. The text shows the colored verdict followed by the description, and the score
    /// rises only when the player's answer matches.
    /// </summary>
    void OnShowAnswer(bool answer)
    {
        var factIndex = _currentImageId + 1;
        var factKey = "fact_" + factIndex;
        var descriptionKey = factKey + "_description";
        var factExtra = Localization.GetExtra(factKey);
        
        bool isFactTrue = factExtra.Equals("1");

        var text = "<color=#" + (isFactTrue ? SuccessHexColor : FailHexColor) + ">" 
            + Localization.Get(isFactTrue ? "true_result" : "false_result") + ".</color> "
            + Localization.Get(descriptionKey);

        CurrentFactTextLocalize.value = text;
        CurrentFactText.color = DefaultColor;
        AudioSFXSource.PlayOneShot(isFactTrue == answer ? SuccessAudio : FailAudio);
        if (isFactTrue == answer)
        {
            _correctAnswersCount++;
        }
        TotalAnswers++;
    }

    void ShowQuestionBlocks(FactInfo fact)
    {
        var coordinates = fact.HideCoordinates;

        foreach (var item in coordinates)
        {
            // Tagged so RemoveQuestionBlocks can find it; parented to the facts scene so the
            // stored coordinates are local to that scene.
            var newObject = Instantiate(HideQuestionObject);
            newObject.tag = QuestionTag;
            var newTransform = newObject.transform;
            newTransform.SetParent(FactsScene.transform);
            newTransform.localPosition = new Vector3(item.Position.x, item.Position.y, 1.0f);
            newTransform.localScale = new Vector3(item.Scale.x, item.Scale.y, 1f);
        }
    }

    void RemoveQuestionBlocks()
    {
        // FindGameObjectsWithTag returns only active objects, so blocks are found only while the
        // facts scene is active.
        var objects = GameObject.FindGameObjectsWithTag(QuestionTag);

        if (objects.Length > 0)
        {
            foreach (var item in objects)
            {
                Destroy(item);
            }
        }
    }

    void ShowDialogBlocks(FactInfo fact)
    {
        var dialogs = fact.Dialogs;

        foreach (var item in dialogs)
        {
            var newObject = Instantiate(DialogObject);
            newObject.tag = DialogTag;
            // The dialog's Text field is used as a localization key.
            newObject.GetComponent<Text>().text = Localization.Get(item.Text);
            var newTransform = newObject.transform;
            newTransform.SetParent(FactsScene.transform);
            newTransform.localPosition = new Vector3(item.Position.x, item.Position.y, -1.0f);
            newObject.GetComponent<RectTransform>().sizeDelta = item.Size;
            // Scale is reset after SetParent, which keeps world scale and may change local scale,
            // so sizeDelta alone sets the dialog's size.
            newTransform.localScale = new Vector3(1f, 1f, 1f);
        }
    }

    void RemoveDialogBlocks()
    {
        var objects = GameObject.FindGameObjectsWithTag(DialogTag);

        if (objects.Length > 0)
        {
            foreach (var item in objects)
            {
                Destroy(item);
            }
        }
    }

    /// <summary>
    /// True shows only the Next button; false shows only the True and False buttons.
    /// </summary>
    void EnableNextButton(bool isEnable)
    {
        FalseBtn.SetActive(!isEnable);
        TrueBtn.SetActive(!isEnable);
        NextBtn.SetActive(isEnable);
    }

    /// <summary>
    /// Skipped entirely for a full game. When the fact just answered is at or beyond the saved
    /// maximum, a free fact is spent; with one or none left, a rewarded ad is requested instead.
    /// Because SaveMaxFactNumber runs in the answer phase, e.g. a max of 5 and index 4 gives 5
    /// &gt;= 5, so every newest fact costs one.
    /// </summary>
    private void CheckFullGame()
    {
        Debug.Log("CheckFullGame");
        if (PlayerPrefs.GetString("is_full_game") == "true")
        {
            Debug.Log("Game is full");
            return;
        }
        Debug.Log("max fact numbers: " + PlayerPrefs.GetInt(MaxFactNumber));
        Debug.Log("_currentImageIds: " + _currentImageId);
        if (_currentImageId + 1 >= PlayerPrefs.GetInt(MaxFactNumber))
        {
            Debug.Log("GetNoAdsFacts: " + GetNoAdsFacts());
            if (GetNoAdsFacts() <= 1)
            {
                ShowRewardedAd();
            } else
            {
                SetNoAdsFacts(GetNoAdsFacts() - 1);
            }
        }
    }

    private int GetNoAdsFacts()
    {
        return PlayerPrefs.GetInt("noads_facts", 0);
    }

    private bool NoAdsKeyExists()
    {
        return PlayerPrefs.HasKey("noads_facts");
    }

    private void SetNoAdsFacts(int facts)
    {
        PlayerPrefs.SetInt("noads_facts", facts);
        PlayerPrefs.Save();
    }

    private void DisableButton(string buttonName)
    {
        PlayerPrefs.SetString(buttonName, "false");
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Grants one free fact, then stores "false" under the clicked button's own name and hides that
    /// button.
    /// </summary>
    public void OnSocialClick()
    {
        Debug.Log("OnSocialClick");
        SetNoAdsFacts(1);
        DisableButton(UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name);
        UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.SetActive(false);
        HideNoAdsWindow();
    }

    /// <summary>
    /// Called when a rewarded ad finishes; grants 20 free facts.
    /// </summary>
    public void OnRewardedComplete()
    {
        SetNoAdsFacts(20);
        HideNoAdsWindow();
    }

    private void HideNoAdsWindow()
    {
        FreeFactsWindow.SetActive(false);
    }

    /// <summary>
    /// Resets the score and shows the fact at the zero-based index initFact in its question phase,
    /// clearing leftover blocks first.
    /// </summary>
    public void InitFirstFact(int initFact = 0)
    {
        Debug.Log("initfact " + initFact);
        CorrectAnswersCount = 0;
        TotalAnswers = 0;
        CurrentImageId = initFact;
        IsShowQuestion = true;
        RemoveQuestionBlocks();
        RemoveDialogBlocks();
        LoadCurrentFact();
    }

    /// <summary>
    /// From the question phase this shows the answer and returns without advancing; from the answer
    /// phase (Next) it clears dialogs, checks the allowance, advances the index and loads the next
    /// fact or the finish scene.
    /// </summary>
    void OnNextFact(bool answer)
    {
        CurrentFactText.color = DefaultColor;
        IsShowQuestion = !IsShowQuestion;

        if (IsShowQuestion)
        {
            RemoveDialogBlocks();
            CheckFullGame();
            EnableNextButton(false);
            AudioSFXSource.PlayOneShot(ClickAudio);
        } else
        {
            OnShowAnswer(answer);
            RemoveQuestionBlocks();
            EnableNextButton(true);
            // Saved as a 1-based number; OnResume subtracts one to get back to an index.
            SaveMaxFactNumber(_currentImageId + 1);
            return;
        }

        _currentImageId++;
        if (_currentImageId >= Facts.Length)
        {
            ActivateScene(FinishScene);
        } else
        {
            LoadCurrentFact();
        }
    }

    /// <summary>
    /// Only raises the stored value, so replaying earlier facts never lowers progress.
    /// </summary>
    private void SaveMaxFactNumber(int number)
    {
        if (number > PlayerPrefs.GetInt(MaxFactNumber))
        {
            PlayerPrefs.SetInt(MaxFactNumber, number);
            PlayerPrefs.Save();
        }
    }

    void LoadCurrentFact()
    {
        Debug.Log("current image id " + _currentImageId);
        var image = ImageFact.GetComponent<Image>();

        var factNumber = _currentImageId + 1;
        var localizationKey = "fact_" + factNumber;
        CurrentFactTextLocalize.key = localizationKey;
        CurrentFactTextLocalize.Localize();

        Sprite spriteToSet = null;
        image.sprite = null;
        // For downloaded facts a missing file leaves the image empty rather than blocking.
        if (factNumber >= StartingDownloadImageId)
        {
            var factNumberStr = factNumber.ToString();
            var path = Application.persistentDataPath + @"/" + factNumberStr + ".jpg";

            if (File.Exists(path))
            {
                var bytes = File.ReadAllBytes(path);
                var texture = new Texture2D(1920, 1080, TextureFormat.ARGB32, false);
                texture.LoadImage(bytes);
                texture.name = factNumberStr;
                // The sprite rect is fixed at 1920x1080, matching the texture's initial size.
                spriteToSet = Sprite.Create(texture, new Rect(0, 0, 1920, 1080), new Vector2());
            }
        }
        else
        {
            spriteToSet = Resources.Load<Sprite>(@"Facts/" + Facts[_currentImageId].Sprite);
            image.sprite = spriteToSet;
        }

        image.sprite = spriteToSet;
        // Releases the previous fact's assets that are no longer referenced.
        Resources.UnloadUnusedAssets();
        SetCurrentFactText(factNumber);
        var currentFact = Facts[_currentImageId];
        ShowQuestionBlocks(currentFact);
        ShowDialogBlocks(currentFact);
    }

    /// <summary>
    /// Fetches fact image number from FactsUrl and shows it directly, without caching it to disk;
    /// on error the image is left unchanged.
    /// </summary>
    private IEnumerator DownloadFact(int number)
    {
        var sprite = ImageFact.GetComponent<Image>();
        var url = string.Concat(FactsUrl, number, ".jpg");
        var www = new WWW(url);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
            sprite.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2());
        www.Dispose();
    }

    void SetCurrentFactText(int number)
    {
        // Unity's overloaded null check, which also treats a destroyed component as missing.
        if (!CurrentFactNumberText)
        {
            Debug.LogError("CurrentFactNumberText is null");
            return;
        }
        CurrentFactNumberText.text = number.ToString();
    }

    void ShowWaitOrBuyScene()
    {
        if (!AdScript)
        {
            Debug.LogError("Ad script not found");
        }
        StartCoroutine(AdScript.ShowAd());
    }

    public void ShowRewardedAd()
    {
        StartCoroutine(AdScript.ShowRewardedAd());
    }

    public void OnStart()
    {
        AudioSFXSource.PlayOneShot(ClickAudio);
        StartOrResumePanel.SetActive(true);
        // Without saved progress the panel is skipped and a new game starts at once.
        if (PlayerPrefs.GetInt(MaxFactNumber) <= 0)
        {
            OnStartAgain();
        }
    }

    public void OnStartAgain()
    {
        AudioSFXSource.PlayOneShot(ClickAudio);
        StartOrResumePanel.SetActive(false);
        ActivateScene(FactsScene);
        InitFirstFact();
    }

    public void OnResume()
    {
        AudioSFXSource.PlayOneShot(ClickAudio);
        StartOrResumePanel.SetActive(false);
        ActivateScene(FactsScene);
        // Resumes at the last fact whose answer was shown, in its question phase; e.g. a stored
        // max of 7 gives index 6.
        InitFirstFact(PlayerPrefs.GetInt(MaxFactNumber) - 1);
    }
}
