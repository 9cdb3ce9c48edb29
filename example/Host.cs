/*
 * Stands in for the Unity editor and player. Build and BuildFakeFactFiction create the game
 * objects and components and set the fields an inspector would set, and Click and Screen then
 * drive the result from text. Each button is registered in Buttons under a command word together
 * with the handler it calls. Click invokes that handler only when the button's object is active in
 * the hierarchy, then runs frames until coroutines finish, so the screen printed afterwards
 * reflects any waits the handler started. A build restarts the engine loop, so objects of an
 * earlier host drop out of the frame loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// The host's part, as the Unity editor and player would do it: builds the scene with its inspector values,
/// clicks buttons by name and prints what is on screen.
/// </summary>
public class Host
{
    public Main Main;
    public FakeFactFiction FakeFactFiction;
    public GameObject[] Scenes;
    /// <summary>
    /// Keyed by command word; registering a command again replaces the earlier entry.
    /// </summary>
    public readonly Dictionary<string, (GameObject Button, Action OnClick)> Buttons = new Dictionary<string, (GameObject, Action)>();

    public static Host Build()
    {
        // Clears all objects, coroutines and the cached PlayerPrefs, so a second build starts from
        // the saved file rather than from the previous run's memory.
        EngineLoop.Restart();
        var host = new Host();
        // Created first and active, so its OnEnable runs inside AddComponent and sets
        // EventSystem.current, which Click uses.
        new GameObject("EventSystem").AddComponent<EventSystem>();
        var mainObject = new GameObject("Main");
        var main = host.Main = mainObject.AddComponent<Main>();
        mainObject.AddComponent<ShowAdOnStart>().MainGame = main;
        var store = mainObject.AddComponent<PurchaseListener>();
        store.MainScript = main;
        main.AdsPlayer = mainObject.AddComponent<VideoAdsPlayer>();
        main.AudioSFXSource = mainObject.AddComponent<AudioSource>();
        main.SuccessAudio = new AudioClip { name = "success" };
        main.FailAudio = new AudioClip { name = "fail" };
        main.ClickAudio = new AudioClip { name = "click" };
        main.FactsUrl = new Uri(Path.Combine(AppContext.BaseDirectory, "ImageServer") + "/").AbsoluteUri;

        // With an inactive parent, the two templates below are never active in the hierarchy, so
        // they get no Start or Update and are not found by tag.
        var prefabs = Make("Prefabs", null, false);
        main.HideQuestionObject = Make("HideQuestionObject", prefabs);
        main.HideQuestionObject.AddComponent<Image>();
        main.DialogObject = Make("DialogObject", prefabs);
        main.DialogObject.AddComponent<Text>();

        var menu = main.MenuScene = Make("MenuScene", null);
        host.Button("start", menu, main.OnStart);
        Rate rate = null;
        // The variable is declared first so that the lambda captures it. It is read at click time,
        // after AddComponent has assigned it; page and purchase below work the same way.
        rate = host.Button("rate", menu, () => rate.OpenMarketUrl()).AddComponent<Rate>();
        rate.AndroidPackageName = "com.example.factorfiction";
        main.StartOrResumePanel = Make("StartOrResumePanel", menu, false);
        host.Button("resume", main.StartOrResumePanel, main.OnResume);
        host.Button("again", main.StartOrResumePanel, main.OnStartAgain);

        // Components added to this inactive scene get no OnEnable until the scene is activated.
        var facts = main.FactsScene = Make("FactsScene", null, false);
        facts.AddComponent<FactsScene>();
        main.ImageFact = Make("ImageFact", facts);
        main.ImageFact.AddComponent<Image>();
        main.CurrentFactNumberText = Make("CurrentFactNumberText", facts).AddComponent<Text>();
        main.CurrentFactTextLocalize = Label("CurrentFactText", facts, "");
        main.CurrentFactText = main.CurrentFactTextLocalize.GetComponent<Text>();
        main.TrueBtn = host.Button("true", facts, main.OnFactTrue, "TrueBtn");
        main.TrueBtnText = main.TrueBtn.GetComponent<Text>();
        main.FalseBtn = host.Button("false", facts, main.OnFactFalse, "FalseBtn");
        main.NextBtn = host.Button("next", facts, main.OnFactTrue, "NextBtn", false);
        main.NextBtnText = main.NextBtn.GetComponent<Text>();
        var window = main.FreeFactsWindow = Make("FreeFactsWindow", facts, false);
        host.Button("free", facts, () => window.SetActive(true));
        Label("FreeFactsText", window, "free_facts_text");
        host.Button("video", window, main.ShowRewardedAd);
        OpenUrl page = null;
        page = host.Button("social", window, () => { main.OnSocialClick(); page.Open(); }).AddComponent<OpenUrl>();
        page.Url = "https://social.example/factorfiction";

        var finish = main.FinishScene = Make("FinishScene", null, false);
        var finishScene = finish.AddComponent<FinishScene>();
        finishScene.MainScript = main;
        finishScene.ResultText = Make("ResultText", finish).AddComponent<Text>();
        IAPButton purchase = null;
        finishScene.BuyFactsButton = host.Button("buy", finish, () => purchase.Click(), "BuyFactsButton");
        purchase = finishScene.BuyFactsButton.AddComponent<IAPButton>();
        purchase.productId = "full_game";
        purchase.onPurchaseComplete = store.OnPurchaseComplete;
        purchase.onPurchaseFailed = store.OnPurchaseFail;

        main.WaitOrBuyScene = Make("WaitOrBuyScene", null, false);
        // Screen prints scenes in this order, and tests reach FinishScene as Scenes[2].
        host.Scenes = new[] { menu, facts, finish, main.WaitOrBuyScene };
        return host;
    }

    public static Host BuildFakeFactFiction()
    {
        EngineLoop.Restart();
        var host = new Host();
        new GameObject("EventSystem").AddComponent<EventSystem>();
        var root = Make("FakeFactFiction", null);
        var screen = host.FakeFactFiction = root.AddComponent<FakeFactFiction>();
        screen.FactImage = Make("FactImage", root).AddComponent<Image>();
        // Loads Resources/Facts/factN, so Art(3) reads fact3 with any extension, and gives null if
        // no such file is there.
        Sprite Art(int n) => Resources.Load<Sprite>("Facts/fact" + n);
        screen.FactImage.sprite = Art(1);
        (screen.Fact2, screen.Fact3, screen.Fact4, screen.Fact5, screen.Fact6) = (Art(2), Art(3), Art(4), Art(5), Art(6));
        screen.FactText = Label("FactText", root, "", "fact_1");
        screen.OneText = host.Button("fact", root, screen.OnFactClick, "OneText").GetComponent<TextLocalize>();
        screen.TwoText = host.Button("fiction", root, screen.OnFictionClick, "TwoText").GetComponent<TextLocalize>();
        host.Scenes = new[] { root };
        return host;
    }

    static GameObject Make(string name, GameObject parent, bool active = true)
    {
        var g = new GameObject(name);
        if (parent) g.transform.SetParent(parent.transform);
        g.SetActive(active);
        return g;
    }

    static TextLocalize Label(string name, GameObject parent, string text, string key = null)
    {
        var g = Make(name, parent);
        g.AddComponent<Text>().text = text;
        var label = g.AddComponent<TextLocalize>();
        label.key = key;
        return label;
    }

    /// <summary>A button whose label's own text is its localization key.</summary>
    GameObject Button(string command, GameObject parent, Action onClick, string name = null, bool active = true)
    {
        // The label text is the command plus _button, so start gives start_button; the object is
        // named after the command unless a name is given.
        var button = Label(name ?? command, parent, command + "_button").gameObject;
        button.SetActive(active);
        Buttons[command] = (button, onClick);
        return button;
    }

    /// <summary>Clicks a visible button as Unity's input module does; says why when it can't.</summary>
    public string Click(string command)
    {
        if (!Buttons.TryGetValue(command, out var button)) return "No button " + command;
        // Checks the hierarchy, so a button that is itself active inside a hidden window or scene
        // counts as hidden.
        if (!button.Button.activeInHierarchy) return "The button " + command + " is hidden";
        // Selected before the handler runs, as Unity's input module does, so a handler reading the
        // current selection sees this button.
        EventSystem.current.currentSelectedGameObject = button.Button;
        button.OnClick();
        Settle();
        return null;
    }

    /// <summary>Runs frames until the coroutines have settled.</summary>
    public void Settle()
    {
        // Frame runs before the bound is checked, so at least one frame always runs and at most
        // 101; at 0.1 s per frame, that covers waits of about ten seconds.
        for (var i = 0; EngineLoop.Frame() && i < 100; i++) { }
    }

    public string Screen()
    {
        var screen = new StringBuilder();
        foreach (var scene in Scenes.Where(s => s.activeInHierarchy))
        {
            screen.AppendLine("== " + scene.name);
            Describe(scene.transform, screen);
        }
        // Main is null for the FakeFactFiction host, which has no such panels.
        if (Main)
        {
            screen.AppendLine("FreeFactsWindow " + (Main.FreeFactsWindow.activeInHierarchy ? "shown" : "hidden")
                + ", StartOrResumePanel " + (Main.StartOrResumePanel.activeInHierarchy ? "shown" : "hidden"));
        }
        return screen + "Buttons: " + string.Join(" ", Buttons.Where(b => b.Value.Button.activeInHierarchy).Select(b => b.Key));
    }

    static void Describe(Transform parent, StringBuilder screen)
    {
        foreach (Transform child in parent)
        {
            var g = child.gameObject;
            // An inactive object hides its whole subtree, since the recursion is skipped too; an
            // object with both Text and Image gives two lines.
            if (!g.activeSelf) continue;
            var text = g.GetComponent<Text>();
            var image = g.GetComponent<Image>();
            if (text) screen.AppendLine("  " + g.name + ": " + text.text);
            if (image) screen.AppendLine("  " + g.name + ": picture " + (image.sprite ? image.sprite.texture.name : "none"));
            Describe(child, screen);
        }
    }
}
