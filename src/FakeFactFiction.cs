/*
 * Steps through a series of fact images and localized texts, advancing once per click on either
 * the fact or the fiction button. Start sets the localization language and localizes both button
 * labels. Each click then picks the next sprite by level and relocalizes the fact text.
 */
using UnityEngine;
using UnityEngine.UI;

public class FakeFactFiction : MonoBehaviour
{
    public Sprite Fact2;
    public Sprite Fact3;
    public Sprite Fact4;
    public Sprite Fact5;
    public Sprite Fact6;

    public Image FactImage;
    public TextLocalize FactText;

    public TextLocalize OneText;
    public TextLocalize TwoText;

    /// <summary>
    /// Starting at 1, the first click shows Fact2 and sets the key to "fact_2".
    /// </summary>
    private int _level = 1;

    // Use this for initialization
    void Start()
    {
        Localization.language = "Russian";

        OneText.Localize();
        TwoText.Localize();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnFactClick()
    {
        OnClick();
    }

    public void OnFictionClick()
    {
        OnClick();
    }


    void OnClick()
    {
        if (_level == 1)
            FactImage.sprite = Fact2;

        if (_level == 2)
            FactImage.sprite = Fact3;

        if (_level == 3)
            FactImage.sprite = Fact4;

        if (_level == 4)
            FactImage.sprite = Fact5;

        if (_level == 5)
            FactImage.sprite = Fact6;

        // From level 6 on, the image stays Fact6, but the key keeps counting up: "fact_7", and so
        // on.
        _level++;
        FactText.key = "fact_" + _level.ToString();
        FactText.Localize();
    }
}
