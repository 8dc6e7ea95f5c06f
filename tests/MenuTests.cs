/*
 * Exercises the Menu scene and the game-wide state in GlobalVars: lives and their refill timers,
 * the cross-promotion banner, the more-games and car-shop panels, music, Fire TV focus, the camera
 * projection, time and URL helpers, and an RSA key exchange. Most tests boot a World to the Menu,
 * drive it with click and frames commands or direct calls on controllers, and read GlobalVars,
 * PlayerPrefs, the log of opened URLs and stub components. Reboots within one World check what
 * PlayerPrefs carry into the next start. The last test uses BouncyCastle and its own key pair to
 * act as the other side of the exchange.
 */
using System;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using UnityEngine;
using UnityEngine.UI;
using WellaZo;
using Xunit;

public class MenuTests
{
    [Fact]
    public void LivesStartAreSpentAndSurviveARestart()
    {
        using (World w = new World().Serve().Boot().ToMenu())
        {
            Assert.Equal(3, World.Vars.Lives);
            Assert.False(string.IsNullOrEmpty(World.Vars.UserGUID));
            string guid = World.Vars.UserGUID;
            // Each play costs one life, so two plays take the starting 3 down to 1 and count 2
            // plays.
            w.Run("click PlayButton", "click PlayButton");
            Assert.Equal(1, World.Vars.Lives);
            Assert.Equal(2, World.Vars.TotalPlays);
            w.Boot().ToMenu();
            Assert.Equal(1, World.Vars.Lives);
            Assert.Equal(guid, World.Vars.UserGUID);
            Assert.Equal(2, PlayerPrefs.GetInt("savedFirstRun"));
            GlobalVars kept = World.Vars;
            // Loading the Loading scene again must not replace GlobalVars: the same instance with
            // the same lives survives the scene change.
            Engine.LoadScene(Start.Scenes.Loading);
            Assert.Same(kept, World.Vars);
            Assert.Equal(1, World.Vars.Lives);
        }
    }

    [Fact]
    public void LivesRefillByElapsedPeriodsOrOnceADay()
    {
        using (World w = new World().Serve().Boot().ToMenu())
        {
            w.Run("click PlayButton", "click PlayButton");
            // Backdates the last login by 65 minutes in the "G" format the game parses, so the
            // next boot counts elapsed time and lives rise from 1 to 4.
            PlayerPrefs.SetString("lastLoginString", DateTime.Now.AddMinutes(-65).ToString("G"));
            PlayerPrefs.Save();
            w.Boot().ToMenu();
            GlobalVars v = World.Vars;
            Assert.Equal(4, v.Lives);
            // 3725 seconds is 1 hour, 2 minutes and 5 seconds, each part padded to two digits.
            Assert.Equal("01:02:05", v.GetTimeLeftString(3725));

            v.Lives = 1;
            v.ResetTime();
            // Right after ResetTime the countdown stands at 1800 seconds (30 minutes); the range
            // allows for a few seconds passing.
            Assert.InRange(v.getSecondsLeft(), 1795, 1800);
            v.FreeLivesCheck();
            // Checking straight after the reset grants nothing, since no period has elapsed.
            Assert.Equal(1, v.Lives);

            v.freeLivesNextDay = 1;
            v.LastDay = DateTime.Today.AddDays(-1);
            // With LastDay set to yesterday and freeLivesNextDay at 1, one check raises lives from
            // 1 to 3; the second check on the same day leaves 3, so the daily grant happens once.
            v.FreeLivesCheck();
            Assert.Equal(3, v.Lives);
            v.FreeLivesCheck();
            Assert.Equal(3, v.Lives);

            v.Lives = 0;
            v.LastDay = DateTime.Today.AddDays(-1);
            Assert.True(v.CanGetFreeLives());
            // With no lives and LastDay yesterday, CanGetFreeLives grants the lives itself (0 to
            // 2); after a reboot the grant is remembered and a second request on the same day is
            // refused.
            Assert.Equal(2, v.Lives);
            w.Boot().ToMenu();
            Assert.Equal(2, World.Vars.Lives);
            World.Vars.Lives = 0;
            Assert.False(World.Vars.CanGetFreeLives());
        }
    }

    [Fact]
    public void CrossBannerRotatesSkipsDealsPinsCarAdAndHidesOnError()
    {
        using (World w = new World().Serve().Boot().ToMenu())
        {
            GlobalVars v = World.Vars;
            BannerController banner = BannerController.Instance;
            int[] seen = new int[4];
            for (int i = 0; i < 4; i++) { banner.rotateAd(); seen[i] = v.thisCrossAd; }
            // The served content has three cross banners (the loading test counts 3), so the index
            // wraps 0, 1, 2, 0.
            Assert.Equal(new[] { 0, 1, 2, 0 }, seen);
            Assert.Same(v.serverCrossImages[0].sprite, banner.MainBanner.sprite);
            v.gameUnlocked = 1;
            banner.rotateAd();
            // With the game unlocked, rotation from 0 jumps to 2, passing over entry 1, which is
            // the deal entry with sku standindeal01 in the loading test.
            Assert.Equal(2, v.thisCrossAd);
            Assert.Same(v.serverCrossImages[2].sprite, banner.MainBanner.sprite);
            foreach (var cross in v.BannerCrossList) cross.action = "deal";
            banner.rotateAd();
            // With every entry marked as a deal, rotation falls back to index 0.
            Assert.Equal(0, v.thisCrossAd);
            v.showCarAd = true;
            banner.rotateAd();
            // showCarAd pins the banner to index 0 across a rotation.
            Assert.Equal(0, v.thisCrossAd);
            w.Run("click Banner");
            Assert.Contains("OpenURL https://store.example/app?id=stand.in.cross1", w.Log.ToString());
            // OpenURL(1) returns the store link for entry 1 without opening it; the click above is
            // what logs an OpenURL.
            Assert.Equal("https://store.example/app?id=stand.in.deal", banner.OpenURL(1));
            v.ServerError = true;
            banner.rotateAd();
            Assert.False(World.Shown("Banner"));
            // A server error on rotation hides the Banner object and also clears showCarAd.
            Assert.False(v.showCarAd);
        }
    }

    [Fact]
    public void MoreGamesShowsOneButtonPerBannerAndOpensItsLink()
    {
        using (World w = new World().Serve().Boot().ToMenu())
        {
            // Waits for both banner images to load; "frames 2" then gives the opened panel time to
            // build its buttons before one is clicked.
            w.Until(() => World.Vars.bannersLoaded == 2);
            w.Run("click OpenMoreGamesPanel", "frames 2", "click MoreGamesButton1");
            Assert.True(World.Shown("MoreGamesButton1"));
            Assert.False(World.Shown("MoreGamesButton2"));
            Assert.Same(World.Vars.serverImages[1].sprite, World.Get<Image>("MoreGamesImage1").sprite);
            Assert.Contains("OpenURL https://store.example/app?id=stand.in.two", w.Log.ToString());
        }
    }

    [Fact]
    public void CarShopSelectsUnlocksAndPutsTheCarOnThePlayer()
    {
        using (World w = new World().Serve().Boot().ToMenu())
        {
            // 100 coins is enough for car 1 (price 60) but not car 2.
            CoinManager.Instance.AddCoins(100);
            w.Run("click OpenCarShopPanel", "frames 2");
            Assert.Equal("100", World.Text("TotalCoins"));
            Assert.Equal(5, Engine.Find("CarIcons").transform.childCount);
            Transform icons = Engine.Find("CarIcons").transform;
            Assert.False(icons.GetChild(0).GetChild(1).gameObject.activeSelf);
            Assert.True(icons.GetChild(1).GetChild(1).gameObject.activeSelf);
            Assert.True(World.Shown("SelectCar"));

            w.Run("click CarIcon1(Clone)");
            Assert.Equal(1, CharacterManager.Instance.selectedCharacterIdx);
            // The served CarProducts amounts are 0, 60 and 400 (see the loading test), and car 1
            // is shown at 60.
            Assert.Equal("60", World.Text("PriceText"));
            Assert.True(World.Shown("UnlockCar"));
            w.Run("click UnlockCar");
            // 100 - 60 = 40 coins remain, and the balance is saved under the "snowflakes" key.
            Assert.Equal(40, CoinManager.Instance.Coins);
            Assert.Equal(40, PlayerPrefs.GetInt("snowflakes"));
            Assert.True(World.Shown("SelectCar"));
            // The stub AudioSource counts as playing until its clip's length has passed, so this
            // confirms a sound was started by the purchase.
            Assert.True(SoundManager.Instance.GetComponent<AudioSource>().isPlaying);

            w.Run("click CarIcon2(Clone)");
            // Car 2 costs 400, more than the 40 coins left, so it shows as locked.
            Assert.True(World.Shown("LockedCar"));
            w.Run("click CarIcon4(Clone)");
            // Car 4 has no entry among the three served products, so no price is shown and it
            // stays locked.
            Assert.False(World.Shown("PriceText"));
            Assert.True(World.Shown("LockedCar"));

            w.Run("click CarIcon1(Clone)", "click SelectCar");
            Assert.Equal(1, PlayerPrefs.GetInt(CharacterManager.CURRENT_CHARACTER_KEY));
            GameObject player = GameManager.Instance.playerController;
            Assert.Equal("CarMesh1", player.GetComponent<MeshFilter>().sharedMesh.name);
            Assert.Equal("CarMesh1", player.GetComponent<MeshCollider>().sharedMesh.name);
            // Selecting the car copies its mesh to both MeshFilter and MeshCollider and its
            // material to the renderer.
            Assert.Equal("CarMaterial1", player.GetComponent<MeshRenderer>().sharedMaterial.name);

            w.Boot().ToMenu();
            w.Run("click OpenCarShopPanel", "frames 2", "click SelectCar");
            Assert.Equal(1, PlayerPrefs.GetInt(CharacterManager.CURRENT_CHARACTER_KEY));
            // After a reboot the saved selection is applied again, putting CarMesh1 back on the
            // player.
            Assert.Equal("CarMesh1", GameManager.Instance.playerController.GetComponent<MeshFilter>().sharedMesh.name);
        }
    }

    [Fact]
    public void MusicPlaysOneClipOnSourceZero()
    {
        using (World w = new World().Boot().ToMenu())
        {
            AudioManager audio = AudioManager.Instance;
            audio.PlayMusic(1, true);
            // Playing 1 and then 0 leaves only one clip playing, on source 0.
            audio.PlayMusic(0, true);
            Assert.True(audio.IsMusicPlaying(0));
            Assert.False(audio.IsMusicPlaying(1));
            Assert.False(audio.GetMusicSource(1).isPlaying);
            // Index 7 does not stop or replace the music on source 0.
            audio.PlayMusic(7, true);
            Assert.True(audio.IsMusicPlaying(0));
            Engine.LoadScene(Start.Scenes.Menu);
            // The AudioManager survives reloading the Menu scene as the same instance.
            Assert.Same(audio, AudioManager.Instance);
            World.Vars.soundsOn = false;
            audio.PlayMusic(1, true);
            Assert.True(audio.IsMusicPlaying(0));
            // With sounds off, PlayMusic leaves source 0 playing; no source exists at index 2.
            Assert.Null(audio.GetMusicSource(2));
        }
    }

    [Fact]
    public void FireTvFocusFollowsTheSelectCalls()
    {
        using (World w = new World().Boot(fireTV: true).ToMenu())
        {
            ButtonSelectorController selector = ButtonSelectorController.Instance;
            selector.SelectMainButton();
            // "frames 2" lets the selection made by the controller reach the event system before
            // it is read.
            w.Run("frames 2");
            Assert.Equal("PlayButton", World.Selected);
            World.Vars.IsResults = true;
            selector.SelectMainButton();
            w.Run("frames 2");
            Assert.Equal("ResultsButton", World.Selected);
            selector.SelectOutOfLivesButton();
            w.Run("frames 2");
            // With lives left, SelectOutOfLivesButton changes nothing; once lives are 0 it selects
            // OutOfLivesButton.
            Assert.Equal("ResultsButton", World.Selected);
            World.Vars.Lives = 0;
            selector.SelectOutOfLivesButton();
            w.Run("frames 2");
            Assert.Equal("OutOfLivesButton", World.Selected);
            selector.SelectStoreButton();
            selector.SelectSkinsButton();
            w.Run("frames 2");
            // Store and then Skins ends on SelectCar, and both InStore and InSkins are set.
            Assert.Equal("SelectCar", World.Selected);
            Assert.True(selector.InStore() && selector.InSkins());
            selector.SelectStoreExitReturnButton();
            // Leaving the store clears both the store and the skins flags.
            Assert.False(selector.InStore() || selector.InSkins());
            World.Vars.FIRETV = false;
            selector.SelectHelpButton();
            w.Run("frames 2");
            // With FIRETV off, SelectHelpButton leaves the previous selection in place.
            Assert.Equal("SelectCar", World.Selected);
        }
    }

    [Fact]
    public void TheCameraCullsTallerAndRendersNormally()
    {
        using (World w = new World().Boot().ToMenu())
        {
            Camera camera = Engine.Find("MainCamera").GetComponent<Camera>();
            // The camera's default settings (60 degrees, 16:9, 0.3 to 1000) give the normal
            // projection.
            Matrix4x4 normal = Matrix4x4.Perspective(60, 16f / 9f, 0.3f, 1000f);
            Assert.Equal(normal, camera.projectionMatrix);
            Engine.Send(camera.GetComponent<BenderCamera>(), "OnPreCull");
            // In Unity's perspective layout m11 is 1 / tan(half the vertical angle), so 39 degrees
            // means a 78-degree vertical view instead of 60, while m00 keeps the normal horizontal
            // scale.
            Assert.Equal(1f / Math.Tan(39 * Math.PI / 180), camera.projectionMatrix.m11, 4);
            Assert.Equal(normal.m00, camera.projectionMatrix.m00, 4);
            w.Run("frames 1");
            // After one frame the projection is back to normal, so the taller frustum lasts only
            // for that cull.
            Assert.Equal(normal, camera.projectionMatrix);
        }
    }

    [Fact]
    public void TimeAndUrlHelpers()
    {
        using (World w = new World().Boot())
        {
            w.Until(() => World.Vars != null && World.Vars.UserGUID != null);
            GlobalVars v = World.Vars;
            Assert.Equal("12/31/69 05:00 PM", v.GetTournamentTimeLeftString(0));
            // FromUnixTime takes milliseconds: 1000 is one second after the Unix epoch, in UTC.
            Assert.Equal(new DateTime(1970, 1, 1, 0, 0, 1, DateTimeKind.Utc), GlobalVars.FromUnixTime(1000));
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            Assert.True(GlobalVars.IsStillTimeLeft(now + 5000));
            Assert.False(GlobalVars.IsStillTimeLeft(now - 5000));
            // The string is also in milliseconds: 86400000 is exactly one day after the epoch.
            Assert.Equal(new DateTime(1970, 1, 2), GlobalVars.ConvertUnixTimeStamp("86400000"));
            v.LastLogin = DateTime.Now.AddMinutes(-4);
            // A 10-minute window with 4 minutes gone since LastLogin leaves 600 - 240 = 360
            // seconds, less any seconds spent running the test.
            Assert.InRange(v.getTournamentsSecondsLeft(10), 355, 360);
            // With 3 minutes allowed and 4 already gone, the result is 0 rather than negative.
            Assert.Equal(0, v.getTournamentsSecondsLeft(3));
            Assert.Equal("http://localhost:5999/content/release/gamedata04202018.txt", v.GetDataURL());
            Assert.Equal("http://localhost:5999/content/release/switchyadmin.txt", v.GetAdminURL());
        }
    }

    [Fact]
    public void KeyExchangeEncryptsForTheGameKey()
    {
        RsaKeyPairGenerator generator = new RsaKeyPairGenerator();
        generator.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
        AsymmetricCipherKeyPair game = generator.GenerateKeyPair();
        string gamePublic = Convert.ToBase64String(SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(game.Public).GetDerEncoded());
        // AddComponent on a new GameObject here, outside any booted World.
        Crypto.EnterNameUIController names = new GameObject("Names").AddComponent<Crypto.EnterNameUIController>();

        names.RSAHelper(gamePublic);
        // The controller returns its own public key encrypted for the game key; decrypting it
        // gives base64 DER that PublicKeyFactory must read as a public key.
        string clientPublic = Encoding.UTF8.GetString(Rsa(Convert.FromBase64String(names.EncryptClientPublicKey()), game.Private));
        AsymmetricKeyParameter client = PublicKeyFactory.CreateKey(Convert.FromBase64String(clientPublic));
        Assert.False(client.IsPrivate);

        byte[] token = Encoding.UTF8.GetBytes("player-token-0123456789");
        string reEncrypted = names.ReEncryptPlayerToken(Convert.ToBase64String(Rsa(token, client)));
        // A token encrypted for the controller's key must come back re-encrypted for the game key,
        // so the game's private key recovers the same bytes.
        Assert.Equal(token, Rsa(Convert.FromBase64String(reEncrypted), game.Private));
        names.MainEncrypt();
        // The GameObject made above is registered in Engine.objects by its constructor; with no
        // World in this test, Engine.Reset is called directly.
        Engine.Reset();
    }

    /// <summary>
    /// PKCS#1 v1.5 over RSA, encrypting with a public key and decrypting with a private one. Data
    /// is cut into input blocks: with a 1024-bit key, encryption takes 117 bytes per block and
    /// gives 128, so 300 bytes become blocks of 117, 117 and 66 and 384 bytes of output; decryption
    /// takes 128-byte blocks.
    /// </summary>
    static byte[] Rsa(byte[] data, AsymmetricKeyParameter key)
    {
        Pkcs1Encoding engine = new Pkcs1Encoding(new RsaEngine());
        engine.Init(!key.IsPrivate, key);
        System.Collections.Generic.List<byte> result = new System.Collections.Generic.List<byte>();
        for (int i = 0; i < data.Length; i += engine.GetInputBlockSize())
            result.AddRange(engine.ProcessBlock(data, i, Math.Min(engine.GetInputBlockSize(), data.Length - i)));
        return result.ToArray();
    }
}
