/*
 * Tests the start-up and download rules: maintenance on the server, no server with and without a
 * cache, an icon missing on the server, catalogue changes between runs, effect files lost from the
 * cache and a file missing mid-download. Each test edits the server content through ContentFile or
 * the cache under TestApp.Data, then launches or restarts and checks views, buttons and folders.
 */
using System.IO;
using Xunit;

/// <summary>The rules and error paths the jobs rest on.</summary>
public class RuleTests
{
    [Fact]
    public void StartUp_TechnicalWorks_NoServerWithoutCache_ThenWithCache()
    {
        using (var app = new TestApp())
        {
            File.WriteAllText(app.ContentFile("technical_works.json"), "{ \"status\": true }");
            app.Launch(false);
            app.Until(() => app.Has("ServerUnavailableView(Clone)"));
            // While the server reports technical works, the start stops at ServerUnavailableView
            // and caches no config.json.
            Assert.False(app.Has("LoaderView") || File.Exists(TestApp.Data + "/config.json"));

            File.WriteAllText(app.ContentFile("technical_works.json"), "{ \"status\": false }");
            // With no server and no cache the start ends in NoInternetView. Tapping Ok once the
            // server is back loads the list, and a later start without the server runs from that
            // cache.
            app.StopServer();
            app.Restart(false);
            app.Until(() => app.Has("NoInternetView(Clone)"));
            Assert.False(app.Has("CollectionView(Clone)"));

            app.StartServer();
            app.Run("tap Ok");
            app.Until(() => app.Has("CollectionView(Clone)") && !app.Has("LoaderView"));

            app.StopServer();
            app.Restart();
            Assert.Equal("Download,Buy,Update", string.Join(",", app.Buttons(1), app.Buttons(2), app.Buttons(3)));
        }
    }

    [Fact]
    public void IconMissingOnTheServer_OffersAReload()
    {
        using (var app = new TestApp())
        {
            File.Delete(app.ContentFile("collections/2/large_icon.jpg"));
            app.Launch(false);
            app.Until(() => app.Has("NoInternetView(Clone)"));
            Assert.False(app.Has("CollectionView(Clone)"));
        }
    }

    [Fact]
    public void CachedAndRemoteCatalogues_NewRemovedChangedVersionAndMissingIcon()
    {
        using (var app = new TestApp())
        {
            app.Launch();
            app.DownloadFree();
            string catalogue = app.ContentFile("../5.json");
            // Collection 1 moves from version 1 to 2, so its effect 11 is dropped and the row
            // reverts to Download. Collection 3 is replaced by 4 (Birds), so folder 3 goes and 4's
            // icon is fetched. The icon deleted locally for 2 is fetched again.
            File.WriteAllText(catalogue, File.ReadAllText(catalogue)
                .Replace("\"id\": 1, \"version\": 1", "\"id\": 1, \"version\": 2")
                .Replace("\"id\": 3, \"version\": 1, \"name_en\": \"Dinosaurs\"", "\"id\": 4, \"version\": 1, \"name_en\": \"Birds\""));
            Directory.Move(app.ContentFile("collections/3"), app.ContentFile("collections/4"));
            File.Delete(TestApp.Data + "/collections/2/large_icon.jpg");
            app.Restart();
            Assert.False(Directory.Exists(TestApp.Data + "/collections/1/11"));
            Assert.False(Directory.Exists(TestApp.Data + "/collections/3"));
            Assert.All(new[] { 1, 2, 4 }, id => Assert.True(File.Exists(TestApp.Data + "/collections/" + id + "/large_icon.jpg")));
            Assert.Equal("Download", app.Buttons(1));
            Assert.Equal("Birds", app.Text("Name#3"));
        }
    }

    [Fact]
    public void EffectFilesMissing_MakeTheCollectionDownloadAgain()
    {
        using (var app = new TestApp())
        {
            app.Launch();
            app.DownloadFree();
            // Losing one file from each effect makes the restart drop both effect folders. The
            // final DownloadFree shows that a second download still works.
            File.Delete(TestApp.Data + "/collections/1/11/assets/assets");
            File.Delete(TestApp.Data + "/collections/1/12/dataset0.xml");
            app.Restart();
            Assert.Equal("Download", app.Buttons(1));
            Assert.False(Directory.Exists(TestApp.Data + "/collections/1/11") || Directory.Exists(TestApp.Data + "/collections/1/12"));
            app.DownloadFree();
        }
    }

    [Fact]
    public void FileMissingDuringADownload_ShowsNoInternet_AndTheButtonsComeBack()
    {
        using (var app = new TestApp())
        {
            // With effect 12's dat gone from the server, the download fails midway: NoInternetView
            // shows, the row is back on Download, and ten seconds later no Downloading label has
            // returned.
            File.Delete(app.ContentFile("effects/12/dat"));
            app.Launch();
            app.Run("tap Download");
            app.Until(() => app.Has("NoInternetView(Clone)"));
            Assert.Equal("Download", app.Buttons(1));
            app.Run("wait 10");
            Assert.False(app.Has("Downloading"));
            Assert.Equal("Download", app.Buttons(1));
        }
    }
}
