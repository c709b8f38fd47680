// The page's jobs (shared/JOBS.md), each run through GamePage as App and the phone's frame join it.
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using Chapayev;
using Microsoft.Advertising.Mobile.UI;
using Microsoft.Phone.Controls;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// xUnit builds a new instance per test and disposes it after, and parallel runs are off, so static
/// recorders, timers, queues and settings carry over between tests unless cleared.
/// </summary>
public sealed class GamePageTests : IDisposable
{
    /// <summary>
    /// Centres of the eight coins in a row, 60 pixels apart across the 480-pixel page.
    /// </summary>
    static readonly int[] Columns = { 30, 90, 150, 210, 270, 330, 390, 450 };
    readonly PhoneApplicationFrame frame = new PhoneApplicationFrame();

    void Start(int players, int frames = 60)
    {
        // A new App sets Application.Current, which Navigate uses to find the assembly holding
        // GamePage.xaml.
        new App();
        frame.Navigate(new Uri("/GamePage.xaml?players=" + players, UriKind.Relative));
        // Sixty frames are enough, as the first test shows, for the opening coins to rest.
        Frames(frames);
    }

    public void Dispose()
    {
        frame.GoBack();
        // An absent key reads as sounds on, so clearing the store turns sounds back on for the
        // next test.
        IsolatedStorageSettings.ApplicationSettings.Clear();
        SoundEffect.Played.Clear();
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            GameTimer.RunFrame();
    }

    static void Touch(GestureType type, float x, float y)
    {
        // Position and delta both hold the point, so one helper builds taps and flicks alike.
        var point = new Vector2(x, y);
        TouchPanel.AddGesture(new GestureSample(type, point, point));
        // One frame per gesture, so a tap and the flick after it arrive in separate frames.
        Frames(1);
    }

    /// <summary>Waits until every coin rests and the turn rule has run.</summary>
    static void Settle()
    {
        // Capped at 600 frames so coins that never rest cannot hang the test.
        for (int i = 0; i < 600 && Drawn("Textures/1/wait"); i++)
            Frames(1);
        Frames(1);
    }

    static void Shoot(float x, float y, float dx, float dy)
    {
        Touch(GestureType.Tap, x, y);
        Touch(GestureType.Flick, dx, dy);
        Settle();
    }

    /// <summary>
    /// Only the latest frame counts, since SpriteBatch.Begin empties LastFrame.
    /// </summary>
    static bool Drawn(string item) => SpriteBatch.LastFrame.Any(d => d.Item == item);

    /// <summary>The centres of the coins drawn with this texture, in whole pixels.</summary>
    static (float X, float Y)[] Coins(string texture) => SpriteBatch.LastFrame.Where(d => d.Item == texture)
        .Select(d => (MathF.Round(d.Position.X) + 25, MathF.Round(d.Position.Y) + 25)).ToArray();

    /// <summary>
    /// Row(130) gives (30, 130) to (450, 130) in column order, the order Coins must report.
    /// </summary>
    static (float, float)[] Row(float y) => Columns.Select(x => ((float)x, y)).ToArray();

    static void WinRound(float whiteY)
    {
        // Each upward shot knocks off the black coin in its column and, as the knock-off test
        // shows, keeps white's turn, so eight shots clear the black row.
        foreach (int x in Columns)
            Shoot(x, whiteY, 0, -900);
    }

    [Fact]
    public void StartShowsBoardRowsScoresAndWaitUntilTheCoinsRest()
    {
        Start(2, 1);
        Assert.True(Drawn("Textures/1/wait"));
        Frames(59);
        // Black's row starts at y 130 and white's at 670.
        Assert.Contains(("Textures/1/board", new Vector2(0, 100)), SpriteBatch.LastFrame);
        Assert.Equal(Row(130), Coins("Textures/1/1"));
        Assert.Equal(Row(670), Coins("Textures/1/2"));
        Assert.True(Drawn("Textures/1/menu"));
        Assert.Equal(new float[] { 150, 318, 234 }, SpriteBatch.LastFrame.Where(d => d.Item == "\"0\"").Select(d => d.Position.X));
        Assert.True(Drawn("Textures/1/p2turn"));
    }

    [Fact]
    public void PageLoadsItsXamlAndIsRenderedOverTheGame()
    {
        Start(2);
        var ad = (AdControl)frame.Content.FindName("adControl1");
        Assert.Equal(("YOUR_APPLICATION_ID", "YOUR_AD_UNIT_ID", 480.0, 80.0, System.Windows.VerticalAlignment.Bottom),
            (ad.ApplicationId, ad.AdUnitId, ad.Width, ad.Height, ad.VerticalAlignment));
        Assert.Equal("page", SpriteBatch.LastFrame.Last().Item);
    }

    [Fact]
    public void TapSelectsOnlyAWhiteCoinOnWhitesTurnWithOnePlayer()
    {
        Start(1);
        // The board's middle holds no coin, and black cannot be chosen when one player plays.
        Touch(GestureType.Tap, 240, 400);
        Touch(GestureType.Tap, 30, 130);
        Assert.False(Drawn("Textures/1/selected"));
        Touch(GestureType.Tap, 100, 660);
        // A tap 10 pixels off a centre still selects that coin.
        Assert.Equal(new[] { (90f, 670f) }, Coins("Textures/1/selected"));
    }

    [Fact]
    public void FlickedCoinIsPushedOnceShowsWaitWhileItAloneMovesThenRestsAndBlackPlays()
    {
        Start(2);
        Touch(GestureType.Tap, 270, 670);
        Touch(GestureType.Flick, 0, -150);
        // The second flick must add no push: after ten frames the coin has moved only 17 pixels.
        Touch(GestureType.Flick, 0, -150);
        Frames(10);
        Assert.Equal((270f, 653f), Coins("Textures/1/2").Single(c => c.X == 270));
        Assert.True(Drawn("Textures/1/wait"));
        Settle();
        Assert.Equal(8, Coins("Textures/1/1").Length);
        Assert.True(Drawn("Textures/1/p1turn"));
    }

    [Fact]
    public void KnockingOffOnlyBlackCoinsGivesWhiteAnotherShotAndBothColoursPassTheTurn()
    {
        Start(2);
        Shoot(30, 670, 0, -900);
        Assert.Equal(Row(130).Skip(1), Coins("Textures/1/1"));
        Assert.Equal(8, Coins("Textures/1/2").Length);
        Assert.True(Drawn("Textures/1/p2turn"));

        // A hard shot costs each side a coin, and losing one of its own passes white's turn.
        Shoot(90, 670, 0, -3000);
        Assert.Equal(6, Coins("Textures/1/1").Length);
        Assert.Equal(7, Coins("Textures/1/2").Length);
        Assert.True(Drawn("Textures/1/p1turn"));
    }

    [Fact]
    public void ComputerShootsABlackCoinAboutTwoSecondsAfterWhitesShotSettles()
    {
        Start(1);
        Touch(GestureType.Tap, 30, 670);
        Touch(GestureType.Flick, -600, 0);
        // Black's row is still whole 50 frames after white's shot and has changed 30 frames later.
        Frames(50);
        Assert.Equal(Row(130), Coins("Textures/1/1"));
        Frames(30);
        Assert.NotEqual(Row(130), Coins("Textures/1/1"));
    }

    [Fact]
    public void ClearingTheBlackRowWinsTheRoundAndTheNextRoundMovesWhiteForward()
    {
        Start(2);
        // Each side throws its own coins off until one of each is left; one shot knocks both off.
        foreach (int x in Columns.Where(x => x != 390))
        {
            Shoot(x, 670, 0, 900);
            Shoot(x, 130, 0, -900);
        }
        Touch(GestureType.Tap, 390, 670);
        // A diagonal shot sends the last white and black coins off together.
        Touch(GestureType.Flick, 180, -3000);
        Frames(30);
        Assert.False(Drawn("Textures/1/1") || Drawn("Textures/1/2"));
        // The top-right corner starts the next round; with no winner, white's row stays at 670.
        Touch(GestureType.Tap, 455, 25);
        Assert.Equal(Row(670), Coins("Textures/1/2"));

        WinRound(670);
        Frames(30);
        Assert.True(Drawn("Textures/1/p2roundwin"));
        Assert.Equal(new float[] { 150, 318, 234 }, SpriteBatch.LastFrame.Where(d => d.Item.StartsWith("\"")).Select(d => d.Position.X));
        Assert.Equal(new[] { "\"0\"", "\"1\"", "\"1\"" }, SpriteBatch.LastFrame.Where(d => d.Item.StartsWith("\"")).Select(d => d.Item));
        Touch(GestureType.Tap, 455, 25);
        Assert.Equal(Row(130), Coins("Textures/1/1"));
        // A round win moves white's starting row up one spacing, from 670 to 610.
        Assert.Equal(Row(610), Coins("Textures/1/2"));
    }

    [Fact]
    public void NineRoundsWinTheGameAndTheTopLeftSquareRestartsIt()
    {
        Start(2);
        for (int round = 0; round < 9; round++)
        {
            Touch(GestureType.Tap, 455, 25);
            // White's row starts at 670 - 60 * round, 190 in the ninth round.
            WinRound(670 - 60 * round);
        }
        Frames(30);
        Assert.True(Drawn("Textures/1/p2gamewin"));
        Touch(GestureType.Tap, 25, 25);
        Frames(60);
        Assert.Equal(Row(130), Coins("Textures/1/1"));
        Assert.Equal(Row(670), Coins("Textures/1/2"));
        Assert.Equal(new[] { "\"0\"", "\"0\"", "\"0\"" }, SpriteBatch.LastFrame.Where(d => d.Item.StartsWith("\"")).Select(d => d.Item));
        Assert.True(Drawn("Textures/1/p2turn"));
    }

    [Fact]
    public void PopPlaysOnceAShotOnlyWhileSoundsAreOn()
    {
        Start(2);
        Shoot(30, 670, 0, -900);
        Assert.Equal(new[] { "Sounds/pop" }, SoundEffect.Played);
        // ChapayevSettings reads this key, so the second shot adds no sound.
        IsolatedStorageSettings.ApplicationSettings["SoundsSetting"] = false;
        Shoot(90, 670, 0, -900);
        Assert.Single(SoundEffect.Played);
    }

    [Fact]
    public void BackStopsUpdatesAndDrawsAndUnsharesTheDevice()
    {
        Start(2);
        frame.GoBack();
        SpriteBatch.LastFrame.Clear();
        // Nothing reads this gesture once the page is left, so it stays queued.
        TouchPanel.AddGesture(new GestureSample(GestureType.Tap, new Vector2(30, 670), Vector2.Zero));
        Frames(5);
        Assert.Empty(SpriteBatch.LastFrame);
        Assert.True(TouchPanel.IsGestureAvailable);
        // Dispose leaves the gesture queue as it is, so reading it keeps a stray tap out of later
        // tests.
        TouchPanel.ReadGesture();
        Assert.False(SharedGraphicsDeviceManager.Current.GraphicsDevice.IsShared);
    }
}
