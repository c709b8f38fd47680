/*
 * Runs a two-colour coin-flicking board game on a phone page, combining Silverlight page
 * navigation with an XNA game loop and a Farseer physics world that has no gravity. A GameTimer
 * drives OnUpdate, which reads tap and flick gestures, drops coins that leave the board, hands
 * turns between sides, lets a random computer opponent shoot in one-player mode, checks for a
 * round or game winner and steps the physics; OnDraw then paints the board, coins, scores and
 * status banner from that shared state. InitCoins rebuilds both rows of coins at the start of each
 * round, placing them according to the current scores. Turn order rests on the lastPlayBy field
 * together with the off-board counters that each shot resets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input.Touch;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Factories;

namespace Chapayev
{
	public partial class GamePage : PhoneApplicationPage
	{
        /// <summary>
        /// Tags stored in each coin body's UserData and in lastPlayBy, marking which side a coin
        /// belongs to or which side shot last.
        /// </summary>
        private const string WHITECOIN = "W";
        private const string BLACKCOIN = "B";

        /// <summary>
        /// Selects the content subfolder, so every texture loads from a path such as
        /// "Textures/1/board".
        /// </summary>
        private int theme		= 1;
        /// <summary>
        /// Number of update ticks the computer waits before shooting; at 30 updates per second, 60
        /// ticks is about two seconds.
        /// </summary>
        private int turnTime	= 60;
        private int players		= 1; //default 1 player mode

        private ContentManager contentManager;
        /// <summary>
        /// Page-owned loop that raises Update and Draw; it runs only between OnNavigatedTo and
        /// OnNavigatedFrom.
        /// </summary>
        private GameTimer timer;

        // Rendering
        private SpriteBatch spriteBatch;

        /// <summary>
        /// Shared generator that the computer opponent uses to pick its coin, its target and its
        /// shot strength.
        /// </summary>
        private Random random = new Random();

        // Texture
        private Texture2D board;
        private Texture2D coin1;
        private Texture2D coin2;
        private Texture2D selectedTex;

        private Texture2D nextRoundT;
        private Texture2D newGameT;
        private Texture2D diamondT;
        private Texture2D menuT;
        private Texture2D redFlag;
        private Texture2D greenFlag;

        /// <summary>
        /// Turn, round-win and game-win banners, drawn centred at y = 65 through gameProgress.
        /// </summary>
        private Texture2D p1turn;
	    private Texture2D p2turn;
	    private Texture2D wait;

        private Texture2D p1win;
	    private Texture2D p1gamewin;
	    private Texture2D p1roundwin;

        private Texture2D p2win;
	    private Texture2D p2gamewin;
	    private Texture2D p2roundwin;

        private Texture2D p1p2;
        private Texture2D gameProgress;

        // fonts
	    private SpriteFont gameInfoFont;

        // sounds
        private SoundEffect pop;

        // Physics
        World world;
        /// <summary>
        /// Ticks counted so far in the computer's countdown; it is compared against turnTime.
        /// </summary>
        private int turnTimeStart;

        /// <summary>
        /// Live coins of each colour, in the same order as InitCoins created them; a coin leaves
        /// its list once its centre goes off the board.
        /// </summary>
        List<Body> blackCoins = new List<Body>();
        List<Body> whiteCoins = new List<Body>();
        /// <summary>
        /// Holds at most one body, because every add is preceded by a Clear; an empty list means no
        /// coin is ready to be flicked.
        /// </summary>
        List<Body> selectedCoin = new List<Body>();
        private string lastCoinOffTheBoard = string.Empty;

        // gameinfo
        private GameInfo gameInfo = new GameInfo(0, 0, 1, "b1", string.Empty, false, false);

        /// <summary>
        /// Renders the page's Silverlight elements to a texture so they can be drawn over the XNA
        /// scene; it is created on the first layout pass.
        /// </summary>
        private UIElementRenderer elementRenderer;
        /// <summary>
        /// True while the computer's countdown is running in one-player mode.
        /// </summary>
        private bool IsCountDown = false;

        /// <summary>
        /// Off-board coins are gathered here first, because the black and white lists cannot be
        /// changed while they are being enumerated.
        /// </summary>
        List<Body> coinsForRemoval = new List<Body>();

        /// <summary>
        /// Coins of each colour knocked off since the last flick; once every coin is asleep,
        /// CheckForCoinsOffTheBoard reads them to decide the next turn and then zeroes them.
        /// </summary>
        private int blackCoinsOffTheBoard = 0;
        private int whiteCoinsOffTheBoard = 0;
        /// <summary>
        /// Set to true while any coin is still moving; both the turn logic and the banner choice
        /// recompute it.
        /// </summary>
        private bool awakeCheck = false;
        /// <summary>
        /// Limits the collision sound to one play per shot; it is cleared again once every coin is
        /// at rest.
        /// </summary>
        private bool soundPlay = false;
        /// <summary>
        /// Holds "W", "B" or empty. Empty means nobody has shot yet this round, and in that case
        /// white moves first.
        /// </summary>
        private string lastPlayBy = string.Empty;
        /// <summary>
        /// Only its SoundsSetting value is read here, to decide whether collisions play the pop
        /// sound.
        /// </summary>
        ChapayevSettings chapayevSettings = new ChapayevSettings(); 

		// Constructor
		public GamePage()
		{
			InitializeComponent();

            // Get the content manager from the application
            contentManager = (Application.Current as App).Content;

            // Back-buffer sizing and the UI renderer both need the page's real size, which is only
            // known after layout.
            LayoutUpdated += GamePage_LayoutUpdated;

            // Create a timer for this page
            timer = new GameTimer();
            // 333,333 ticks of 100 ns each is about 33.3 ms, so updates run at roughly 30 per
            // second.
            timer.UpdateInterval = TimeSpan.FromTicks(333333L);
            timer.Update += OnUpdate;
            timer.Draw += OnDraw;

            // Only taps, which select coins or press the corner buttons, and flicks, which shoot,
            // are ever queued for reading.
            TouchPanel.EnabledGestures = GestureType.Tap | GestureType.Flick;

            // A zero gravity vector, because the board is seen from above and coins slide only
            // when they are pushed.
            world = new World(Vector2.Zero);
		}
        /// <summary>
        /// Keeps the shared back buffer matched to the page size whenever layout runs, and creates
        /// the 480 × 800 UI renderer only once.
        /// </summary>
        private void GamePage_LayoutUpdated(object sender, EventArgs e)
        {
            if (ActualWidth > 0 && ActualHeight > 0)
            {
                SharedGraphicsDeviceManager.Current.PreferredBackBufferWidth = (int)ActualWidth;
                SharedGraphicsDeviceManager.Current.PreferredBackBufferHeight = (int)ActualHeight;
            }
            if (elementRenderer == null)
               elementRenderer = new UIElementRenderer(this, 480, 800);
        }
        // Code to execute when the page is navigated to
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // int.Parse throws if the "players" query value is missing or not a number; any value
            // other than 1 or 2 makes CoinSelection ignore every tap on a coin.
            players = int.Parse(NavigationContext.QueryString["players"]);

            // Set XNA to share the graphics device
            GraphicsDeviceExtensions.SetSharingMode(SharedGraphicsDeviceManager.Current.GraphicsDevice, true);
            
            spriteBatch = new SpriteBatch(SharedGraphicsDeviceManager.Current.GraphicsDevice);
            // Textures are loaded fresh on every navigation, from the folder named by the current
            // theme number.
            board = contentManager.Load<Texture2D>(string.Format("Textures/{0}/board", theme.ToString()));
            coin1 = contentManager.Load<Texture2D>(string.Format("Textures/{0}/1", theme.ToString()));
            coin2 = contentManager.Load<Texture2D>(string.Format("Textures/{0}/2", theme.ToString()));
            selectedTex = contentManager.Load<Texture2D>(string.Format("Textures/{0}/selected", theme.ToString()));
            redFlag = contentManager.Load<Texture2D>(string.Format("Textures/{0}/p1flag", theme.ToString()));
            greenFlag = contentManager.Load<Texture2D>(string.Format("Textures/{0}/p2flag", theme.ToString()));

            nextRoundT = contentManager.Load<Texture2D>(string.Format("Textures/{0}/newround", theme.ToString()));
            newGameT = contentManager.Load<Texture2D>(string.Format("Textures/{0}/newgame", theme.ToString()));
            diamondT = contentManager.Load<Texture2D>(string.Format("Textures/{0}/d", theme.ToString()));
            menuT = contentManager.Load<Texture2D>(string.Format("Textures/{0}/menu", theme.ToString()));
            p1p2 = contentManager.Load<Texture2D>(string.Format("Textures/{0}/d", theme.ToString()));

            p1win = contentManager.Load<Texture2D>(string.Format("Textures/{0}/p1win", theme.ToString()));
            p2win = contentManager.Load<Texture2D>(string.Format("Textures/{0}/p2win", theme.ToString()));

            p1turn = contentManager.Load<Texture2D>(string.Format("Textures/{0}/p1turn", theme.ToString()));
            p2turn = contentManager.Load<Texture2D>(string.Format("Textures/{0}/p2turn", theme.ToString()));
            wait = contentManager.Load<Texture2D>(string.Format("Textures/{0}/wait", theme.ToString()));

            p1roundwin = contentManager.Load<Texture2D>(string.Format("Textures/{0}/p1roundwin", theme.ToString()));
            p2roundwin = contentManager.Load<Texture2D>(string.Format("Textures/{0}/p2roundwin", theme.ToString()));

            p1gamewin = contentManager.Load<Texture2D>(string.Format("Textures/{0}/p1gamewin", theme.ToString()));
            p2gamewin = contentManager.Load<Texture2D>(string.Format("Textures/{0}/p2gamewin", theme.ToString()));

            // Sounds
            pop = contentManager.Load<SoundEffect>("Sounds/pop");
            gameInfoFont = contentManager.Load<SpriteFont>("Fonts/gameInfo");

            // Lays out a new round with both sides on their home rows; the scores in gameInfo are
            // left as they are.
            InitCoins(0, 0);

            timer.Start();

            // Call the base class
            base.OnNavigatedTo(e);
        }

        // Code to execute when the page is navigated away from
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Stopping the timer first means no Update or Draw call reaches the device after
            // sharing is switched off.
            timer.Stop();

            // Set XNA to not share the graphics device
            GraphicsDeviceExtensions.SetSharingMode(SharedGraphicsDeviceManager.Current.GraphicsDevice, false);
            
            // Call the base class
            base.OnNavigatedFrom(e);
        }
        /// <summary>
        /// Returns true as soon as it finds one coin still awake, and false for an empty list.
        /// </summary>
        private bool CoinAwakeCheck(List<Body> coins)
        {
            bool awakeCheck = false;
            foreach (Body coin in coins)
            {
                if (coin.Awake)
                {
                    awakeCheck = true;
                    break;
                }
            }
            return awakeCheck;
        }
        /// <summary>
        /// Called once per timer tick. The order matters: input, then removal of off-board coins,
        /// then the computer's countdown, then turn hand-off, then the win check, and only then the
        /// physics step. Coins are removed from this tick's positions before any rule looks at
        /// them.
        /// </summary>
        private void OnUpdate(object sender, GameTimerEventArgs e)
        {
            // Process touch input
            while (TouchPanel.IsGestureAvailable)
            {
                GestureSample gesture = TouchPanel.ReadGesture();
                
                // A flick only counts if a coin was tapped first; the swipe velocity becomes the
                // push.
                if (gesture.GestureType == GestureType.Flick && selectedCoin.Count>0)
                {
                    Body coin = selectedCoin[0];
                    
                    // The gesture delta is divided by 0.6, which scales it by about 1.67, so a
                    // flick of (600, 0) pixels per second becomes (1000, 0) display units before
                    // conversion to simulation units.
                    coin.ApplyForce(ConvertUnits.ToSimUnits(Vector2.Divide(gesture.Delta,0.6f)));
                        // Records which side shot, so that once all coins stop the turn logic
                        // knows whose move ended.
                        lastPlayBy = coin.UserData.ToString();
                        // Each shot starts with fresh counters, so only coins lost to this shot
                        // affect who plays next.
                        blackCoinsOffTheBoard = 0;
                        whiteCoinsOffTheBoard = 0;
                        // Each selection pushes its coin once: a second flick needs a new tap.
                        selectedCoin.Clear();
                }
                // A single tap may hit the new-round square, the new-game square or a coin; all
                // three checks run.
                if (gesture.GestureType == GestureType.Tap)
                {
                    // Two 50 × 50 corner buttons: top-left starts a new game and top-right starts
                    // the next round.
                    Rectangle newGameRect = new Rectangle(0, 0, 50, 50);
                    Rectangle newRoundRect = new Rectangle(430, 0, 50, 50);
                    // The next round starts only after a round has ended and the game is still
                    // going. Passing the scores moves each side's starting row forward by 60 px
                    // for every point it holds.
                    if (newRoundRect.Contains((int)gesture.Position.X, (int)gesture.Position.Y) && !gameInfo.gameOver && gameInfo.roundOver)
                    {
                        InitCoins(gameInfo.whiteScore, gameInfo.blackScore);
                    }
                    // New game is accepted only after someone has reached nine points; it clears
                    // every score and turn field before the coins are rebuilt on their home rows.
                    if (newGameRect.Contains((int)gesture.Position.X, (int)gesture.Position.Y) && gameInfo.gameOver)
                    {
                        gameInfo.gameOver = false;
                        gameInfo.roundId = 0;
                        gameInfo.whiteScore = 0;
                        gameInfo.blackScore = 0;
                        gameInfo.boardWinner = string.Empty;
                        gameInfo.roundOver = false;
                        lastPlayBy = string.Empty;
                        IsCountDown = false;
                        blackCoinsOffTheBoard = 0;
                        whiteCoinsOffTheBoard = 0;
                        turnTimeStart = 0;
                        InitCoins(gameInfo.whiteScore, gameInfo.blackScore);
                    }
                    // Runs after the button checks; the corner squares lie above the playfield, so
                    // a button tap never lands on a coin.
                    CoinSelection(gesture);
                }
            }

            // The playfield runs from x 0 to 480 and y 100 to 700, matching the board drawn at (0,
            // 100). A coin whose centre leaves it counts as knocked off.
            foreach (Body body in blackCoins)
            {
                if (ConvertUnits.ToDisplayUnits(body.Position.X) < 0 ||
                    ConvertUnits.ToDisplayUnits(body.Position.X) > 480 ||
                    ConvertUnits.ToDisplayUnits(body.Position.Y) < 100 ||
                    ConvertUnits.ToDisplayUnits(body.Position.Y) > 700)
                {
                    coinsForRemoval.Add(body);
                    blackCoinsOffTheBoard++;
                }
            }
            foreach (Body body in whiteCoins)
            {
                if (ConvertUnits.ToDisplayUnits(body.Position.X) < 0 ||
                    ConvertUnits.ToDisplayUnits(body.Position.X) > 480 ||
                    ConvertUnits.ToDisplayUnits(body.Position.Y) < 100 ||
                    ConvertUnits.ToDisplayUnits(body.Position.Y) > 700)
                {
                    coinsForRemoval.Add(body);
                    whiteCoinsOffTheBoard++;
                }
            }

            // Removes every collected coin from both lists, since each body sits in only one, and
            // drops the selection in case it pointed at a removed coin.
            if (coinsForRemoval.Count > 0)
            {
                foreach (Body body in coinsForRemoval)
                {
                    // Removing the coin's circle fixture stops it colliding, while its body is
                    // dropped from the tracking lists so it is neither drawn nor counted.
                    if (body.FixtureList[0] != null)
                        body.FixtureList[0].Dispose();
                    blackCoins.Remove(body);
                    whiteCoins.Remove(body);
                }
                selectedCoin.Clear();
            }
            // Emptied on every tick, so a coin is counted only on the tick it was collected.
            coinsForRemoval.Clear();

            // In one-player mode the computer plays black. Its countdown starts only after white
            // has shot and every white coin has come to rest.
            if (players == 1)
            {
                if (lastPlayBy == WHITECOIN && !IsCountDown && !CoinAwakeCheck(whiteCoins))
                {
                    turnTimeStart = 0;
                    IsCountDown = true;
                }

                // Counts one tick per update. On tick 60 the computer shoots, and AIPlayer resets
                // the counter and stops the countdown.
                if (lastPlayBy == WHITECOIN && IsCountDown && turnTimeStart <= turnTime)
                {
                    turnTimeStart++;
                    if (turnTimeStart == turnTime)
                    {
                        AIPlayer();
                    }
                }
            }

            // Turn hand-off and the win check run before the physics step, so both use the
            // positions from this tick's removal pass. The step below uses the real elapsed time
            // but caps it at 1/30 s; a 100 ms stall therefore advances the simulation by only
            // about 33 ms.
            CheckForCoinsOffTheBoard();
            CheckGameOver();
            
            // Advance the physics simulation
            world.Step(Math.Min((float)e.ElapsedTime.TotalMilliseconds * .001f, (1f / 30f)));
        }
        /// <summary>
        /// Decides whose turn follows once the board is still. lastPlayBy names the side that just
        /// moved, and CoinSelection lets the other side choose, so rewriting it changes who plays
        /// next.
        /// </summary>
        private void CheckForCoinsOffTheBoard()
        {
            // The flag is true while any coin of either colour still moves.
            awakeCheck = CoinAwakeCheck(whiteCoins) || CoinAwakeCheck(blackCoins);

            // Nothing is decided while any coin moves. The counters are zeroed on every still
            // tick, so a shot's losses are judged once, on the first tick everything has stopped.
            if (!awakeCheck)
            {
                // Black's shot knocked off only white coins, so lastPlayBy is set to "W" and black
                // shoots again.
                if (blackCoinsOffTheBoard == 0 && whiteCoinsOffTheBoard > 0 && lastPlayBy == BLACKCOIN)
                {
                    lastPlayBy = WHITECOIN;
                    turnTimeStart = 0;
                    IsCountDown = false;
                }
                else if (blackCoinsOffTheBoard > 0 && whiteCoinsOffTheBoard > 0 && lastPlayBy == BLACKCOIN)
                {
                    // Black's shot cost both sides coins, so the normal hand-over to white stands.
                    lastPlayBy = BLACKCOIN;
                    turnTimeStart = 0;
                    IsCountDown = false;
                }
                else if (blackCoinsOffTheBoard > 0 && whiteCoinsOffTheBoard == 0 && lastPlayBy == WHITECOIN)
                {
                    // White's shot knocked off only black coins, so lastPlayBy is set to "B" and
                    // white shoots again.
                    lastPlayBy = BLACKCOIN;
                    turnTimeStart = 0;
                    IsCountDown = false;
                }
                else if (blackCoinsOffTheBoard > 0 && whiteCoinsOffTheBoard > 0 && lastPlayBy == WHITECOIN)
                {
                    // White's shot cost both sides coins, so the turn passes to black.
                    lastPlayBy = WHITECOIN;
                    turnTimeStart = 0;
                    IsCountDown = false;
                }
                // Combinations not listed above, such as a shot that removes nothing, leave
                // lastPlayBy as it is, so the turn passes to the other side.
                blackCoinsOffTheBoard = 0;
                whiteCoinsOffTheBoard = 0;
            }
        }

        /// <summary>
        /// Selects the coin whose centre lies within 25 px of the tap on both axes. If several
        /// coins match, the last one in the list wins.
        /// </summary>
        private void CoinSelection(GestureSample gesture)
        {

            Rectangle selectRect = new Rectangle(
                                        (int)gesture.Position.X - 25,
                                        (int)gesture.Position.Y - 25,
                                        50,
                                        50);

            if (players == 1)
            {
                // In one-player mode a human can pick only white coins, and only when black moved
                // last or nobody has moved yet this round.
                if (lastPlayBy == BLACKCOIN || lastPlayBy == string.Empty)
                {
                    foreach (Body coin in whiteCoins)
                    {
                        if (selectRect.Contains((int)ConvertUnits.ToDisplayUnits(coin.Position.X), (int)ConvertUnits.ToDisplayUnits(coin.Position.Y)))
                        {
                            selectedCoin.Clear();
                            selectedCoin.Add(coin);
                        }
                    }
                }
            }
            if (players == 2)
            {
                if (lastPlayBy == BLACKCOIN || lastPlayBy == string.Empty)
                {
                    foreach (Body coin in whiteCoins)
                    {
                        if (selectRect.Contains((int)ConvertUnits.ToDisplayUnits(coin.Position.X), (int)ConvertUnits.ToDisplayUnits(coin.Position.Y)))
                        {
                            selectedCoin.Clear();
                            selectedCoin.Add(coin);
                        }
                    }
                }
                // In two-player mode, after white moves the same tap picks among the black coins
                // instead.
                if (lastPlayBy == WHITECOIN)
                {
                    foreach (Body coin in blackCoins)
                    {
                        if (selectRect.Contains((int)ConvertUnits.ToDisplayUnits(coin.Position.X), (int)ConvertUnits.ToDisplayUnits(coin.Position.Y)))
                        {
                            selectedCoin.Clear();
                            selectedCoin.Add(coin);
                        }
                    }
                }
            }
        }
        // Code to execute on Draw event
        private void OnDraw(object sender, GameTimerEventArgs e)
        {
            // Clear the screen
            SharedGraphicsDeviceManager.Current.GraphicsDevice.Clear(Color.Black);

            // Draws the Silverlight layer into its texture before the sprite batch opens; the
            // texture is then drawn on top at the end.
            elementRenderer.Render();

            spriteBatch.Begin();

            spriteBatch.Draw(board,
                new Vector2(0, 100),
                Color.White);

            // Body positions mark coin centres, so each sprite is shifted back by half its size,
            // working in simulation units, before conversion to screen pixels.
            foreach (Body coin in blackCoins)
            {
                spriteBatch.Draw(coin1,
                    ConvertUnits.ToDisplayUnits(
                        new Vector2(coin.Position.X - ConvertUnits.ToSimUnits(coin1.Width / 2),
                            coin.Position.Y - ConvertUnits.ToSimUnits(coin1.Height / 2))), Color.White);

            }

            foreach (Body coin in whiteCoins)
            {
                spriteBatch.Draw(coin2,
                    ConvertUnits.ToDisplayUnits(
                        new Vector2(coin.Position.X - ConvertUnits.ToSimUnits(coin2.Width / 2),
                            coin.Position.Y - ConvertUnits.ToSimUnits(coin2.Height / 2))), Color.White);
            }

            // The selection ring is drawn after the coins so it appears on top of the chosen one.
            foreach (Body coin in selectedCoin)
            {
                spriteBatch.Draw(selectedTex,
                    ConvertUnits.ToDisplayUnits(
                        new Vector2(coin.Position.X - ConvertUnits.ToSimUnits(selectedTex.Width / 2),
                            coin.Position.Y - ConvertUnits.ToSimUnits(selectedTex.Height / 2))), Color.White);
            }

            // ui rendering
            spriteBatch.Draw(menuT,
                    new Vector2(0,0),
                Color.White);


            // The middle slot in the top bar shows the two scores added together; each number is
            // centred on x = 156, 240 or 324 at y = 25 by subtracting half its measured size.
            int roundWin = gameInfo.blackScore + gameInfo.whiteScore;
            spriteBatch.DrawString(gameInfoFont,
                gameInfo.blackScore.ToString(),
                new Vector2(
                    156 - gameInfoFont.MeasureString(gameInfo.blackScore.ToString()).X / 2,
                    25 - gameInfoFont.MeasureString(gameInfo.blackScore.ToString()).Y / 2),
                Color.White);
            spriteBatch.DrawString(gameInfoFont,
                gameInfo.whiteScore.ToString(),
                new Vector2(
                    324 - gameInfoFont.MeasureString(gameInfo.whiteScore.ToString()).X / 2,
                    25 - gameInfoFont.MeasureString(gameInfo.whiteScore.ToString()).Y / 2),
                Color.White);

            spriteBatch.DrawString(gameInfoFont,
                roundWin.ToString(),
                new Vector2(
                    240 - gameInfoFont.MeasureString(roundWin.ToString()).X / 2,
                    25 - gameInfoFont.MeasureString(roundWin.ToString()).Y / 2),
                Color.White);

            // Once the game is over, gameProgress keeps the game-win banner set by CheckGameOver
            // and is no longer replaced.
            if (!gameInfo.gameOver)
                gameProgress = ShowRoundCheckMessage();

            spriteBatch.Draw(gameProgress,
                new Vector2((240 - gameProgress.Width / 2), 65),
                Color.White);
               
            // The UI layer is drawn last so page controls appear over the game scene.
            spriteBatch.Draw(elementRenderer.Texture, Vector2.Zero, Color.White);

            spriteBatch.End();
        }

        /// <summary>
        /// While a round is over, keeps the round-win banner that CheckGameOver stored; otherwise
        /// shows whose turn it is.
        /// </summary>
        private Texture2D ShowRoundCheckMessage()
        {
            Texture2D currentTex;
            if (gameInfo.roundOver)
                currentTex = gameProgress;
            else
                currentTex = ShowPlayerTurnMessage();

            return currentTex;
        }
        /// <summary>
        /// Shows the wait banner while anything moves. When all coins rest it shows p1turn after a
        /// white shot, or p2turn after a black shot or before anyone has shot, and re-arms the
        /// collision sound.
        /// </summary>
        private Texture2D ShowPlayerTurnMessage()
        {
            Texture2D currentTex = wait;
            awakeCheck = CoinAwakeCheck(whiteCoins) || CoinAwakeCheck(blackCoins);
            
            if (!awakeCheck)
            {
                if (lastPlayBy == WHITECOIN)
                {
                    currentTex = p1turn;
                    soundPlay = false;
                }
    
                if (lastPlayBy == BLACKCOIN || lastPlayBy == string.Empty)
                {
                    currentTex = p2turn;
                    soundPlay = false;
                }
            }
            return currentTex;
        }

        #region physic part
        /// <summary>
        /// Rebuilds the board for a round. The arguments are the scores, and each point moves that
        /// side's row 60 px toward the centre. Example: with a black score of 2, black coins sit at
        /// y = 130 + 120 = 250.
        /// </summary>
        private void InitCoins(int whiteRowPos, int blackRowPos)
        {
            // Removes every body from the world, including any detached coins left from the last
            // round, so the lists can be refilled from scratch.
            world.Clear();

            gameInfo.roundOver = false;
            lastPlayBy = string.Empty;

            blackCoinsOffTheBoard = 0;
            whiteCoinsOffTheBoard = 0;
            turnTimeStart = 0;
            IsCountDown = false;

            whiteCoins.Clear();
            blackCoins.Clear();

            // blacks
            int rowStartBlackPos = 130;
            // Home rows sit 30 px inside the 100–700 playfield, so a 25 px coin starts fully on
            // the board.
            int rowStartWhitePos = 670;

            // Eight coins per row at x = 30 + 60i, from 30 to 450; with a 50 px diameter this
            // leaves a 10 px gap between neighbours.
            for (int i = 0; i < 8; i++)
            {
                var circ = BodyFactory.CreateBody(world);
                circ.Position = ConvertUnits.ToSimUnits(new Vector2(30 + i * 60, rowStartBlackPos + 60 * blackRowPos));
                circ.BodyType = BodyType.Dynamic;
                // A circle of radius 25 px in simulation units, with density 1.
                var fix = FixtureFactory.AttachCircle(ConvertUnits.ToSimUnits(25), 1f, circ);
                fix.Restitution = 0.5f;
                fix.Friction = 0.1f;

                circ.CollidesWith = FarseerPhysics.Dynamics.Category.All;
                circ.OnCollision += new OnCollisionEventHandler(coinCollision);
                circ.OnSeparation += new OnSeparationEventHandler(coinOnSeparation);
                // Coins start with no damping; coinOnSeparation raises it after their first
                // contact ends.
                circ.LinearDamping = 0.0f;  //friction from ground

                circ.IsStatic = false;
                circ.Rotation = 0;
                // Fixed rotation keeps a coin from spinning, so contacts only move it.
                circ.FixedRotation = true;
                circ.UserData = BLACKCOIN;
                blackCoins.Add(circ);
            }

            // whites
            for (int i = 0; i < 8; i++)
            {
                var circ = BodyFactory.CreateBody(world);
                circ.Position = ConvertUnits.ToSimUnits(new Vector2(30 + i * 60, rowStartWhitePos - 60 * whiteRowPos));
                circ.BodyType = BodyType.Dynamic;
                var fix = FixtureFactory.AttachCircle(ConvertUnits.ToSimUnits(25), 1f, circ);
                // White coins use zero restitution and friction, while black uses 0.5 and 0.1, so
                // the two colours bounce differently.
                fix.Restitution = 0.0f;
                fix.Friction = 0.0f;

                circ.CollidesWith = FarseerPhysics.Dynamics.Category.All;
                circ.OnCollision += new OnCollisionEventHandler(coinCollision);
                circ.OnSeparation += new OnSeparationEventHandler(coinOnSeparation);
                circ.LinearDamping = 0.0f;  //friction from ground

                circ.IsStatic = false;
                circ.Rotation = 0;
                circ.FixedRotation = true;
                circ.UserData = WHITECOIN;
                whiteCoins.Add(circ);
            }
        }

        /// <summary>
        /// When two fixtures stop touching, both bodies get a damping of 2 so they slow to a stop,
        /// and any pending selection is dropped.
        /// </summary>
        void coinOnSeparation(Fixture f1, Fixture f2)
        {
            f1.Body.LinearDamping = 2.0f;
            f2.Body.LinearDamping = 2.0f;
            selectedCoin.Clear();
        }
        /// <summary>
        /// Plays the pop sound at most once per shot, if sounds are enabled. Returning true lets
        /// the physics engine go ahead with the contact.
        /// </summary>
        public bool coinCollision(Fixture f1, Fixture f2, Contact contact)
        {
            if (chapayevSettings.SoundsSetting && !soundPlay)
            {
                pop.Play();
                soundPlay = true;
            }
            return true;
        }

        /// <summary>
        /// The computer shoots a random black coin toward a random white coin. It does nothing if
        /// either side has no coins left, but it still resets the countdown.
        /// </summary>
        private void AIPlayer()
        {
            if (blackCoins.Count > 0 && whiteCoins.Count > 0)
            {
                // Random.Next excludes its upper bound, so any index from 0 to Count − 1 can be
                // picked.
                Body aiBody = blackCoins[random.Next(0, blackCoins.Count)];
                Body oppositeBody = whiteCoins[random.Next(0, whiteCoins.Count)];

                // Normalising gives a unit vector, so the strength comes only from the factor
                // below.
                Vector2 direction = oppositeBody.Position - aiBody.Position;
                direction.Normalize();

                // The force factor is a whole number from 60 to 74, applied in simulation units.
                aiBody.ApplyForce(direction * random.Next(60,75));

                // Recording "B" hands the next turn to white through CheckForCoinsOffTheBoard and
                // CoinSelection.
                lastPlayBy = aiBody.UserData.ToString();
            }
            turnTimeStart = 0;
            IsCountDown = false;
        }
        #endregion

        #region logic part
        /// <summary>
        /// Scores a round when one colour has no coins left, and ends the game when a side reaches
        /// nine. roundOver guards the scoring so a cleared board adds only one point.
        /// </summary>
        private void CheckGameOver()
        {
            if (!gameInfo.roundOver)
            {
                if (whiteCoins.Count > 0 && blackCoins.Count == 0)
                {
                    gameInfo.whiteScore += 1;
                    gameInfo.roundOver = true;
                    gameProgress = p2roundwin;
                    lastPlayBy = string.Empty;
                    // Black's row sits at y = 130 + 60b and white's at 670 − 60w, so the two meet
                    // when b + w = 9. Taking a point from the loser keeps b + w at no more than 8,
                    // which leaves the rows at least 60 px apart. Example: w becomes 5 with b = 4,
                    // and 4 ≥ 4 lowers b to 3.
                    if (gameInfo.blackScore > 0 && gameInfo.blackScore >= (9 - gameInfo.whiteScore))
                        gameInfo.blackScore -= 1;
                }
                
                // The same rule applies in reverse when black wins the round: white loses a point
                // if the total would place the rows on top of each other.
                if (whiteCoins.Count == 0 && blackCoins.Count > 0)
                {
                    gameInfo.blackScore += 1;
                    gameInfo.roundOver = true;
                    gameProgress = p1roundwin;
                    lastPlayBy = string.Empty;
                    if (gameInfo.whiteScore > 0 && gameInfo.whiteScore >= (9 - gameInfo.blackScore))
                        gameInfo.whiteScore -= 1;
                }

                // One shot can knock off the last coins of both sides. Nobody scores, but the round
                // is over, so the top-right square starts the next one.
                if (whiteCoins.Count == 0 && blackCoins.Count == 0)
                {
                    // No banner is set here, so gameProgress keeps whatever it last held.
                    gameInfo.roundOver = true;
                    lastPlayBy = string.Empty;
                }
            }

            // Nine points wins the game. This check runs on every tick, and setting gameOver stops
            // the round flow until the new-game square is tapped.
            if ((gameInfo.whiteScore == 9) && (gameInfo.blackScore < 9))
            {
                gameInfo.boardWinner = "GREEN WIN!";
                gameProgress = p2gamewin;
                gameInfo.gameOver = true;
                lastPlayBy = string.Empty;
            }
            if ((gameInfo.whiteScore < 9) && (gameInfo.blackScore == 9))
            {
                gameInfo.boardWinner = "RED WIN!";
                gameProgress = p1gamewin;
                gameInfo.gameOver = true;
                lastPlayBy = string.Empty;
            }
        }
        #endregion
	}
    #region GameInfo class
    /// <summary>
    /// Plain store for scores and round state. Only whiteScore, blackScore, gameOver, roundOver,
    /// boardWinner and roundId are written by the page.
    /// </summary>
    public class GameInfo
    {
        public int whiteScore
        {
            get;
            set;
        }
        public int blackScore
        {
            get;
            set;
        }
        public int roundId
        {
            get;
            set;
        }
        public string boardId
        {
            get;
            set;
        }
        public string boardWinner
        {
            get;
            set;
        }
        public bool gameOver
        {
            get;
            set;
	    }

        public bool roundOver
        {
            get;
            set;
        }

        /// <summary>
        /// Not set by the constructor, so it stays 0.
        /// </summary>
        public int totalRounds
        {
            get;
            set;
        }

        /// <summary>
        /// Copies each argument into the property of the same meaning, in the order given.
        /// </summary>
        public GameInfo(int _whitescore, int _blackscore, int _roundid, string _boardid, string _boardwinner, bool _gameover, bool _roundover)
        {
            this.whiteScore = _whitescore;
            this.blackScore = _blackscore;
            this.roundId = _roundid;
            this.boardId = _boardid;
            this.boardWinner = _boardwinner;
            this.gameOver = _gameover;
            this.roundOver = _roundover;
        }
    }
    #endregion
}
