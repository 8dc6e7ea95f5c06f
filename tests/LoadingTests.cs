/*
 * Checks the game's start-up path from boot through the preloader bar and the Loading scene to the
 * Menu. Each test drives a World: it may serve content (optionally edited by World.Content),
 * boots, then polls with Until or scripts clicks and waits with Run. The tests cover filling
 * GlobalVars from the server, falling back to built-in data when nothing is served, the version
 * and maintenance checks, the error menu, and promo panel layout. Two tests boot a second time in
 * the same World to see which saved files the next start reuses.
 */
using System.IO;
using System.Text.RegularExpressions;
using Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LoadingTests
{
    [Fact]
    public void BootFillsTheBarAndLoadsTheLoadingScene()
    {
        using (World w = new World().Boot())
        {
            float bar = 0;
            string percent = "";
            // Samples the preloader bar and its label on every poll while the First scene is
            // active; the poll ends once another scene is active, so bar and percent keep the last
            // values the preloader showed.
            w.Until(() =>
            {
                if (Engine.ActiveScene != Scenes.First) return true;
                bar = World.Get<Slider>("PreloaderBar").value;
                percent = World.Text("PreloaderPercent");
                return false;
            });
            Assert.Equal(Scenes.Loading, Engine.ActiveScene);
            Assert.True(bar > 0.5f, "bar " + bar);
            // The label is the bar's value times 100, cut to a whole number: a bar at 0.75 reads
            // "75%".
            Assert.Equal((int)(bar * 100f) + "%", percent);
        }
    }

    [Fact]
    public void LoadingFromTheServerFillsGlobalVarsAndReusesTheSavedPromo()
    {
        // Replacing "Coin Deal" with itself gives an unmodified copy of the content; its folder is
        // kept so that promo7.txt can be edited before the second boot.
        string content = World.Content("promo7.txt", "Coin Deal", "Coin Deal");
        using (World w = new World().Serve(content: content).Boot())
        {
            float bar = 0;
            // The assignment inside the condition refreshes bar only while Loading is active and
            // keeps its last value afterwards, so the wait ends only when the Menu is up and the
            // loading slider had reached 1.
            w.Until(() => (bar = Engine.ActiveScene == Scenes.Loading ? World.Get<Slider>("LoadingSlider").value : bar) == 1f && Engine.ActiveScene == Scenes.Menu);
            GlobalVars v = World.Vars;
            Assert.False(v.ServerError);
            Assert.Equal(new[] { 2, 3 }, new[] { v.BannerList.Count, v.BannerCrossList.Count });
            Assert.Equal("standindeal01", v.BannerCrossList[1].sku);
            Assert.Equal(1500, v.BannerCrossList[1].CoinsAmount);
            Assert.Equal("$2.49", v.PriceUnlock);
            Assert.Equal(3, v.StartingLives);
            Assert.Equal(2, v.ServerSpeeds.Count);
            Assert.Equal(new[] { 0, 60, 400 }, v.CarProducts.ConvertAll(c => c.amount));
            Assert.Equal("snowday", v.CodeList[0].code);
            Assert.Equal(1110030, v.versionNumber);
            // Images and Share.png are still arriving after the Menu opens, so this waits for the
            // third cross image and the saved file before checking them.
            w.Until(() => v.serverCrossImages[2].sprite != null && File.Exists(Path.Combine(w.Data, "Share.png")));
            Assert.Equal(64, v.serverImages[1].sprite.texture.width);
            Assert.True(File.Exists(Path.Combine(w.Data, "promo7.txt")));
            // Exactly one match: the tracking data is set once during this start.
            Assert.Single(Regex.Matches(w.Log.ToString(), "Amazontrack SetData"));

            // The served promo changes but its version does not: the saved copy is read.
            File.WriteAllText(Path.Combine(content, "promo7.txt"), File.ReadAllText(Path.Combine(content, "promo7.txt")).Replace("Coin Deal", "Changed"));
            // Booting again in the same World keeps its data folder, so the promo7.txt saved by
            // the first start is still present when the edited file is served.
            w.Boot().ToMenu();
            Assert.Equal("Coin Deal", World.Vars.Promo[2].PromoButtonText);
        }
    }

    [Fact]
    public void WithTheServerUnreachableTheBuiltInDataIsUsedAndTheMenuLoads()
    {
        // Nothing is served here, so ServerError is set and the counts below come from the game's
        // built-in data, not from the served content.
        using (World w = new World().Boot().ToMenu())
        {
            GlobalVars v = World.Vars;
            Assert.True(v.ServerError);
            Assert.Empty(v.Promo);
            Assert.Equal(4, v.BannerList.Count);
            Assert.Equal(5, v.BannerCrossList.Count);
            Assert.Equal("$3.99", v.PriceUnlock);
            Assert.Equal(46, v.CarProducts.Count);
            Assert.Equal("branedex", v.CodeList[0].code);
        }
    }

    [Fact]
    public void ANewerVersionOpensTheVersionMenuAndMaintenanceStopsLoading()
    {
        // Raises the version in the admin file from 1110030, the versionNumber the unmodified
        // content loads in the test above, to 1110032.
        string forced = World.Content("release/switchyadmin.txt", "1110030", "1110032");
        // Both Worlds use port 5081; the second is created only after the first is disposed at the
        // end of its using block.
        using (World w = new World().Serve(content: forced, port: 5081).Boot(fireTV: true))
        {
            w.Until(() => Engine.ActiveScene == Scenes.Loading && World.Shown("VersionMenu"));
            Assert.Equal("VersionButton", World.Selected);
            // The click is logged as opening gameURL, yet the game stays in the Loading scene.
            w.Run("wait 2", "click VersionButton");
            Assert.Equal(Scenes.Loading, Engine.ActiveScene);
            Assert.Contains("OpenURL " + World.Vars.gameURL, w.Log.ToString());
        }
        // Same admin file with maintenance switched on: loading reaches StartMenus and then stays
        // in the Loading scene, and no version menu appears.
        string maintenance = World.Content("release/switchyadmin.txt", "\"ServerMaintenance\": \"off\"", "\"ServerMaintenance\": \"on\"");
        using (World w = new World().Serve(content: maintenance, port: 5081).Boot())
        {
            w.Until(() => Engine.ActiveScene == Scenes.Loading && World.Vars.IsLoading == GlobalVars.LoadingState.StartMenus);
            w.Run("wait 2");
            Assert.Equal(Scenes.Loading, Engine.ActiveScene);
            Assert.False(World.Shown("VersionMenu"));
        }
    }

    [Fact]
    public void TheErrorMenuStopsLoadingAndItsButtonQuits()
    {
        using (World w = new World().Boot(fireTV: true))
        {
            w.Until(() => Engine.ActiveScene == Scenes.Loading);
            // Calls GotoErrorCheck on the LoadScreen object's controller directly, so the error
            // path runs although no request failed.
            w.Run("call LoadScreen LoadScreenController GotoErrorCheck", "wait 2");
            Assert.True(World.Shown("ErrorMenu"));
            Assert.Equal("ErrorButton", World.Selected);
            Assert.Equal(GlobalVars.LoadingState.NetworkError, World.Vars.IsLoading);
            Assert.Equal(Scenes.Loading, Engine.ActiveScene);
            Assert.False(w.Commands.Run("click ErrorButton"));
            Assert.True(Engine.QuitRequested);
        }
    }

    [Fact]
    public void PromoPanelsAreLaidOutFromTheLoadedPromo()
    {
        using (World w = new World().Serve().Boot().ToMenu())
        {
            // The out-of-lives promo finishes loading after the Menu opens; its panel is opened
            // last, only once it is ready.
            w.Until(() => World.Vars.OOLPromo.Count == 1 && World.Vars.OOLPromo[0].PromoIsLoaded);
            w.Run("click OpenPromoPanel", "click PromoPanelClose", "click OpenIntroPromoPanel", "click IntroPromoPanelClose", "click OpenOOLPromoPanel");
            RectTransform promo = (RectTransform)Engine.Find("PromoPanelBuy").transform;
            Assert.Equal(new Vector2(440, 160), promo.sizeDelta);
            Assert.Equal(new Vector2(30, -310), promo.anchoredPosition);
            Assert.Equal("Coin Deal", World.Text("PromoPanelBuy"));
            Assert.NotNull(World.Get<Image>("PromoPanelImage").sprite);
            Assert.Equal("Get Coins", World.Text("IntroPromoPanelBuy"));
            Assert.Equal(new Vector2(460, 180), ((RectTransform)Engine.Find("OOLPromoPanelBuy").transform).sizeDelta);
            Assert.Equal("More Tries", World.Text("OOLPromoPanelBuy"));
            for (int i = 0; i < 4; i++) Assert.True(File.Exists(Path.Combine(w.Data, "Promo" + i + ".png")));
            Assert.Equal(0, PlayerPrefs.GetInt("PromoClaimed", -1));

            // Same promo version on the next start: the images come from the saved files.
            File.Delete(Path.Combine(w.Data, "Promo3.png"));
            w.Boot().ToMenu();
            w.Until(() => World.Vars.OOLPromo.Count == 1 && World.Vars.OOLPromo[0].PromoIsLoaded);
            Assert.NotNull(World.Vars.Promo[0].PromoImage);
            // Promo3.png was deleted before this boot, and width 8 is what the stub's
            // Texture2D.FromBytes gives to non-PNG data such as the empty bytes of a missing file,
            // which fits the images being read from the saved files.
            Assert.Equal(8, World.Vars.OOLPromo[0].PromoImage.width);
        }
    }
}
