/*
 * Plays the game through World's helpers: each test sets saved values, starts a scene, runs frames
 * with taps, keys and touches, then reads state back from the scene's components. The shop tests
 * find cards by screen point, so their tap coordinates follow the card layout in the class
 * summary. The ride tests start from World.Ride and move the board by setting its position
 * directly. One test runs the built example as a separate process, twice over one prefs file, to
 * check what survives a restart.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The game played through its scripts in the host's scenes. With Basic selected the cards
/// start at x −170, 77, 325 and 572 and are 247 wide, from y 200.</summary>
public class GameTests
{
    /// <summary>
    /// Each entry of skateViews is a card object whose SkateMenuView holds its texts, check mark
    /// and price button; the assertions below show index 0 is Christmas, 1 Basic and 2 Crystal.
    /// </summary>
    static SkateMenuView View(SkateListMenuController list, int index) { return list.skateViews[index].GetComponent<SkateMenuView>(); }

    [Fact]
    public void TheShopShowsTheTotalsAndACardPerBoardScrolledToTheSelectedOne()
    {
        // Basic is selected by default, so the card layout in the class summary holds for this
        // test.
        var list = World.Menu(money: 250, best: 20);
        Assert.Equal("250", World.Find<TotalMoneyText>().GetComponent<Text>().text);
        Assert.Equal("20", World.Find<TotalScoreText>().GetComponent<Text>().text);
        Assert.Equal(4, list.skateViews.Count);
        var christmas = View(list, 0);
        Assert.Equal("SkateCardImgs/card_christmas", christmas.GetComponent<Image>().sprite.name);
        Assert.Equal("+20%", christmas.ScoreModText.text);
        // Christmas shows a BUY line with a coin price of 100, while Crystal lists a score of 1000
        // and a coin price instead.
        Assert.Equal("BUY\ncoins: 100\n", christmas.priceText.text);
        Assert.Equal(1f, christmas.GetComponent<CanvasRenderer>().color.r);
        var crystal = View(list, 2);
        Assert.Equal("+30%", crystal.MoneyModText.text);
        Assert.Equal("score: 1000\ncoins: 10000\n", crystal.priceText.text);
        // The Christmas card keeps a full red channel, while Crystal is tinted to 170/255, here
        // with its score of 1000 out of reach of a best of 20.
        Assert.Equal(170 / 255f, crystal.GetComponent<CanvasRenderer>().color.r, 3);
        var basic = View(list, 1);
        Assert.True(basic.check.enabled);
        Assert.False(christmas.check.enabled);
        // The owned Basic board hides its price button, and the unowned Christmas board shows it.
        Assert.False(basic.priceButton.gameObject.activeSelf);
        Assert.True(christmas.priceButton.gameObject.activeSelf);
        float cell = list.GetComponent<GridLayoutGroup>().cellSize.x;
        // The expected x is the ScrollRect offset for position 1/3 over a viewport 480 wide at x
        // 0, with four cells: with the summary's cell of 247, −(988 − 480) / 3 ≈ −169.3, the −170
        // start of the first card.
        Assert.Equal(-(4 * cell - 480) / 3, ((RectTransform)list.transform).rect.x, 2);
    }

    [Fact]
    public void TappingAnOwnedBoardSelectsItAndTheNextStartRestoresIt()
    {
        // With Christmas saved as selected and owned, the assertions fit a list scrolled to its
        // start, so x 300 falls in Basic's cell from 247 to 494.
        World.Saved(selected: "ChristmasSkate2016");
        StaticDataStore.SavePurchasedSkate("ChristmasSkate2016");
        World.Start(0);
        var list = World.Find<SkateListMenuController>();
        Assert.True(View(list, 0).check.enabled);
        World.Tap(300, 380);
        Assert.True(View(list, 1).check.enabled);
        Assert.False(View(list, 0).check.enabled);
        Assert.Same(list.SkatePrefabs[1], StaticDataStore.SelectedSkate);
        // The selection is written to the file named by SECUREPREFS_FILE straight away, before any
        // restart.
        Assert.Contains("SelectedSkateID=Basic", File.ReadAllText(System.Environment.GetEnvironmentVariable("SECUREPREFS_FILE")));
        // Starting the scene again reads the selection back and marks Basic.
        World.Start(0);
        Assert.True(View(World.Find<SkateListMenuController>(), 1).check.enabled);
    }

    [Fact]
    public void TappingABuyableBoardOpensThePopupAndTapsWaitUntilItHasClosed()
    {
        // A best of 1000 meets Crystal's requirement, so the tap at x 400, in Crystal's cell from
        // 325 to 572, opens the popup.
        World.Menu(best: 1000);
        var popup = World.Find<BuySkatePopup>();
        World.Tap(400, 380);
        Assert.True(popup.bg.activeSelf && popup.menuPanel.activeSelf);
        Assert.Equal("SkateCardImgs/card_crystalboard", popup.CardImage.sprite.name);
        Assert.Equal("+15%", popup.ScoreText.text);
        Assert.Equal("+30%", popup.MoneyText.text);
        // While the popup is open, a tap on the Christmas card at x 40 leaves it showing Crystal.
        World.Tap(40, 380);
        Assert.Equal("SkateCardImgs/card_crystalboard", popup.CardImage.sprite.name);
        popup.HidePressed();
        Assert.False(popup.bg.activeSelf || popup.menuPanel.activeSelf);
        // After hiding, taps stay blocked for a while. A tap 21 frames after hiding is still
        // ignored, but one 33 frames after opens Christmas, since each Tap takes two frames.
        World.Frames(20);
        World.Tap(40, 380);
        Assert.False(popup.menuPanel.activeSelf);
        World.Frames(10);
        World.Tap(40, 380);
        Assert.Equal("SkateCardImgs/card_christmas", popup.CardImage.sprite.name);
    }

    [Fact]
    public void BuyingSpendsThePriceOwnsSelectsAndAnnouncesTheBoard()
    {
        // 150 coins minus the Christmas price of 100 leaves 50.
        var list = World.Menu(money: 150);
        World.Tap(40, 380);
        // World.Log captures console output, where the Analytics class writes "Analytics <event>:
        // key=value". The last check reads the event name and its data from that line.
        string log = World.Log(list.BuyApprove);
        Assert.Equal(50f, (float)StaticDataStore.TotalMoney);
        Assert.Equal("50", World.Find<TotalMoneyText>().GetComponent<Text>().text);
        Assert.True(StaticDataStore.CheckSkateAvailable("ChristmasSkate2016"));
        Assert.Same(list.SkatePrefabs[0], StaticDataStore.SelectedSkate);
        Assert.True(View(list, 0).check.enabled);
        Assert.False(View(list, 0).priceButton.gameObject.activeSelf);
        // The bought card plays its purchase clip. The Animation class keeps only the clip name.
        Assert.Equal("BuyCardAnim", list.skateViews[0].GetComponent<Animation>().playing);
        Assert.Contains("SkatePurchase: PurchasedSkateId=ChristmasSkate2016", log);
    }

    [Fact]
    public void PlayShowsTheLoadingPanelAndStartsTheSelectedBoardAtTheStartPoint()
    {
        World.Menu();
        var menu = World.Find<MenuManager>();
        // LoadLevel shows the loading panel within the call, and the scene change shows only after
        // a frame.
        menu.LoadLevel();
        Assert.True(menu.loadingPanel.activeSelf);
        World.Frames(1);
        Assert.Null(World.Find<MenuManager>());
        var board = World.Find<SkateScript>();
        // The clone name identifies the prefab made for the selected Basic board.
        Assert.Equal("SkateBasic(Clone)", board.name);
        Assert.Equal(World.Find<GameInitializer>().SkateStartPoint.position, board.transform.position);
    }

    [Fact]
    public void TheTutorialPausesUntilTwoFingersAndAgainPastZ200UntilTheyLift()
    {
        World.Menu();
        World.Find<MenuManager>().LoadLevel();
        // After two frames the ride scene has started, and its tutorial has already stopped time.
        World.Frames(2);
        var training = World.Find<TrainingManager>();
        var board = World.Find<SkateScript>();
        Assert.Equal(0f, Time.timeScale);
        Assert.True(training.Training1.activeSelf);
        Input.SetTouch(1, new Vector2(100, 300));
        Input.SetTouch(2, new Vector2(380, 300));
        // Holding two fingers for 20 frames is not yet enough to resume, but by 60 frames time
        // runs again. The board does not move while time is stopped.
        World.Frames(20);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(Vector3.zero, board.transform.position);
        World.Frames(40);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(training.Training1.activeSelf);
        // Moving the board past z 200 starts the second tutorial step, which pauses until both
        // fingers lift. After it, the TrainingManager object is gone.
        board.transform.position = new Vector3(0, 0, 201);
        World.Frames(2);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(training.Training2.activeSelf);
        Input.LiftTouch(1);
        Input.LiftTouch(2);
        World.Frames(3);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(training.Training2.activeSelf);
        Assert.Null(World.Find<TrainingManager>());
    }

    [Fact]
    public void TheBoardPushesItselfTurnsUnderAFootAndSlidesUnderTwoFingers()
    {
        // World.Ride ends the tutorial with Space and rides a few frames before returning the
        // board.
        var board = World.Ride();
        float speed = board.Stats.stats.speed;
        World.Frames(25);
        Assert.True(board.Stats.stats.speed > speed);
        Assert.True(board.transform.position.z > 1);
        // Holding the mouse at x 400 places a foot marker (TouchObj), shows both shoes and turns
        // the board to a yaw between 180 and 350 degrees. The camera follows at the board position
        // plus both offsets.
        Input.SetMouse(true, new Vector2(400, 300));
        World.Frames(20);
        Assert.NotNull(World.Find<TouchObj>());
        Assert.True(board.shoes1.activeSelf && board.shoes2.activeSelf);
        Assert.InRange(board.transform.eulerAngles.y, 180, 350);
        Assert.Equal(board.transform.position + board.camOffset + board.dopCamOffset, board.cam.position);
        Input.SetMouse(false);
        World.Frames(2);
        Assert.Null(World.Find<TouchObj>());
        Assert.False(board.shoes1.activeSelf);
        // Two touches, with the first then moved 40 to the left, give two markers and a sideways
        // camera shift in dopCamOffset.
        Input.SetTouch(1, new Vector2(100, 300));
        Input.SetTouch(2, new Vector2(380, 250));
        World.Frames(2);
        Input.SetTouch(1, new Vector2(60, 300));
        World.Frames(10);
        Assert.Equal(2, EngineHost.SceneObjects.Count(go => go.GetComponent<TouchObj>() != null));
        Assert.NotEqual(0f, board.dopCamOffset.x);
    }

    [Fact]
    public void SpaceOrTwoQuickLiftsJumpAndTheBoardLandsAtGroundHeight()
    {
        var board = World.Ride();
        // After 1.6 s of game time, a single tap leaves the board in ground physics, while Space
        // switches it to the jump state.
        World.Until(() => Time.time >= 1.6f, 100);
        World.Tap(240, 300);
        Assert.IsType<CustomSkatePhysics>(board.skatePhysics);
        World.Key();
        Assert.IsType<physicsJumpState>(board.skatePhysics);
        World.Frames(15);
        Assert.True(board.transform.position.y > 2);
        // Landing returns to ground physics within 40 frames at height 0. The Animator keeps a
        // trigger set, so the jumpTrigger check still holds after the landing.
        Assert.True(World.Until(() => board.skatePhysics is CustomSkatePhysics, 40));
        Assert.Equal(0f, board.transform.position.y);
        Assert.True(board.isAlive);
        Assert.True(Camera.main.GetComponent<Animator>().parameters["jumpTrigger"]);
        // Two taps in a row, each a press and a release over two frames, count as two quick lifts
        // and make the board jump.
        World.Tap(240, 300);
        World.Tap(240, 300);
        Assert.IsType<physicsJumpState>(board.skatePhysics);
    }

    [Fact]
    public void FallingOntoTheRailGrindsAlongItAndDropsAtItsEnd()
    {
        var board = World.Ride();
        // Jumping from z 56 puts the board on the rail within 50 frames. The grind ends between z
        // 100 and 102, where the board drops into the jump state and then lands.
        board.transform.position = new Vector3(0, 0, 56);
        World.Key();
        Assert.True(World.Until(() => board.skatePhysics is SlidingPhysicsState, 50));
        Assert.True(World.Until(() => !(board.skatePhysics is SlidingPhysicsState), 1000));
        Assert.InRange(board.transform.position.z, 100, 102);
        Assert.IsType<physicsJumpState>(board.skatePhysics);
        Assert.True(World.Until(() => board.skatePhysics is CustomSkatePhysics, 60));
        Assert.Equal(0f, board.transform.position.y);
        Assert.True(board.isAlive);
    }

    [Fact]
    public void HittingAnObstacleStunsAndQuartersTheSpeedAndTheGroundGrounds()
    {
        var board = World.Ride();
        // Clearing isGrounded shows that one frame of contact with the ground sets it again.
        board.skatePhysics.isGrounded = false;
        World.Frames(1);

        Assert.True(board.skatePhysics.isGrounded);
        board.transform.position = new Vector3(0, 0, 397.5f);
        // stun is private, so it is read by reflection. The loop runs at most 20 frames, until
        // stun becomes nonzero, and keeps the speed from the frame before the hit; a speed of 40
        // before the hit would have to become 10 ± 0.1.
        var stun = typeof(BaseSkatePhysics).GetField("stun", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        float before = 0;
        for (int i = 0; i < 20 && (float)stun.GetValue(board.skatePhysics) == 0; i++)
        {
            before = board.Stats.stats.speed;
            World.Frames(1);
        }
        Assert.True((float)stun.GetValue(board.skatePhysics) > 0);
        Assert.InRange(board.Stats.stats.speed, before / 4 - 0.1f, before / 4 + 0.1f);
        // The board stays at the obstacle, between z 397 and 398.01, and the rider survives.
        Assert.InRange(board.transform.position.z, 397, 398.01f);
        Assert.True(board.isAlive);
    }

    [Fact]
    public void ACrashAtRidingSpeedBreaksTheBodyJointAndTheRiderDies()
    {
        var board = World.Ride();
        // Riding on without input, the rider dies within 600 frames, and the body joint then reads
        // as false.
        Assert.True(World.Until(() => !board.isAlive, 600));
        Assert.True(!board.HumanBodyJoint);
        World.Frames(20);
        // The board stops on the ground short of z 399. After death, moving it and holding the
        // mouse neither moves the camera nor makes a marker.
        Assert.InRange(board.transform.position.z, 390, 399);
        Assert.Equal(0f, board.transform.position.y);
        Vector3 camera = board.cam.position;
        board.transform.position = new Vector3(5, 0, 300);
        Input.SetMouse(true, new Vector2(400, 300));
        World.Frames(3);
        Assert.Equal(camera, board.cam.position);
        Assert.Null(World.Find<TouchObj>());
    }

    [Fact]
    public void EachEffectNameActsOnTheRidersStats()
    {
        var board = World.Ride();
        var stats = board.Stats.stats;
        // Money 1, silver 3 and gold 5 add up to 9. The 1 and the 5 are the amounts the rule tests
        // show on a fresh rider.
        EffectsController.ApplyEffect(EffectFabric.MoneyIncrease);
        EffectsController.ApplyEffect(EffectFabric.SilverIncrease);
        EffectsController.ApplyEffect(EffectFabric.GoldIncrease);
        Assert.Equal(9f, stats.money);
        float speed = stats.speed;
        EffectsController.ApplyEffect(EffectFabric.SlowEffect);
        Assert.Equal(speed * 0.4f, stats.speed, 3);
        var camera = Camera.main.GetComponent<Animator>();
        // LongSlowEffect is counted: two applies need two finishes before the camera's badRoad
        // flag clears.
        EffectsController.ApplyEffect(EffectFabric.LongSlowEffect);
        Assert.True(camera.parameters["badRoad"]);
        EffectsController.ApplyEffect(EffectFabric.LongSlowEffect);
        EffectsController.FinishEffect(EffectFabric.LongSlowEffect);
        Assert.True(camera.parameters["badRoad"]);
        EffectsController.FinishEffect(EffectFabric.LongSlowEffect);
        Assert.False(camera.parameters["badRoad"]);
        EffectsController.ApplyEffect(EffectFabric.ScoreMultEffect);
        EffectsController.ApplyEffect(EffectFabric.SkateShieldEffect);
        Assert.Equal(new[] { EffectFabric.ScoreMultEffect, EffectFabric.SkateShieldEffect }, board.Stats.EffectList.Select(e => e.name));
        // After 252 frames the shield has lapsed.
        World.Frames(252);
        Assert.Null(board.Stats.GetEffectByName(EffectFabric.SkateShieldEffect));
        // The unit of energy is spent on the next frame, and a dash starts.
        EffectsController.ApplyEffect(EffectFabric.EnergyIncrease);
        Assert.Equal(1, stats.energy);
        World.Frames(1);
        Assert.Equal(0, stats.energy);
        Assert.NotNull(board.Stats.GetEffectByName(EffectFabric.SkateDashEffect));
        EffectsController.ApplyEffect(EffectFabric.DieEffect);
        Assert.False(board.isAlive);
    }

    [Fact]
    public void ACoinBurstIsPlacedAtTheBoard()
    {
        var board = World.Ride();
        // The burst takes its height and depth from the given point and its x from the board.
        board.PlaySkateCoinAnimation(new Vector3(3, 1, 20));
        var coin = board.transform.Cast<Transform>().Single(t => t.name == "CoinUpParticle(Clone)");
        Assert.True(coin.gameObject.activeSelf);
        Assert.Equal(new Vector3(board.transform.position.x, 1, 20), coin.position);
    }

    [Fact]
    public void MoneyScoreSelectionPurchasesSoundAndRoundsSurviveARestart()
    {
        // Both runs of the example share this prefs file: the first taps the Christmas card and
        // buys it, and the second only prints the scene.
        string prefs = Path.GetTempFileName();
        File.WriteAllText(prefs, "TotalMoney=500\nBestScore=1200\nSoundDisabled=1\nTotalRoundNum=3\n");
        Run(prefs, "frames 2\ntap 40 380\npress buy\n");
        var shown = Run(prefs, "frames 2\nshow\n").Split('\n');
        // 500 − 100 = 400 coins, while the best score, the sound flag and the round count are
        // kept.
        Assert.Contains(shown, l => l.Contains("Money (") && l.EndsWith("\"400\""));
        Assert.Contains(shown, l => l.Contains("BestScore (") && l.EndsWith("\"1200\""));
        // The Christmas card's lines run from the line naming its sprite up to the next SkateCard
        // line.
        var christmas = shown.SkipWhile(l => !l.Contains("card_christmas")).Skip(1).TakeWhile(l => !l.Contains("SkateCard")).ToList();
        Assert.Contains(christmas, l => l.Contains("Check") && !l.Contains("hidden"));
        Assert.DoesNotContain(christmas, l => l.Contains("PriceButton"));
        var saved = File.ReadAllText(prefs);
        Assert.Contains("SoundDisabled=1", saved);
        Assert.Contains("TotalRoundNum=3", saved);
    }

    static string Run(string prefs, string input)
    {
        // Runs Example.dll in the temp folder with the test's prefs file and a script on standard
        // input.
        var start = new ProcessStartInfo("dotnet", Path.Combine(System.AppContext.BaseDirectory, "Example.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            WorkingDirectory = Path.GetTempPath(),
        };
        start.Environment["SECUREPREFS_FILE"] = prefs;
        using var process = Process.Start(start);
        process.StandardInput.Write(input);
        // Closing stdin ends the script. The output is read to its end before waiting, so a full
        // pipe cannot stall the child process.
        process.StandardInput.Close();
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output;
    }

    [Fact]
    public void OneLightIsLitAndTheNextTakesOverEveryTimeForLight()
    {
        World.Ride();
        var lights = World.Find<flasherScript>().lights;
        // Each light is lit alone for 26 frames, then the next takes over, wrapping from 2 back to
        // 0.
        foreach (int lit in new[] { 0, 1, 2, 0 })
        {
            Assert.Equal(new[] { lit }, Enumerable.Range(0, 3).Where(i => lights[i].enabled));
            World.Frames(26);
        }
    }
}
