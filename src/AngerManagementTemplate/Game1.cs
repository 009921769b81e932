/*
 * Runs a brick-breaking game inside an XNA Game subclass, with a screen state machine of intro,
 * menu, anger meter, credits and play. Update saves last frame's keyboard and pad states before
 * reading new ones, so CheckInput can report fresh presses, then dispatches on CurrentGameState;
 * Draw clears to a slowly cycling colour and dispatches the same way. CurrentGameState changes
 * only through ActivateTransition, whose sliding overlay swaps the state partway across and holds
 * the menu and game updates while it runs. LoadContent loads only the intro image at once and
 * queues everything else on IntroThread, which sets EverythingLoaded when done. The anger meter
 * sets AngerLevel, which decides which random handicaps play may apply to the ball and paddle.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using ParticleEffects;
using MonkeyPartSplatter;
using WelleLix;
using Lotus.Threading;


namespace AngerManagementTemplate
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        /// <summary>
        /// Added to Components in the constructor; the Guide and Gamer.SignedInGamers calls in the
        /// purchase, sign-in and message code need gamer services running.
        /// </summary>
        GamerServicesComponent GamerServices;

        ParticleEmitter emitter;
        /// <summary>
        /// Set once UpdateEmitter has built emitter; the emitter is created lazily there because
        /// its constructor takes the frame's GameTime.
        /// </summary>
        bool bInitialized;

        Texture2D BulletExplosion;
        Texture2D RockExplosion;
        Texture2D ShipExplosion;
        double Score = 0;
        bool EverythingLoaded = false;
        
        //Colors
        float R = 1.0f;
        float G = 0.0f;
        float B = 0.0f;
        /// <summary>
        /// Direction of the UpdateColor sweep: true while channels rise, false while they fall.
        /// </summary>
        bool colorUp = false;
        /// <summary>
        /// Recomputed every Update from R, G and B; Draw clears the back buffer with it before any
        /// screen is drawn.
        /// </summary>
        Color VariableColor;
        Color InverseVariableColor; 

        //States
        KeyboardState KS;
        /// <summary>
        /// Previous frame's keyboard state; Update copies KS here before reading a new one, so
        /// CheckInput(Keys) sees a key as pressed only on the frame it goes down.
        /// </summary>
        KeyboardState LKS;
        GamePadState GS;
        /// <summary>
        /// Same previous-frame copy for the first player's pad, used by the gamepad CheckInput
        /// overload.
        /// </summary>
        GamePadState LGS;

        /// <summary>
        /// Second pad's states, read only while MultiPlayer is set.
        /// </summary>
        GamePadState GS2;
        GamePadState LGS2;
        /// <summary>
        /// Pad used for all first-player input and rumble; it is PlayerIndex.One by default, and
        /// UpdateIntro replaces it with whichever pad pressed Start.
        /// </summary>
        PlayerIndex firstPlayerIndex;
        PlayerIndex secondPlayerIndex;

        enum GameState { Intro, Menu, AngerMeter, Credits, Game };
        /// <summary>
        /// Set by the anger meter to 0 through 5; UpdateAnger checks it before allowing the
        /// stronger handicaps. It starts at 5, so every handicap is allowed until the meter has
        /// run.
        /// </summary>
        int AngerLevel = 5;

        public enum PauseState { HowToPlay, Win, Lose, Pause };

        Texture2D WinScreen;
        Texture2D LoseScreen;
        Texture2D PauseScreen;
        Texture2D HowToPlay;


        /// <summary>
        /// Pools of MovieInstance objects; the Add methods reuse the first instance whose done flag
        /// is set, and nothing plays when all of them are busy.
        /// </summary>
        List<MovieInstance> BulletExplosions = new List<MovieInstance>();
        List<MovieInstance> RockExplosions = new List<MovieInstance>();
        List<MovieInstance> ShipExplosions = new List<MovieInstance>();
        /// <summary>
        /// Current level from 1. It sets the row count and special-brick spacing in ReloadBricks,
        /// and reaching 5 in ChangeLevel shows the win screen.
        /// </summary>
        int Level = 1;
        int TimeMultiplier = 10000;
        Color ScoreColor = Color.Black;
        SpriteFont spriteFont;

        Texture2D Border;
        /// <summary>
        /// Only UpdateTransition assigns this, partway through a transition.
        /// </summary>
        GameState CurrentGameState = GameState.Intro;


        bool Paused = false;
        bool MultiPlayer = false;
        /// <summary>
        /// Chooses which overlay is drawn and which inputs apply while Paused is true.
        /// </summary>
        PauseState currentPauseState = PauseState.HowToPlay;
        /// <summary>
        /// Set by UpdateTransition on entering Game; the next UpdateActualGame then pauses on the
        /// how-to-play screen.
        /// </summary>
        bool PlayGameFirstRun=false;
        /// <summary>
        /// When false, the how-to-play screen ignores input for one frame and then sets it back to
        /// true.
        /// </summary>
        bool OkCheckInput = true;

        //Game Items

        Ball ball;
        Texture2D BallTexture;

        Paddle paddle;
        Texture2D PaddleTexture;

        List<Brick> Bricks = new List<Brick>();
        Texture2D BrickTexture;

        /// <summary>
        /// Toggled on every UpdateArrowTrail call, so ActivateArrowTrail adds a trail segment only
        /// on alternate game frames.
        /// </summary>
        bool ArrowTrailActive = false;
        List<ArrowTrail> Trails = new List<ArrowTrail>();

        Texture2D BackgroundTexture;
        SoundEffect HitPaddle;
        SoundEffect HitBrick;
        SoundEffect Lose;

        /// <summary>
        /// Remaining misses. The lose screen appears once a miss takes it below zero, so a fresh
        /// game allows ten misses and ends on the eleventh.
        /// </summary>
        int Lives = 10;
        Texture2D LifeIcon;

        /// <summary>
        /// Once set, it stays set for the rest of the run; UpdateAnger then keeps clearing
        /// handicaps but never rolls new ones.
        /// </summary>
        bool Cheating = false;
        /// <summary>
        /// Frames left until the current handicap ends and UpdateAnger rolls another.
        /// </summary>
        int AngerCount = 0;

        /// <summary>
        /// Two separate swarms of wall-bouncing balls: Clones grows to clonesCount and Clone to
        /// cloneCount, and each moves and draws only while its own flag is set.
        /// </summary>
        bool ClonesActive = false;
        List<Ball> Clones = new List<Ball>();
        List<Ball> Clone = new List<Ball>();
        int clonesCount = 20;
        int cloneCount = 5;
        bool CloneActive = false;

        /// <summary>
        /// Playfield in screen pixels: 880 by 500 at (200,150), so it spans x 200 to 1080 and y 150
        /// to 650. Being static, it is read directly by the nested Ball.Reset and
        /// Paddle.CheckAgainstField.
        /// </summary>
        static Rectangle FieldRectangle = new Rectangle(200, 150, 880, 500);
        Texture2D ArrowTrailTexture;
        Texture2D PartTexture;
        Texture2D BloodTexture;
        List<BodyPartExplosion> PartExplosions = new List<BodyPartExplosion>();
        float PartExplosionScale = .5f;
        /// <summary>
        /// Screen-sized target that finished splatters are baked into; after the first bake it
        /// becomes BackgroundTexture.
        /// </summary>
        RenderTarget2D BackgroundRender;

        //AngerMeter Vars
        float ArrowRotation = 0;
        /// <summary>
        /// When true, the next UpdateAngerMeter puts the dial back at .35; UpdateTransition sets it
        /// again when the meter is left.
        /// </summary>
        bool AngerMeterFirstRun = true;
        Texture2D AngerMeterBackground;
        Texture2D AngerMeterTrialBackground;
        Texture2D AngerArrow;
        /// <summary>
        /// Dial position from 0 to 1. It drives rumble strength, the sound's pitch, the arrow angle
        /// and AngerLevel.
        /// </summary>
        float currentVib;
        /// <summary>
        /// Shared random source for brick looks, handicap rolls, clone speeds and arrow jitter.
        /// </summary>
        Random RockRand = new Random();
        float ArrowRotationOffset = -.94536f;
        /// <summary>
        /// Blink counter for the trial overlay on the meter, counted down once per Draw.
        /// </summary>
        int AngerMeterTrialCount = 0;
        float OOpitch;
        /// <summary>
        /// Random sign, +1 or -1, picked on each meter update to set the direction of the arrow's
        /// jitter.
        /// </summary>
        int minusVal;
        SoundEffectInstance OOinst;
        SoundEffect OO;

        //Intro and Loading
        ManagedThread IntroThread = new ManagedThread(3); //Load sound and shit
        Texture2D IntroScreen;

        //MainMenu
        List<MenuOption> MainMenuOptions = new List<MenuOption>();
        /// <summary>
        /// Index into MainMenuOptions; moving up or down wraps around both ends.
        /// </summary>
        int MainMenuSelectedIndex = 0;
        Texture2D MenuBackground;
        SoundEffect MenuClick;
        SoundEffect MenuSelect;
        Texture2D QuitScreenTrial;
        Texture2D QuitScreen;
        Song MainTheme;
        /// <summary>
        /// True while the quit confirmation is shown; it replaces normal menu input.
        /// </summary>
        bool ExitMode = false;
        bool find2Player=false;
        SoundEffect MenuSoundOff;
        SoundEffectInstance MenuFutureIntro;
        /// <summary>
        /// Makes the next UpdateMenu restart the menu sound sequence; it is set whenever a
        /// transition leaves the menu or heads back to it.
        /// </summary>
        bool MainMenuFirstRun = true;
        Texture2D SignInNotification;//BuyScreen
        /// <summary>
        /// Counter since the menu was entered; the theme starts when it reaches 400.
        /// </summary>
        int SongDelayCount=0;
        Color MainMenuColor = Color.Red;
        Color MainMenuSelectedColor = Color.White;
        /// <summary>
        /// Makes DrawBuyScreen show the sign-in image until signInCount runs out.
        /// </summary>
        bool DisplaySignInNotification = false;
        /// <summary>
        /// Draw calls left for the sign-in image; put back to 120 when the image hides.
        /// </summary>
        int signInCount = 120;
        Texture2D CreditsScreen;

        //Transition 
        GameState TransitionNextState;
        Texture2D TransitionTexture;
        /// <summary>
        /// While true, Update and Draw run the transition on top of the current screen, and the
        /// menu and game screens stop updating.
        /// </summary>
        bool TransitionActive = false;
        /// <summary>
        /// Left edge of the sliding transition image; ActivateTransition moves it to -1700 and
        /// UpdateTransition adds 10 a frame.
        /// </summary>
        float TransitionX = -1280;

        //Boise facts
        List<string> BoiseFacts = new List<string>();
        /// <summary>
        /// Index of the fact shown on the transition; GetSuperBoiseFact advances it on each
        /// ActivateTransition.
        /// </summary>
        int factIndex = 0;


        /// <summary>
        /// Asks for a 1280 by 800 back buffer, matching the full-screen images drawn at the origin
        /// and the 640,400 centre used by DrawBuyScreen, and registers gamer services as a
        /// component.
        /// </summary>
        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferHeight = 800;
            graphics.PreferredBackBufferWidth = 1280;
            Content.RootDirectory = "Content";

            GamerServices = new GamerServicesComponent(this);
            Components.Add(GamerServices);
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }
        //Load Content methods
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // Only the intro image loads here, so the intro can be drawn at once; everything else
            // is queued on IntroThread.
            LoadIntro();
            IntroThread.AddTask(new ThreadTask(LoadEverythingElse));
        }

        /// <summary>
        /// Runs on IntroThread. EverythingLoaded is set only after every loader has returned, and
        /// UpdateIntro waits for it before accepting any input.
        /// </summary>
        private void LoadEverythingElse()
        {
            LoadActualGame();
            LoadMenu();
            LoadCredits();
            LoadAngerMeter();
            LoadTransition();
            EverythingLoaded = true;
        }

        protected override void UnloadContent()
        {
        }


        /// <summary>
        /// Starts play over from level 1 with a fresh brick layout and ten lives; the ball,
        /// handicaps and background are left as they are.
        /// </summary>
        private void ResetGame()
        {
            Level = 1;
            ReloadBricks();
            Lives = 10;
        }

        //Movie Instances
        private void UpdateEmitter(GameTime gameTime)
        {
            // Builds the emitter on the first call with the current GameTime, then puts its origin
            // at Vector2.Zero and advances it on every call.
            if (!bInitialized)
            {
                emitter = new ParticleEmitter(Content, ref gameTime, new Vector2(400, 500));
                bInitialized = true;
            }

            emitter.v2Origin = Vector2.Zero;

            emitter.Update(Content, ref gameTime);
        }
        /// <summary>
        /// Loads both explosion sheets and fills the rock pool with five instances sharing one
        /// texture, so at most five rock explosions can play at once.
        /// </summary>
        void LoadMovieInstances()
        {
            BulletExplosion = Content.Load<Texture2D>("Game/BulletExplosion");
            RockExplosion = Content.Load<Texture2D>("Game/DirtExplosion3");


            RockExplosions.Add(new MovieInstance(9, 4, ref RockExplosion, true));
            RockExplosions.Add(new MovieInstance(9, 4, ref RockExplosion, true));
            RockExplosions.Add(new MovieInstance(9, 4, ref RockExplosion, true));
            RockExplosions.Add(new MovieInstance(9, 4, ref RockExplosion, true));
            RockExplosions.Add(new MovieInstance(9, 4, ref RockExplosion, true));
        }
        /// <summary>
        /// Starts the first idle instance at Pos; setting i to Count ends the loop after one
        /// activation.
        /// </summary>
        private void AddShipExplosion(Vector2 Pos)
        {
            for (int i = 0; i < ShipExplosions.Count; i++)
            {
                if (ShipExplosions[i].done)
                {
                    ShipExplosions[i].Activate(Pos, 1);
                    i = ShipExplosions.Count;
                }
            }
        }
        /// <summary>
        /// Same first-idle search as AddShipExplosion, over the bullet pool.
        /// </summary>
        private void AddBulletExplosion(Vector2 Pos)
        {
            for (int i = 0; i < BulletExplosions.Count; i++)
            {
                if (BulletExplosions[i].done)
                {
                    BulletExplosions[i].Activate(Pos, 1);
                    i = BulletExplosions.Count;
                }
            }
        }
        /// <summary>
        /// Same first-idle search over the rock pool; CheckBrickBall calls it with a destroyed
        /// brick's centre.
        /// </summary>
        private void AddRockExplosion(Vector2 Pos)
        {
            for (int i = 0; i < RockExplosions.Count; i++)
            {
                if (RockExplosions[i].done)
                {
                    RockExplosions[i].Activate(Pos, 3);
                    i = RockExplosions.Count;
                }
            }
        }
        /// <summary>
        /// Advances only instances still playing; finished ones stay idle in their pools until an
        /// Add method reuses them.
        /// </summary>
        private void UpdateMovieInstances(GameTime gameTime)
        {
            for (int i = 0; i < ShipExplosions.Count; i++)
            {
                if (!ShipExplosions[i].done)
                    ShipExplosions[i].Update(gameTime);
            }
            for (int i = 0; i < BulletExplosions.Count; i++)
            {
                if (!BulletExplosions[i].done)
                    BulletExplosions[i].Update(gameTime);
            }
            for (int i = 0; i < RockExplosions.Count; i++)
            {
                if (!RockExplosions[i].done)
                    RockExplosions[i].Update(gameTime);
            }
        }
        /// <summary>
        /// Called inside DrawField's open SpriteBatch, so explosions layer above the bricks and
        /// below the paddle and ball.
        /// </summary>
        private void DrawMovieInstances()
        {
            for (int i = 0; i < ShipExplosions.Count; i++)
            {
                if (!ShipExplosions[i].done)
                    spriteBatch.Draw(ShipExplosions[i].Sprite,ShipExplosions[i].destinationRect,ShipExplosions[i].sourceRect,Color.White);
            }
            for (int i = 0; i < BulletExplosions.Count; i++)
            {
                if (!BulletExplosions[i].done)
                    spriteBatch.Draw(BulletExplosions[i].Sprite, BulletExplosions[i].destinationRect, BulletExplosions[i].sourceRect, Color.White);
            }
            for (int i = 0; i < RockExplosions.Count; i++)
            {
                if (!RockExplosions[i].done)
                    spriteBatch.Draw(RockExplosions[i].Sprite, RockExplosions[i].destinationRect, RockExplosions[i].sourceRect, Color.White);
            }
        }

        void UpdateGame()
        {
            

        }


        //SceneManagement
        public void UpdateColor()
        {
            //Updates the variable color
            if (colorUp)
            {
                // Moves one channel at a time by .001 a frame: rising fills R, then G, then B up
                // to 1, and falling empties R, then G, then B down to 0, each channel taking about
                // a thousand frames. Starting from red with colorUp false, R falls first, the
                // sweep then turns upward to white, and then falls back to black.
                if (R < 1)
                {
                    R += .001f;
                }
                else if (G < 1)
                    G += .001f;
                else if (B < 1)
                {
                    B += .001f;
                }
                else
                {
                    colorUp = false;
                }
            }
            else
            {
                if (R > 0)
                {
                    R -= .001f;
                }
                else if (G > 0)
                    G -= .001f;
                else if (B > 0)
                {
                    B -= .001f;
                }
                else
                {
                    colorUp = true;
                }
            }

            VariableColor = new Color(R, G, B);

            // Each channel is subtracted from 1, so red (1,0,0) gives cyan (0,1,1).
            InverseVariableColor = new Color(1-R,1-G,1-B);
        }

        /// <summary>
        /// True only on the frame the button goes down, given this frame's and last frame's states;
        /// holding the button does not repeat it.
        /// </summary>
        private bool CheckInput(Buttons Button,ref GamePadState Current,ref GamePadState Last)
        {
            return Current.IsButtonDown(Button) && Last.IsButtonUp(Button);
        }

        /// <summary>
        /// Keyboard version, reading the KS and LKS fields that Update refreshes.
        /// </summary>
        private bool CheckInput(Keys Key)
        {
            return KS.IsKeyDown(Key) && LKS.IsKeyUp(Key);
        }

        protected override void Update(GameTime gameTime)
        {
            UpdateColor();
            // Last frame's states are saved before the new ones are read; saving after reading
            // would make both states equal, and CheckInput would never fire.
            LKS = KS;
            KS = Keyboard.GetState();

            LGS = GS;
            GS = GamePad.GetState(firstPlayerIndex);
            // The second pad is polled only in multiplayer, so GS2 and LGS2 keep their old values
            // otherwise.
            if (MultiPlayer)
            {
                LGS2 = GS2;
                GS2 = GamePad.GetState(secondPlayerIndex);
            }
            
            // Menu and Game freeze while a transition slides, so a press during the slide cannot
            // start another action there; Intro, AngerMeter and Credits keep updating.
            switch (CurrentGameState)
            {
                case GameState.Intro:
                    UpdateIntro();
                    break;
                case GameState.Menu:
                    if(!TransitionActive)
                        UpdateMenu(gameTime);
                    break;
                case GameState.AngerMeter:
                    UpdateAngerMeter(gameTime);
                    break;
                case GameState.Credits:
                    UpdateCredits();
                    break;
                case GameState.Game:
                    if(!TransitionActive)
                        UpdateActualGame(gameTime);
                    break;
            }


            // The transition runs after the screen update, so a screen that calls
            // ActivateTransition this frame has its overlay moved on the same frame.
            if (TransitionActive)
                UpdateTransition(gameTime);
            base.Update(gameTime);
        }

        

        // LoadContent Game
        private void LoadActualGame()
        {
            WinScreen = Content.Load<Texture2D>("Game/WinScreen");
            LoseScreen = Content.Load<Texture2D>("Game/YouLose");
            PauseScreen = Content.Load<Texture2D>("Game/PauseMenu");
            HowToPlay = Content.Load<Texture2D>("Game/HowToPlay");

            LoadField();
            LoadPartExplosions();
            // Loaded on IntroThread, this font is also used by the menu, the intro prompt and the
            // transition facts.
            spriteFont = Content.Load<SpriteFont>("Basic/IceAge");
            LoadClones();
            LoadMovieInstances();
            
        }
        //Update Game

        private void UpdateActualGame(GameTime gameTime)
        {
            // First frame after entering Game: pause on the how-to-play overlay and create the
            // emitter.
            if (PlayGameFirstRun)
            {
                currentPauseState = PauseState.HowToPlay;
                Paused = true;
                PlayGameFirstRun = false;
                OkCheckInput=false;
                UpdateEmitter(gameTime);
            }
            // Explosion animations keep playing under the pause overlays.
            UpdateMovieInstances(gameTime);

            // Clears any rumble left over, such as the anger meter's.
            GamePad.SetVibration(firstPlayerIndex,0,0);
            if (!Paused)
            {
                // Order of a running frame: emitter, field movement and collisions, pause and
                // level checks, handicaps, then body-part explosions.
                UpdateEmitter(gameTime);
                UpdateField();
                UpdateGameLogistics();
                UpdateAnger();
                UpdatePartExplosions();
            }
            else
            {
                switch (currentPauseState)
                {
                    // OkCheckInput is false on the first paused frame, so the confirm check starts
                    // one frame later; A or Enter then starts play from level 1.
                    case PauseState.HowToPlay:
                        if (OkCheckInput)
                        {
                            if (CheckInput(Buttons.A, ref GS, ref LGS) || CheckInput(Keys.Enter))
                            {
                                Paused = false;
                                ResetGame();
                            }
                            
                        }
                        else
                            OkCheckInput = true;
                        break;
                    case PauseState.Win:
                    // Win and Lose share one handler: A or Enter replays from level 1, and B
                    // slides back to the menu.
                    case PauseState.Lose:
                        if (CheckInput(Buttons.A, ref GS, ref LGS) || CheckInput(Keys.Enter))
                        {
                            ResetGame();
                            Paused = false;
                        }
                        if (CheckInput(Buttons.B, ref GS, ref LGS) || CheckInput(Keys.B))
                        {
                            ActivateTransition(GameState.Menu);
                            MainMenuFirstRun = true;
                            // Paused is cleared before leaving, but Update skips this method while
                            // the transition runs, so play does not resume underneath; the field
                            // is drawn without the overlay until the state swaps.
                            Paused = false;
                        }
                        // Polled on every paused frame of these screens; Y on any pad opens the
                        // message composer.
                        TellAFriend();
                        break;
                    case PauseState.Pause:
                        // In the pause menu, B or Enter resumes, A or keyboard B goes to the menu,
                        // and X or keyboard X restarts.
                        if (CheckInput(Buttons.B, ref GS, ref LGS) || CheckInput(Keys.Enter))
                        {
                            Paused = false;
                        }
                        if (CheckInput(Buttons.A, ref GS, ref LGS) || CheckInput(Keys.B))
                        {
                            ActivateTransition(GameState.Menu);
                            MainMenuFirstRun = true;
                            Paused = false;
                        }
                        if (CheckInput(Buttons.X, ref GS, ref LGS) || CheckInput(Keys.X))
                        {
                            ResetGame();
                            Paused = false;
                        }
                        TellAFriend();
                        break;
                }
            }
            
        }
       
        void DrawActualGame(GameTime gameTime)
        {
            // Baking finished splatters switches render targets and runs its own Begin and End, so
            // it has to happen before this method's SpriteBatch.Begin, since SpriteBatch calls
            // cannot be nested.
            PreDrawExplosions();
            
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            

            DrawField();

            // Pause overlays are full-screen images drawn last, over the field.
            if (Paused)
            {
                switch (currentPauseState)
                {
                    case PauseState.HowToPlay:
                        spriteBatch.Draw(HowToPlay, Vector2.Zero, Color.White);
                        break;
                    case PauseState.Win:
                        spriteBatch.Draw(WinScreen, Vector2.Zero, Color.White);
                        break;
                    case PauseState.Lose:
                        spriteBatch.Draw(LoseScreen, Vector2.Zero, Color.White);
                        break;
                    case PauseState.Pause:
                        spriteBatch.Draw(PauseScreen, Vector2.Zero, Color.White);
                        break;
                }
            }
            
        

            spriteBatch.End();
        }
        //Ball Methods
        private void UpdateBall()
        {
            // While waiting on the paddle, the ball's top-left follows the paddle centre 20 px
            // above the paddle's top; only pad A launches it, keeping the upward Speed of (0,-5)
            // that Reset gave it.
            if (ball.OnPaddle)
            {
                ball.UpdateOnPaddle(new Vector2(paddle.XCenter, paddle.PositionRectangle.Y - 20));
                if (CheckInput(Buttons.A, ref GS, ref LGS))
                {
                    ball.OnPaddle = false;
                }
            }
            else
            {
                ball.Update();
            }
            // The trail uses the ball's centre and its heading from Atan2(x, -y), so straight up
            // gives 0 and moving right gives Pi/2.
            ActivateArrowTrail((float)Math.Atan2(ball.Speed.X, -ball.Speed.Y), ball.Position + ball.Offset);
            // A main ball past the bottom edge costs a life: it goes back onto the paddle and
            // every handicap is cleared. Lives starts at 10, so the lose screen appears when the
            // eleventh miss takes it to -1.
            if (ball.Dead)
            {
                ball.Reset();
                ResetAngerStuff();
                Lives--;
                Lose.Play();
                if (Lives < 0)
                {
                    Paused = true;
                    currentPauseState = PauseState.Lose;
                }
            }
        }

        //Brick Methods
        private void LoadBrick()
        {
            BrickTexture = Content.Load<Texture2D>("Game/CloneBrick");
            ReloadBricks();
        }
        private void ReloadBricks()
        {
            // Clears the old layout first, so bricks still standing when ResetGame calls this are
            // dropped.
            Bricks.Clear();

            // Eleven 80 by 20 bricks fill the 880 px field width; the rows start 50 px below the
            // field top, at y 200.
            Point BrickSize = new Point(80, 20);
            Point StartPoint = new Point(FieldRectangle.X,FieldRectangle.Y+50);

            int CloneBricks=0;
            int RockBricks=0;
            // Rows: 2 at level 1, 4 at level 2, up to 8 at level 4, and never more than 10.
            for (int j = 0; j < Math.Min(10,Level*2); j++)
            {
                for (int i = 0; i < (11); i++)
                {
                    // Two counters run across the whole layout: every (10 - Level)th brick gets
                    // health 2 and every (23 - 2*Level)th gets health 3, with the health-2 test
                    // taking precedence. At level 1 the targets are 9 and 21, so of 22 bricks,
                    // bricks 9 and 18 get health 2 and brick 21 gets health 3.
                    CloneBricks++;
                    RockBricks++;
                    if (CloneBricks == 10-Level)
                    {
                        CloneBricks = 0;
                        // The source rectangle picks one of three 20 px rows of the brick texture
                        // at random; Next(0,3) returns 0, 1 or 2.
                        Bricks.Add(new Brick(new Rectangle(StartPoint.X + i * BrickSize.X, StartPoint.Y + j * BrickSize.Y, BrickSize.X, BrickSize.Y),
                        new Rectangle(0, BrickSize.Y * RockRand.Next(0, 3), BrickSize.X, BrickSize.Y),2));
                                            }
                    else if (RockBricks == 23-(Level*2))
                    {
                        RockBricks = 0;
                        Bricks.Add(new Brick(new Rectangle(StartPoint.X + i * BrickSize.X, StartPoint.Y + j * BrickSize.Y, BrickSize.X, BrickSize.Y),
                            new Rectangle(0, BrickSize.Y * RockRand.Next(0, 3), BrickSize.X, BrickSize.Y),3));
                    }
                    else
                    {
                        Bricks.Add(new Brick(new Rectangle(StartPoint.X + i * BrickSize.X, StartPoint.Y + j * BrickSize.Y, BrickSize.X, BrickSize.Y),
                        new Rectangle(0, BrickSize.Y * RockRand.Next(0, 3), BrickSize.X, BrickSize.Y),1));
                    }
                }
            }
        }
        private void DrawBricks()
        {
            foreach (Brick Block in Bricks)
            {
                // The tint shows remaining health: white for 1, red for 2, blue for 3, so a blue
                // brick turns red and then white as it is hit.
                switch (Block.Health)
                {
                    case 1:
                        spriteBatch.Draw(BrickTexture, Block.BrickRectangle, Block.SourceRectangle, Color.White);
                        break;
                    case 2:
                        spriteBatch.Draw(BrickTexture, Block.BrickRectangle, Block.SourceRectangle, Color.Red);
                        break;
                    case 3:
                        spriteBatch.Draw(BrickTexture, Block.BrickRectangle, Block.SourceRectangle, Color.Blue);
                        break;
                }
            }
        }

        //Field Methods
        private void LoadField()
        {
            LifeIcon = Content.Load<Texture2D>("Game/LifeIcon");
            HitPaddle = Content.Load<SoundEffect>("Game/A1Pong");
            HitBrick = Content.Load<SoundEffect>("Game/A1Hit");
            Lose = Content.Load<SoundEffect>("Game/A1Miss");
            Border = Content.Load<Texture2D>("Game/Main");
            // Border is the plain background; BackgroundTexture starts as it and switches to the
            // splatter render target after the first bake.
            BackgroundTexture = Border;

            BallTexture = Content.Load<Texture2D>("Game/Ball");
            // The ball and paddle are built only after their textures load, because their
            // constructors size themselves from the texture.
            ball = new Ball(BallTexture, FieldRectangle);

            PaddleTexture = Content.Load<Texture2D>("Game/Paddle");
            paddle = new Paddle(PaddleTexture, FieldRectangle);

            LoadBrick();
            LoadArrowTrail();
        }
        private void UpdateField()
        {
            // The ball moves first, then the paddle, then collisions are tested against both new
            // positions.
            UpdateBall();
            // The paddle reads only the first pad's state here.
            paddle.Update(ref GS);
            UpdateArrowTrail();


            CheckBallPaddle();
            CheckBrickBall();
        }
        private void DrawField()
        {
            // Draw order sets layering in the deferred batch: background with baked splatter, the
            // lives row, live splatters, bricks, explosions, paddle, ball, trails and the clones
            // on top.
            spriteBatch.Draw(BackgroundTexture, Vector2.Zero, Color.White);

            spriteBatch.DrawString(spriteFont, "Lives ", new Vector2(FieldRectangle.X + 10, FieldRectangle.Y + 5), Color.Red);
            for (int i = 0; i < Lives; i++)
            {
                // Life icons run 65 px apart from x 300; nothing is drawn when Lives is zero or
                // negative.
                spriteBatch.Draw(LifeIcon, new Vector2(FieldRectangle.X + 100, FieldRectangle.Y + 5) + new Vector2(i * 65, 0), Color.White);
            }
            // 4 - Level counts down from 3 at level 1 to 0 at level 4, drawn just below the field
            // at y 650.
            spriteBatch.DrawString(spriteFont, "Levels Left " + (4 - Level).ToString(), new Vector2(FieldRectangle.X, FieldRectangle.Y + FieldRectangle.Height), Color.Yellow);

            DrawPartExplosions();
            DrawBricks();
            DrawMovieInstances();

            paddle.Draw(ref spriteBatch);
            ball.Draw(ref spriteBatch);
            DrawArrowTrail();

            if (ClonesActive)
            {
                DrawClones();
            }
            if (CloneActive)
            {
                DrawClone();
            }
        }

        //Game Logic Methods
        private void CheckBallPaddle()
        {
            // On contact the ball is always sent upward, and its X speed changes by a tenth of its
            // centre's offset from the paddle centre in whole pixels: 35 px to the right adds 3,
            // and offsets within 9 px either side add nothing because the int division truncates.
            // Ball.Update clamps the result to ±10.
            if (paddle.PositionRectangle.Intersects(ball.CollisionRectangle))
            {

                ball.Speed.Y = -Math.Abs(ball.Speed.Y);

                ball.Speed.X += (ball.XCenter - paddle.XCenter) / 10;

                HitPaddle.Play();
            }
        }
        private void CheckBrickBall()
        {
            // Every brick the ball overlaps this frame loses one health, and a brick at zero is
            // removed, with body-part and rock explosions at its centre and the hit sound.
            bool Bounced = false;
            for (int i = 0; i < Bricks.Count; i++)
            {
                if (ball.CollisionRectangle.Intersects(Bricks[i].BrickRectangle))
                {
                    Bricks[i].Health--;
                    if (Bricks[i].Health == 0)
                    {
                        AddPartExplosion(Bricks[i].Position);
                        AddRockExplosion(Bricks[i].Position);
                        Bricks.RemoveAt(i);
                        // The next brick has moved down to index i.
                        i--;
                        HitBrick.Play();
                    }
                    // One bounce a frame, however many bricks the ball overlaps.
                    if (!Bounced)
                        ball.Speed.Y *= -1;
                    Bounced = true;
                }
            }
        }

        //Effects
        private void LoadArrowTrail()
        {
            ArrowTrailTexture = Content.Load<Texture2D>("Game/ArrowTrail");

            // A fixed pool of 100 segments; when all are in use, ActivateArrowTrail adds nothing.
            for (int i = 0; i < 100; i++)
            {
                Trails.Add(new ArrowTrail(ArrowTrailTexture));
            }
        }
        private void UpdateArrowTrail()
        {
            // The toggle happens after UpdateBall has already tried to add a segment this frame
            // and before UpdateAnger adds the clones' segments, so the ball and the clones add
            // theirs on alternate frames.
            ArrowTrailActive = !ArrowTrailActive;
            foreach (ArrowTrail Trail in Trails)
            {
                if (Trail.InUse)
                {
                    Trail.Update();
                }
            }
        }

        private void DrawArrowTrail()
        {
            foreach (ArrowTrail Trail in Trails)
            {
                if (Trail.InUse)
                {
                    Trail.Draw(ref spriteBatch);
                }
            }
        }

        private void ActivateArrowTrail(float Rotation, Vector2 Position)
        {
            if (ArrowTrailActive)
            {
                // Reuses the first free segment; setting i to Count stops the loop after one.
                for (int i = 0; i < Trails.Count; i++)
                {
                    if (!Trails[i].InUse)
                    {
                        Trails[i].Reset(Rotation, ref Position);
                        i = Trails.Count;
                    }
                }
            }
        }

        //GameLogistics
        private void UpdateGameLogistics()
        {
            UpdateCheats();

            GamePad.SetVibration(firstPlayerIndex, 0,0);
            // A pad that drops out pauses the game on the pause menu.
            if (!GamePad.GetState(firstPlayerIndex).IsConnected)
            {
                Paused = true;

                currentPauseState = PauseState.Pause;
            }
            // Back, Start or B pause. The same B press does not also resume, since on the next
            // frame CheckInput sees B already down in LGS.
            if (CheckInput(Buttons.Back, ref GS, ref LGS) || CheckInput(Buttons.Start, ref GS, ref LGS)||CheckInput(Buttons.B,ref GS,ref LGS))
            {
                Paused = true;

                currentPauseState = PauseState.Pause;
            }
            // Clearing every brick moves to the next level at once.
            if (Bricks.Count == 0)
            {
                ChangeLevel();
            }
        }

        private void ChangeLevel()
        {
            // Level 5 follows clearing level 4 and shows the win screen; the bricks and ball are
            // rebuilt either way.
            Level++;
            if (Level == 5)
            {
                Paused = true;
                currentPauseState = PauseState.Win;
            }
            ReloadBricks();
            ball.Reset();

            BackgroundTexture = Border;
        }

        private void UpdateCheats()
        {
            // All three inputs must be newly pressed on the same frame, since each CheckInput is
            // true only on its own press frame.
            if (CheckInput(Buttons.DPadDown, ref GS, ref LGS))
            {
                if (CheckInput(Buttons.LeftThumbstickLeft, ref GS, ref LGS))
                {
                    if (CheckInput(Buttons.RightTrigger, ref GS, ref LGS))
                    {
                        Cheating = true;
                    }
                }
            }
        }

        /// <summary>
        /// Turns off every lasting handicap. The clone lists keep their balls, which only stop
        /// moving and drawing until their flag is set again.
        /// </summary>
        private void ResetAngerStuff()
        {
            paddle.Reversed = false;
            paddle.Shown = true;

            ball.Slow = false;
            ball.fast=false;
            paddle.slow = false;
            paddle.fast = false;

            ClonesActive = false;
            CloneActive = false;
        }
        private void UpdateAnger()
        {
            // AngerCount falls by one on each unpaused frame; below zero, handicaps are cleared
            // and a new one is rolled with a default length of 250 to 399 frames, since Next
            // excludes its upper bound.
            AngerCount--;
            if (AngerCount < 0)
            {
                ResetAngerStuff();
                AngerCount = RockRand.Next(250,400);
                if (!Cheating)
                {
                    // Twelve equally likely outcomes. Cases 2, 3 and 5 are one-off kicks to the
                    // ball; the rest set a flag that lasts until the next roll. Cases 5 to 11
                    // apply only above an AngerLevel threshold; a case that fails its check passes
                    // the turn with no handicap, though cases 6 and 11 still set 500 frames.
                    switch (RockRand.Next(12))
                    {
                        case 0:
                            paddle.Reversed = true;
                            AngerCount = 300;
                            break;
                        case 1:
                            paddle.Shown = false;
                            AngerCount = 200;
                            break;
                        case 2:
                            ball.Speed.X *= -1;
                            break;
                        case 3:
                            ball.Speed.X *= -1;
                            break;
                        case 4:
                            paddle.slow = true;
                            break;
                        case 5:
                            // With the trial-capped meter AngerLevel is at most 2, so only cases 0
                            // to 5 can take effect.
                            if(AngerLevel>1)
                                ball.Speed.Y= Math.Abs(ball.Speed.Y);
                            break;
                        case 6:
                            if(AngerLevel>2)
                                CloneActive = true;
                            AngerCount = 500;
                             break;
                        case 7:
                            if(AngerLevel>2)
                                ball.Slow = true;
                            break;
                        case 8:
                            if(AngerLevel>2)
                                ball.fast = true;
                            break;
                        case 9:
                            if (AngerLevel > 2)
                                paddle.slow = true;
                            break;
                        case 10:
                            if (AngerLevel > 3)
                                paddle.fast = true;
                            break;
                        case 11:
                            if (AngerLevel > 4)
                                ClonesActive = true;
                            AngerCount = 500;
                            break;
                    }
                }
            }

            // The swarms keep moving on every frame while their flag is set, not only on frames
            // with a roll.
            if (ClonesActive)
            {
                UpdateClones();
            }
            if (CloneActive)
            {
                UpdateClone();
            }
        }


        //Clone Methods
        private void LoadClones()
        {
            
        }
        /// <summary>
        /// One clone is added per frame until clonesCount (20) exist. Each starts at the field
        /// centre through Ball.Reset, with each speed component drawn from -10 to just under 10 in
        /// steps of .001. Clones only bounce off the field walls, including the bottom, since only
        /// the main ball is tested against the bricks and paddle.
        /// </summary>
        private void UpdateClones()
        {
            if (Clones.Count < clonesCount)
            {
                Clones.Add(new Ball(BallTexture, FieldRectangle, new Vector2(RockRand.Next(-10000, 10000) / 1000f, RockRand.Next(-10000, 10000) / 1000f)));
            }
            foreach (Ball item in Clones)
            {
                item.Update();
                ActivateArrowTrail((float)Math.Atan2(item.Speed.X, -item.Speed.Y), item.Position + item.Offset);
            }
        }
        //Clone Methods
        private void UpdateClone()
        {
            // Same as UpdateClones with a cap of cloneCount (5).
            if (Clone.Count < cloneCount)
            {
                Clone.Add(new Ball(BallTexture, FieldRectangle, new Vector2(RockRand.Next(-10000, 10000) / 1000f, RockRand.Next(-10000, 10000) / 1000f)));
            }
            foreach (Ball item in Clone)
            {
                item.Update();
                ActivateArrowTrail((float)Math.Atan2(item.Speed.X, -item.Speed.Y), item.Position + item.Offset);
            }
        }
        private void DrawClones()
        {
            foreach (Ball item in Clones)
            {
                item.Draw(ref spriteBatch);
            }
        }
        private void DrawClone()
        {
            foreach (Ball item in Clone)
            {
                item.Draw(ref spriteBatch);
            }
        }

        //Bodypart Explosion
        private void LoadRenderTargets()
        {
            // PreserveContents keeps the target's pixels when it is set again, which lets each
            // bake add to the earlier splatter; the size and formats copy the back buffer so the
            // target can stand in as the full-screen background.
            PresentationParameters pp = GraphicsDevice.PresentationParameters;
            BackgroundRender = new RenderTarget2D(GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, false, pp.BackBufferFormat, pp.DepthStencilFormat, pp.MultiSampleCount, RenderTargetUsage.PreserveContents);
        }
        void LoadPartExplosions()
        {
            LoadRenderTargets();
            PartTexture = Content.Load<Texture2D>("Game/Body");
            BloodTexture = Content.Load<Texture2D>("Game/BloodSplatter");

            
            // A pool of twelve; AddPartExplosion starts nothing when all twelve are busy.
            PartExplosions.Add(new BodyPartExplosion());
            PartExplosions.Add(new BodyPartExplosion());
            PartExplosions.Add(new BodyPartExplosion());
            PartExplosions.Add(new BodyPartExplosion());
            PartExplosions.Add(new BodyPartExplosion());
            PartExplosions.Add(new BodyPartExplosion());
            PartExplosions.Add(new BodyPartExplosion());
            PartExplosions.Add(new BodyPartExplosion());
            PartExplosions.Add(new BodyPartExplosion());
            PartExplosions.Add(new BodyPartExplosion());
            PartExplosions.Add(new BodyPartExplosion());
            PartExplosions.Add(new BodyPartExplosion());

            for (int i = 0; i < PartExplosions.Count; i++)
            {
                
                PartExplosions[i].Load(ref PartTexture, ref BloodTexture, 3, 3, 3, 3, 5);
            }

            // Marking every slot Done and Drawn makes each one free for AddPartExplosion and keeps
            // PreDrawExplosions from baking slots that never ran.
            ResetPartExplosions();
        }
        private void AddPartExplosion(Vector2 Position)
        {
            for (int i = 0; i < PartExplosions.Count; i++)
            {
                // A slot is free only once it has finished and been baked into the background; one
                // that is Done but not yet Drawn stays reserved until the next DrawActualGame
                // bakes it.
                if (PartExplosions[i].Done && PartExplosions[i].Drawn)
                {
                    PartExplosions[i].Activate(Position,PartExplosionScale);
                    i = PartExplosions.Count;
                }
            }
        }
        private void ResetPartExplosions()
        {
            for (int i = 0; i < PartExplosions.Count; i++)
            {
                PartExplosions[i].Drawn = true;
                PartExplosions[i].Done = true;
            }
        }
        /// <summary>
        /// Every pooled explosion is updated, busy or not.
        /// </summary>
        private void UpdatePartExplosions()
        {
            for (int i = 0; i < PartExplosions.Count; i++)
            {
                PartExplosions[i].Update();
            }
        }
        private void DrawPartExplosions()
        {
            for (int i = 0; i < PartExplosions.Count; i++)
            {
                // Running explosions are drawn live over the background; finished ones appear only
                // through the baked render target.
                if(!PartExplosions[i].Done)
                    PartExplosions[i].Draw(ref spriteBatch);
            }
        }
        private void PreDrawExplosions()
        {
            for (int i = 0; i < PartExplosions.Count; i++)
            {
                // One pending explosion is enough to trigger a bake; DrawExplosionToRenderTarget
                // handles every pending one in a single pass, so the loop stops after the first.
                if (PartExplosions[i].Done && !PartExplosions[i].Drawn)
                {
                    DrawExplosionToRenderTarget();
                    i = PartExplosions.Count;
                }
            }
        }
        private void DrawExplosionToRenderTarget()
        {
            GraphicsDevice.SetRenderTarget(BackgroundRender);
            // While the background is already this target, it keeps its contents and the new
            // splatter is drawn over them. Otherwise the clear colour is hidden, because the
            // full-screen background is drawn over it straight away.
            if (BackgroundTexture != BackgroundRender)
                GraphicsDevice.Clear(ClearOptions.DepthBuffer | ClearOptions.Target, Color.White, 1, 0);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

            // On the first bake the plain background is copied in first; later bakes skip it
            // because the target already holds it.
            if (BackgroundTexture != BackgroundRender)
                spriteBatch.Draw(BackgroundTexture, Vector2.Zero, Color.White);
            
            for (int i = 0; i < PartExplosions.Count; i++)
            {
                if (!PartExplosions[i].Drawn && PartExplosions[i].Done)
                {
                    // Setting Drawn frees the slot for AddPartExplosion.
                    PartExplosions[i].Draw(ref spriteBatch);
                    PartExplosions[i].Drawn = true;
                }
            }
            
            spriteBatch.End();

            // The back buffer has to be restored before any later drawing to the screen.
            GraphicsDevice.SetRenderTarget(null);
            // From here on the background is the render target, not Border. ChangeLevel
            // puts Border back, which wipes the splatter at each new level.
            BackgroundTexture = BackgroundRender;
        }
        
        //AngerMeter
        private void LoadAngerMeter()
        {
            AngerArrow = Content.Load<Texture2D>("Anger/Arrow");
            AngerMeterBackground = Content.Load<Texture2D>("Anger/Meter");
            AngerMeterTrialBackground = Content.Load<Texture2D>("Anger/TrialMeter");
            OO = Content.Load<SoundEffect>("Anger/OO");
            // One instance of the meter sound is kept, so its pitch can follow the dial and it can
            // be stopped on leaving.
            OOinst = OO.CreateInstance();
        }
        private void UpdateAngerMeter(GameTime gameTime)
        {
            // Entering the meter puts the dial at .35; UpdateTransition sets AngerMeterFirstRun
            // again when the meter is left.
            if (AngerMeterFirstRun)
            {
                currentVib = .35f;
                AngerMeterFirstRun = false;
            }
            // Rumble strength equals the dial position. Once a slide away from the dial has begun,
            // the rumble and the pitch sound stay stopped, and every other state writes zero
            // vibration.
            bool Leaving = TransitionActive && TransitionNextState != GameState.AngerMeter;
            if (!Leaving)
                GamePad.SetVibration(firstPlayerIndex, currentVib, currentVib);
            
            // Everything here derives from currentVib in [0,1]: the angle runs 0 to Pi, the pitch
            // -1 to 1, and AngerLevel is the whole part of currentVib times 6, capped at 5. At .35
            // that gives pitch -.3 and level 2; at .7, level 4; at 1, 6 capped to 5.
            ArrowRotation = currentVib * MathHelper.Pi;
            OOpitch = -1+(float)(((ArrowRotation / Math.PI) * 2));
            AngerLevel=(int)((ArrowRotation/Math.PI)*6);
            AngerLevel=Math.Min(AngerLevel,5);
            if(!Leaving&&OOinst.State!=SoundState.Playing)OOinst.Play();
            OOinst.Pitch = OOpitch;

            if(RockRand.Next(2)==0){minusVal=-1;}else{minusVal=1;}
            

            // The dial reads input only when no transition is running; holding a direction moves
            // it .005 a frame, so a full sweep takes 200 frames.
            if (!TransitionActive)
            {
                if (GS.IsButtonDown(Buttons.RightThumbstickRight) || GS.IsButtonDown(Buttons.LeftThumbstickRight) || GS.IsButtonDown(Buttons.DPadRight) || KS.IsKeyDown(Keys.Right))
                {
                    if (currentVib <= .995f)
                    {
                        // In trial mode the dial stops rising once it reaches .45, which keeps
                        // AngerLevel at 2 or below.
                        if (Guide.IsTrialMode && currentVib >= .45f)
                        {
                        }
                        else
                        {
                            currentVib += .005f;
                        }
                    }
                    else
                    {
                        // Near either end the dial snaps to exactly 1 or 0, keeping it inside
                        // [0,1].
                        currentVib = 1;
                        ArrowRotation = MathHelper.Pi;
                    }
                }
                if (GS.IsButtonDown(Buttons.RightThumbstickLeft) || GS.IsButtonDown(Buttons.LeftThumbstickLeft) || GS.IsButtonDown(Buttons.DPadLeft) || KS.IsKeyDown(Keys.Left))
                {
                    if (currentVib >= .005f)
                    {
                        currentVib -= .005f;
                    }
                    else
                    {
                        currentVib = 0;
                        ArrowRotation = 0;
                    }
                }

                // Confirming stops the sound and the rumble at once and slides to the game; B or
                // Back returns to the menu the same way.
                if (CheckInput(Buttons.A, ref GS, ref LGS) || CheckInput(Buttons.Start, ref GS, ref LGS) || CheckInput(Keys.Enter))
                {
                    MenuSelect.Play();
                    ActivateTransition(GameState.Game);
                    OOinst.Stop();
                    GamePad.SetVibration(firstPlayerIndex, 0, 0);
                }
                if (CheckInput(Buttons.B, ref GS, ref LGS) || CheckInput(Buttons.Back, ref GS, ref LGS) || CheckInput(Keys.B))
                {
                    MenuSelect.Play();
                    ActivateTransition(GameState.Menu);
                     MainMenuFirstRun = true;
                    OOinst.Stop();
                    GamePad.SetVibration(firstPlayerIndex, 0, 0);
                }
                // X in trial mode opens the purchase flow for the first player's pad.
                if (Guide.IsTrialMode && CheckInput(Buttons.X, ref GS, ref LGS))
                {
                    ActivateBuyScreen(firstPlayerIndex);
                }
            }
        }

        private void DrawAngerMeter()
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            spriteBatch.Draw(AngerMeterBackground, Vector2.Zero, Color.White);
            // With the dial above .4 in trial mode, the trial overlay blinks: the counter falls
            // once per Draw, the overlay shows while it is above 20, and it wraps to 40 below
            // zero, so the overlay is drawn on 19 of every 41 draws.
            if (Guide.IsTrialMode&&currentVib>.4f)
            {
                AngerMeterTrialCount--;
                if(AngerMeterTrialCount>20)spriteBatch.Draw(AngerMeterTrialBackground, Vector2.Zero, Color.White);
                if(AngerMeterTrialCount<0)AngerMeterTrialCount=40;
            }
            // The arrow pivots on texture point (42,428), placed at x 640, the field centre, on
            // the bottom edge at y 800. Its angle is a fixed offset plus 0.6 of ArrowRotation, so
            // the sweep spans 0.6 Pi radians, plus a random shake of up to currentVib/15 radians
            // in the direction minusVal picked.
            spriteBatch.Draw(AngerArrow, new Vector2(FieldRectangle.Width / 2 + FieldRectangle.X, 800), null, Color.White, ArrowRotationOffset+ArrowRotation*.6f+(float)(RockRand.NextDouble()*(currentVib/15)*minusVal), new Vector2(42, 428), 1, SpriteEffects.None, 0);
            
            // The sign-in notice is drawn inside this batch, above the meter.
            DrawBuyScreen();
            spriteBatch.End();
        }

        //Intro
        private void LoadIntro()
        {
            IntroScreen = Content.Load<Texture2D>("Intro/IntroScreen");
        }
        private void UpdateIntro()
        {
            // Input is ignored until the background load finishes. Enter keeps the default first
            // pad, while Start on any pad makes that pad the first player.
            if (EverythingLoaded)
            {
                if (CheckInput(Keys.Enter))
                {
                    IntroThread.Kill();
                    ActivateTransition(GameState.Menu);
                    MainMenuFirstRun = true;
                }
                
                // PlayerIndex.Four is 3, so the loop polls pads 0 to 3 and stops at the first one
                // holding Start.
                for(int i=0;i<=(int)PlayerIndex.Four;i++)
                {
                    if (GamePad.GetState((PlayerIndex)i).Buttons.Start == ButtonState.Pressed)
                    {
                        firstPlayerIndex = (PlayerIndex)i;
                        ActivateTransition(GameState.Menu);
                        MainMenuFirstRun = true;
                        IntroThread.Kill();
                        break;
                    }
                }
                
            }
        }
        private void DrawIntro()
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

            spriteBatch.Draw(IntroScreen, Vector2.Zero, Color.White);
            // spriteFont comes from the background load, so the prompt is drawn only after
            // EverythingLoaded.
            if (EverythingLoaded)
            {
                spriteBatch.DrawString(spriteFont, "Press Start Damnit", new Vector2(500, 600), Color.Red);
            }
            spriteBatch.End();
        }



        //Menu
        private void LoadMenu()
        {
            MenuSoundOff = Content.Load<SoundEffect>("Menu/FutureIntro");
            MenuFutureIntro = MenuSoundOff.CreateInstance();
            MainTheme = Content.Load<Song>("Menu/RobotWantsHug");
            
            MenuBackground = Content.Load<Texture2D>("Menu/Menu");
            MenuSelect = Content.Load<SoundEffect>("Menu/MenuSelect");
            QuitScreenTrial = Content.Load<Texture2D>("Menu/QuitScreenTrial");
            QuitScreen = Content.Load<Texture2D>("Menu/QuitScreen");
            LoadBuyScreen();
            MenuClick = Content.Load<SoundEffect>("Menu/Click");

            // Options are laid out 60 px apart from (200,400), so they sit at y 400, 460 and 520;
            // their order matches the indexes UpdateMenu switches on.
            float Offset = 0;
            float Mult = 1f;
            Vector2 PosOff = new Vector2(0, 60);
            Vector2 MenuStart = new Vector2(200, 400);

            MainMenuOptions.Add(new MenuOption("Be Awesome and Travel To The FUTURE", MenuStart + (Offset * PosOff * Mult)));
            Offset++;
            MainMenuOptions.Add(new MenuOption("Who?", MenuStart + (Offset * PosOff * Mult)));
            Offset++;
            MainMenuOptions.Add(new MenuOption("Exit and Return To Present", MenuStart + (Offset * PosOff * Mult)));
            Offset++;
        }
        private void UpdateMenu(GameTime gameTime)
        {
            // On entering the menu: close the quit prompt, stop any song, play the intro sound at
            // half volume and restart the song countdown.
            if (MainMenuFirstRun)
            {
                ExitMode = false;
                MainMenuFirstRun = false;
                MediaPlayer.Stop();
                MenuFutureIntro.Volume = .5f;
                MenuFutureIntro.Play();
                SongDelayCount = 0;
            }
            // The counter gains 2 a frame while it is under 10000 and 1 a frame after that, so
            // from 0 it reaches 400 after 200 frames, and the theme starts then.
            if(SongDelayCount<10000)SongDelayCount++;
            SongDelayCount++;
            if(SongDelayCount==400)
            MediaPlayer.Play(MainTheme);
            // Clears rumble, such as that left by the anger meter.
            GamePad.SetVibration(firstPlayerIndex,0,0);
            if (!ExitMode)
            {
                if (CheckInput(Buttons.LeftThumbstickUp, ref GS, ref LGS) || CheckInput(Buttons.RightThumbstickUp, ref GS, ref LGS) || CheckInput(Buttons.DPadUp, ref GS, ref LGS) || CheckInput(Keys.Up))
                {
                    // Up from the first option wraps to the last, and down from the last wraps to
                    // the first.
                    MainMenuSelectedIndex = (MainMenuSelectedIndex == 0 ? MainMenuOptions.Count - 1 : MainMenuSelectedIndex - 1);
                    MenuClick.Play();
                }
                if (CheckInput(Buttons.LeftThumbstickDown, ref GS, ref LGS) || CheckInput(Buttons.RightThumbstickDown, ref GS, ref LGS) || CheckInput(Buttons.DPadDown, ref GS, ref LGS) || CheckInput(Keys.Down))
                {
                    MenuClick.Play();
                    MainMenuSelectedIndex = (MainMenuSelectedIndex == MainMenuOptions.Count - 1 ? 0 : MainMenuSelectedIndex + 1);
                }
                if (CheckInput(Buttons.A, ref GS, ref LGS) || CheckInput(Keys.Enter))
                {
                    MenuSelect.Play();
                    // Index 0 starts single-player through the anger meter, 1 shows the credits,
                    // and 2 opens the quit prompt.
                    switch (MainMenuSelectedIndex)
                    {
                        case 0:
                            MultiPlayer = false;
                            ActivateTransition(GameState.AngerMeter);
                            break;
                        case 1:
                            ActivateTransition(GameState.Credits);
                            break;
                        case 2:
                            ExitMode = true;
                            break;
                    }
                }
                // Second-player search: Start held on any pad, or Enter held on the keyboard, ends
                // the scan at that index, and a second player is taken only when the index differs
                // from the first player's pad.
                if (find2Player)
                {
                    for (int i = 0; i <= (int)PlayerIndex.Four; i++)
                    {
                        if (GamePad.GetState((PlayerIndex)i).Buttons.Start == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.Enter))
                        {
                            if (i != (int)firstPlayerIndex)
                            {
                                MultiPlayer = true;
                                secondPlayerIndex = (PlayerIndex)i;
                                ActivateTransition(GameState.AngerMeter);
                                find2Player = false;
                            }

                            break;
                        }
                    }
                 }
            }
            else
            {
                // In the quit prompt, trial mode lets X open the purchase flow; A or Enter quits,
                // and B or keyboard B closes the prompt.
                if(Guide.IsTrialMode)
                {
                    if (CheckInput(Buttons.X, ref GS, ref LGS))
                    {
                        ActivateBuyScreen(firstPlayerIndex);
                    }
                }
                else if(Guide.IsTrialMode)
                {
                    for(int i=0;i<4;i++)
                    {
                        if (GamePad.GetState((PlayerIndex)i).Buttons.X ==ButtonState.Pressed)
                        {
                            if (i != (int)firstPlayerIndex)
                            {
                                ActivateBuyScreen((PlayerIndex)i);
                            }
                            break;
                        }
                    }
                }
                if (CheckInput(Buttons.A, ref GS, ref LGS) || CheckInput(Keys.Enter))
                {
                    Quit();
                }
                if (CheckInput(Buttons.B, ref GS, ref LGS) || CheckInput(Keys.B))
                {
                    ExitMode = false;
                }
            }
        }


        private void DrawMenu()
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            spriteBatch.Draw(MenuBackground, Vector2.Zero, Color.White);

            float Mult;
            Color Col;
            for (int i = 0; i < MainMenuOptions.Count; i++)
            {
                if (i == MainMenuSelectedIndex)
                {
                    Col = MainMenuSelectedColor;
                    Mult = 1.5f;
                }
                else
                {
                    Col = MainMenuColor;
                    Mult = 1.25f;
                }

                // Each option is drawn twice, first in black one pixel down and to the right as a
                // shadow, then in its colour; the selected option is white at 1.5 scale, the rest
                // red at 1.25.
                spriteBatch.DrawString(spriteFont, MainMenuOptions[i].Text, MainMenuOptions[i].Position + Vector2.One, Color.Black, 0, Vector2.Zero, Mult, SpriteEffects.None, 0);
                spriteBatch.DrawString(spriteFont, MainMenuOptions[i].Text, MainMenuOptions[i].Position, Col, 0, Vector2.Zero, Mult, SpriteEffects.None, 0);
            }

            // The quit prompt covers the menu, with a separate image in trial mode.
            if (ExitMode)
            {
                if (Guide.IsTrialMode)
                {
                    spriteBatch.Draw(QuitScreenTrial, Vector2.Zero, Color.White);
                }
                else
                {
                    spriteBatch.Draw(QuitScreen, Vector2.Zero, Color.White);
                }
            }

            DrawBuyScreen();
            spriteBatch.End();
        }
        private void Quit()
        {
            IntroThread.KillImmediately();
            Exit();
        }
        private void LoadBuyScreen()
        {
            SignInNotification = Content.Load<Texture2D>("Menu/SignIn");
        }
        private void DrawBuyScreen()
        {
            if (DisplaySignInNotification)
            {
                // Counts down once per Draw call: from 120, the image is centred on the 1280 by
                // 800 screen for 119 draws, then hidden, and the count is reset for next time.
                signInCount--;
                if (signInCount > 0)
                {
                    spriteBatch.Draw(SignInNotification, new Vector2(640 - SignInNotification.Width / 2, 400 - SignInNotification.Height / 2), Color.White);
                }
                else
                {
                    DisplaySignInNotification = false;
                    signInCount = 120;
                }
            }
        }
        public void ActivateBuyScreen(PlayerIndex player)
        {
            // Looks up the gamer signed in on that pad. If signed in to Live, the marketplace
            // opens unless a Guide screen is already up; otherwise the sign-in notice shows and a
            // sign-in screen is requested.
            bool signIn = false;
            for (int i = 0; i < Gamer.SignedInGamers.Count; i++)
            {
                if (Gamer.SignedInGamers[i].PlayerIndex == player)
                {
                    if (Gamer.SignedInGamers[i].IsSignedInToLive)
                    {
                        signIn = true;
                    }
                }
            }
            if (signIn)
            {
                if (!Guide.IsVisible)
                {
                    Guide.ShowMarketplace(player);
                }
            }
            else
            {
                DisplaySignInNotification = true;
                MakeSwitchProfile();
            }
        }
        public void MakeSwitchProfile()
        {
            try
            {
                // Asks for one sign-in pane restricted to online profiles; any exception from the
                // Guide call is discarded, so a failed request leaves the game running as before.
                if (!Guide.IsVisible)
                {
                    Guide.ShowSignIn(1, true);
                }
            }
            catch
            {
            }
        }
        private void TellAFriend()
        {
            // Checks all four pads on every call and reacts to Y held, not only newly pressed; the
            // Guide.IsVisible check keeps a held button from opening the composer again while it
            // is showing. A pad not signed in to Live gets the sign-in notice instead.
            for (int i = 0; i < 4; i++)
            {
                if (GamePad.GetState((PlayerIndex)i).Buttons.Y == ButtonState.Pressed)
                {

                    try
                    {
                        bool SignedIn = false;

                        for (int x = 0; x < Gamer.SignedInGamers.Count; x++)
                        {
                            if (Gamer.SignedInGamers[x].PlayerIndex == (PlayerIndex)i)
                            {
                                if (Gamer.SignedInGamers[x].IsSignedInToLive)
                                {
                                    SignedIn = true;
                                }
                            }
                        }

                        if (SignedIn)
                        {
                            if (!Guide.IsVisible)
                            {
                                string MessageToSend = "Get Mad With Anger Mangement 4 Future Edition?";

                                Guide.ShowComposeMessage((PlayerIndex)i, MessageToSend, null);
                            }
                        }
                        else
                        {
                            DisplaySignInNotification = true;

                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        //Credits
        private void LoadCredits()
        {
            CreditsScreen = Content.Load<Texture2D>("Credits/CreditsScreen");
        }
        private void UpdateCredits()
        {
            // B, Back or Enter returns to the menu; UpdateTransition set MainMenuFirstRun when the
            // menu was left for the credits, so the menu sound sequence restarts on return.
            if (CheckInput(Buttons.B, ref GS, ref LGS) || CheckInput(Buttons.Back, ref GS, ref LGS) || CheckInput(Keys.Enter))
            {
                ActivateTransition(GameState.Menu);
            }
        }
        private void DrawCredits()
        {
            // Additive blending adds the credits image onto the cycling clear colour, so its dark
            // areas show that colour through.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
            spriteBatch.Draw(CreditsScreen, Vector2.Zero, Color.White);
            spriteBatch.End();
        }

        //Transition
        private void LoadTransition()
        {
            TransitionTexture = Content.Load<Texture2D>("Transition/TransistionTexture");
            LoadBoiseFacts();
        }
        private void ActivateTransition(GameState NextState)
        {
            // Each call picks the next fact and restarts the slide from -1700, so a second call
            // during a slide starts it over.
            TransitionActive = true;
            TransitionNextState = NextState;
            GetSuperBoiseFact();
            TransitionX = -1700;
        }
        private void UpdateTransition(GameTime gameTime)
        {
            // The slide moves 10 px a frame. It swaps screens after 144 frames, when X equals
            // -260, and ends after 299, when X passes 1280; the equality holds only because the
            // start value and the step keep X on multiples of 10.
            TransitionX += 10;
            if (TransitionX == -260)
            {
                // The screen being left is marked to re-run its first-frame setup on its next
                // entry.
                switch (CurrentGameState)
                {
                    case GameState.Menu:
                        MainMenuFirstRun = true;
                        break;
                    case GameState.AngerMeter:
                        AngerMeterFirstRun = true;
                        break;
                }
                CurrentGameState = TransitionNextState;
                switch (CurrentGameState)
                {
                    // Entering the game sets up the how-to-play pause and a fresh level 1, and
                    // starts the theme if no song is playing, such as when the menu was left
                    // before its countdown ended.
                    case GameState.Game:
                        PlayGameFirstRun = true;
                        ResetGame();
                        if (MediaPlayer.State == MediaState.Stopped)
                        {
                            MediaPlayer.Play(MainTheme);
                        }
                        break;
                }
            }
            if (TransitionX > 1280)
            {
                TransitionActive = false;
            }
        }
        private void LoadBoiseFacts()
        {
            BoiseFacts.Add("Idaho became the 43rd state on July 3rd, 1890, despite objections from Illinois, \nIndiana, and Iowa that there were already too many states beginning with the letter I.");
            BoiseFacts.Add("Gutzon Borglum, the sculptor of Mount Rushmore, was born in Bear Lake, Idaho. \nHe did his famous work in South Dakota after ruining every mountain in Idaho trying to get Washington's nose just right.");
            BoiseFacts.Add("Idaho is America's largest lumber producer and the only state in the US with \na National Forest consisting entirely of stumps.");
            BoiseFacts.Add("The word Idaho comes from the Crow Indian word, E-dah-how, meaning Is there \nANY month when it doesn't snow around here?");
            BoiseFacts.Add("The tourism motto of Idaho is Cold and boring like Canada, \nexcept with more gun-crazed right-wing militias");
            BoiseFacts.Add("The state tree of Idaho is the stump.");
            BoiseFacts.Add("Because of the long distances between cities in Idaho, most trucks carry \nan emergency Hyundai in the glove compartment.");
            BoiseFacts.Add("The state bird of Idaho is the Bluebird, a shameful choice \nwhich clearly discriminates against the colorblind.");
            BoiseFacts.Add("In Boise it is illegal to fish on a camel's back.");
        }
        private void GetSuperBoiseFact()
        {
            // Advances by one and wraps after the last fact, so with nine facts the index cycles 1
            // to 8 and then 0, starting from 0.
            if (factIndex < BoiseFacts.Count-1)
            {
                factIndex++;
            }
            else
            {
                factIndex = 0;
            }
        }

        private void DrawTransition()
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            spriteBatch.Draw(TransitionTexture, new Vector2(TransitionX, 0), Color.White);
            // The current fact rides on the transition texture, so it slides with it.
            spriteBatch.DrawString(spriteFont, BoiseFacts[factIndex], new Vector2(TransitionX + 300, 380), Color.White);

            spriteBatch.End();
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // The cycling colour shows wherever a screen leaves the back buffer uncovered, and
            // through the additive credits image.
            GraphicsDevice.Clear(VariableColor);

            switch (CurrentGameState)
            {
                case GameState.Intro:
                    DrawIntro();
                    break;
                case GameState.Menu:
                    DrawMenu();
                    break;
                case GameState.AngerMeter:
                    DrawAngerMeter();
                    break;
                case GameState.Credits:
                    DrawCredits();
                    break;
                case GameState.Game:
                    DrawActualGame(gameTime);
                    break;
            }
            // The transition is drawn last, over whichever screen is current.
            if (TransitionActive)
            {
                DrawTransition();
            }
            base.Draw(gameTime);
        }

        /// <summary>
        /// A moving ball used both for main play and for the clone swarms. Position is its
        /// top-left, Offset half the texture size, and CollisionRectangle the texture-sized box at
        /// Position, rebuilt on each Update.
        /// </summary>
        private class Ball
        {
            public Vector2 Position;
            public Vector2 Offset;
            Texture2D texture;
            public Vector2 Speed;
            public float Rotation;
            public float Scale;

            /// <summary>
            /// Centre x in whole pixels, refreshed by Update; CheckBallPaddle reads it.
            /// </summary>
            public int XCenter;

            Rectangle ScreenRectangle;
            public Rectangle CollisionRectangle;

            public bool Slow = false;
            public bool fast=false;

            public bool OnPaddle = false;
            /// <summary>
            /// Clones bounce off the bottom edge, while the main ball is marked Dead there.
            /// </summary>
            public bool Clone = false;
            /// <summary>
            /// Builds the main ball, resting on the paddle, through Reset.
            /// </summary>
            public Ball(Texture2D text, Rectangle FieldRectangle)
            {
                texture = text;
                ScreenRectangle = FieldRectangle;
                Offset = new Vector2(text.Width / 2, text.Height / 2);
                Rotation = 0;
                Scale = 1;
                Reset();
                OnPaddle = true;
            }
            /// <summary>
            /// Clone constructor: Reset places the ball at the field centre, then the given speed
            /// replaces Reset's (0,-5).
            /// </summary>
            public Ball(Texture2D text, Rectangle FieldRectangle, Vector2 Speed)
            {
                Clone = true;
                OnPaddle = false;

                texture = text;
                ScreenRectangle = FieldRectangle;
                Offset = new Vector2(text.Width / 2, text.Height / 2);
                Rotation = 0;
                Scale = 1;
                Reset();
                this.Speed = Speed;
            }

            public bool Dead = false;
            /// <summary>
            /// Puts the ball at the centre of the static FieldRectangle, (640,400), heading up at 5
            /// px a frame and waiting on the paddle.
            /// </summary>
            public void Reset()
            {
                Position = new Vector2(FieldRectangle.X + FieldRectangle.Width / 2, FieldRectangle.Y + FieldRectangle.Height / 2);
                Speed = new Vector2(0, -5);
                Dead = false;
                OnPaddle = true;
            }
            public void Update()
            {
                // The wall test uses the box from the previous update; the ball then moves with
                // the possibly reflected speed.
                CheckWallCollision();
                // Slow halves each step and fast doubles it; Slow wins when both are set.
                if (Slow)
                {
                    Position += Speed / 2;
                }
                else if (fast)
                {
                    Position += Speed *2;
                }
                else
                {
                    Position += Speed;
                }
                CollisionRectangle = new Rectangle((int)Position.X, (int)Position.Y, texture.Width, texture.Height);
                Rotation = MathHelper.WrapAngle(Rotation += .1f);
                // Speed is clamped after moving, so a paddle hit that pushes X past 10 still moves
                // the full amount for one step before the limit applies.
                Speed = Vector2.Clamp(Speed, new Vector2(-10, -10), new Vector2(10, 10));
                XCenter = (int)( Position.X+ Offset.X);
                
            }

            /// <summary>
            /// Sets only the position and box; Speed, XCenter and Rotation keep their values.
            /// </summary>
            public void UpdateOnPaddle(Vector2 PaddlePos)
            {
                Position = PaddlePos;
                CollisionRectangle = new Rectangle((int)Position.X, (int)Position.Y, texture.Width, texture.Height);
            }

            public void Draw(ref SpriteBatch sprite)
            {
                // Draws at CollisionRectangle with no rotation.
                sprite.Draw(texture, CollisionRectangle, null, Color.White, 0, Vector2.Zero, SpriteEffects.None, 0);
            }
            /// <summary>
            /// Bounces set the sign of the speed rather than flipping it, so a ball still past a
            /// wall on the next frame keeps heading inward instead of flipping back and forth.
            /// </summary>
            private void CheckWallCollision()
            {
                #region Bounce
                //Check against Left
                if (CollisionRectangle.X < ScreenRectangle.X)
                {
                    Speed.X = Math.Abs(Speed.X);
                }
                //Check against right
                else if (CollisionRectangle.X + CollisionRectangle.Width > ScreenRectangle.X + ScreenRectangle.Width)
                {
                    Speed.X = -Math.Abs(Speed.X);
                }

                //Check against top
                if (CollisionRectangle.Y < ScreenRectangle.Y)
                {
                    Speed.Y = Math.Abs(Speed.Y);
                }
                //Check against Bottom
                else if (CollisionRectangle.Y + CollisionRectangle.Height > ScreenRectangle.Y + ScreenRectangle.Height)
                {
                    if (!Clone)
                    {
                        Dead = true;
                    }
                    else
                    {
                        Speed.Y = -Math.Abs(Speed.Y);
                    }
                }
                
                #endregion
            }
        }
        /// <summary>
        /// Player paddle moved sideways by the first pad or the arrow keys, 10 px a frame, halved
        /// by slow, doubled by fast and swapped in direction when Reversed; its position is kept
        /// inside the field.
        /// </summary>
        private class Paddle
        {
            public Rectangle PositionRectangle;
            Texture2D Text;
            public Vector2 Origin;

            public float XVelocity;

            public int XCenter;

            public bool slow = false;
            public bool fast = false;
            public bool Reversed = false;

            public bool Shown = true;
            public Paddle(Texture2D texture, Rectangle FieldRectangle)
            {
                Text = texture;
                // Starts at x 440, half the field width, resting on the field bottom: y is 650
                // minus the texture height.
                PositionRectangle = new Rectangle(FieldRectangle.Width / 2, FieldRectangle.Y + FieldRectangle.Height - texture.Height, texture.Width, texture.Height);
                Origin = new Vector2(texture.Width / 2, texture.Height / 2);
                XVelocity = 0;
            }
            /// <summary>
            /// Arrow-key counterpart of the gamepad Update below; UpdateField calls the gamepad
            /// one.
            /// </summary>
            public void Update(ref KeyboardState KS)
            {
                XVelocity = 0f;
                float Velocity = 10f;
                if (slow)
                {
                    Velocity /= 2;
                }
                if (fast)
                {
                    Velocity *= 2;
                }
                #region Movement
                if (KS.IsKeyDown(Keys.Right))
                {
                    if (!Reversed)
                    {
                        XVelocity += Velocity;
                    }
                    else
                    {
                        XVelocity -= Velocity;
                    }
                }
                if (KS.IsKeyDown(Keys.Left))
                {
                    if (!Reversed)
                    {
                        XVelocity -= Velocity;
                    }
                    else
                    {
                        XVelocity += Velocity;
                    }
                }
                #endregion
                PositionRectangle.X += (int)XVelocity;

                XCenter = PositionRectangle.X + (int)Origin.X;
                CheckAgainstField();
            }
            /// <summary>
            /// Reads the left stick as digital left and right presses.
            /// </summary>
            public void Update(ref GamePadState GS)
            {
                // Holding both directions cancels to zero, and slow with fast together gives the
                // normal 10.
                XVelocity = 0f;
                float Velocity = 10f;
                if (slow)
                {
                    Velocity /= 2;
                }
                if (fast)
                {
                    Velocity *= 2;
                }
                #region Movement
                if (GS.IsButtonDown(Buttons.LeftThumbstickRight))
                {
                    if (!Reversed)
                    {
                        XVelocity += Velocity;
                    }
                    else
                    {
                        XVelocity -= Velocity;
                    }
                }
                if (GS.IsButtonDown(Buttons.LeftThumbstickLeft))
                {
                    if (!Reversed)
                    {
                        XVelocity -= Velocity;
                    }
                    else
                    {
                        XVelocity += Velocity;
                    }
                }
                #endregion
                PositionRectangle.X += (int)XVelocity;

                XCenter = PositionRectangle.X + (int)Origin.X;
                CheckAgainstField();
            }

            public void Draw(ref SpriteBatch Sprite)
            {
                // A hidden paddle is only left undrawn; CheckBallPaddle still tests it.
                if(Shown)
                Sprite.Draw(Text, PositionRectangle, null, Color.White, 0, Vector2.Zero, SpriteEffects.None, 0);
            }
            private void CheckAgainstField()
            {
                // Clamps the left edge between 200 and 1080 minus the paddle width, using Game1's
                // static FieldRectangle.
                PositionRectangle.X = MathHelper.Clamp(PositionRectangle.X, FieldRectangle.X, FieldRectangle.X + FieldRectangle.Width - PositionRectangle.Width);

            }
        }
        /// <summary>
        /// Brick with health 1 to 3; Position is its centre, where its explosions start.
        /// </summary>
        private class Brick
        {
            public Rectangle BrickRectangle, SourceRectangle;
            public Vector2 Position;
            public int Health;

            public Brick(Rectangle Rect, Rectangle Source,int health)
            {
                BrickRectangle = Rect;
                SourceRectangle = Source;
                Health = health;

                Position = new Vector2(Rect.X + Rect.Width / 2, Rect.Y + Rect.Height / 2);
            }

        }
        /// <summary>
        /// A pooled trail segment that shrinks by one pixel in width and height on each Update from
        /// 15 by 20, freeing itself when the width reaches 0, 15 updates after Reset. Origin is
        /// never assigned, so it stays Vector2.Zero and the segment rotates about its top-left
        /// corner.
        /// </summary>
        private class ArrowTrail
        {
            Vector2 Postion, Origin;
            public bool InUse;
            float Rotation;
            Rectangle Destination;
            Texture2D texture;
            public ArrowTrail(Texture2D Text)
            {
                texture = Text;
                InUse = false;
            }

            public void Reset(float Rotation, ref Vector2 Position)
            {
                InUse = true;
                // The drawn angle is the heading plus Pi/2.
                this.Rotation = Rotation+MathHelper.PiOver2 ;
                Postion = Position;
                Destination = new Rectangle((int)Position.X, (int)Position.Y, 15, 20);
            }
            public void Update()
            {
                Destination.Width--;
                Destination.Height--;
                // Height is 5 at this point.
                if (Destination.Width == 0)
                {
                    InUse = false;
                }
            }

            public void Draw(ref SpriteBatch Sprite)
            {
                Sprite.Draw(texture, Destination,null,Color.White,Rotation,Origin,SpriteEffects.None,0);
            }
        }

        /// <summary>
        /// Text and top-left screen position of one main-menu line.
        /// </summary>
        public class MenuOption
        {
            public Vector2 Position;
            public string Text;
            public MenuOption(string text, Vector2 pos)
            {
                Position = pos;
                Text = text;
            }
        }

    }


}
