/*
 * Each test starts a new TestApp, drives it with scripted commands such as tap, type, track, wait
 * and key, and then checks what the user sees (Screen, Text, Buttons), what the app printed
 * (Output), files under TestApp.Data and the requests in Record. Several tests call DownloadFree
 * before entering play mode or settings.
 */
using System.IO;
using System.Linq;
using Xunit;

/// <summary>One test a job of JOBS.md, started where the job starts and checked as a user sees it.</summary>
public class JobTests
{
    [Fact]
    public void StartUp_SyncsTheCatalogue_ShowsTheList()
    {
        using (var app = new TestApp())
        {
            string loading = "";
            app.Launch(false);
            // Until polls this predicate. Each pass stores LoadingText while that object exists,
            // so loading ends as the last value shown before LoaderView closed, and that value
            // must be 100%.
            app.Until(() =>
            {
                if (app.Has("LoadingText")) loading = app.Text("LoadingText");
                return app.Has("CollectionView(Clone)") && !app.Has("LoaderView");
            });
            Assert.Equal("100%", loading);
            // Icons for all three collections are saved under collections/<id>/large_icon.jpg, and
            // the first row's image is drawn from the saved file.
            Assert.All(new[] { 1, 2, 3 }, id => Assert.True(File.Exists(TestApp.Data + "/collections/" + id + "/large_icon.jpg")));
            Assert.Contains("image " + TestApp.Data + "/collections/1/large_icon.jpg", app.Screen);
            Assert.Contains("Sound: Music", app.Output);
            Assert.Contains("IAPProduct com.example.arapp.space", app.Output);
            Assert.Empty(UnityEngine.EngineHost.Exceptions);

            // ContentFile("../5.json") is the catalogue, one folder above the content files.
            // Emptying it and restarting must leave a list with no rows, so rows cached from the
            // first run do not come back.
            File.WriteAllText(app.ContentFile("../5.json"), "{ \"collections\": [], \"effects\": [] }");
            app.Restart(false);
            app.Until(() => app.Has("CollectionListView") && !app.Has("LoaderView"));
            Assert.False(app.Has("CollectionView(Clone)"));
        }
    }

    [Fact]
    public void CollectionList_RowsInSortOrder_WithOneButtonEach()
    {
        using (var app = new TestApp())
        {
            app.Launch();
            // Name#i and Buttons(i) address row i, counted from 1. The button label follows the
            // row's state: Download for the free row, Buy for the priced row and Update for the
            // third.
            Assert.Equal(new[] { "Animals", "Space", "Dinosaurs" }, Enumerable.Range(1, 3).Select(i => app.Text("Name#" + i)));
            Assert.Equal(new[] { "Download", "Buy", "Update" }, Enumerable.Range(1, 3).Select(app.Buttons));
            Assert.Equal("1.99$", app.Text("Price"));
            app.Run("tap Update");
            Assert.Contains("OpenURL: market://details?id=org.example.appone", app.Output);
            // The first escape closes Info and must not quit. Only an escape on the bare list sets
            // QuitRequested.
            app.Run("tap Info", "key escape");
            Assert.False(UnityEngine.EngineHost.QuitRequested);
            app.Run("key escape");
            Assert.True(UnityEngine.EngineHost.QuitRequested);
        }
    }

    [Fact]
    public void Download_SavesEachEffectsFiles_ThenShowsPlay()
    {
        using (var app = new TestApp())
        {
            app.Launch();
            app.Run("tap Download");
            Assert.True(app.Has("Downloading"));
            app.Until(() => app.Buttons(1) == "Play");
            Assert.False(app.Has("Downloading"));
            string effects = TestApp.Data + "/collections/1/";
            // Effect 11 gets its dataset xml, its dat and an assets bundle. Effect 12 ends with no
            // assets folder, so a download must still finish for an effect that has none.
            Assert.True(File.Exists(effects + "11/dataset0.xml") && File.Exists(effects + "11/dataset0.dat") && File.Exists(effects + "11/assets/assets"));
            Assert.True(File.Exists(effects + "12/dataset0.xml") && !Directory.Exists(effects + "12/assets"));
        }
    }

    [Fact]
    public void Buy_LeavesThePaidRowOnBuy_AndRestoreRestoresNothing()
    {
        using (var app = new TestApp())
        {
            app.Launch();
            // Buying and then restoring from Settings leaves the priced row on Buy.
            app.Run("tap Buy", "tap Settings", "tap RestorePurchases", "tap SettingsView/Back");
            Assert.Equal("Buy", app.Buttons(2));
        }
    }

    [Fact]
    public void PlayMode_ShowsTheEffectOfAFoundTarget_AndHidesItWhenLost()
    {
        using (var app = new TestApp())
        {
            app.Launch();
            app.DownloadFree();
            // Play mode holds one object per target, named 11 and 12, and the track commands feed
            // target 11's status.
            app.Run("tap Play");
            Assert.True(app.Has("PlayModeView") && app.Has("11") && app.Has("12"));
            // A found target shows its effect, a lost one hides it, and five seconds later the
            // hidden effect is gone.
            app.Run("track 11 found");
            Assert.Contains("Effect(Clone): shown", app.Screen);
            app.Run("track 11 lost");
            Assert.Contains("Effect(Clone): hidden", app.Screen);
            app.Run("wait 5");
            Assert.False(app.Has("Effect(Clone)"));
            // The effect for 12 is created under target 12. The camera stub prints only when a
            // value changes, so "Flash: off" after Back means that leaving play mode turned the
            // torch off.
            app.Run("track 12 found", "tap Replay", "tap Flash", "tap Camera");
            Assert.True(app.Has("12/Effect(Clone)"));
            Assert.Contains("Flash: on", app.Output);
            Assert.Contains("Camera: CAMERA_FRONT", app.Output);
            app.Run("tap PlayModeView/Back");
            Assert.False(app.Has("11") || app.Has("PlayModeView"));
            Assert.True(app.Has("CollectionListView") && app.Has("AppReviewView(Clone)"));
            Assert.Contains("Flash: off", app.Output);
        }
    }

    [Fact]
    public void InteractiveEffect_ShowsTheHint_AndATapFiresTheNextAction()
    {
        using (var app = new TestApp())
        {
            app.Launch();
            app.DownloadFree();
            // After 0.3 s the hint is up, and the next 0.3 s must change the effect's x scale.
            app.Run("tap Play", "track 11 found", "wait 0.3");
            Assert.True(app.Has("Hint"));
            var scale = Commands.Find("Effect(Clone)").transform.localScale.x;
            app.Run("wait 0.3");
            Assert.NotEqual(scale, Commands.Find("Effect(Clone)").transform.localScale.x);
            // Four touches record Action1, Action2, Action3 and then Action1 again, so the actions
            // run in a cycle of three.
            app.Run("touch Effect(Clone)", "touch Effect(Clone)", "touch Effect(Clone)", "touch Effect(Clone)");
            Assert.Equal(new[] { "Action1", "Action2", "Action3", "Action1" }, Commands.Find("Effect(Clone)").GetComponent<UnityEngine.Animator>().triggers);
        }
    }

    [Fact]
    public void Photo_SavesAPngToTheGallery_AndFadesTheFlash()
    {
        using (var app = new TestApp())
        {
            app.Launch();
            app.DownloadFree();
            app.Run("tap Play", "tap Photo");
            // Single throws unless the Gallery holds exactly one file, and that file must begin
            // with the PNG signature bytes.
            var png = Directory.GetFiles(TestApp.Data + "/Gallery").Single();
            Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(png).Take(4));
            // The flash image is at alpha 0.86 just after the shot and has faded to 0.00 one
            // second later.
            Assert.Contains("Flash: image alpha 0.86", app.Screen);
            app.Run("wait 1");
            Assert.Contains("Flash: image alpha 0.00", app.Screen);
        }
    }

    [Fact]
    public void Settings_SwitchesAreKept_AndClearCacheMakesTheCollectionDownloadAgain()
    {
        using (var app = new TestApp())
        {
            app.Launch();
            app.DownloadFree();
            app.Run("tap Settings");
            // With the free collection downloaded, the cache reports 0.33 KB. Clearing it after
            // Yes deletes effect 11 and then reports 0 KB.
            Assert.Equal("Cache size: 0.33 KB", app.Text("CacheSize"));
            app.Run("toggle MusicSwitch", "tap ClearCache", "tap Yes");
            Assert.False(Directory.Exists(TestApp.Data + "/collections/1/11"));
            Assert.Equal("Cache size: 0 KB", app.Text("CacheSize"));
            app.Run("tap SettingsView/Back");
            // The row falls back to Download. A second download survives a restart as Play, and
            // the music switch turned off earlier is still off.
            Assert.Equal("Download", app.Buttons(1));
            app.DownloadFree();
            app.Restart();
            Assert.Equal("Play", app.Buttons(1));
            app.Run("tap Settings");
            Assert.Contains("MusicSwitch: (off)", app.Screen);
        }
    }

    [Fact]
    public void Language_SwitchesNamesAndLabels_AndIsKept()
    {
        using (var app = new TestApp())
        {
            app.Launch();
            // Languages/1 switches the settings labels and the collection names to Russian. After
            // a restart the names are still Russian, and only entry 1 carries its On mark.
            app.Run("tap Settings", "tap Language", "tap Languages/1");
            Assert.Equal("Размер кэша: 0 КБ", app.Text("CacheSize"));
            app.Run("tap SettingsView/Back");
            Assert.Equal("Животные", app.Text("CollectionView(Clone)/Name"));
            app.Restart();
            Assert.Equal("Животные", app.Text("CollectionView(Clone)/Name"));
            app.Run("tap Settings", "tap Language");
            Assert.True(app.Has("Languages/1/On") && !app.Has("Languages/0/On"));
        }
    }

    [Fact]
    public void SupportEmail_IsPosted_AfterTheAddressAndLengthChecks()
    {
        using (var app = new TestApp())
        {
            app.Launch();
            // A bad address shows the wrong e-mail icon and label. With a good address, a short
            // message shows only the size label, and the e-mail label is gone.
            app.Run("tap Settings", "tap Support", "type SupportView/Email not-an-address", "tap SupportView/Send");
            Assert.Contains("WrongEmailIcon: image", app.Screen);
            Assert.Contains("WrongEmailLabel: \"Wrong e-mail address\"", app.Screen);
            app.Run("type SupportView/Email me@example.com", "type Message too short", "tap SupportView/Send");
            Assert.Contains("WrongMessageSizeLabel: \"The message is too short\"", app.Screen);
            Assert.DoesNotContain("WrongEmailLabel: \"", app.Screen);
            app.Run("type Message Please help with the app", "tap SupportView/Send");
            app.Until(() => app.Has("EmailSendedView(Clone)"));
            // The valid pair is posted to technical_support/create with application id 5 and an
            // api_token. With the server stopped, the same send ends in NoInternetView.
            Assert.Contains(app.Record, l => l.Contains("\"path\":\"/admin.example/technical_support/create\",\"email\":\"me@example.com\",\"message\":\"Please help with the app\",\"application_id\":\"5\",\"api_token\":"));
            app.StopServer();
            app.Run("tap Ok", "tap Support", "type SupportView/Email me@example.com", "type Message Please help with the app", "tap SupportView/Send");
            app.Until(() => app.Has("NoInternetView(Clone)"));
        }
    }

    [Fact]
    public void GiftEmail_IsPostedForAGoodAddressOnly()
    {
        using (var app = new TestApp())
        {
            app.Launch();
            // A bad address blocks the send. A good one closes GiftView, shows the sent dialog and
            // is posted to send_email/create with lang EN.
            app.Run("tap Gift", "type GiftView/Email nobody", "tap GiftView/Send");
            Assert.Contains("WrongEmailIcon: image", app.Screen);
            Assert.Equal(1f, Commands.Find("GiftView/Email/Text").GetComponent<UnityEngine.UI.Text>().color.r);
            app.Run("type GiftView/Email friend@example.com", "tap GiftView/Send");
            app.Until(() => app.Has("EmailSendedView(Clone)"));
            Assert.False(app.Has("GiftView"));
            Assert.Contains(app.Record, l => l.Contains("\"path\":\"/admin.example/api/v1/send_email/create\",\"email\":\"friend@example.com\",\"application_id\":\"5\",\"lang\":\"EN\""));
        }
    }

    [Fact]
    public void InfoPages_FollowSwipes_WithTheirToggles()
    {
        using (var app = new TestApp())
        {
            app.Launch();
            app.Run("tap Info", "swipe Pages -300", "swipe Pages -300", "swipe Pages -300");
            Assert.Contains("Dot3: (on)", app.Screen);
            app.Run("swipe Pages 300", "swipe Pages 50");
            Assert.Contains("Dot2: (on)", app.Screen);
            Assert.Contains("Dot3: (off)", app.Screen);
            // Dot2 on and Dot3 off after the swipe of 50 show that this swipe moved no page. Split
            // gives one more piece than there are "Sound: Paper" lines, so the output holds
            // exactly four.
            Assert.Equal(4, app.Output.Split("Sound: Paper").Length - 1);
        }
    }

    [Fact]
    public void ReviewDialog_YesOpensTheStoreOnce_NoCloses()
    {
        using (var app = new TestApp())
        {
            app.Launch();
            app.DownloadFree();
            // No closes the dialog, and it is offered again after a restart. Yes opens the store
            // page, and after that the dialog is not offered again.
            app.Run("tap Play", "track 11 found", "tap PlayModeView/Back", "tap No");
            Assert.False(app.Has("AppReviewView(Clone)"));
            app.Restart();
            app.Run("tap Play", "track 11 found", "tap PlayModeView/Back", "tap Yes");
            Assert.Contains("OpenURL: market://details?id=com.example.arapp", app.Output);
            app.Restart();
            app.Run("tap Play", "track 11 found", "tap PlayModeView/Back");
            Assert.False(app.Has("AppReviewView(Clone)"));
        }
    }

    [Fact]
    public void OtherApps_OpenTheirStoreLinks()
    {
        using (var app = new TestApp())
        {
            app.Launch();
            app.Run("tap OtherAppsView/1");
            Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=com.example.apptwo", app.Output);
        }
    }

    [Fact]
    public void PushToken_IsPostedAtStart()
    {
        using (var app = new TestApp())
        {
            app.Launch();
            // The push token is posted during Launch with device type android, application id 5
            // and language EN. Its value only has to start with "token-".
            Assert.Contains(app.Record, l => l.Contains("\"path\":\"/backend.example/api/v1/devices/create\",\"device[token]\":\"token-")
                && l.Contains("\"device[device_type]\":\"android\",\"device[application_id]\":\"5\",\"device[lang]\":\"EN\""));
        }
    }

    [Fact]
    public void BackKey_ClosesTheTopmostView_SoundButtonsPlay_TheBarScrolls()
    {
        using (var app = new TestApp())
        {
            app.Launch(false);
            UnityEngine.EngineHost.Frame(1);
            // The bar is checked after a single EngineHost.Frame(1) call, before the test waits
            // for the list.
            Assert.Equal(0.5f, Commands.Find("Bar").GetComponent<UnityEngine.Renderer>().material.mainTextureOffset.x);
            app.Until(() => app.Has("CollectionView(Clone)"));
            // Escape closes only the topmost view: Support goes, with the Paper sound, and
            // Settings stays. A second escape closes Settings too.
            app.Run("tap Settings", "tap Support", "key escape");
            Assert.Contains("Sound: Paper", app.Output);
            Assert.True(app.Has("SettingsView") && !app.Has("SupportView"));
            app.Run("key escape");
            Assert.True(app.Has("CollectionListView") && !app.Has("SettingsView"));
        }
    }
}
