/*
 * Drives the whole game through Host as a player would, with one test per behavior, asserting on
 * screen fields, saved PlayerPrefs, files in the data folder and lines printed to the console.
 * xUnit builds a fresh instance per test, so the constructor gives each test its own empty
 * persistentDataPath, captures console output and fixes the UI culture before any host is built.
 * Launch rebuilds the scene from scratch. Calling it twice within a test models quitting and
 * starting again, with progress surviving only through the saved prefs file.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests : IDisposable
{
    readonly StringWriter output = new StringWriter();
    readonly string data = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

    public GameTests()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Directory.CreateDirectory(data).FullName);
        Console.SetOut(output);
        // Its English name, Invariant Language (Invariant Country), is cut to Invariant Language,
        // which is no SystemLanguage, so the stub reports Unknown.
        CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
    }

    /// <summary>
    /// Removes the saved prefs and the downloaded pictures along with the folder.
    /// </summary>
    public void Dispose() => Directory.Delete(data, true);

    static Host Launch()
    {
        // Main.AllScenes is static and EngineLoop.Restart does not touch it, so it is emptied
        // before each build.
        Main.AllScenes.Clear();
        var host = Host.Build();
        host.Settle();
        return host;
    }

    static void Click(Host host, params string[] commands)
    {
        // Host.Click returns null on success, so a failing click reports its reason through
        // Assert.Null.
        foreach (var command in commands) Assert.Null(host.Click(command));
    }

    static void PlayToTheEnd(Host host)
    {
        while (Main.CurrentScene == "FactsScene") Click(host, "true", "next");
    }

    static int FreeFacts => PlayerPrefs.GetInt("noads_facts");
    static int Tagged(string tag) => GameObject.FindGameObjectsWithTag(tag).Length;

    [Fact]
    public void LaunchShowsTheMenuDownloadsPicturesAndPlaysAnAd()
    {
        var host = Launch();
        Assert.Equal(new[] { "MenuScene" }, host.Scenes.Where(s => s.activeSelf).Select(s => s.name));
        Assert.Equal(20, FreeFacts);
        Assert.Equal(12, host.Main.Facts.Length);
        // Both pictures must have been written to the data folder, and neither may be empty.
        Assert.True(new FileInfo(Path.Combine(data, "11.jpg")).Length > 0 && new FileInfo(Path.Combine(data, "12.jpg")).Length > 0);
        Assert.Contains("Ad shown: video", output.ToString());
    }

    [Fact]
    public void AFailedDownloadSavesNoPicture()
    {
        Main.AllScenes.Clear();
        var host = Host.Build();
        // Set before Settle, since Start and any download run only once frames run; a folder that
        // does not exist makes the WWW stub fail with no bytes.
        host.Main.FactsUrl = new Uri(Path.Combine(data, "offline") + "/").AbsoluteUri;
        host.Settle();
        Assert.False(File.Exists(Path.Combine(data, "11.jpg")));
    }

    [Fact]
    public void NewGameShowsFactOneAndClosesTheFreeFactsWindow()
    {
        var host = Launch();
        host.Main.FreeFactsWindow.SetActive(true);
        Click(host, "start");
        Assert.Equal("1", host.Main.CurrentFactNumberText.text);
        Assert.Equal("Octopuses have three hearts.", host.Main.CurrentFactText.text);
        Assert.Equal("fact1", host.Main.ImageFact.GetComponent<Image>().sprite.texture.name);
        // Two tagged question clones and one dialog clone are live once a fact is shown.
        Assert.Equal(2, Tagged(Main.QuestionTag));
        Assert.Equal(1, Tagged(Main.DialogTag));
        Assert.False(host.Main.FreeFactsWindow.activeSelf);
    }

    [Fact]
    public void AWholeGameJudgesAnswersAndCountsTheScore()
    {
        var host = Launch();
        var main = host.Main;
        Click(host, "start", "true");
        Assert.Equal("<color=#41d741>Fact.</color> Two hearts pump blood to the gills, one to the body.", main.CurrentFactText.text);
        Assert.EndsWith("Sound: success", output.ToString().Trim());
        Assert.Equal(0, Tagged(Main.QuestionTag));
        Assert.True(main.NextBtn.activeSelf && !main.TrueBtn.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt(Main.MaxFactNumber));
        Click(host, "next", "true");
        Assert.StartsWith("<color=#cf1f4d>Fiction.</color>", main.CurrentFactText.text);
        Assert.EndsWith("Sound: fail", output.ToString().Trim());
        Click(host, "next");
        Assert.Equal(0, Tagged(Main.DialogTag));
        Assert.Equal(new Color(50 / 255f, 50 / 255f, 50 / 255f, 1), main.CurrentFactText.color);
        while (main.CurrentFactNumberText.text != "11") Click(host, "true", "next");
        var picture = main.ImageFact.GetComponent<Image>().sprite.texture;
        Assert.Equal("11", picture.name);
        Assert.Equal(File.ReadAllBytes(Path.Combine(data, "11.jpg")), picture.bytes);
        PlayToTheEnd(host);
        Assert.Equal("FinishScene", Main.CurrentScene);
        // Answering true to every fact scores 6 of 12.
        Assert.Equal("Correct: 6 of 12", host.Scenes[2].GetComponent<FinishScene>().ResultText.text);
    }

    [Fact]
    public void ResumeOpensTheFurthestFactAfterARestartAndOldFactsCostNothing()
    {
        // The first session answers facts 1 and 2. The next Launch drops the objects and the
        // cached prefs, so the second host sees only what was saved.
        Click(Launch(), "start", "true", "next", "true", "next");
        var host = Launch();
        Click(host, "start");
        Assert.True(host.Main.StartOrResumePanel.activeSelf);
        Assert.Equal("MenuScene", Main.CurrentScene);
        Click(host, "resume");
        Assert.Equal("2", host.Main.CurrentFactNumberText.text);
        host = Launch();
        Click(host, "start", "again");
        Assert.Equal("1", host.Main.CurrentFactNumberText.text);
        Click(host, "true", "next");
        // The 20 free facts, minus the 2 used in the first session, leave 18; replaying fact 1
        // costs none.
        Assert.Equal(18, FreeFacts);
    }

    [Fact]
    public void OnlyAFinishedRewardedVideoGivesTwentyFreeFacts()
    {
        var host = Launch();
        Click(host, "start", "true", "next");
        Assert.Equal(19, FreeFacts);
        PlayerPrefs.SetInt("noads_facts", 1);
        // The stub resets its result to Finished after each show, so only the next ad is skipped.
        Advertisement.NextResult = ShowResult.Skipped;
        Click(host, "true", "next");
        Assert.Contains("Ad shown: rewardedVideo", output.ToString());
        // A skipped video adds nothing.
        Assert.Equal(1, FreeFacts);
        Click(host, "true", "next");
        // The following ad finishes by default and restores the count to 20.
        Assert.Equal(20, FreeFacts);
        PlayerPrefs.SetInt("noads_facts", 1);
        Advertisement.NextResult = ShowResult.Failed;
        Click(host, "free", "video");
        Assert.True(host.Main.FreeFactsWindow.activeSelf);
        Assert.Equal(1, FreeFacts);
        Click(host, "video");
        Assert.False(host.Main.FreeFactsWindow.activeSelf);
        Assert.Equal(20, FreeFacts);
    }

    [Fact]
    public void SocialButtonGivesOneFreeFactAndOpensThePage()
    {
        var host = Launch();
        Click(host, "start", "free", "social");
        Assert.False(host.Buttons["social"].Button.activeSelf);
        Assert.Equal("false", PlayerPrefs.GetString("social"));
        Assert.Equal(1, FreeFacts);
        Assert.False(host.Main.FreeFactsWindow.activeSelf);
        Assert.Contains("Open URL: https://social.example/factorfiction", output.ToString());
    }

    [Fact]
    public void OnlyACompletedPurchaseMakesTheFullGame()
    {
        var host = Launch();
        Click(host, "start");
        PlayToTheEnd(host);
        Click(host, "buy");
        Assert.Equal("", PlayerPrefs.GetString("is_full_game"));
        Assert.Equal("FinishScene", Main.CurrentScene);
        IAPButton.CompleteNextPurchase = true;
        Click(host, "buy");
        Assert.Equal("true", PlayerPrefs.GetString("is_full_game"));
        Assert.Equal("MenuScene", Main.CurrentScene);
        // Resets progress and leaves one free fact, the state in which the earlier test saw a
        // rewarded video; the full game must not show one.
        PlayerPrefs.SetInt(Main.MaxFactNumber, 0);
        PlayerPrefs.SetInt("noads_facts", 1);
        Click(host, "start");
        PlayToTheEnd(host);
        Assert.DoesNotContain("rewardedVideo", output.ToString());
        Assert.False(host.Buttons["buy"].Button.activeSelf);
    }

    [Fact]
    public void RateOpensTheStorePageOfThePackage()
    {
        Click(Launch(), "rate");
        Assert.Contains("Open URL: market://details?id=com.example.factorfiction", output.ToString());
    }

    [Fact]
    public void LabelsShowTheSystemLanguageOrEnglish()
    {
        // Its English name, Russian (Russia), is cut to Russian, which parses as
        // SystemLanguage.Russian.
        CultureInfo.CurrentUICulture = new CultureInfo("ru-RU");
        Assert.Equal("Начать", Launch().Buttons["start"].Button.GetComponent<Text>().text);
        CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
        var host = Launch();
        Assert.Equal("Start", host.Buttons["start"].Button.GetComponent<Text>().text);
        Assert.Equal("no_such_key", Localization.Get("no_such_key"));
    }

    [Fact]
    public void FakeFactFictionStepsThroughItsPicturesInRussian()
    {
        var host = Host.BuildFakeFactFiction();
        host.Settle();
        var screen = host.FakeFactFiction;
        Assert.Equal("Факт", screen.OneText.GetComponent<Text>().text);
        Assert.Equal("Вымысел", screen.TwoText.GetComponent<Text>().text);
        for (var n = 2; n <= 6; n++)
        {
            // Even n clicks fact and odd n clicks fiction; each click moves to picture n and its
            // text.
            Click(host, n % 2 == 0 ? "fact" : "fiction");
            Assert.Equal("fact" + n, screen.FactImage.sprite.texture.name);
            Assert.Equal(Localization.Get("fact_" + n), screen.FactText.GetComponent<Text>().text);
        }
    }
}
