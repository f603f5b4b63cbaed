/*
 * Runs the player side of a tile-based platformer world. It reads keys, moves the player and
 * collides it against the two-layer tile map, and handles death, health, poles, cannons, races and
 * timed play mode. It also draws the sky, tiles, player, particles, world items and enemies.
 * Update applies gravity and input, then advances the position in five substeps; each substep
 * classifies nearby tiles through the GetSolidity overloads, which return a one-character code and
 * can also change velocity, death, health or the three shared switching-block flags that Draw
 * later reads to pick sprites. LoadContent must run before Draw, ScreenWidth or ScreenHeight,
 * world must be the same object as growalone.world or Update throws, and Draw ends the batch it is
 * handed and leaves its last batch begun for the caller to end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace GrowaloneXNAEdition
{
    public class Platformer
    {
        /// <summary>
        /// Assigned in LoadContent; every draw helper and both ScreenWidth and ScreenHeight reach
        /// the viewport through it, so calling any of them before LoadContent dereferences null and
        /// throws.
        /// </summary>
        private SpriteBatch spriteBatch;
        /// <summary>
        /// Tile textures indexed as [item ID, variant]. Variant 0 is the main picture; higher
        /// columns hold alternate pictures that Draw picks by state, such as the second picture of
        /// a door at the open-door tile or of a switching block in its other position.
        /// </summary>
        public Texture2D[,] spriteTiles = null;
        /// <summary>
        /// Static zoom shared by every instance. Update copies curScale into it each unpaused
        /// frame, and ScreenWidth, ScreenHeight, both mouse mappings and every draw transform
        /// divide or multiply by it.
        /// </summary>
        public static float scale = 2f;
        
        /// <summary>
        /// Collision, tile access and drawing all read this reference, and Update throws if it is
        /// not the same object as growalone.world.
        /// </summary>
        public World world;

        public int nLevelWidth;
        public int nLevelHeight;

        /// <summary>
        /// These wrappers mirror plain flags into objects that queued script commands can hold and
        /// poll, for example the wait-for-ground step of InitiateStarCutscene. Update refreshes
        /// them near the start of each unpaused frame, so they always carry the previous frame's
        /// values.
        /// </summary>
        public MBool IsInStarCutsc_MBool = new MBool(false);
        public MBool IsIShowingPea_MBool = new MBool(false);
        public bool IsShowingPeaceSign = false;
        public MBool IsOnGround_MBool = new MBool(false);

        /// <summary>
        /// Should the IsInStarCutscene variable be true?
        /// </summary>
        private bool IsInStarCutsceneCollected = false;

        /// <summary>
        /// Zeroed at the start of every unpaused frame that begins with the player on the ground.
        /// </summary>
        public int enemiesStomped = 0;
        
        /// <summary>
        /// Added to vertical velocity per second, in tiles per second squared; at 60 frames per
        /// second each frame adds about 0.33 tiles per second of downward speed.
        /// </summary>
        public const float fGravityFactor = 20f;

        /// <summary>
        /// The Y key sets HasEmoticon with EmoticonID 0. Once TimeTillEmoticonReset runs out,
        /// Update clears the flag and resets the ID, and while it is set Update copies
        /// emoticonOffsetXs[EmoticonID] into nDirModX every frame.
        /// </summary>
        public int EmoticonID;
        public bool HasEmoticon;
        public const float EmoticonResetTime = 2.5f;

        /// <summary>
        /// The range around the player in which tiles can be targeted.
        /// </summary>
        private float fPlayerRange = 2.5f;
        /// <summary>
        /// Previous frame's keys for edge detection, so a key counts as pressed only on the frame
        /// it goes down. It is written only at the end of the controllable part of Update and in
        /// the paused branch; frames that a script holds leave it untouched.
        /// </summary>
        private KeyboardState prevKbState = new KeyboardState();

        private bool IsFocused = true;

        /// <summary>
        /// Live particles. Update removes block and flyout particles once they fall below the
        /// screen, smoke once it rises above it, and death particles once their alpha drops to 1 or
        /// below. Draw tints each particle by its kind.
        /// </summary>
        public List<Particle> particles = new List<Particle>();

        public bool IsInStarCutscene = false;
        public int NewStarX = 0;
        public int NewStarY = 0;

        /// <summary>
        /// The single instance created from this effect lets the trampoline code restart the spring
        /// sound only when it is not already playing, so repeated contacts within one frame do not
        /// stack.
        /// </summary>
        public SoundEffect spring_effect;
        public SoundEffectInstance springEffInst;
        /// <summary>
        /// Limits jumps while airborne, judged by last frame's ground flag: such a jump is allowed
        /// only while CurrentJumpCount is below this. Ground jumps count too, so with 1 a player
        /// who jumped from the ground gets no air jump while one who walked off a ledge gets one;
        /// with 2 a ground jump is followed by one air jump. Landing resets CurrentJumpCount to 0.
        /// </summary>
        public int JumpsAllowed = 0;
        public int CurrentJumpCount = 0;
        GraphicsDevice grDev;
        public bool firstTimeRun = false;
        public Texture2D crusherTexture;

        /// <summary>
        /// Death cycle. bDead starts it; on the first dead frame playedDieSound gates one death
        /// sound and one death particle. bDeadTimer then counts up to bDeadMaxTime seconds, after
        /// which the player respawns at the game's spawn point with full hits.
        /// </summary>
        public bool playedDieSound = false;
        public bool bDead = false;
        public double bDeadTimer = 0;
        public double bDeadMaxTime = 3;
        /// <summary>
        /// Camera target, set to the player position at the end of each controllable frame;
        /// fCameraPosX/Y ease toward it.
        /// </summary>
        public float fDestCameraX = 0.0f;
        public float fDestCameraY = 0.0f;

        /// <summary>
        /// True while the previous substep was already in water, so the splash sound plays only on
        /// the substep that enters water.
        /// </summary>
        public bool HasBeenInWaterBefore = false;

        /// <summary>
        /// While set, Update does nothing but watch the hardware keyboard for Escape to resume.
        /// </summary>
        public bool Paused = false;

        /// <summary>
        /// bWater is recomputed in every movement substep from the tile under the player's centre;
        /// it divides movement by five, halves jump speed and allows jumping at any time. bIce is
        /// set when a downward probe meets a solidity-6 tile and cleared by an ordinary landing,
        /// and while set it cuts the ground friction step to a fifth.
        /// </summary>
        public bool bWater;
        public bool bIce;
        /// <summary>
        /// Reassigned from Update's argument on each controllable frame. StartPlayMode, EndRace and
        /// the piston case of GetSolidity read it, so it must be set before any of them runs.
        /// </summary>
        public Growalone growalone;

        /// <summary>
        /// Health. Each contact with a solidity-9 tile costs one hit and zeroes secondsForHReset,
        /// and the player dies when hits reaches 0. After secondsTillHealthReset seconds with no
        /// further hit, hits jumps back to MaxHits all at once rather than regenerating gradually.
        /// </summary>
        public int MaxHits = 10;
        public int hits = 10;
        public float secondsForHReset = 0;

        /// <summary>
        /// Seconds reset for hits reset.
        /// </summary>
        public const float secondsTillHealthReset = 5;

        public string[] WrenchableProperties = { "Sign", "TpDoor", "GamerNPC", "CoinBox", "ItemSucker" };

        /// <summary>
        /// raceTime advances on every controllable frame even outside a race; StartRace zeroes it,
        /// so the displayed time only covers the span since the start tile.
        /// </summary>
        public bool isRacing = false;
        public TimeSpan raceTime = new TimeSpan();

        public byte[] collided = new byte[200];
        public bool[] wrenchable = new bool[100];

        /// <summary>
        /// The two explore flags switch Update to free flight without gravity or collision and make
        /// Draw show a label; doesShowAxes makes Draw print each tile's map coordinates.
        /// </summary>
        public bool doesWorldExploring = false;
        public bool doesWorldExploringV2 = false;
        public bool doesShowAxes = false;

        /// <summary>
        /// Three independent switch states. Switching blocks of solidity 14, 20 and 23 flip them,
        /// and the paired blocks 15/16, 21/22 and 24/25 read them both for collision and for
        /// choosing their picture in Draw, so a toggle made during collision shows on the next
        /// draw.
        /// </summary>
        public bool SwitchingBlockOnPosition = true;
        public bool SwitchingBlockTruePosition = true;
        public bool SwitchingBlockNOnPosition = true;

        /// <summary>
        /// While IsInCannon is set, CurrentCannonX/Y hold the cannon tile the player is pinned to;
        /// -1 in either coordinate makes Update leave the cannon.
        /// </summary>
        public bool IsInCannon = false;
        public int CurrentCannonX = -1;
        public int CurrentCannonY = -1;

        /// <summary>
        /// Set by ShakeScreen; while TimeForQuake is positive they scale the range of the random
        /// camera offset on each axis.
        /// </summary>
        public float QuakeEffectMultiplierH = 1.0f;
        public float QuakeEffectMultiplierV = 1.0f;

        /// <summary>
        /// Counts down to the next step of every four-frame tile animation; it is reset to 0.125
        /// seconds, so a full four-frame cycle takes half a second.
        /// </summary>
        public float AnimTimer = 0.125f;

        /// <summary>
        /// Timed play mode. PlayModeTime starts at 8 minutes 20 seconds, which is 500 seconds, and
        /// counts down only while PlayMode is set. PlayModeCoins collects coins touched by the
        /// player, and Update pays them into the player's gems on any frame when play mode is off.
        /// </summary>
        public bool PlayMode = false;
        public int PlayModeScore = 0;
        public int PlayModeCoins = 0;
        public TimeSpan PlayModeTime = new TimeSpan(0, 8, 20);

        /// <summary>
        /// Suit textures keyed by suit ID, filled in LoadContent. Draw looks up playerData.Set_ID
        /// here each frame and skips drawing the body when that ID is missing.
        /// </summary>
        private Dictionary<int, Texture2D> spriteMan = new Dictionary<int, Texture2D>();

        /// <summary>
        /// Zoom steps selected by ZoomIndex. Update wraps the index both ways, so F3 from index 0
        /// reaches 3 and F4 from index 3 reaches 0; the starting index 2 gives 2x.
        /// </summary>
        public float[] ValidScales = new float[] { 0.5f, 1f, 2f, 3f };
        public int ZoomIndex = 2;

        /// <summary>
        /// The one tile currently bouncing; -1 means none. SpawnBump sets it and restarts the
        /// timer, and Update clears it after 0.25 seconds.
        /// </summary>
        public float BlockBumpTimer = 0f;
        public int BlockBumpedX = -1;
        public int BlockBumpedY = -1;

        /// <summary>
        /// Accumulated in Draw from frame time scaled by screen width.
        /// </summary>
        public float animationThing = 0f;

        /// <summary>
        /// Holds the animation mode, facing and sheet cell. Update sets its mode, Draw gives it the
        /// suit texture before drawing, and the head-mask offsets read its sheet row and column. It
        /// is never assigned in this class, so the owner must set it before Update or Draw runs.
        /// </summary>
        public PlayerSprite playerSprite;

        /// <summary>
        /// Horizontal pixel nudge for the mask, chosen by sprite sheet row (nSheetOffsetY) and
        /// column (nSheetOffsetX) so the mask follows the head on frames where the head moves; most
        /// values are mirrored by facing. For example row 3, column 2 gives +3 facing right and -3
        /// facing left, and row 4 or 5 at columns 2 to 5 gives ±5. Rows 8 and 9 give a fixed +2 and
        /// -2 whichever way the player faces, and any unlisted row or column gives 0.
        /// </summary>
        public int HeadMaskOffsetX
        {
            get
            {
                switch (playerSprite.nSheetOffsetY) // from LPC system
                {
                    case 0:
                    case 1:
                        switch (playerSprite.nSheetOffsetX)
                        {
                            case 5:
                                return playerSprite.facesRight ? 2 : -2;
                            case 6:
                                return playerSprite.facesRight ? 1 : -1;
                            case 7:
                                return playerSprite.facesRight ? 1 : -1;
                        }
                        break;

                    case 3:
                        switch (playerSprite.nSheetOffsetX)
                        {
                            case 2:
                                return 3 * (playerSprite.facesRight ? 1 : -1);
                            default:
                                return 2 * (playerSprite.facesRight ? 1 : -1);
                        }

                    case 4:
                    case 5:
                        switch (playerSprite.nSheetOffsetX)
                        {
                            case 2:
                            case 3:
                            case 4:
                            case 5:
                                return 5 * (playerSprite.facesRight ? 1 : -1);
                        }
                        break;

                    case 8:
                        return 2;

                    case 9:
                        return -2;
                }

                return 0;
            }
        }
        /// <summary>
        /// Vertical pixel nudge paired with HeadMaskOffsetX, never mirrored. Row 4 or 5 at column 3
        /// gives 3, column 6 of rows 0 and 1 gives 0, the other listed frames give 2, and anything
        /// unlisted gives 0.
        /// </summary>
        public int HeadMaskOffsetY
        {
            get
            {
                switch (playerSprite.nSheetOffsetY) // from LPC system
                {
                    case 0:
                    case 1:
                        switch (playerSprite.nSheetOffsetX)
                        {
                            case 5:
                                return 2;
                            case 6:
                                return 0;
                            case 7:
                                return 2;
                        }
                        break;

                    case 3:
                        return 2;

                    case 4:
                    case 5:
                        switch (playerSprite.nSheetOffsetX)
                        {
                            case 2:
                            case 4:
                            case 5:
                                return 2;
                            case 3:
                                return 3;
                        }
                        break;

                    case 8:
                    case 9:
                        return 2;
                }

                return 0;
            }
        }

        /// <summary>
        /// Flips the mask, wings and pet horizontally when the player faces left, so they match the
        /// body.
        /// </summary>
        public SpriteEffects HeadMaskSpriteEffects
        {
            get
            {
                return playerSprite.facesRight ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
            }
        }

        /// <summary>
        /// Player state in tile units. The position is the top-left corner of a one-tile box, so
        /// collision probes sample from x to x + 0.9 or x + 1 and from y to y + 1; velocities are
        /// in tiles per second.
        /// </summary>
        public float fPlayerPosX = 1;
        public float fPlayerPosY = 1;
        public float fPlayerVelX = 0;
        public float fPlayerVelY = 0;
        /// <summary>
        /// Recomputed on every controllable frame: it is cleared before the movement substeps and
        /// set again only by a landing or by the enemy loop's isOccupied value.
        /// </summary>
        private bool bPlayerOnGround = false;

        /// <summary>
        /// Frame index 0 to 3 shared by every four-frame animated tile; Draw multiplies it by 32 to
        /// get the source column.
        /// </summary>
        public int Anim4FrameCount = 0;

        /// <summary>
        /// Smoothed camera centre in tiles, eased toward fDestCameraX/Y. The fCamOffset pair is the
        /// screen-shake displacement that the offset properties and Draw add on top.
        /// </summary>
        public float fCameraPosX = 0;
        public float fCameraPosY = 0;

        public float fCamOffsetX = 0;
        public float fCamOffsetY = 0;
        
        /// <summary>
        /// Seconds of shake remaining; ShakeScreen adds to it and Update counts it down.
        /// </summary>
        public float TimeForQuake = 0;

        public float TimeTillEmoticonReset = 0;
        public int[] emoticonOffsetXs = new int[]{ 2 };
        public float curScale = 2;
        /// <summary>
        /// Jumping sets nDirModX to 1, landing sets it to 0, an active emoticon sets its table
        /// offset, and a value of 3 while airborne forces the burnt animation. nDirModY records the
        /// last horizontal direction in explore modes.
        /// </summary>
        public int nDirModX = 0;
        public int nDirModY = 0;

        /// <summary>
        /// Only one tile can bounce at a time: a new bump replaces the previous one and restarts
        /// the 0.25-second window, and Draw shapes the bounce from BlockBumpTimer.
        /// </summary>
        public void SpawnBump(int x, int y)
        {
            BlockBumpedX = x;
            BlockBumpedY = y;
            BlockBumpTimer = 0.0f;
        }

        /// <summary>
        /// Shows the player's data in a message box. The backpack line is the upgrade count times
        /// 10, so 3 upgrades show 30 slots.
        /// </summary>
        public void ShowPlayerInfoDialog()
        {
            #region MACROS
            growalone.ShowMsgBox(new DefaultMsgAction(), 
                String.Format("Coins: {0}\r\n" +
                                "Level: {1}\r\n" +
                                "Exp. Points: {2}\r\n" +
                                "Backpack Slots: {3}\r\n" +
                                "Joined: {4}\r\n" +
                                "Achievement Stars: {5}\r\n=== STATISTICS ===\r\n" +
                                "Blocks broken: {6}\r\n" +
                                "Blocks placed: {7}\r\n" +
                                "Trees planted: {8}\r\n" +
                                "Items trashed: {9}\r\n" +
                                "Coins spent in the Store: {10}",
                                growalone.playerData.Gems,
                                growalone.playerData.Level,
                                growalone.playerData.EnemyPoints,
                                growalone.playerData.BackPackSlotsUpgraded * 10,
                                growalone.playerData.JoinDate,
                                growalone.playerData.Stars,
                                growalone.playerData.statistics.BlocksBroken,
                                growalone.playerData.statistics.BlocksPlaced,
                                growalone.playerData.statistics.TreesPlanted,
                                growalone.playerData.statistics.HowManyItemsTrashed,
                                growalone.playerData.statistics.HowManyGemsHasThePlayerSpent),
                "Stats for player " + growalone.playerData.PlayerName,
                164);
            #endregion
        }

        /// <summary>
        /// Divides the screen point by the zoom, then computes a clamped camera offset in whole
        /// visible tiles, without the half-tile centring used by fOffsetX. It subtracts that offset
        /// from the scaled pixel coordinate and multiplies by 32. With scale 2 and an 800-pixel
        /// viewport, ScreenWidth is 400 and 12 tiles are visible; camera X 10 gives offset 4, and
        /// screen X 320 becomes (160 - 4) * 32 = 4992. The three values are also written to the
        /// console.
        /// </summary>
        public Point MouseToWorld(Point screenPosition)
        {
            Console.WriteLine(string.Format("{0} {1} {2}",
                screenPosition.X / scale, 
                screenPosition.Y / scale
                , scale));
            Point mousePosition = new Point((int)(screenPosition.X / scale),
                (int)(screenPosition.Y / scale));
            Point returnedPosition = new Point(-4, -4);
            int textureSizeX = 32, textureSizeY = 32;

            int nVisibleTilesX = ScreenWidth() / textureSizeX, nVisibleTilesY = ScreenHeight() / textureSizeY;
            float fOffsetX = fCameraPosX - nVisibleTilesX / 2.0f, fOffsetY = fCameraPosY - nVisibleTilesY / 2.0f;

            // Clamps the offset so the view never starts left of or above the map; the far-edge
            // clamps run last, so a map narrower than the view ends up with a negative offset.
            if (fOffsetX < 0) fOffsetX = 0;
            if (fOffsetY < 0) fOffsetY = 0;
            if (fOffsetX > world.Width - nVisibleTilesX + 0) fOffsetX = world.Width - nVisibleTilesX;
            if (fOffsetY > world.Height - nVisibleTilesY + 0) fOffsetY = world.Height - nVisibleTilesY;

            returnedPosition.X = (int)((mousePosition.X - fOffsetX) * textureSizeX);
            returnedPosition.Y = (int)((mousePosition.Y - fOffsetY) * textureSizeY);

            return returnedPosition;
        }

        /// <summary>
        /// Records the achievement, then queues script steps that run in order: stop the player,
        /// wait until IsOnGround_MBool is true, start the star cutscene, zoom to 3, hold 3 seconds,
        /// set the zoom back and end the cutscene. The wait only finishes because Update keeps
        /// simulating while the queue head is a wait command (see IsCommandWaitTrue). curScale is
        /// read now, so the value passed to the last zoom step is the zoom in use when this method
        /// is called.
        /// </summary>
        public void InitiateStarCutscene(string sId)
        {
            growalone.playerData.achievements.AddAchievement(sId, growalone);
            Growalone.scriptProcessor.AddCommand(new Command_SetVelocity(this, 0, 0));
            Growalone.scriptProcessor.AddCommand(new Command_WaitTillPropertyTrue(IsOnGround_MBool));
            Growalone.scriptProcessor.AddCommand(new Command_SetStarCuts(true));
            Growalone.scriptProcessor.AddCommand(new Command_SetScale(this, 3));
            Growalone.scriptProcessor.AddCommand(new Command_Wait(3));
            Growalone.scriptProcessor.AddCommand(new Command_SetScale(this, curScale));
            Growalone.scriptProcessor.AddCommand(new Command_SetStarCuts(false));
        }

        /// <summary>
        /// Maps a screen point to the tile under it by rebuilding each visible tile's screen
        /// rectangle, the same way tiles are laid out on screen. It returns (-4, -4) when no tile
        /// matches or when the tile lies outside the player's reach. Unlike MouseToWorld(Point), it
        /// honours the sub-tile camera scroll and the half-tile shift.
        /// </summary>
        Point MouseToWorldINT(Vector2 touchPosition)
        {
            // Only used in (nHeight - 465) / 2, which is 0 while nHeight is 465, so the vertical
            // term adds nothing.
            int nHeight = 465;

            // Inverting the uniform scale matrix is the same as dividing by scale: at scale 2,
            // screen (100, 60) becomes (50, 30).
            Matrix invTransform = Matrix.Invert(Matrix.CreateScale(scale));
            Vector2 touchPos = touchPosition;

            Vector2 gamePos = Vector2.Transform(touchPos, invTransform);

            Point mousePosition = new Point((int)Math.Floor(gamePos.X), (int)Math.Floor(gamePos.Y));
            Point returnedPosition = new Point(-4, -4);
            int textureSizeX = 32, textureSizeY = 32;

            int nVisibleTilesX = ScreenWidth() / textureSizeX, nVisibleTilesY = ScreenHeight() / textureSizeY;
            float fOffsetX = fCameraPosX - nVisibleTilesX / 2.0f, fOffsetY = fCameraPosY - nVisibleTilesY / 2.0f;

            // Records whether either axis was clamped, because a clamped axis drops the half-tile
            // shift applied to the rectangles below.
            bool clampedX = false, clampedY = false;

            if (fOffsetX < 0) { fOffsetX = 0; clampedX = true; }
            if (fOffsetY < 0) { fOffsetY = 0; clampedY = true; }
            if (fOffsetX > world.Width - nVisibleTilesX + 0) { fOffsetX = world.Width - nVisibleTilesX; clampedX = true; }
            if (fOffsetY > world.Height - nVisibleTilesY + 0) { fOffsetY = world.Height - nVisibleTilesY; clampedY = true; }

            // Pixel fraction of the scroll: an offset of 3.25 tiles gives 0.25 * 32 = 8 pixels.
            float xoffset = (fOffsetX - (int)fOffsetX) * textureSizeX;
            float yoffset = (fOffsetY - (int)fOffsetY) * textureSizeY;
            // Scans three tiles past each screen edge. A later match overwrites an earlier one, so
            // the last rectangle that contains the point wins.
            for (int x = -3; x < nVisibleTilesX + 3; x++)
            {
                for (int y = -3; y < nVisibleTilesY + 3; y++)
                {
                    int shiftX = !clampedX ? 1 : 0;
                    int shiftY = !clampedY ? 1 : 0;

                    // Tile x is placed at x * 32, minus the scroll fraction, minus half a tile
                    // when the axis was not clamped. With offset 3.25 (8 pixels) unclamped, tile x
                    // = 2 spans 64 - 8 - 16 = 40 to 71, so a point at 40 maps to floor(2 + 3.25) =
                    // 5.
                    Rectangle rect = new Rectangle((int)(x * textureSizeX - xoffset - textureSizeX * shiftX / 2), (int)(y * textureSizeY - yoffset - textureSizeY * shiftY / 2) + (nHeight - 465) / 2, textureSizeX, textureSizeY);
                    if (rect.Contains(mousePosition))
                    {
                        returnedPosition = new Point((int)(Math.Floor(x + fOffsetX)), (int)(Math.Floor(y + fOffsetY)));
                    }
                }
            }

            // When nothing matched, (-4, -4) itself is tested here and comes back whichever way
            // the test goes, so callers only ever need to check for that sentinel.
            if (
                !IsInRangeOfPlayer(new Vector2(returnedPosition.X, returnedPosition.Y))
                )
            {
                return new Point(-4, -4);
            }
            return returnedPosition;
        }

        /// <summary>
        /// Returns the first touch that maps to a reachable tile; a result counts only when neither
        /// coordinate is -4. An empty collection, or one with no reachable touch, gives (-4, -4).
        /// </summary>
        public Point MouseToWorld(TouchCollection touchLocations)
        {
            foreach (TouchLocation t in touchLocations)
            {
                Point pt = MouseToWorldINT(t.Position);
                if (pt.X != -4 && pt.Y != -4)
                    return pt;
            }
            return new Point(-4, -4);
        }

        /// <summary>
        /// Runs once, from the first unpaused Update via firstTimeRun. It clears death, the pole
        /// hold and play mode but leaves position, velocity and hits as they are.
        /// </summary>
        public void Initialize()
        {
            bDead = false;
            bHoldsPole = false;
            nHeldPoleX = -1;
            PlayMode = false;
            EndPlayMode();
        }

        /// <summary>
        /// Must run before Draw, ScreenWidth or ScreenHeight, since all of them go through the
        /// stored sprite batch.
        /// </summary>
        public void LoadContent(SpriteBatch batch, ContentManager Content, GraphicsDevice gDev, Texture2D[,] tiles)
        {
            spriteBatch = batch;
            grDev = gDev;
            // Loads one texture per suit entry, keyed by suit ID so that Draw can find
            // playerData.Set_ID; a repeated key overwrites the earlier texture.
            foreach (var pr in SuitData.suitDatas) {
                spriteMan[pr.Key] = Program.LoadTexture2D(Content, pr.Value.TextureName);
            }
            spriteTiles = tiles;
            spring_effect = Content.Load<SoundEffect>("sound_fx/sproing");
            crusherTexture = Program.LoadTexture2D(Content, "enemies/crusher");
            // A single instance lets GetSolidity check whether the spring sound is already playing
            // before starting it.
            springEffInst = spring_effect.CreateInstance();
        }

        /// <summary>
        /// Floors fractional coordinates, so any point inside a tile returns that tile's foreground
        /// block. Points off the map get a new Block with ID Int32.MaxValue, which Draw treats as
        /// nothing to draw.
        /// </summary>
        Block GetTile(float x, float y, bool returnBlock)
        {
            Int16 nTileX = (Int16)Math.Floor(x);
            Int16 nTileY = (Int16)Math.Floor(y);

            if (nTileX >= 0 && nTileX < world.Width && y >= 0 && y < world.Height)
                return world.Map[nTileX, nTileY, 0];
            else
                return new Block(Int32.MaxValue);
        }

        /// <summary>
        /// Foreground (layer 0) lookup by whole tile, with the same off-map sentinel block.
        /// </summary>
        public Block GetTile(int x, int y, bool returnBlock)
        {
            if (x >= 0 && x < world.Width && y >= 0 && y < world.Height)
                return world.Map[x, y, 0];
            else
                return new Block(Int32.MaxValue);
        }

        /// <summary>
        /// ID-only variant used by the pole, cannon, ice and water checks; it returns
        /// Int32.MaxValue off the map and otherwise the foreground ID.
        /// </summary>
        public int GetTile(float x, float y)
        {
            Int16 nTileX = (Int16)Math.Floor(x);
            Int16 nTileY = (Int16)Math.Floor(y);

            if (nTileX >= 0 && nTileX < world.Width && y >= 0 && y < world.Height)
                return world.Map[nTileX, nTileY, 0].ID;
            else
                return Int32.MaxValue;
        }

        public int GetTile(int x, int y)
        {
            if (x >= 0 && x < world.Width && y >= 0 && y < world.Height)
                return world.Map[x, y, 0].ID;
            else
                return Int32.MaxValue;
        }

        /// <summary>
        /// Writes a fresh block with ID c to the foreground. Coordinates off the map are ignored
        /// without error, so a coin-clearing probe that lands off the map does nothing.
        /// </summary>
        public void SetTile(int x, int y, int c)
        {
            if (x >= 0 && x < world.Width && y >= 0 && y < world.Height)
            {
                world.Map[x, y, 0] = new Block(c);
            }
        }

        /// <summary>
        /// Stores the given block object itself in the map rather than building a new one from its
        /// ID.
        /// </summary>
        public void SetTile(int x, int y, Block c)
        {
            if (x >= 0 && x < world.Width && y >= 0 && y < world.Height)
            {
                world.Map[x, y, 0] = c;
            }
        }

        /// <summary>
        /// Floors both coordinates first, so (3.9, 2.1) writes tile (3, 2).
        /// </summary>
        public void SetTile(float x, float y, int c)
        {
            int nTileX = (int)Math.Floor(x);
            int nTileY = (int)Math.Floor(y);

            if (nTileX >= 0 && nTileX < world.Width && nTileY >= 0 && nTileY < world.Height)
                world.Map[nTileX, nTileY, 0] = new Block(c);
        }

        /// <summary>
        /// Background (layer 1) lookup. An empty cell is filled with a new default Block on first
        /// read, so reading the background changes the map; off-map points return a sentinel block
        /// with ID Int32.MaxValue.
        /// </summary>
        public Block GetTileBG(float x, float y, bool returnBlock)
        {
            Int16 nTileX = (Int16)Math.Floor(x);
            Int16 nTileY = (Int16)Math.Floor(y);

            if (nTileX >= 0 && nTileX < world.Width && y >= 0 && y < world.Height)
            {
                if (world.Map[nTileX, nTileY, 1] == null)
                {
                    world.Map[nTileX, nTileY, 1] = new Block();
                }
                return world.Map[nTileX, nTileY, 1];
            }
            else
                return new Block(Int32.MaxValue);
        }

        public Block GetTileBG(int x, int y, bool returnBlock)
        {
            if (x >= 0 && x < world.Width && y >= 0 && y < world.Height)
            {
                if (world.Map[x, y, 1] == null)
                {
                    world.Map[x, y, 1] = new Block();
                }
                return world.Map[x, y, 1];
            }
            else
            {
                return new Block(Int32.MaxValue);
            }
        }

        /// <summary>
        /// Same lazy fill, but this overload returns 198 for off-map points where the other
        /// background getters return Int32.MaxValue.
        /// </summary>
        public int GetTileBG(float x, float y)
        {
            Int16 nTileX = (Int16)Math.Floor(x);
            Int16 nTileY = (Int16)Math.Floor(y);

            if (nTileX >= 0 && nTileX < world.Width && y >= 0 && y < world.Height)
            {
                if (world.Map[nTileX, nTileY, 1] == null) {
                    world.Map[nTileX, nTileY, 1] = new Block();
                }
                return world.Map[nTileX, nTileY, 1].ID;
            }
            else
                return 198;
        }

        public int GetTileBG(int x, int y)
        {
            if (x >= 0 && x < world.Width && y >= 0 && y < world.Height)
            {
                if (world.Map[x, y, 1] == null)
                {
                    world.Map[x, y, 1] = new Block();
                }
                return world.Map[x, y, 1].ID;
            }
            else
                return Int32.MaxValue;
        }

        /// <summary>
        /// Background writes; coordinates off the map are ignored.
        /// </summary>
        public void SetTileBG(int x, int y, int c)
        {
            if (x >= 0 && x < world.Width && y >= 0 && y < world.Height)
            {
                world.Map[x, y, 1] = new Block(c);
            }
        }

        public void SetTileBG(float x, float y, int c)
        {
            int nTileX = (int)Math.Floor(x);
            int nTileY = (int)Math.Floor(y);

            if (nTileX >= 0 && nTileX < world.Width && nTileY >= 0 && nTileY < world.Height)
                world.Map[nTileX, nTileY, 1] = new Block(c);
        }

        /// <summary>
        /// Stores the given block object itself in the background layer.
        /// </summary>
        public void SetTileBG(float x, float y, Block c)
        {
            int nTileX = (int)Math.Floor(x);
            int nTileY = (int)Math.Floor(y);

            if (nTileX >= 0 && nTileX < world.Width && nTileY >= 0 && nTileY < world.Height)
                world.Map[nTileX, nTileY, 1] = c;
        }

        /// <summary>
        /// A square reach test, not a circle: the point passes when each axis lies within
        /// fPlayerRange of the player's top-left corner, inclusive. With the player at (10, 5) and
        /// range 2.5, x must be 7.5 to 12.5 and y 2.5 to 7.5, so the diagonal point (12.5, 7.5)
        /// still counts.
        /// </summary>
        public bool IsInRangeOfPlayer(Vector2 point)
        {
            if (point.X >= fPlayerPosX - fPlayerRange && point.Y >= fPlayerPosY - fPlayerRange &&
                point.X <= fPlayerPosX + fPlayerRange && point.Y <= fPlayerPosY + fPlayerRange)
                return true;
            else return false;
        }

        public void UnloadContent()
        {
            // content is automatically unloaded
        }

        /// <summary>
        /// True when the script queue is empty or its first command is a wait-until-true command.
        /// Update uses this to keep enemies, input and physics running while a script merely waits
        /// on a flag; otherwise InitiateStarCutscene's wait for ground could never end, because the
        /// ground flag only changes through the physics.
        /// </summary>
        public bool IsCommandWaitTrue()
        {
            if (Growalone.scriptProcessor.commandQueue.Count > 0)
                return Growalone.scriptProcessor.commandQueue[0] is Command_WaitTillPropertyTrue;
            else
                return true;
        }

        /// <summary>
        /// Multipliers replace the current ones while durations add up, so two 0.5-second shakes in
        /// a row last one second at the second call's strength.
        /// </summary>
        public void ShakeScreen(float multiplierH, float multiplierV, float duration)
        {
            QuakeEffectMultiplierH = multiplierH;
            QuakeEffectMultiplierV = multiplierV;
            TimeForQuake += duration;
        }

        /// <summary>
        /// Advances one frame. When paused it only watches for Escape. Otherwise it runs the timers
        /// and buffers first; then, while the script processor allows control or only waits on a
        /// flag, it updates enemies, particles, health, input and player physics. Last, it eases
        /// the camera and mirrors the script's star-cutscene flag, and these final steps run even
        /// while a script holds control.
        /// </summary>
        public void Update(GameTime gameTime, Growalone growalone, TouchCollection touchCollection)
        {
            if (!Paused)
            {
                if (PlayMode)
                {
                    // Counts down only in play mode. On reaching zero the run ends, a failure
                    // message is logged and shown, and the player is sent to the main door.
                    PlayModeTime -= gameTime.ElapsedGameTime;
                    if (PlayModeTime.TotalSeconds <= 0)
                    {
                        EndPlayMode();
                        growalone.ConsoleWrite("I failed my challenge...");

                        growalone.ShowDialog("I failed my challenge...", 180, Color.Blue);
                        growalone.TeleportToMainDoor();
                    }
                }

                if (!firstTimeRun)
                {
                    // Runs Initialize on the first unpaused frame only.
                    Initialize();
                    firstTimeRun = true;
                }

                // Stops with an exception when the two world references differ, because collision
                // and drawing here read world while the rest of the game reads growalone.world.
                if (growalone.world != world)
                    throw new Exception("World references not same!!");
                // bPlayerOnGround still holds last frame's result at this point, so the stomp
                // count is cleared on the frame after a landing.
                if (bPlayerOnGround)
                {
                    enemiesStomped = 0;
                }

                // Copies this instance's zoom into the shared static scale used by ScreenWidth,
                // ScreenHeight and the draw transforms.
                scale = curScale;

                if (TimeForQuake > 0)
                {
                    TimeForQuake -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                    // Picks a fresh random camera offset each frame within ±100 × multiplier / 300
                    // tiles. Random.Next excludes its upper bound, so with multiplier 1 the offset
                    // is at most 99 / 300 ≈ 0.33 tiles, about 10 pixels at 32 pixels per tile.
                    Random r = new Random();
                    fCamOffsetX = r.Next((int)(-100 * QuakeEffectMultiplierH), (int)(100 * QuakeEffectMultiplierH)) / 300.0f;
                    fCamOffsetY = r.Next((int)(-100 * QuakeEffectMultiplierV), (int)(100 * QuakeEffectMultiplierV)) / 300.0f;
                }
                else
                {
                    // Once the shake time is used up, any negative overshoot is cleared and the
                    // camera returns to its unshaken position.
                    TimeForQuake = 0;
                    fCamOffsetX = 0;
                    fCamOffsetY = 0;
                }

                // Ends the bump effect a quarter second after SpawnBump; between bumps the timer
                // keeps resetting to 0 every quarter second.
                BlockBumpTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (BlockBumpTimer > 0.25f)
                {
                    BlockBumpTimer = 0;
                    BlockBumpedX = -1;
                    BlockBumpedY = -1;
                }

                // Advances the shared four-frame animation every 0.125 seconds and wraps the frame
                // back to 0 after 3.
                AnimTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (AnimTimer <= 0)
                {
                    Anim4FrameCount++; AnimTimer = 0.125f;
                }
                if (Anim4FrameCount >= 4)
                    Anim4FrameCount = 0;

                // While time remains the emoticon stays up; at zero it is cleared and its ID
                // returns to 0.
                if (TimeTillEmoticonReset > 0)
                {
                    TimeTillEmoticonReset -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                }
                else
                {
                    TimeTillEmoticonReset = 0;
                    HasEmoticon = false;
                    EmoticonID = 0;
                }

                // Checked every frame, so death keeps being forced while hits stays at 0 or below;
                // the respawn step refills hits to MaxHits.
                if (hits <= 0)
                {
                    bDead = true;
                    
                }

                // Coins picked up while play mode is off, or left over when it ends, are paid into
                // the player's gems here. Pickup happens later in the frame, so touching one coin
                // outside play mode makes PlayModeCoins 1 and adds 1 gem on the next frame.
                if (PlayModeCoins > 0 && !PlayMode)
                {
                    growalone.playerData.Gems += PlayModeCoins;
                    PlayModeCoins = 0;
                }

                #region INFO BUFFER

                // buffer values for info
                IsInStarCutsc_MBool.value = IsInStarCutsceneCollected;
                // These buffers carry last frame's values, because the physics recomputes the
                // ground flag later in this call and the star flag is set at the very end.
                IsIShowingPea_MBool.value = IsShowingPeaceSign;
                IsOnGround_MBool.value = bPlayerOnGround;
                playerPosition = new Vector2(fPlayerPosX, fPlayerPosY);
                cameraPosition = new Vector2(fCameraPosX, fCameraPosY);

                #endregion

                // Advances the sprite's own animation before the physics picks this frame's mode.
                playerSprite.Update(growalone, (float)gameTime.ElapsedGameTime.TotalSeconds);

                // Fires on every frame that the player is dead while wearing mask item 280.
                if (growalone.playerData.MaskCloth == 280 && bDead) growalone.ShowDialog("You're dead now! Told ya not to use the Knife Head! Although you didn't die because of it.", 20, Color.Blue);

                // Runs the simulation when the script processor has handed control to the player,
                // or when it only waits on a flag (see IsCommandWaitTrue). Any other queued
                // command freezes enemies, input and physics, while the camera easing after this
                // block keeps running.
                if (Growalone.scriptProcessor.UserControl || IsCommandWaitTrue())
                {
                    // update enemies
                    bool isOccupied = false;

                    // Updates enemies in list order. Once any enemy reports that it played a
                    // sound, isOccupied is passed as true to every later enemy this frame, and the
                    // physics below copies it into the ground flag when nothing is under the
                    // player. An exception from one enemy is swallowed, so the rest still update.
                    for (int i = 0; i < world.enemies_.Count; i++)
                    {
                        bool playedSFX = false;

                        try
                        {
                            world.enemies_[i].Update(growalone, gameTime, isOccupied, out playedSFX);
                        }
                        catch (Exception)
                        {
                        }

                        if (playedSFX) isOccupied = true;
                    }

                    raceTime += gameTime.ElapsedGameTime;

                    // Keeps the stored game reference current for GetSolidity, StartPlayMode and
                    // EndRace.
                    this.growalone = growalone;
                    // Wraps the zoom index both ways: -1 becomes 3 here, and 4 becomes 0 through
                    // the modulo.
                    if (ZoomIndex < 0)
                        ZoomIndex = ValidScales.Length - 1;

                    ZoomIndex = ZoomIndex % ValidScales.Length;
                    curScale = ValidScales[ZoomIndex];


                    // Leaving the map on any side kills the player; x equal to Width, or y equal
                    // to Height, still counts as inside.
                    if (!(fPlayerPosX < 0 ||
                       fPlayerPosX > world.Width ||
                       fPlayerPosY < 0 ||
                       fPlayerPosY > world.Height))
                    {
                        
                    }
                    else
                    {
                        bDead = true;
                    }

                    // Removes particles in place and steps i back after each removal, so the
                    // particle that slides into slot i is not skipped. Particle Y is in world
                    // pixels, so subtracting fOffsetY * 32 gives the height on screen, which is
                    // compared with ScreenHeight in unscaled pixels.
                    for (int i = 0; i < particles.Count; i++)
                    {
                        particles[i].Update(growalone);
                        if (particles[i] is BlockParticle || particles[i] is FlyoutParticle)
                        {
                            if ((int)(particles[i].Y - fOffsetY * 32) > ScreenHeight())
                            {
                                particles.RemoveAt(i);
                                i--;
                            }
                        }
                        else if (particles[i] is SmokeParticle)
                        {
                            if ((int)(particles[i].Y - fOffsetY * 32) < 0 - 1)
                            {
                                particles.RemoveAt(i);
                                i--;
                            }
                        }
                        else if(particles[i] is DeathParticle)
                        {
                            var p = (DeathParticle)particles[i];
                            // Death particles are removed once their alpha has faded to 1 or
                            // below.
                            if (p.alpha <= 1f)
                            {
                                particles.RemoveAt(i);
                                i--;
                            }
                        }
                    }
                    // Adds one smoke particle on every frame the player is burnt, at a random
                    // pixel inside the player's tile.
                    if (playerSprite.mode == PlayerAnimation.Burnt)
                    {
                        particles.Add(new SmokeParticle((int)(fPlayerPosX * 32) + new Random().Next(0, 32), (int)(fPlayerPosY * 32) + new Random().Next(0, 32)));
                    }

                    // Regeneration waits secondsTillHealthReset seconds after the last hit. After
                    // a hit leaves 9 of 10, hits returns to 10 five seconds later unless another
                    // hit restarts the count.
                    if (hits < MaxHits)
                    {
                        secondsForHReset += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (secondsForHReset >= secondsTillHealthReset)
                        {
                            hits = MaxHits;
                            secondsForHReset = 0;
                        }
                    }

                    KeyboardState kbState;

                    // While an input box or message box is open, or text is being typed, an empty
                    // keyboard state is used, so typing does not move the player. prevKbState then
                    // records no keys, so a key still held when the box closes fires its one-press
                    // actions on that frame.
                    if (!growalone.inputBoxShown && !growalone.msgBoxShown && !growalone.isTypingThings)
                    {
                        kbState = VKeyboard.GetState(growalone);
                    }
                    else
                    {
                        kbState = new KeyboardState();
                    }

                    // velMod1 divides every movement step in water, giving a fifth of the normal
                    // distance. velMod2 multiplies walking acceleration on the ground (8 becomes
                    // 28 tiles per second squared) and sets the strength of ground friction.
                    float velMod1 = 5.0f;
                    float velMod2 = 3.5f;
                    float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

                    if(IsFocused)
                    {
                        // Each one-press action here needs the key down now and up last frame, so
                        // holding a key fires it once.
                        if (kbState.IsKeyDown(Keys.Escape) && !prevKbState.IsKeyDown(Keys.Escape))
                        {
                            Paused = true;
                        }

                        if (kbState.IsKeyDown(Keys.F3) && !prevKbState.IsKeyDown(Keys.F3))
                        {
                            ZoomIndex--;
                        }

                        // Developer-only toggles for the two explore modes; either one replaces
                        // gravity and collision with the direct stepping further down.
                        if (growalone.isDeveloper)
                        {
                            if (kbState.IsKeyDown(Keys.F8) && !prevKbState.IsKeyDown(Keys.F8))
                            {
                                doesWorldExploring = !doesWorldExploring;
                            }

                            if (kbState.IsKeyDown(Keys.F9) && !prevKbState.IsKeyDown(Keys.F9))
                            {
                                doesWorldExploringV2 = !doesWorldExploringV2;
                            }
                        }

                        if (kbState.IsKeyDown(Keys.F4) && !prevKbState.IsKeyDown(Keys.F4))
                        {
                            ZoomIndex++;
                        }

                        // Spawns a crate enemy five tiles above the player, drawn with tile
                        // texture 78.
                        if (kbState.IsKeyDown(Keys.OemSemicolon) && !prevKbState.IsKeyDown(Keys.OemSemicolon))
                        {
                            world.SpawnEnemy(new EnemyCrate(fPlayerPosX, fPlayerPosY - 5,
                                8, 0, spriteTiles[78, 0]));
                        }

                        // Three movement regimes follow: normal physics, free flight in the
                        // explore modes, or being held in a cannon.
                        if (!IsInCannon)
                        {
                            if (!doesWorldExploring && !doesWorldExploringV2)
                            {
                                // Gravity is added before input, so a jump set later this frame
                                // replaces it rather than adding to it.
                                fPlayerVelY += fGravityFactor * elapsedTime;
                                if (growalone.isDeveloper)
                                {
                                    // Developer override: holding Up or Down sets a fixed vertical
                                    // speed of 6 tiles per second, which still goes through
                                    // collision.
                                    if (kbState.IsKeyDown(Keys.Up))
                                    {
                                        fPlayerVelY = -6;
                                    }
                                    if (kbState.IsKeyDown(Keys.Down))
                                    {
                                        fPlayerVelY = 6;
                                    }
                                }
                                bool bIsWalking = false;
                                // During the star cutscene all walking, jumping and pole input is
                                // skipped, and horizontal speed is zeroed further down.
                                if (!IsInStarCutsceneCollected)
                                {
                                    if (bHoldsPole)
                                    {
                                        // Dying while on a pole lets go, steps half a tile away
                                        // from the pole and turns round before the death
                                        // animation.
                                        if (bDead)
                                        {
                                            bHoldsPole = false;
                                            fPlayerPosX += playerSprite.facesRight ? -0.5f : 0.5f;
                                            playerSprite.facesRight = !playerSprite.facesRight;
                                            playerSprite.mode = PlayerAnimation.Dead;
                                        }
                                        else
                                        {
                                            // Holding a pole cancels gravity. A and D only change
                                            // facing, and the snap below places a right-facing
                                            // player on the pole's left and a left-facing one on
                                            // its right, so these keys swap sides rather than
                                            // walk.
                                            fPlayerVelY = 0;
                                            playerSprite.mode = PlayerAnimation.HoldPole;
                                            if (kbState.IsKeyDown(Keys.A))
                                            {
                                                playerSprite.facesRight = true;
                                            }
                                            if (kbState.IsKeyDown(Keys.D))
                                            {
                                                playerSprite.facesRight = false;
                                            }
                                            if (kbState.IsKeyDown(Keys.S))
                                            {
                                                fPlayerVelY = 2.5f;
                                                playerSprite.mode = PlayerAnimation.Climbing;
                                            }
                                            if (kbState.IsKeyDown(Keys.W))
                                            {
                                                fPlayerVelY = -2.5f;
                                                playerSprite.mode = PlayerAnimation.Climbing;
                                            }
                                            // Jumping off sends the player 10 tiles per second up
                                            // and 8 sideways in the direction opposite their
                                            // facing, moves them 0.6 tiles that way and turns them
                                            // round.
                                            if (kbState.IsKeyDown(Keys.Space))
                                            {
                                                bHoldsPole = false;
                                                fPlayerVelY = -10;
                                                fPlayerVelX = playerSprite.facesRight ? -8 : 8;
                                                fPlayerPosX += playerSprite.facesRight ? -0.6f : 0.6f;
                                                playerSprite.facesRight = !playerSprite.facesRight;
                                                playerSprite.mode = PlayerAnimation.Jumping;
                                            }

                                        }
                                    }
                                    else
                                    {
                                        // Walking adds acceleration rather than setting speed: 28
                                        // tiles per second squared on the ground and 8 in the air,
                                        // capped at 10 tiles per second below. With both
                                        // directions held, left wins because the right branch is
                                        // an else.
                                        if (kbState.IsKeyDown(Keys.A) || kbState.IsKeyDown(Keys.Left))
                                        {
                                            if (!bDead)
                                            {
                                                fPlayerVelX += (bPlayerOnGround ? -8.0f * velMod2 : -8.0f) * elapsedTime;

                                                if (bPlayerOnGround && !growalone.isPunching)
                                                {
                                                    playerSprite.mode = PlayerAnimation.Walking;
                                                }
                                                bIsWalking = true;
                                                playerSprite.facesRight = false;
                                            }
                                        }
                                        else if (kbState.IsKeyDown(Keys.D) || kbState.IsKeyDown(Keys.Right))
                                        {
                                            if (!bDead)
                                            {
                                                fPlayerVelX += (bPlayerOnGround ? 8.0f * velMod2 : 8.0f) * elapsedTime;
                                                if (bPlayerOnGround && !growalone.isPunching)
                                                {
                                                    playerSprite.mode = PlayerAnimation.Walking;
                                                }
                                                bIsWalking = true;
                                                playerSprite.facesRight = true;
                                            }
                                        }
                                        else
                                        {
                                            // With no direction held, the standing animation is
                                            // used only on the ground and when not punching.
                                            if (bPlayerOnGround && !growalone.isPunching)
                                            {
                                                playerSprite.mode = PlayerAnimation.StandingStill;
                                            }
                                            bIsWalking = false;
                                        }

                                        // Y shows emoticon 0 for three seconds.
                                        if (kbState.IsKeyDown(Keys.Y) && !prevKbState.IsKeyDown(Keys.Y))
                                        {
                                            if (!bDead)
                                            {
                                                EmoticonID = 0;
                                                HasEmoticon = true;
                                                nDirModX = emoticonOffsetXs[EmoticonID];
                                                TimeTillEmoticonReset = 3.0f;
                                            }
                                        }

                                        // Jumps on the press of W or Up. A jump is allowed when
                                        // last frame ended on the ground, when fewer than
                                        // JumpsAllowed jumps have been used, or at any time in
                                        // water, where the launch speed is halved from 12 to 6
                                        // tiles per second and the sound plays an octave lower.
                                        if ((kbState.IsKeyDown(Keys.W) && !prevKbState.IsKeyDown(Keys.W))
                                            || (kbState.IsKeyDown(Keys.Up) && !prevKbState.IsKeyDown(Keys.Up)))
                                        {
                                            if (!bDead)
                                            {
                                                if (!(CurrentJumpCount >= JumpsAllowed && !bPlayerOnGround)
                                                    || bWater)
                                                {
                                                    fPlayerVelY = -12.0f / (bWater ? 2 : 1);
                                                    nDirModX = 1;
                                                    CurrentJumpCount++;
                                                    growalone.JumpEffect.Play(1.0f, bWater ? -1.0f : 0.0f, 0);
                                                    if (!growalone.isPunching)
                                                    {
                                                        playerSprite.mode = PlayerAnimation.Jumping;
                                                    }
                                                }
                                            }
                                        }

                                        // Holding W counts as walking, so the swimming animation
                                        // plays while rising through water.
                                        if (kbState.IsKeyDown(Keys.W))
                                        {
                                            bIsWalking = true;
                                        }
                                    }
                                }

                                // Caps horizontal speed at 10 tiles per second and vertical at
                                // 100. A cannon launch of 50 tiles per second sideways is
                                // therefore cut to 10 on the next normal frame.
                                if (fPlayerVelX > 10.0f)
                                    fPlayerVelX = 10.0f;
                                if (fPlayerVelX < -10.0f)
                                    fPlayerVelX = -10.0f;
                                if (fPlayerVelY > 100.0f)
                                    fPlayerVelY = 100.0f;
                                if (fPlayerVelY < -100.0f)
                                    fPlayerVelY = -100.0f;
                                if (IsInStarCutsceneCollected)
                                    fPlayerVelX = 0;

                                // A value of 3 in nDirModX while airborne forces the burnt
                                // animation; landing resets it to 0.
                                if (nDirModX == 3 && !bPlayerOnGround && !bDead)
                                {
                                    playerSprite.mode = PlayerAnimation.Burnt;
                                }
                                // Emoticon 0 plays the Like animation unless punching or dead.
                                if (EmoticonID == 0 && HasEmoticon && !growalone.isPunching && !bDead)
                                {
                                    playerSprite.mode = PlayerAnimation.Like;
                                }

                                // While dead the player keeps falling and colliding. The first
                                // dead frame plays the sound and spawns one death particle; after
                                // bDeadMaxTime (3) seconds the player reappears at the game's
                                // spawn point with full hits, keeping their current velocity.
                                if (bDead)
                                {
                                    if (!playedDieSound)
                                    {
                                        growalone.DeathEffect.Play();
                                        playedDieSound = true;
                                        particles.Add(new DeathParticle((int)(fPlayerPosX * 32), (int)(fPlayerPosY * 32), 0, 0, 32, 32));
                                    }
                                    if (!playerSprite.bDead)
                                    {
                                        playerSprite.bDead = true;
                                    }
                                    bDeadTimer += gameTime.ElapsedGameTime.TotalSeconds;
                                    if (bDeadTimer >= bDeadMaxTime)
                                    {
                                        bDead = false;
                                        playerSprite.bDead = false;
                                        fPlayerPosX = growalone.SpawnPointX;
                                        fPlayerPosY = growalone.SpawnPointY;
                                        bDeadTimer = 0;
                                        playedDieSound = false;
                                        hits = MaxHits;
                                    }
                                    playerSprite.mode = PlayerAnimation.Dead;
                                }

                                // Movement is split into five equal substeps, so fast motion is
                                // checked against tiles five times per frame. At 10 tiles per
                                // second and 60 frames per second each substep moves about 0.033
                                // tiles.
                                int nStep = 5;

                                // Stops climbing past the pole's ends: upward motion stops when
                                // the player's row in the pole column is not a pole, and downward
                                // motion stops when the row below is not. It then snaps x 0.4
                                // tiles beside the pole, so a pole in column 7 puts a right-facing
                                // player at 6.6 and a left-facing one at 7.4.
                                if (bHoldsPole)
                                {
                                    if (playerSprite.facesRight)
                                    {
                                        if (ItemData.GetSolidity(GetTile(fPlayerPosX + 1.0f, fPlayerPosY - 0.0f)) != 13)
                                        {
                                            if (fPlayerVelY < 0)
                                                fPlayerVelY = 0;
                                        }
                                        if (ItemData.GetSolidity(GetTile(fPlayerPosX + 1.0f, fPlayerPosY + 1.0f)) != 13)
                                        {
                                            if (fPlayerVelY > 0)
                                                fPlayerVelY = 0;
                                        }
                                        fPlayerPosX = nHeldPoleX - 0.4f;
                                    }
                                    else
                                    {
                                        if (ItemData.GetSolidity(GetTile(fPlayerPosX, fPlayerPosY - 0.0f)) != 13)
                                        {
                                            if (fPlayerVelY < 0)
                                                fPlayerVelY = 0;
                                        }
                                        if (ItemData.GetSolidity(GetTile(fPlayerPosX, fPlayerPosY + 1.0f)) != 13)
                                        {
                                            if (fPlayerVelY > 0)
                                                fPlayerVelY = 0;
                                        }
                                        fPlayerPosX = nHeldPoleX + 0.4f;
                                    }
                                    fPlayerVelX = 0;
                                    if (playerSprite.mode != PlayerAnimation.Climbing)
                                        playerSprite.mode = PlayerAnimation.HoldPole;
                                }

                                // Cleared before the substeps and set again only by a landing
                                // below or by isOccupied, so walking off a ledge normally leaves
                                // the player airborne at once.
                                bPlayerOnGround = false;
                                for (int i = 0; i < nStep; i++) // CHECK EVERY 1/5TH 
                                {
                                    // Each substep moves a fifth of the frame's velocity, and
                                    // water divides that by five again: at 10 tiles per second
                                    // that is about 0.0067 tiles instead of 0.033. The water
                                    // divisor uses bWater from the substep before.
                                    float fNewPlayerPosX = fPlayerPosX + fPlayerVelX * elapsedTime / nStep / (bWater ? velMod1 : 1.0f);
                                    float fNewPlayerPosY = fPlayerPosY + fPlayerVelY * elapsedTime / nStep / (bWater ? velMod1 : 1.0f);
                                    // Water is taken from the foreground tile under the player's
                                    // centre. The value also carries into next frame's jump rules
                                    // and first step size.
                                    bWater = ItemData.GetProperty(GetTile(fNewPlayerPosX + 0.5f, fNewPlayerPosY + 0.5f), "Water");
                                    if (!HasBeenInWaterBefore && bWater == true)
                                    {
                                        growalone.SplashEffect.Play();
                                        HasBeenInWaterBefore = true;
                                    }
                                    else if (bWater == false)
                                        HasBeenInWaterBefore = false;
                                    if (bWater)
                                    {
                                        if (bIsWalking && !bDead)
                                        {
                                            playerSprite.mode = PlayerAnimation.Swimming;
                                        }
                                        else if (playerSprite.mode != PlayerAnimation.Celebration &&
                                            playerSprite.mode != PlayerAnimation.Dead &&
                                            playerSprite.mode != PlayerAnimation.Dislike &&
                                            playerSprite.mode != PlayerAnimation.Like && playerSprite.mode != PlayerAnimation.FaceCamera &&
                                            playerSprite.mode != PlayerAnimation.Wave)
                                        {
                                            playerSprite.mode = PlayerAnimation.SwimmingStatic;
                                        }
                                    }
                                    // Coin check on the four tiles the player box can overlap,
                                    // with coordinates truncated toward zero. Every probe uses the
                                    // player form of the simple GetSolidity, so touching a deadly
                                    // tile at any of these corners kills, and race start or finish
                                    // tiles fire here too. A coin found is removed from the map
                                    // and counted.
                                    if (GetSolidity(true, GetTile((int)(fNewPlayerPosX + 0.0f), (int)(fNewPlayerPosY + 0.0f), true)) == 'o')
                                    {
                                        SetTile((int)fNewPlayerPosX + 0.0f, (int)fNewPlayerPosY + 0.0f, 0);
                                        PlayModeCoins++;
                                    }

                                    if (GetSolidity(true, GetTile((int)(fNewPlayerPosX + 0.0f), (int)(fNewPlayerPosY + 1.0f), true)) == 'o')
                                    {
                                        SetTile((int)fNewPlayerPosX + 0.0f, (int)fNewPlayerPosY + 1.0f, 0);
                                        PlayModeCoins++;
                                    }

                                    if (GetSolidity(true, GetTile((int)(fNewPlayerPosX + 1.0f), (int)(fNewPlayerPosY + 0.0f), true)) == 'o')
                                    {
                                        SetTile((int)fNewPlayerPosX + 1.0f, (int)fNewPlayerPosY + 0.0f, 0);
                                        PlayModeCoins++;
                                    }

                                    if (GetSolidity(true, GetTile((int)(fNewPlayerPosX + 1.0f), (int)(fNewPlayerPosY + 1.0f), true)) == 'o')
                                    {
                                        SetTile((int)fNewPlayerPosX + 1.0f, (int)fNewPlayerPosY + 1.0f, 0);
                                        PlayModeCoins++;
                                    }

                                    bool bIsPlayerOnGround = false;

                                    // Half-height landing. While moving down, a type-7 tile under
                                    // either foot edge at row floor(y + 0.5) answers '_' to this
                                    // non-standard check, and the player settles half a tile into
                                    // that row. At y = 4.7, row 5 is probed; a hit sets y = 4.5,
                                    // so the feet are at 5.5. The player flag is false here, so
                                    // deadly and damaging tiles have no effect on this probe.
                                    if (fPlayerVelY > 0)
                                    {
                                        if (GetSolidity(false, GetTile((int)Math.Floor(fNewPlayerPosX + 0.0f), (int)Math.Floor(fNewPlayerPosY + 0.5f), true), 
                                            true, false, false, false, (int)Math.Floor(fNewPlayerPosX + 0.0f), (int)Math.Floor(fNewPlayerPosY + 1.0f), 
                                            GetTile((int)Math.Floor(fNewPlayerPosX + 0.0f), (int)Math.Floor(fNewPlayerPosY + 0.5f) - 1), false) == '_' ||
                                            GetSolidity(false, GetTile((int)Math.Floor(fNewPlayerPosX + 0.9f), (int)Math.Floor(fNewPlayerPosY + 0.5f), true), 
                                            true, false, false, false, (int)Math.Floor(fNewPlayerPosX + 0.9f), (int)Math.Floor(fNewPlayerPosY + 1), 
                                            GetTile((int)Math.Floor(fNewPlayerPosX + 0.9f), (int)Math.Floor(fNewPlayerPosY + 0.5f) - 1), false) == '_')
                                        {
                                            fNewPlayerPosY = (Int32)Math.Floor(fNewPlayerPosY) + 0.5f;
                                            fPlayerVelY = 0;
                                            bPlayerOnGround = bIsPlayerOnGround = true;
                                            nDirModX = 0;
                                            bIce = false;
                                        }
                                    }
                                    // Stepping onto a half-height tile while moving left: if the
                                    // tile ahead at mid-body height answers '_', the player is
                                    // lifted to half a tile above the current row, so y 4.5
                                    // becomes 3.5. If the player also landed in this substep and
                                    // the tile ahead at foot height is not passable, y is floored
                                    // and the player is nudged 0.2 tiles onward.
                                    if (fPlayerVelX < 0)
                                    {
                                        if (GetSolidity(true, GetTile((int)Math.Floor(fNewPlayerPosX + 0.0f), (int)Math.Floor(fPlayerPosY + 0.4f), true), false, false, true, false, (int)Math.Floor(fNewPlayerPosX + 0.0f), (int)Math.Floor(fPlayerPosY + 0.4f), false) == '_')
                                        {
                                            fNewPlayerPosY = (Int32)Math.Floor(fNewPlayerPosY) - 0.5f;
                                        }
                                        if (bIsPlayerOnGround && GetSolidity(true, GetTile((int)Math.Floor(fNewPlayerPosX + 0.0f), (int)Math.Floor(fPlayerPosY + 0.8f), true), false, false, true, false, (int)Math.Floor(fNewPlayerPosX + 0.0f), (int)Math.Floor(fPlayerPosY + 0.8f), true) != '.')
                                        {
                                            fPlayerPosY = (Int32)Math.Floor(fPlayerPosY);
                                            fNewPlayerPosY = (Int32)Math.Floor(fNewPlayerPosY);
                                            fNewPlayerPosX -= 0.2f;
                                        }
                                    }
                                    // Mirror of the left case, probing column x + 1 and nudging
                                    // 0.2 tiles to the right.
                                    if (fPlayerVelX > 0)
                                    {
                                        if (GetSolidity(true, GetTile((int)Math.Floor(fNewPlayerPosX + 1.0f), (int)Math.Floor(fPlayerPosY + 0.4f), true), false, false, false, true, (int)Math.Floor(fNewPlayerPosX + 1.0f), 
                                            (int)Math.Floor(fPlayerPosY + 0.4f), 
                                            false) == '_')
                                        {
                                            fNewPlayerPosY = (Int32)Math.Floor(fNewPlayerPosY) - 0.5f;
                                        }
                                        if (bIsPlayerOnGround && GetSolidity(true, GetTile((int)Math.Floor(fNewPlayerPosX + 1.0f), (int)Math.Floor(fPlayerPosY + 0.8f), true), false, false, false, true, (int)Math.Floor(fNewPlayerPosX + 1.0f), (int)Math.Floor(fPlayerPosY + 0.8f), true) != '.')
                                        {
                                            fPlayerPosY = (Int32)Math.Floor(fPlayerPosY);
                                            fNewPlayerPosY = (Int32)Math.Floor(fNewPlayerPosY);
                                            fNewPlayerPosX += 0.2f;
                                        }
                                    }
                                    // Head hitting a half-height tile while rising: on '_' the
                                    // height is rounded to the nearest whole tile and upward speed
                                    // is cleared.
                                    if (fPlayerVelY < 0)
                                    {
                                        if (GetSolidity(false, GetTile((int)Math.Floor(fNewPlayerPosX + 0.0f), (int)Math.Floor(fNewPlayerPosY + 0.0f), true), true, false, false, false, 
                                            (int)Math.Floor(fNewPlayerPosX + 0.0f), 
                                            (int)Math.Floor(fNewPlayerPosY + 1.0f), GetTile((int)Math.Floor(fNewPlayerPosX + 0.0f), (int)Math.Floor(fNewPlayerPosY + 0.0f) - 1), false) == '_' ||
                                            GetSolidity(false, GetTile((int)Math.Floor(fNewPlayerPosX + 0.9f), (int)Math.Floor(fNewPlayerPosY + 0.0f), true), true, false, false, false, 
                                            (int)Math.Floor(fNewPlayerPosX + 0.9f), 
                                            (int)Math.Floor(fNewPlayerPosY + 1.0f), GetTile((int)Math.Floor(fNewPlayerPosX + 0.9f), (int)Math.Floor(fNewPlayerPosY + 0.0f) - 1), false) == '_')
                                        {
                                            fNewPlayerPosY = (Int32)Math.Round(fNewPlayerPosY);
                                            fPlayerVelY = 0;
                                        }
                                    }
                                    // Side walls use the standard check on the new column at head
                                    // and near-foot heights (y and y + 0.9), still with the player
                                    // flag set. Anything other than '.' blocks, including poles,
                                    // which this overload reports as '|'; a pole is grabbed
                                    // instead and its column remembered. Otherwise the player is
                                    // placed against the wall: moving left at x = 4.97 into column
                                    // 4 gives x = 5 and horizontal speed 0.
                                    if (fPlayerVelX < 0)
                                    {
                                        if (GetSolidity(true, GetTile((int)Math.Floor(fNewPlayerPosX + 0.0f), (int)Math.Floor(fPlayerPosY + 0.0f), true), false, false, true, false, (int)Math.Floor(fNewPlayerPosX + 0.0f), (int)Math.Floor(fPlayerPosY + 0.0f), true) != '.'
                                            || GetSolidity(true, GetTile((int)Math.Floor(fNewPlayerPosX + 0.0f), (int)Math.Floor(fPlayerPosY + 0.9f), true), false, false, true, false, (int)Math.Floor(fNewPlayerPosX + 0.0f), (int)Math.Floor(fPlayerPosY + 0.9f), true) != '.')
                                        {
                                            if (ItemData.GetSolidity(GetTile((int)Math.Floor(fNewPlayerPosX + 0.0f), (int)Math.Floor(fPlayerPosY + 0.0f))) == 13
                                                || ItemData.GetSolidity(GetTile((int)Math.Floor(fNewPlayerPosX + 0.0f), (int)Math.Floor(fPlayerPosY + 0.9f))) == 13)
                                            {
                                                bHoldsPole = true;
                                                bool b0 = ItemData.GetSolidity(GetTile((int)Math.Floor(fNewPlayerPosX), (int)Math.Floor(fPlayerPosY + 0.0f))) == 13;
                                                bool b1 = ItemData.GetSolidity(GetTile((int)Math.Floor(fNewPlayerPosX), (int)Math.Floor(fPlayerPosY + 0.9f))) == 13;
                                                if (b0)
                                                {
                                                    nHeldPoleX = (int)Math.Floor(fNewPlayerPosX);
                                                }
                                                if (b1)
                                                {
                                                    nHeldPoleX = (int)Math.Floor(fNewPlayerPosX);
                                                }
                                            }
                                            else
                                            {
                                                if (fPlayerVelX < 0)
                                                {
                                                    fNewPlayerPosX = (Int32)Math.Floor(fNewPlayerPosX + 1);
                                                    fPlayerVelX = 0;
                                                }
                                            }
                                        }
                                    }
                                    else if (fPlayerVelX > 0)
                                    {
                                        // Mirror of the left case, probing column x + 1: at x =
                                        // 6.03 with a wall in column 7, x becomes 6.
                                        if (GetSolidity(true, GetTile((int)Math.Floor(fNewPlayerPosX + 1.0f), (int)Math.Floor(fPlayerPosY + 0.0f), true), false, false, false, true, (int)Math.Floor(fNewPlayerPosX + 1.0f), (int)Math.Floor(fPlayerPosY + 0.0f), true) != '.'
                                            || GetSolidity(true, GetTile((int)Math.Floor(fNewPlayerPosX + 1.0f), (int)Math.Floor(fPlayerPosY + 0.9f), true), false, false, false, true, (int)Math.Floor(fNewPlayerPosX + 1.0f), (int)Math.Floor(fPlayerPosY + 0.9f), true) != '.')
                                        {
                                            if (ItemData.GetSolidity(GetTile((int)Math.Floor(fNewPlayerPosX + 1.0f), (int)Math.Floor(fPlayerPosY + 0.0f))) == 13
                                                || ItemData.GetSolidity(GetTile((int)Math.Floor(fNewPlayerPosX + 1.0f), (int)Math.Floor(fPlayerPosY + 0.9f))) == 13)
                                            {
                                                bHoldsPole = true;
                                                bool b0 = ItemData.GetSolidity(GetTile((int)Math.Floor(fNewPlayerPosX + 1), (int)Math.Floor(fPlayerPosY + 0.0f))) == 13;
                                                bool b1 = ItemData.GetSolidity(GetTile((int)Math.Floor(fNewPlayerPosX + 1), (int)Math.Floor(fPlayerPosY + 0.9f))) == 13;
                                                if (b0)
                                                {
                                                    nHeldPoleX = (int)Math.Floor(fNewPlayerPosX + 1);
                                                }
                                                if (b1)
                                                {
                                                    nHeldPoleX = (int)Math.Floor(fNewPlayerPosX + 1);
                                                }
                                            }
                                            else
                                            {
                                                if (fPlayerVelX > 0)
                                                {
                                                    fNewPlayerPosX = (Int32)Math.Floor(fNewPlayerPosX);
                                                    fPlayerVelX = 0;
                                                }
                                            }
                                        }
                                    }
                                    // Ceiling: probes the head row at both edge columns with the
                                    // up flag set, which is what lets switching blocks and pistons
                                    // react to a hit from below. Because || stops at the first
                                    // solid result, only the left column's tile reacts when both
                                    // are solid. A pole is grabbed; anything else gets the bounce
                                    // effect and stops the rise.
                                    if (fPlayerVelY < 0)
                                    {
                                        if (GetSolidity(true, GetTile((int)Math.Floor(fNewPlayerPosX + 0.0f), (int)Math.Floor(fNewPlayerPosY), true), false, true, false, false, (int)Math.Floor(fNewPlayerPosX + 0.0f), (int)Math.Floor(fNewPlayerPosY), true) != '.'
                                            || GetSolidity(true, GetTile((int)Math.Floor(fNewPlayerPosX + 0.9f), (int)Math.Floor(fNewPlayerPosY), true), false, true, false, false, (int)Math.Floor(fNewPlayerPosX + 0.9f), (int)Math.Floor(fNewPlayerPosY), true) != '.')
                                        {
                                            if (ItemData.GetSolidity(GetTile((int)Math.Floor(fNewPlayerPosX + 0.0f), (int)Math.Floor(fNewPlayerPosY))) == 13
                                                || ItemData.GetSolidity(GetTile((int)Math.Floor(fNewPlayerPosX + 0.9f), (int)Math.Floor(fNewPlayerPosY))) == 13)
                                            {
                                                bHoldsPole = true;
                                                bool b0 = ItemData.GetSolidity(GetTile((int)Math.Floor(fNewPlayerPosX + 0.0f), (int)Math.Floor(fNewPlayerPosY))) == 13;
                                                bool b1 = ItemData.GetSolidity(GetTile((int)Math.Floor(fNewPlayerPosX + 0.9f), (int)Math.Floor(fNewPlayerPosY))) == 13;
                                                if (b0)
                                                {
                                                    nHeldPoleX = (int)Math.Floor(fNewPlayerPosX + 0.0f);
                                                }
                                                if (b1)
                                                {
                                                    nHeldPoleX = (int)Math.Floor(fNewPlayerPosX + 0.9f);
                                                }
                                            }
                                            else
                                            {
                                                // These re-checks pass down rather than up, so
                                                // switching blocks and pistons do not act a second
                                                // time; they only decide which tiles bounce.
                                                if (GetSolidity(false, GetTile((int)Math.Floor(fNewPlayerPosX + 0.0f), (int)Math.Floor(fNewPlayerPosY), true), true, false, false, false, (int)Math.Floor(fNewPlayerPosX + 0.0f), (int)Math.Floor(fNewPlayerPosY), true) != '.')
                                                    SpawnBump((int)(fNewPlayerPosX + 0.0f), (int)(fNewPlayerPosY));

                                                if (GetSolidity(false, GetTile((int)Math.Floor(fNewPlayerPosX + 0.9f), (int)Math.Floor(fNewPlayerPosY), true), true, false, false, false, (int)Math.Floor(fNewPlayerPosX + 0.9f), (int)Math.Floor(fNewPlayerPosY), true) != '.')
                                                    SpawnBump((int)(fNewPlayerPosX + 0.9f), (int)(fNewPlayerPosY));

                                                // Puts the head at the bottom of the blocking row,
                                                // so 3.96 becomes 4. Zeroing the speed also keeps
                                                // the remaining substeps from probing the ceiling
                                                // again.
                                                fNewPlayerPosY = (float)Math.Floor(fNewPlayerPosY + 1.0f);
                                                fPlayerVelY = 0;
                                            }
                                        }
                                    }
                                    else if (fPlayerVelY > 0)
                                    {
                                        // Floor: probes the feet row at both edge columns with the
                                        // down flag and the tile above each. Trampolines launch
                                        // and answer '.', so no landing follows, and cannons
                                        // answer 'C'. The priority is cannon, then pole, then ice,
                                        // then ordinary ground; if nothing below is solid, the
                                        // ground flag takes isOccupied instead.
                                        if (GetSolidity(true, GetTile((int)Math.Floor(fNewPlayerPosX + 0.0f), (int)Math.Floor(fNewPlayerPosY + 1.0f), true),
                                            true, false, false, false, (int)Math.Floor(fNewPlayerPosX + 0.0f), (int)Math.Floor(fNewPlayerPosY + 1.0f),
                                            GetTile((int)Math.Floor(fNewPlayerPosX + 0.0f), (int)Math.Floor(fNewPlayerPosY + 1.0f) - 1), true) != '.'
                                            || GetSolidity(true, GetTile((int)Math.Floor(fNewPlayerPosX + 0.9f), (int)Math.Floor(fNewPlayerPosY + 1.0f), true),
                                            true, false, false, false, (int)Math.Floor(fNewPlayerPosX + 0.9f), (int)Math.Floor(fNewPlayerPosY + 1.0f),
                                            GetTile((int)Math.Floor(fNewPlayerPosX + 0.9f), (int)Math.Floor(fNewPlayerPosY + 1.0f) - 1), true) != '.')
                                        {
                                            // Standing on a cannon enters it; if both feet are
                                            // over cannons, the right one wins because it is
                                            // checked last.
                                            if (ItemData.GetSolidity(GetTile((int)Math.Floor(fNewPlayerPosX + 0.0f), (int)Math.Floor(fNewPlayerPosY + 1.0f))) == 8
                                                || ItemData.GetSolidity(GetTile((int)Math.Floor(fNewPlayerPosX + 0.9f), (int)Math.Floor(fNewPlayerPosY + 1.0f))) == 8)
                                            {
                                                IsInCannon = true;
                                                bool b0 = ItemData.GetSolidity(GetTile((int)Math.Floor(fNewPlayerPosX + 0.0f), (int)Math.Floor(fNewPlayerPosY + 1.0f))) == 8;
                                                bool b1 = ItemData.GetSolidity(GetTile((int)Math.Floor(fNewPlayerPosX + 0.9f), (int)Math.Floor(fNewPlayerPosY + 1.0f))) == 8;
                                                if (b0)
                                                {
                                                    CurrentCannonX = (int)Math.Floor(fNewPlayerPosX + 0.0f);
                                                    CurrentCannonY = (int)Math.Floor(fNewPlayerPosY + 1.0f);
                                                }
                                                if (b1)
                                                {
                                                    CurrentCannonX = (int)Math.Floor(fNewPlayerPosX + 0.9f);
                                                    CurrentCannonY = (int)Math.Floor(fNewPlayerPosY + 1.0f);
                                                }

                                            }
                                            else if (ItemData.GetSolidity(GetTile((int)Math.Floor(fNewPlayerPosX + 0.0f), (int)Math.Floor(fNewPlayerPosY + 1.0f))) == 13
                                                || ItemData.GetSolidity(GetTile((int)Math.Floor(fNewPlayerPosX + 0.9f), (int)Math.Floor(fNewPlayerPosY + 1.0f))) == 13)
                                            {
                                                // Landing on top of a pole grabs it and moves the
                                                // player down one row into the pole's row.
                                                bHoldsPole = true;
                                                bool b0 = ItemData.GetSolidity(GetTile((int)Math.Floor(fNewPlayerPosX + 0.0f), (int)Math.Floor(fNewPlayerPosY + 1.0f))) == 13;
                                                bool b1 = ItemData.GetSolidity(GetTile((int)Math.Floor(fNewPlayerPosX + 0.9f), (int)Math.Floor(fNewPlayerPosY + 1.0f))) == 13;
                                                if (b0)
                                                {
                                                    nHeldPoleX = (int)Math.Floor(fNewPlayerPosX + 0.0f);
                                                    fNewPlayerPosY = (Int32)Math.Floor(fNewPlayerPosY) + 1;
                                                }
                                                if (b1)
                                                {
                                                    nHeldPoleX = (int)Math.Floor(fNewPlayerPosX + 0.9f);
                                                    fNewPlayerPosY = (Int32)Math.Floor(fNewPlayerPosY) + 1;
                                                }
                                            }
                                            else if (ItemData.GetSolidity(GetTile((int)Math.Floor(fNewPlayerPosX + 0.0f), (int)Math.Floor(fNewPlayerPosY + 1.0f))) == 6
                                                || ItemData.GetSolidity(GetTile((int)Math.Floor(fNewPlayerPosX + 0.9f), (int)Math.Floor(fNewPlayerPosY + 1.0f))) == 6)
                                            {
                                                // Ice sets bIce and floors the height but, unlike
                                                // ordinary ground, leaves vertical speed and the
                                                // ground flag unchanged.
                                                bIce = true;
                                                fNewPlayerPosY = (int)Math.Floor(fNewPlayerPosY);
                                            }
                                            else
                                            {
                                                // An ordinary landing floors the height, so 4.03
                                                // becomes 4, stops the fall, marks the player
                                                // grounded and clears the ice and direction state.
                                                if (fPlayerVelY >= 0)
                                                {
                                                    fNewPlayerPosY = (Int32)Math.Floor(fNewPlayerPosY);
                                                    fPlayerVelY = 0;
                                                    bPlayerOnGround = bIsPlayerOnGround = true;
                                                    nDirModX = 0;
                                                    bIce = false;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Nothing solid below while falling: the ground flag
                                            // takes isOccupied from the enemy loop rather than
                                            // false.
                                            bPlayerOnGround = isOccupied;
                                        }
                                    }

                                    // The checks above adjust only the proposed position; it
                                    // becomes the real position only here, at the end of each
                                    // substep.
                                    fPlayerPosX = fNewPlayerPosX;
                                    fPlayerPosY = fNewPlayerPosY;
                                }

                                // Ground friction removes 3.5 × speed × dt each frame, and a fifth
                                // of that on ice. At 60 frames per second, 6 tiles per second
                                // drops to 5.65, or to 5.93 on ice, and any speed below 0.01 snaps
                                // to zero.
                                if (bPlayerOnGround)
                                {
                                    fPlayerVelX += -velMod2 * fPlayerVelX * elapsedTime * (bIce ? 0.2f : 1.0f);
                                    if (Math.Abs(fPlayerVelX) < 0.01f) fPlayerVelX = 0;
                                }

                                if (bPlayerOnGround)
                                {
                                    CurrentJumpCount = 0;
                                }
                            }
                            else
                            {
                                // Explore modes step a fixed 0.25 tiles per frame with no gravity
                                // or collision, so the speed depends on frame rate.
                                if (kbState.IsKeyDown(Keys.A))
                                {
                                    fPlayerPosX += -0.25f;
                                    nDirModY = 1;
                                }
                                if (kbState.IsKeyDown(Keys.D))
                                {
                                    fPlayerPosX += 0.25f;
                                    nDirModY = 0;
                                }
                                if (kbState.IsKeyDown(Keys.W))
                                {
                                    fPlayerPosY += -0.25f;
                                }
                                if (kbState.IsKeyDown(Keys.S))
                                {
                                    fPlayerPosY += 0.25f;
                                }
                            }
                        }
                        else
                        {
                            // Inside a cannon the player is pinned to the cannon tile, and a
                            // coordinate of -1 leaves the cannon. A and D turn the barrel 5
                            // degrees per frame within -90 to 90, stored in the tile's IntData[0],
                            // which Draw uses to rotate the barrel picture.
                            fPlayerPosX = CurrentCannonX;
                            fPlayerPosY = CurrentCannonY;

                            if (CurrentCannonX == -1 || CurrentCannonY == -1)
                            {
                                IsInCannon = false;
                            }

                            if (kbState.IsKeyDown(Keys.A))
                            {
                                Block c = world.Map[CurrentCannonX, CurrentCannonY, 0];
                                c.IntData[0] -= 5;
                                // WrapAngle brings the angle into -180 to 180 degrees before the
                                // clamp to -90.
                                c.IntData[0] = (int)MathHelper.ToDegrees(MathHelper.WrapAngle(MathHelper.ToRadians(c.IntData[0])));
                                if (c.IntData[0] < -90)
                                {
                                    c.IntData[0] = -90;
                                }
                            }
                            if (kbState.IsKeyDown(Keys.D))
                            {
                                Block c = world.Map[CurrentCannonX, CurrentCannonY, 0];
                                c.IntData[0] += 5;
                                if (c.IntData[0] > 90)
                                {
                                    c.IntData[0] = 90;
                                }
                            }
                            // Fires along the barrel at 50 tiles per second: 0 degrees goes
                            // straight up, and 30 degrees gives 25 to the right and about 43.3 up.
                            // The next normal frame caps the horizontal part to 10.
                            if (kbState.IsKeyDown(Keys.Space))
                            {
                                IsInCannon = false;

                                float vx = 0.0f, vy = 0.0f;
                                Block c = world.Map[CurrentCannonX, CurrentCannonY, 0];
                                float ang = MathHelper.ToRadians(c.IntData[0]);
                                vx = (float)(Math.Sin(ang));
                                vy = (float)(Math.Cos(ang));

                                fPlayerVelX = vx * 50;
                                fPlayerVelY = -vy * 50;
                            }
                        }
                    }

                    // The camera target follows the player only on controllable frames.
                    fDestCameraX = fPlayerPosX;
                    fDestCameraY = fPlayerPosY;
                    
                    // An active emoticon overrides nDirModX with its table offset after all
                    // physics has run.
                    if (HasEmoticon)
                    {
                        nDirModX = emoticonOffsetXs[EmoticonID];
                    }

                    // Saved only at the end of controllable frames, so a script pause keeps the
                    // last real key state.
                    prevKbState = kbState;
                }

                // Eases the camera 10% of the remaining distance per frame, so moving from 0
                // toward 10 it goes 1, 1.9, 2.71 and so on. This runs even while a script holds
                // control, so the camera still settles.
                fCameraPosX = MathHelper.Lerp(fCameraPosX, fDestCameraX, 0.1f);
                fCameraPosY = MathHelper.Lerp(fCameraPosY, fDestCameraY, 0.1f);

                // Mirrors the script processor's star-cutscene flag. The peace-sign flag forces
                // the celebration animation now; the other flag blocks input and horizontal motion
                // from the next frame on.
                IsShowingPeaceSign = Growalone.scriptProcessor.StarCuts;
                IsInStarCutsceneCollected = Growalone.scriptProcessor.StarCuts;

                if (IsShowingPeaceSign)
                {
                    playerSprite.mode = PlayerAnimation.Celebration;
                }
            }
            else
            {
                KeyboardState kbState;
                // The paused branch reads the hardware keyboard directly, not the virtual one used
                // for play.
                kbState = Keyboard.GetState();

                if (kbState.IsKeyDown(Keys.Escape) && !prevKbState.IsKeyDown(Keys.Escape))
                {
                    Paused = false;
                }

                prevKbState = kbState;
            }
        }

        /// <summary>
        /// Viewport size in world pixels before zoom: an 800-pixel viewport at scale 2 gives 400,
        /// which is 12.5 tiles of 32.
        /// </summary>
        public int ScreenWidth()
        {
            return (int)(spriteBatch.GraphicsDevice.Viewport.Width / scale);
        }

        public int ScreenHeight()
        {
            return (int)(spriteBatch.GraphicsDevice.Viewport.Height / scale);
        }

        /// <summary>
        /// Direction-free classification used by the coin probes: '.' passable, '#' solid, '_' for
        /// type 7, 'o' for coins and 'C' for cannons. For the player it also kills on deadly tiles
        /// and starts or finishes a race. Unlike the directional overloads, deadly tiles answer '#'
        /// and type 9 has no effect, while type 10 and any unlisted type fall to the default '#'.
        /// </summary>
        public char GetSolidity(bool player, Block t)
        {
            switch (ItemData.GetSolidity(t.ID))
            {
                default:
                    return '#';
                case 0: // no collision
                    return '.';

                case 2: // solid 2-way (doorway, ...)
                    {
                        return '.';
                    }

                case 3: // deadly
                    {
                        if (player)
                            bDead = true;
                        return '#';
                    }

                case 4: // semisolid
                    {
                        return '.';
                    }

                case 5: // trampoline
                    return '#';

                case 6:
                    return '#';

                case 7:
                    return '_';

                case 8:
                    return 'C';

                case 9:
                    return '#';

                case 11:
                    {
                        if (player)
                            StartRace();
                        return '.';
                    }

                case 12:
                    {
                        if (player)
                            EndRace();
                        return '.';
                    }

                case 13:
                    return '.';

                case 14: // switching, on position
                    return '.';

                case 15: // high
                    return '.';

                case 16: // low!
                    return '.';

                case 17:
                    return '#';

                case 18: // coin
                    return 'o';

                case 19: // piston
                    return '#';

                case 20: // switching, true position
                    return '.';

                case 21: // true
                    return '.';

                case 22: // false
                    return '.';

                case 23: // switching, on position (NJ)
                    return '.';

                case 24: // high NJ
                    return '.';

                case 25: // low! NJ
                    return '.';

                case 26: // dir
                    return '.';
            }
        }

        /// <summary>
        /// Starts a timed run from a checkpoint: the checkpoint becomes the respawn point, the
        /// clock resets to 8 minutes 20 seconds, and coins and score are cleared so no earlier
        /// coins are paid out.
        /// </summary>
        public void StartPlayMode(int checkpointx, int checkpointy)
        {
            PlayMode = true;
            growalone.SpawnPointX = checkpointx;
            growalone.SpawnPointY = checkpointy;
            PlayModeTime = new TimeSpan(0, 8, 20);
            PlayModeCoins = PlayModeScore = 0;
        }

        /// <summary>
        /// Only clears the flag; the next Update then pays any coins collected during the run into
        /// the player's gems.
        /// </summary>
        public void EndPlayMode()
        {
            PlayMode = false;
        }

        /// <summary>
        /// Directional classification used by the feet and half-height probes. The four flags give
        /// the direction of movement, and many cases change velocities, death, health, race or
        /// switch state as side effects, so each call acts as a contact event, not a pure query.
        /// tileAbove lets type 10 be solid only on the top tile of a stack, standardCollCheck makes
        /// type 7 passable instead of '_', and an enemy passed with player false receives
        /// trampoline launches.
        /// </summary>
        public char GetSolidity(bool player, Block t, bool down, bool up, bool left, bool right, int tileX, int tileY, int tileAbove, bool standardCollCheck, Enemy enemy = null)
        {
            switch (ItemData.GetSolidity(t.ID))
            {
                default:
                    return '#';
                case 0: // no collision
                    return '.';

                case 2: // solid 2-way (doorway, ...)
                    {
                        // Passable except to downward movement, so it can be stood on but passed
                        // from below and the sides.
                        if (down)
                        {
                            return '#';
                        }
                        return '.';
                    }

                // Kills the player but is passable here, so the player falls into it; non-player
                // probes are unaffected.
                case 3: // deadly
                    {
                        if (player)
                            bDead = true;
                        return '.';
                    }

                case 4: // semisolid
                    {
                        return '.';
                    }

                // Launches at 24 tiles per second according to IntData[0]: 0 launches up when
                // landed on, 1 right when hit moving left, 2 down when hit moving up, and 3 left
                // when hit moving right. A launch answers '.', so no landing snap cancels it, and
                // any other contact is solid. The sound starts only if it is not already playing.
                case 5: // trampoline
                    if (player)
                    {
                        if (down && t.IntData[0] == 0)
                        {
                            fPlayerVelY = -24;
                            if (springEffInst.State != SoundState.Playing)
                                springEffInst.Play();
                            return '.';
                        }

                        if (left && t.IntData[0] == 1)
                        {
                            fPlayerVelX = 24;
                            if (springEffInst.State != SoundState.Playing)
                                springEffInst.Play();
                            return '.';
                        }

                        if (up && t.IntData[0] == 2)
                        {
                            fPlayerVelY = 24;
                            if (springEffInst.State != SoundState.Playing)
                                springEffInst.Play();
                            return '.';
                        }

                        if (right && t.IntData[0] == 3)
                        {
                            fPlayerVelX = -24;
                            if (springEffInst.State != SoundState.Playing)
                                springEffInst.Play();
                            return '.';
                        }
                    }
                    else
                    {
                        // Enemies are launched by the spring's orientation alone, whatever
                        // direction they were moving.
                        if (enemy != null)
                        {
                            switch (t.IntData[0])
                            {
                                case 0:
                                    enemy.velocityY = -24;
                                    if (springEffInst.State != SoundState.Playing)
                                        springEffInst.Play();
                                    return '.';

                                case 1:
                                    enemy.velocityX = 24;
                                    if (springEffInst.State != SoundState.Playing)
                                        springEffInst.Play();
                                    return '.';

                                case 2:
                                    enemy.velocityY = 24;
                                    if (springEffInst.State != SoundState.Playing)
                                        springEffInst.Play();
                                    return '.';

                                case 3:
                                    enemy.velocityX = -24;
                                    if (springEffInst.State != SoundState.Playing)
                                        springEffInst.Play();
                                    return '.';
                            }
                        }
                    }

                    return '#';

                case 6:
                    return '#';

                // Type 7 matters only to the non-standard ledge probes, which see '_'; standard
                // checks pass straight through it.
                case 7:
                    if (standardCollCheck)
                        return '.';
                    else
                        return '_';

                // Reports 'C' only to downward probes, so a cannon catches a player landing on it
                // and is passable from other directions.
                case 8:
                    {
                        if (down)
                        {
                            return 'C';
                        }
                        return '.';
                    }

                case 9:
                    {
                        // A type-9 tile throws the player back at four times their horizontal
                        // speed and costs one hit on every contact; as in the other overload, only
                        // the player's own checks count, not probes or enemies.
                        if (!player) return '#';
                        // For example, pressing into the side at 3 tiles per second sets
                        // horizontal speed to -12, which the next frame caps at -10. Touching the
                        // top bounces the player up at 10 tiles per second, and hitting it from
                        // below pushes them down at 10.
                        if (left | right && !bDead)
                        {
                            fPlayerVelX = -fPlayerVelX * 4;
                        }
                        if (up && !bDead)
                        {
                            fPlayerVelY = 10;
                        }
                        if (down && !bDead)
                        {
                            fPlayerVelY = -10;
                        }
                        if (!bDead) playerSprite.mode = PlayerAnimation.Burnt;
                        // Every call costs a hit, even after death, and restarts the regeneration
                        // timer. Several probes in each of the five substeps can register contact,
                        // so more than one hit can be lost in a single frame.
                        hits--;
                        secondsForHReset = 0;

                        if (!(hits > 0))
                        {
                            bDead = true;
                        }
                        return '#';
                    }

                // Solid only on the top tile of a stack: with a different item above, it behaves
                // like type 2, and under another tile of the same item it is passable.
                case 10: // SEMISOLID small
                    if (tileAbove != t.ID)
                        goto case 2;
                    return '.';

                // Race start and finish fire only for the player.
                case 11:
                    {
                        if (player)
                            StartRace();
                        return '.';
                    }

                case 12:
                    {
                        if (player)
                            EndRace();
                        return '.';
                    }

                case 13:
                    return '.';

                // Toggles the shared switch and bounces the tile when the player hits it from
                // below, or when a non-player check is not moving down; it is solid either way.
                case 14: // switching, on position
                    if (up || (!player && !down))
                    {
                        SwitchingBlockOnPosition = !SwitchingBlockOnPosition;
                        SpawnBump(tileX, tileY);
                    }
                    return '#';

                // Solid while the switch is on; type 16 is its opposite, so the two kinds swap
                // solidity on every toggle.
                case 15: // high
                    if (SwitchingBlockOnPosition)
                    {
                        return '#';
                    }
                    else
                    {
                        return '.';
                    }

                case 16: // low!
                    if (!SwitchingBlockOnPosition)
                    {
                        return '#';
                    }
                    else
                    {
                        return '.';
                    }

                // Ends play mode on any contact, player or not, and is solid.
                case 17:
                    EndPlayMode();
                    return '#';

                case 18: // coin
                    return 'o';

                // Extends the piston at this tile under the same rule as the switching blocks, and
                // bounces it.
                case 19: // piston
                    if (up || (!player && !down))
                    {
                        growalone.ExtendPiston(tileX, tileY);
                        SpawnBump(tileX, tileY);
                    }
                    return '#';

                case 20: // switching, true position
                    if (up || (!player && !down))
                    {
                        SwitchingBlockTruePosition = !SwitchingBlockTruePosition;
                        SpawnBump(tileX, tileY);
                    }
                    return '#';

                case 21: // true
                    if (SwitchingBlockTruePosition)
                    {
                        return '#';
                    }
                    else
                    {
                        return '.';
                    }

                case 22: // false
                    if (!SwitchingBlockTruePosition)
                    {
                        return '#';
                    }
                    else
                    {
                        return '.';
                    }

                case 23: // switching, on position (NJ)
                    if (up || (!player && !down))
                    {
                        SwitchingBlockNOnPosition = !SwitchingBlockNOnPosition;
                        SpawnBump(tileX, tileY);
                    }
                    return '#';

                case 24: // high NJ
                    if (SwitchingBlockNOnPosition)
                    {
                        return '#';
                    }
                    else
                    {
                        return '.';
                    }

                case 25: // low! NJ
                    if (!SwitchingBlockNOnPosition)
                    {
                        return '#';
                    }
                    else
                    {
                        return '.';
                    }

                // One-way blocker: solid only to movement toward the side given by IntData[0] (0
                // down, 1 left, 2 up, 3 right); any other value is passable.
                case 26: // dir
                    switch(t.IntData[0])
                    {
                        case 0:
                            if (down)
                                return '#';
                            return '.';
                        case 1:
                            if (left)
                                return '#';
                            return '.';
                        case 2:
                            if (up)
                                return '#';
                            return '.';
                        case 3:
                            if (right)
                                return '#';
                            return '.';
                        default:
                            return '.';
                    }
            }
        }

        /// <summary>
        /// Same as the overload above, except case 10 never looks at the tile above and poles (13)
        /// return '|'.
        /// </summary>
        public char GetSolidity(bool player, Block t, bool down, bool up, bool left, bool right, int tileX, int tileY, bool standardCollision, Enemy enemy = null)
        {
            // Used by the side, ceiling and bump probes. Poles answer '|', which is not '.', so
            // those probes count them as hits and Update then grabs them.
            switch (ItemData.GetSolidity(t.ID))
            {
                default:
                    return '#';
                case 0: // no collision
                    return '.';

                case 2: // solid 2-way (doorway, ...)
                    {
                        if (down)
                        {
                            return '#';
                        }
                        return '.';
                    }

                case 3: // deadly
                    {
                        if (player)
                            bDead = true;
                        return '.';
                    }

                case 4: // semisolid
                    {
                        return '.';
                    }

                case 5: // trampoline
                    if (player)
                    {
                        if (down && t.IntData[0] == 0)
                        {
                            fPlayerVelY = -24;
                            if (springEffInst.State != SoundState.Playing)
                                springEffInst.Play();
                            return '.';
                        }

                        if (left && t.IntData[0] == 1)
                        {
                            fPlayerVelX = 24;
                            if (springEffInst.State != SoundState.Playing)
                                springEffInst.Play();
                            return '.';
                        }

                        if (up && t.IntData[0] == 2)
                        {
                            fPlayerVelY = 24;
                            if (springEffInst.State != SoundState.Playing)
                                springEffInst.Play();
                            return '.';
                        }

                        if (right && t.IntData[0] == 3)
                        {
                            fPlayerVelX = -24;
                            if (springEffInst.State != SoundState.Playing)
                                springEffInst.Play();
                            return '.';
                        }
                    }
                    else
                    {
                        if (enemy != null)
                        {
                            switch (t.IntData[0])
                            {
                                case 0:
                                    enemy.velocityY = -24;
                                    if (springEffInst.State != SoundState.Playing)
                                        springEffInst.Play();
                                    return '.';

                                case 1:
                                    enemy.velocityX = 24;
                                    if (springEffInst.State != SoundState.Playing)
                                        springEffInst.Play();
                                    return '.';

                                case 2:
                                    enemy.velocityY = 24;
                                    if (springEffInst.State != SoundState.Playing)
                                        springEffInst.Play();
                                    return '.';

                                case 3:
                                    enemy.velocityX = -24;
                                    if (springEffInst.State != SoundState.Playing)
                                        springEffInst.Play();
                                    return '.';
                            }
                        }
                    }

                    return '#';

                case 6:
                    return '#';

                case 7:
                    if (standardCollision)
                        return '.';
                    else
                        return '_';

                case 8:
                    {
                        if (down)
                        {
                            return 'C';
                        }
                        return '.';
                    }

                // Same damage and knockback as the other overload, applied only for the player;
                // non-player calls simply see a solid tile.
                case 9:
                    {
                        if (player)
                        {
                            if (left | right && !bDead)
                            {
                                fPlayerVelX = -fPlayerVelX * 4;
                            }
                            if (up && !bDead)
                            {
                                fPlayerVelY = 10;
                            }
                            if (down && !bDead)
                            {
                                fPlayerVelY = -10;
                            }
                            if (!bDead) playerSprite.mode = PlayerAnimation.Burnt;
                            hits--;
                            secondsForHReset = 0;

                            if (!(hits > 0))
                            {
                                bDead = true;
                            }
                        }
                        return '#';
                    }

                // Always treated as type 2 here, solid only to downward checks, because this
                // overload has no tile above to compare with.
                case 10:
                    goto case 2;

                case 11:
                    {
                        if (player)
                            StartRace();
                        return '.';
                    }

                case 12:
                    {
                        if (player)
                            EndRace();
                        return '.';
                    }

                // Poles answer '|' instead of '.', which the side and ceiling probes treat as a
                // hit before checking for a pole.
                case 13:
                    return '|';

                case 14: // switching, on position
                    if (up || (!player && !down))
                    {
                        SwitchingBlockOnPosition = !SwitchingBlockOnPosition;
                        SpawnBump(tileX, tileY);
                    }
                    return '#';

                case 15: // high
                    if (SwitchingBlockOnPosition)
                    {
                        return '#';
                    }
                    else
                    {
                        return '.';
                    }

                case 16: // low!
                    if (!SwitchingBlockOnPosition)
                    {
                        return '#';
                    }
                    else
                    {
                        return '.';
                    }

                case 17:
                    EndPlayMode();
                    return '#';

                case 18: // coin
                    return 'o';

                case 19: // piston
                    if (up || (!player && !down))
                    {
                        growalone.ExtendPiston(tileX, tileY);
                        SpawnBump(tileX, tileY);
                    }
                    return '#';

                case 20: // switching, true position
                    if (up || (!player && !down))
                    {
                        SwitchingBlockTruePosition = !SwitchingBlockTruePosition;
                        SpawnBump(tileX, tileY);
                    }
                    return '#';

                case 21: // true
                    if (SwitchingBlockTruePosition)
                    {
                        return '#';
                    }
                    else
                    {
                        return '.';
                    }

                case 22: // false
                    if (!SwitchingBlockTruePosition)
                    {
                        return '#';
                    }
                    else
                    {
                        return '.';
                    }

                case 23: // switching, on position (NJ)
                    if (up || (!player && !down))
                    {
                        SwitchingBlockNOnPosition = !SwitchingBlockNOnPosition;
                        SpawnBump(tileX, tileY);
                    }
                    return '#';

                case 24: // high NJ
                    if (SwitchingBlockNOnPosition)
                    {
                        return '#';
                    }
                    else
                    {
                        return '.';
                    }

                case 25: // low! NJ
                    if (!SwitchingBlockNOnPosition)
                    {
                        return '#';
                    }
                    else
                    {
                        return '.';
                    }

                case 26: // dir
                    switch (t.IntData[0])
                    {
                        case 0:
                            if (down)
                                return '#';
                            return '.';
                        case 1:
                            if (left)
                                return '#';
                            return '.';
                        case 2:
                            if (up)
                                return '#';
                            return '.';
                        case 3:
                            if (right)
                                return '#';
                            return '.';
                        default:
                            return '.';
                    }
            }
        }

        /// <summary>
        /// Copies a source rectangle to (x, y) at 1:1 size; the second overload adds a tint colour.
        /// </summary>
        public void DrawPartialSprite(int x, int y, Texture2D texture, int ox, int oy, int ow, int oh)
        {
            spriteBatch.Draw(texture, new Rectangle(x, y, ow, oh), new Rectangle(ox, oy, ow, oh), Color.White);
        }

        public void DrawPartialSprite(int x, int y, Texture2D texture, int ox, int oy, int ow, int oh, Color color)
        {
            spriteBatch.Draw(texture, new Rectangle(x, y, ow, oh), new Rectangle(ox, oy, ow, oh), color);
        }

        /// <summary>
        /// Left edge of the view in tiles, shake included: camera centre minus half the visible
        /// width plus half a tile, clamped to the map. With 12.5 tiles visible and camera X 3, 3 -
        /// 6.25 + 0.5 = -2.75 clamps to 0. The far-edge clamp runs last, so a map narrower than the
        /// view gives a negative offset. Update uses fOffsetY to cull particles.
        /// </summary>
        public float fOffsetX
        {
            get
            {
                int nTileWidth = 32;
                float nVisibleTilesX = (float)ScreenWidth() / nTileWidth;
                float fOffsetX = fCameraPosX - nVisibleTilesX / 2.0f + 0.5f;
                
                if (fOffsetX < 0) fOffsetX = 0;
                if (fOffsetX > world.Width - nVisibleTilesX + 0) fOffsetX = world.Width - nVisibleTilesX;
                fOffsetX += fCamOffsetX;
                return fOffsetX;
            }
        }

        /// <summary>
        /// Vertical counterpart of fOffsetX, with the same clamp order and the shake added after
        /// clamping.
        /// </summary>
        public float fOffsetY
        {
            get
            {
                int nTileHeight = 32;
                float nVisibleTilesY = (float)ScreenHeight() / nTileHeight;
                float fOffsetY = fCameraPosY - nVisibleTilesY / 2.0f + 0.5f;
                
                if (fOffsetY < 0) fOffsetY = 0;
                if (fOffsetY > world.Height - nVisibleTilesY + 0) fOffsetY = world.Height - nVisibleTilesY;

                fOffsetY += fCamOffsetY;
                return fOffsetY;
            }
        }

        /// <summary>
        /// Variant that counts whole tiles across the raw viewport, not divided by the zoom, and
        /// adds no shake: an 800-pixel viewport gives 25 tiles at any zoom. Holding O on the
        /// hardware keyboard skips the clamp.
        /// </summary>
        public float fOffsetX_Draw
        {
            get
            {
                int nTileWidth = 32;
                int nVisibleTilesX = spriteBatch.GraphicsDevice.Viewport.Width / nTileWidth;
                float fOffsetX = fCameraPosX - nVisibleTilesX / 2.0f + 0.5f;
                if (!Keyboard.GetState().IsKeyDown(Keys.O))
                {
                    if (fOffsetX < 0) fOffsetX = 0;
                    if (fOffsetX > world.Width - nVisibleTilesX + 0) fOffsetX = world.Width - nVisibleTilesX;
                }
                return fOffsetX;
            }
        }

        public float fOffsetY_Draw
        {
            get
            {
                int nTileHeight = 32;
                int nVisibleTilesY = spriteBatch.GraphicsDevice.Viewport.Height / nTileHeight;
                float fOffsetY = fCameraPosY - nVisibleTilesY / 2.0f + 0.5f;
                if (!Keyboard.GetState().IsKeyDown(Keys.O))
                {
                    if (fOffsetY < 0) fOffsetY = 0;
                    if (fOffsetY > world.Height - nVisibleTilesY + 0) fOffsetY = world.Height - nVisibleTilesY;
                }
                return fOffsetY;
            }
        }

        /// <summary>
        /// nHeldPoleX is the column of the held pole; while bHoldsPole is set, Update keeps the
        /// player 0.4 tiles beside it.
        /// </summary>
        public bool bHoldsPole = false;
        public int nHeldPoleX = -1;

        /// <summary>
        /// Starting only when not already racing means crossing the start tile again mid-race does
        /// not reset the clock.
        /// </summary>
        public void StartRace()
        {
            if (!isRacing)
            {
                raceTime = new TimeSpan();
                isRacing = true;
            }
        }

        /// <summary>
        /// Reports the time as minutes, seconds and tenths (65.3 seconds prints 01:05.3) and clears
        /// it; reaching the finish outside a race does nothing.
        /// </summary>
        public void EndRace()
        {
            if (isRacing)
            {
                growalone.ConsoleWrite("Finished the race with " + raceTime.ToString(@"mm\:ss\.f") + "!");

                raceTime = new TimeSpan();
                isRacing = false;
            }
        }

        /// <summary>
        /// Draws the chest panel centred in the viewport, 320 pixels wide and 200 tall (the local
        /// named height holds the width), with five slots read from the chest block at
        /// growalone.ChestX/ChestY. The first slot sits 60 + 106 + 10 = 176 pixels into the panel,
        /// and each later slot is 40 pixels further right.
        /// </summary>
        public void DrawChestMenu(Growalone growalone)
        {
            if (growalone.ShowsChestMenu)
            {
                int height = 320;
                int width = 200;
                int slotsCount = 5;
                Rectangle chestMenu = new Rectangle((growalone.GraphicsDevice.Viewport.Width - height) / 2, (growalone.GraphicsDevice.Viewport.Height - width) / 2, height, width);
                Rectangle cancelButton = new Rectangle((int)(growalone.GraphicsDevice.Viewport.Width - growalone.defaultFont.MeasureString("Exit").X / 4f) / 2 - 5, chestMenu.Y + 155, (int)growalone.defaultFont.MeasureString("Exit").X / 4 + 10, (int)growalone.defaultFont.MeasureString("Exit").Y / 4 + 10);
                spriteBatch.Draw(growalone.flatPanel, chestMenu, Color.Blue);
                growalone.customFontEngine.DrawString(growalone.defaultFont, "Chest Items", new Vector2(52 + chestMenu.X, 10 + chestMenu.Y), Color.White, 0.0f, Vector2.Zero, growalone.fontSize * 2f, SpriteEffects.None, 0.0f);
                spriteBatch.Draw(growalone.tileTextures[18, 0], new Rectangle(chestMenu.X + 10, chestMenu.Y + 10, 32, 32), Color.White);
                growalone.customFontEngine.DrawString(growalone.defaultFont, "Here are the items inside the chest. Please\nclick on any one of the slots.", new Vector2(10 + chestMenu.X, 52 + chestMenu.Y), Color.White, 0.0f, Vector2.Zero, growalone.fontSize, SpriteEffects.None, 0.0f);

                int offset = (height - 40 * slotsCount) / 2; // calculate offset to align slots to center
                for (int i = 0; i < slotsCount; i++) {
                    spriteBatch.Draw(growalone.slot, new Rectangle(chestMenu.X + offset + height / 3 + 10, 100 + chestMenu.Y, growalone.slot.Width, growalone.slot.Height), Color.Blue);
                    Item item = GetTile(growalone.ChestX, growalone.ChestY, true).GetItemFromChest(i);
                    // Connected-texture items show the 32-pixel cell at (96, 96) of their sheet,
                    // the same cell the placement preview uses. The amount is drawn twice, black
                    // one pixel down-right and then white, to give it a shadow.
                    if (ItemData.GetProperty(item.ID, "ProperTiling"))
                    {
                        spriteBatch.Draw(spriteTiles[item.ID, 0], new Rectangle(chestMenu.X + offset + height / 3 + 14, 104 + chestMenu.Y, 32, 32),
                            new Rectangle(96, 96, 32, 32), Color.White);
                        spriteBatch.DrawString(growalone.defaultFont, item.Amount.ToString(), new Vector2(chestMenu.X + offset + height / 3 + 15, 105 + chestMenu.Y), Color.Black, 0.0f, Vector2.Zero, growalone.fontSize, SpriteEffects.None, 0.0f);
                        spriteBatch.DrawString(growalone.defaultFont, item.Amount.ToString(), new Vector2(chestMenu.X + offset + height / 3 + 14, 104 + chestMenu.Y), Color.White, 0.0f, Vector2.Zero, growalone.fontSize, SpriteEffects.None, 0.0f);
                    }
                    else if (item.ID != 0)
                    {
                        spriteBatch.Draw(spriteTiles[item.ID, 0], new Rectangle(chestMenu.X + offset + height / 3 + 14, 104 + chestMenu.Y, 32, 32), Color.White);
                        spriteBatch.DrawString(growalone.defaultFont, item.Amount.ToString(), new Vector2(chestMenu.X + offset + height / 3 + 15, 105 + chestMenu.Y), Color.Black, 0.0f, Vector2.Zero, growalone.fontSize, SpriteEffects.None, 0.0f);
                        spriteBatch.DrawString(growalone.defaultFont, item.Amount.ToString(), new Vector2(chestMenu.X + offset + height / 3 + 14, 104 + chestMenu.Y), Color.White, 0.0f, Vector2.Zero, growalone.fontSize, SpriteEffects.None, 0.0f);
                    }

                    // draw cancel button
                    spriteBatch.Draw(growalone.flatPanel, cancelButton, Color.CornflowerBlue);
                    spriteBatch.DrawString(growalone.defaultFont, "Exit", new Vector2((growalone.GraphicsDevice.Viewport.Width - growalone.defaultFont.MeasureString("Exit").X / 4f) / 2, chestMenu.Y + 160), Color.White, 0, Vector2.Zero, 0.25f, SpriteEffects.None, 0);
                    offset += 40;
                }
            }
        }

        /// <summary>
        /// Renders one frame. It computes clamped view offsets and draws the sky in the caller's
        /// batch, then ends that batch and draws the tiles in one or more depth passes. It then
        /// draws sign text, lock and crack overlays, particles, the player with clothes, the
        /// placement preview, world items and enemies, and finally screen-space text in a batch
        /// left open for the caller. World item updates also run from here.
        /// </summary>
        public void Draw(GameTime gameTime, Growalone growalone)
        {
            // Grows by elapsed milliseconds × viewport width / 800 × 1.5; with an 800-pixel
            // viewport, a 16 ms frame adds 24.
            animationThing += (float)gameTime.ElapsedGameTime.TotalMilliseconds *
                (ScreenWidth() * scale / 800f) * 1.5f;
            #region MACROS
            int nTileWidth = 32, nTileHeight = 32;
            // Visible tile counts are fractional here (400 / 32 = 12.5), unlike the whole-tile
            // counts used by the mouse mapping.
            float nVisibleTilesX = (float)ScreenWidth() / nTileWidth, nVisibleTilesY = (float)ScreenHeight() / nTileHeight;
            float fOffsetX = fCameraPosX - nVisibleTilesX / 2.0f + 0.5f, fOffsetY = fCameraPosY - nVisibleTilesY / 2.0f + 0.5f;
            // srx and sry keep the unclamped offsets for the game's cameraX/cameraY, while
            // ActualCameraX takes the clamped, shaken value.
            float srx = fOffsetX, sry = fOffsetY;
            Color transparentBlack = Color.FromNonPremultiplied(0, 0, 0, 127);
            #endregion

            // Developers holding O see the view unclamped, past the map edges.
            if (growalone.isDeveloper)
            {
                if (!VKeyboard.GetState(growalone).IsKeyDown(Keys.O))
                {
                    if (fOffsetX < 0) fOffsetX = 0;
                    if (fOffsetY < 0) fOffsetY = 0;
                    if (fOffsetX > world.Width - nVisibleTilesX + 0) fOffsetX = world.Width - nVisibleTilesX;
                    if (fOffsetY > world.Height - nVisibleTilesY + 0) fOffsetY = world.Height - nVisibleTilesY;
                }
            } else {
                if (fOffsetX < 0) fOffsetX = 0;
                if (fOffsetY < 0) fOffsetY = 0;
                if (fOffsetX > world.Width - nVisibleTilesX + 0) fOffsetX = world.Width - nVisibleTilesX;
                if (fOffsetY > world.Height - nVisibleTilesY + 0) fOffsetY = world.Height - nVisibleTilesY;
            }

            fOffsetX += fCamOffsetX;
            fOffsetY += fCamOffsetY;

            growalone.ActualCameraX = (int)(fOffsetX * nTileWidth);
            growalone.cameraX = (int)(srx * nTileWidth);
            growalone.cameraY = (int)(sry * nTileHeight);

            if (growalone.playerData.DoesShowFancyGraphics)
            {
                #region SKY
                switch (world.weatherMachine)
                {
                    case WeatherMachine.Sunny:
                        // Parallax: the far mountains scroll at a quarter of the camera's pixel
                        // movement and the near ones at half, with the near layer drawn three
                        // times 2048 pixels apart to cover wide scrolls. The integer division
                        // happens before the float multiply, so -ActualCameraX / 4 is truncated
                        // first.
                        spriteBatch.Draw(growalone.Skies[0], new Rectangle(0, 0, growalone.GraphicsDevice.Viewport.Width, growalone.GraphicsDevice.Viewport.Height), Color.White);
                        spriteBatch.Draw(growalone.sun,
                            new Rectangle(50, 50, 128, 128),
                            Color.White);
                        spriteBatch.Draw(growalone.mnt1,
                            new Rectangle((-growalone.ActualCameraX / 4),
                                (-growalone.cameraY / nTileHeight),
                                (int)(growalone.GraphicsDevice.Viewport.Width * 3.75f),
                                (int)(growalone.GraphicsDevice.Viewport.Height * 1.5f)),
                            Color.White);
                        spriteBatch.Draw(growalone.mnt2,
                            new Rectangle(((int)(-growalone.ActualCameraX / 4 * 2.0f) + -2048),
                                ((int)(-growalone.cameraY / nTileHeight * 2.0f)),
                                (int)(growalone.GraphicsDevice.Viewport.Width * 3.75f),
                                (int)(growalone.GraphicsDevice.Viewport.Height * 1.5f)),
                            Color.White);
                        spriteBatch.Draw(growalone.mnt2,
                            new Rectangle(((int)(-growalone.ActualCameraX / 4 * 2.0f)),
                                ((int)(-growalone.cameraY / nTileHeight * 2.0f)),
                                (int)(growalone.GraphicsDevice.Viewport.Width * 3.75f),
                                (int)(growalone.GraphicsDevice.Viewport.Height * 1.5f)),
                            Color.White);
                        spriteBatch.Draw(growalone.mnt2,
                            new Rectangle(((int)(-growalone.ActualCameraX / 4 * 2.0f) + 2048),
                                ((int)(-growalone.cameraY / nTileHeight * 2.0f)),
                                (int)(growalone.GraphicsDevice.Viewport.Width * 3.75f),
                                (int)(growalone.GraphicsDevice.Viewport.Height * 1.5f)),
                            Color.White);
                        break;
                    case WeatherMachine.Night:
                        // Night reuses the day mountains tinted gray, with the moon in place of
                        // the sun.
                        spriteBatch.Draw(growalone.Skies[1], new Rectangle(0, 0, growalone.GraphicsDevice.Viewport.Width, growalone.GraphicsDevice.Viewport.Height), Color.White);
                        spriteBatch.Draw(growalone.Moon,
                            new Rectangle(50, 50, 128, 128),
                            Color.White);
                        spriteBatch.Draw(growalone.mnt1,
                            new Rectangle((-growalone.ActualCameraX / 4),
                                (-growalone.cameraY / nTileHeight),
                                (int)(growalone.GraphicsDevice.Viewport.Width * 3.75f),
                                (int)(growalone.GraphicsDevice.Viewport.Height * 1.5f)),
                            Color.Gray);
                        spriteBatch.Draw(growalone.mnt2,
                            new Rectangle(((int)(-growalone.ActualCameraX / 4 * 2.0f) + -2048),
                                ((int)(-growalone.cameraY / nTileHeight * 2.0f)),
                                (int)(growalone.GraphicsDevice.Viewport.Width * 3.75f),
                                (int)(growalone.GraphicsDevice.Viewport.Height * 1.5f)),
                            Color.Gray);
                        spriteBatch.Draw(growalone.mnt2,
                            new Rectangle(((int)(-growalone.ActualCameraX / 4 * 2.0f)),
                                ((int)(-growalone.cameraY / nTileHeight * 2.0f)),
                                (int)(growalone.GraphicsDevice.Viewport.Width * 3.75f),
                                (int)(growalone.GraphicsDevice.Viewport.Height * 1.5f)),
                            Color.Gray);
                        spriteBatch.Draw(growalone.mnt2,
                            new Rectangle(((int)(-growalone.ActualCameraX / 4 * 2.0f) + 2048),
                                ((int)(-growalone.cameraY / nTileHeight * 2.0f)),
                                (int)(growalone.GraphicsDevice.Viewport.Width * 3.75f),
                                (int)(growalone.GraphicsDevice.Viewport.Height * 1.5f)),
                            Color.Gray);
                        break;
                    case WeatherMachine.Monochrome:
                        // Monochrome has its own sun and mountain textures, also tinted gray.
                        spriteBatch.Draw(growalone.Skies[3], new Rectangle(0, 0, growalone.GraphicsDevice.Viewport.Width, growalone.GraphicsDevice.Viewport.Height), Color.White);
                        spriteBatch.Draw(growalone.MonochromeSun,
                            new Rectangle(50, 50, 128, 128),
                            Color.White);
                        spriteBatch.Draw(growalone.MonochromeMnt1,
                            new Rectangle((-growalone.ActualCameraX / 4),
                                (-growalone.cameraY / nTileHeight),
                                (int)(growalone.GraphicsDevice.Viewport.Width * 3.75f),
                                (int)(growalone.GraphicsDevice.Viewport.Height * 1.5f)),
                            Color.Gray);
                        spriteBatch.Draw(growalone.MonochromeMnt2,
                            new Rectangle(((int)(-growalone.ActualCameraX / 4 * 2.0f) + -2048),
                                ((int)(-growalone.cameraY / nTileHeight * 2.0f)),
                                (int)(growalone.GraphicsDevice.Viewport.Width * 3.75f),
                                (int)(growalone.GraphicsDevice.Viewport.Height * 1.5f)),
                            Color.Gray);
                        spriteBatch.Draw(growalone.MonochromeMnt2,
                            new Rectangle(((int)(-growalone.ActualCameraX / 4 * 2.0f)),
                                ((int)(-growalone.cameraY / nTileHeight * 2.0f)),
                                (int)(growalone.GraphicsDevice.Viewport.Width * 3.75f),
                                (int)(growalone.GraphicsDevice.Viewport.Height * 1.5f)),
                            Color.Gray);
                        spriteBatch.Draw(growalone.MonochromeMnt2,
                            new Rectangle(((int)(-growalone.ActualCameraX / 4 * 2.0f) + 2048),
                                ((int)(-growalone.cameraY / nTileHeight * 2.0f)),
                                (int)(growalone.GraphicsDevice.Viewport.Width * 3.75f),
                                (int)(growalone.GraphicsDevice.Viewport.Height * 1.5f)),
                            Color.Gray);
                        break;
                    case WeatherMachine.Space:
                        // space background is 2048 by 1536
                        spriteBatch.Draw(growalone.spaceBackground, new Rectangle(0, 0, 2048, 1536), Color.White);
                        break;
                }
                #endregion
            }

            // Sub-tile scroll in pixels: an offset of 10.25 gives 8, so every tile is drawn 8
            // pixels left of its whole-tile slot.
            float xoffset = (fOffsetX - (int)fOffsetX) * nTileWidth;
            float yoffset = (fOffsetY - (int)fOffsetY) * nTileHeight;

            // Ends the caller's batch so each depth pass can begin its own with a different
            // transform.
            spriteBatch.End();

            bool firstPass = true;

            // Experimental 3D draws the tiles many times at layer scales from 0.98 up to 1.0,
            // stepping 0.003125 / scale / 2. At zoom 2 the step is 0.00078125, about 26 passes; at
            // zoom 1 it is 0.0015625, about 13. Without 3D the loop runs once at 1.0.
            for (float layerScale = growalone.playerData.Experimental3D ? 0.98f : 1f; layerScale <= 1f; layerScale += 0.003125f / scale / 2)
            {
                // Centres the shrunken layer in the viewport: at layer scale 0.98 and an 800-pixel
                // viewport, diffX = 16 / 2 = 8 pixels.
                int diffX = (int)(((1f - layerScale) * spriteBatch.GraphicsDevice.Viewport.Width)) / 2;
                int diffY = (int)(((1f - layerScale) * spriteBatch.GraphicsDevice.Viewport.Height)) / 2;
                spriteBatch.Begin(SpriteSortMode.Immediate, null, 
                    SamplerState.PointClamp, null, null, null,
                    Matrix.CreateScale(scale * layerScale)
                    * Matrix.CreateTranslation(diffX, diffY, 0));

                // Background tiles are drawn only in the first, smallest pass, so in 3D they sit
                // at the back.
                if (firstPass)
                {
                    // Walks from right to left and bottom to top, covering three tiles beyond the
                    // left and top edges and two beyond the right and bottom.
                    for (int x = (int)nVisibleTilesX + 2; x > -4; x--)
                    {
                        for (int y = (int)nVisibleTilesY + 2; y > -4; y--)
                        {
                            Block t = GetTile(x + fOffsetX, y + fOffsetY, true);
                            Block tBG = GetTileBG(x + fOffsetX, y + fOffsetY, true);
                            int st = GetTile(x + fOffsetX, y + fOffsetY, true).ID;
                            int stAbove = GetTile(x + fOffsetX, y + fOffsetY - 1, true).ID;
                            int stBelow = GetTile(x + fOffsetX, y + fOffsetY + 1, true).ID;
                            int stBG = GetTileBG(x + fOffsetX, y + fOffsetY, true).ID;
                            int sTileX = (int)Math.Floor(x + fOffsetX);
                            int sTileY = (int)Math.Floor(y + fOffsetY);
                            bool shouldRender = true;

                            if (stBG != 0 && shouldRender && stBG != Int32.MaxValue)
                            {
                                if (ItemData.GetProperty(stBG, "ProperTiling"))
                                {
                                    // ConnectTile gives a neighbour code that MapTile turns into a
                                    // cell of a four-column, 32-pixel atlas: cell 6 is read from
                                    // (64, 32).
                                    int iC = BlockConnection.MapTile(BlockConnection.ConnectTile(world.Map, sTileX, sTileY, stBG, growalone, 1));
                                    spriteBatch.Draw(spriteTiles[stBG, 0], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), nTileWidth, nTileHeight),
                                        new Rectangle(iC % 4 * 32, iC / 4 * 32, 32, 32), Color.White);
                                }
                                else if (ItemData.GetProperty(stBG, "ProperTiling2"))
                                {
                                    // ProperTiling2 items keep each connection variant as its own
                                    // texture column instead of an atlas cell.
                                    spriteBatch.Draw(spriteTiles[stBG, BlockConnection.ConnectTile(world.Map, sTileX, sTileY, stBG, growalone, 1)],
                                        new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), spriteTiles[stBG, 0].Width, spriteTiles[stBG, 0].Height), Color.White);
                                }
                                else
                                {
                                    if (spriteTiles[stBG, 0] != null)
                                        spriteBatch.Draw(spriteTiles[stBG, 0], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), spriteTiles[stBG, 0].Width, spriteTiles[stBG, 0].Height), Color.White);
                                }

                            }
                        }
                    }
                }

                // Drop-shadow pass, skipped in 3D: the player, clothes and tiles are drawn in
                // half-transparent black, shifted 6 pixels left and 6 down.
                if (!growalone.playerData.Experimental3D)
                {
                    if (growalone.playerData.DoesShowFancyGraphics && false == (ItemData.GetProperty(growalone.playerData.MaskCloth, "VanishCap")))
                    {
                        if (!IsInCannon)
                        {
                            if (!bDead)
                            {
                                if (growalone.playerData.WingCloth != 0)
                                {
                                    if (ItemData.GetProperty(growalone.playerData.WingCloth, "SeparatePicture"))
                                    {
                                        spriteBatch.Draw(spriteTiles[growalone.playerData.WingCloth, 1], new Rectangle((int)((fPlayerPosX - fOffsetX) * nTileWidth) - 6, (int)((fPlayerPosY - fOffsetY) * nTileHeight) + 6, nTileWidth, nTileHeight), transparentBlack);
                                    }
                                    else
                                    {
                                        spriteBatch.Draw(spriteTiles[growalone.playerData.WingCloth, 0], new Rectangle((int)((fPlayerPosX - fOffsetX) * nTileWidth) - 6, (int)((fPlayerPosY - fOffsetY) * nTileHeight) + 6, nTileWidth, nTileHeight), transparentBlack);
                                    }
                                }
                            }
                            // The suit texture is looked up by suit ID each frame; an unknown ID
                            // skips the body but still draws the clothes.
                            Texture2D ts = null;
                            if (spriteMan.TryGetValue(growalone.playerData.Set_ID, out ts)) {
                                playerSprite.texture = ts;
                                playerSprite.Draw(spriteBatch, (float)gameTime.ElapsedGameTime.TotalSeconds,
                                    (int)((fPlayerPosX - fOffsetX) * nTileWidth) - 6,
                                    (int)((fPlayerPosY - fOffsetY) * nTileHeight) + 6,transparentBlack,
                                    growalone.Inventory[0].ID == 247);
                            }
                            SpriteEffects headMaskSE = HeadMaskSpriteEffects;
                            // Mask and pet shadows are hidden while dead or showing the peace
                            // sign.
                            if (!bDead && !IsShowingPeaceSign)
                            {
                                if (growalone.playerData.MaskCloth != 0)
                                {
                                    if (ItemData.GetProperty(growalone.playerData.MaskCloth, "SeparatePicture"))
                                    {
                                        spriteBatch.Draw(spriteTiles[growalone.playerData.MaskCloth, 1],
                                            new Rectangle((int)((fPlayerPosX - fOffsetX) * nTileWidth) - 6 + HeadMaskOffsetX,
                                                (int)((fPlayerPosY - fOffsetY) * nTileHeight) + 6 + HeadMaskOffsetY, nTileWidth, nTileHeight),
                                            null, transparentBlack, 0.0f, Vector2.Zero, headMaskSE, 0.0f);
                                    }
                                    else
                                    {
                                        spriteBatch.Draw(spriteTiles[growalone.playerData.MaskCloth, 0],
                                            new Rectangle((int)((fPlayerPosX - fOffsetX) * nTileWidth) - 6 + HeadMaskOffsetX,
                                                (int)((fPlayerPosY - fOffsetY) * nTileHeight) + 6 + HeadMaskOffsetY, nTileWidth, nTileHeight),
                                            null, transparentBlack, 0.0f, Vector2.Zero, headMaskSE, 0.0f);
                                    }
                                }
                                if (growalone.playerData.PetsCloth != 0)
                                {
                                    if (ItemData.GetProperty(growalone.playerData.PetsCloth, "SeparatePicture"))
                                    {
                                        // The pet sits one tile to the right when the sheet row is
                                        // 1, and one tile to the left otherwise.
                                        spriteBatch.Draw(spriteTiles[growalone.playerData.PetsCloth, 1], new Rectangle((int)((fPlayerPosX - fOffsetX) * nTileWidth) + 32 * (playerSprite.nSheetOffsetY == 1 ? 1 : -1) - 6, (int)((fPlayerPosY - fOffsetY) * nTileHeight) + 6, nTileWidth, nTileHeight), null, transparentBlack, 0.0f, Vector2.Zero, headMaskSE, 0.0f);
                                    }
                                    else
                                    {
                                        spriteBatch.Draw(spriteTiles[growalone.playerData.PetsCloth, 0], new Rectangle((int)((fPlayerPosX - fOffsetX) * nTileWidth) + 32 * (playerSprite.nSheetOffsetY == 1 ? 1 : -1) - 6, (int)((fPlayerPosY - fOffsetY) * nTileHeight) + 6, nTileWidth, nTileHeight), null, transparentBlack, 0.0f, Vector2.Zero, headMaskSE, 0.0f);
                                    }
                                }
                            }

                        }
                    }

                    if (growalone.playerData.DoesShowFancyGraphics)
                    {
                        spriteBatch.End();
                        // The shadow tiles use a batch translated by (-6, 6) world pixels; the
                        // translation is multiplied by scale because it is applied after the scale
                        // matrix.
                        spriteBatch.Begin(SpriteSortMode.Immediate, null,
                            SamplerState.PointClamp, null, null, null,
                            Matrix.CreateScale(scale * layerScale)
                            * Matrix.CreateTranslation(new Vector3(-6 * scale, 6 * scale, 0))
                            * Matrix.CreateTranslation(diffX, diffY, 0));
                        for (int x = (int)nVisibleTilesX + 2; x > -4; x--)
                        {
                            for (int y = -3; y < (nVisibleTilesY + 3f); y++)
                            {
                                Block t = GetTile(x + fOffsetX, y + fOffsetY, true);
                                Block tBG = GetTileBG(x + fOffsetX, y + fOffsetY, true);
                                int st = GetTile(x + fOffsetX, y + fOffsetY, true).ID;
                                int stAbove = GetTile(x + fOffsetX, y + fOffsetY - 1, true).ID;
                                int stBelow = GetTile(x + fOffsetX, y + fOffsetY + 1, true).ID;
                                int stBG = GetTileBG(x + fOffsetX, y + fOffsetY, true).ID;
                                int sTileX = (int)Math.Floor(x + fOffsetX);
                                int sTileY = (int)Math.Floor(y + fOffsetY);

                                // Tile IDs above 400 are not drawn by the tile passes.
                                if (st != 0 && st <= 400)
                                {
                                    if (ItemData.GetProperty(st, "HoloSign"))
                                    {
                                        spriteBatch.Draw(spriteTiles[st, 0], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), spriteTiles[st, 0].Width, spriteTiles[st, 0].Height), transparentBlack);
                                    }
                                    else if (ItemData.GetProperty(st, "DirtConnection"))
                                    {
                                        // The shadow pass compares the exact ID of the tile above,
                                        // whereas the main pass checks whether the tile above has
                                        // the DirtConnection property.
                                        if (stAbove == st)
                                        {
                                            spriteBatch.Draw(spriteTiles[st, 0], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), spriteTiles[st, 0].Width, spriteTiles[st, 0].Height), transparentBlack);
                                        }
                                        else
                                        {
                                            spriteBatch.Draw(spriteTiles[st, 1], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), spriteTiles[st, 1].Width, spriteTiles[st, 1].Height), transparentBlack);
                                        }
                                    }
                                    else if (ItemData.GetProperty(st, "Animation4Frames"))
                                    {
                                        spriteBatch.Draw(spriteTiles[st, 0], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), 32, spriteTiles[st, 0].Height), new Rectangle(Anim4FrameCount * 32, 0, 32, 32), transparentBlack);
                                    }
                                    else if (ItemData.GetProperty(st, "SemiSolid"))
                                    {
                                        if (st == stAbove)
                                        {
                                            spriteBatch.Draw(spriteTiles[st, 0], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), spriteTiles[st, 0].Width, spriteTiles[st, 0].Height), transparentBlack);
                                        }
                                        else
                                        {
                                            spriteBatch.Draw(spriteTiles[st, 0], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), spriteTiles[st, 0].Width, spriteTiles[st, 0].Height), transparentBlack);
                                            // A semisolid tile with a different tile above gets
                                            // texture 250 drawn over it.
                                            spriteBatch.Draw(spriteTiles[250, 0], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), spriteTiles[250, 0].Width, spriteTiles[250, 0].Height), transparentBlack);
                                        }
                                    }
                                    else if (ItemData.GetProperty(st, "TableProp"))
                                    {
                                        if (ItemData.GetProperty(stBelow, "Table"))
                                        {
                                            // Props standing on an item with the Table property
                                            // are drawn 14 pixels lower.
                                            spriteBatch.Draw(spriteTiles[st, 0], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset) + 14, spriteTiles[st, 0].Width, spriteTiles[st, 0].Height), transparentBlack);
                                        }
                                        else
                                        {
                                            spriteBatch.Draw(spriteTiles[st, 0], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), spriteTiles[st, 0].Width, spriteTiles[st, 0].Height), transparentBlack);
                                        }
                                    }
                                    else if (ItemData.GetProperty(st, "QuestNPC"))
                                    {
                                        // Quest NPCs cast a mirrored shadow here; the main pass
                                        // draws nothing for them.
                                        spriteBatch.Draw(spriteTiles[st, 0], new Rectangle((int)(x * nTileWidth - xoffset) - 3, (int)(y * nTileHeight - yoffset), spriteTiles[st, 0].Width, spriteTiles[st, 0].Height), null, transparentBlack, 0.0f, new Vector2(0, 0), SpriteEffects.FlipHorizontally, 0.0f);
                                    }
                                    else if (ItemData.GetProperty(st, "RotBlock"))
                                    {
                                        if (ItemData.GetProperty(st, "Piston"))
                                        {
                                            // Pistons take their texture column from IntData[1]
                                            // and rotate in quarter turns by IntData[0] about the
                                            // tile centre.
                                            spriteBatch.Draw(spriteTiles[st, t.IntData[1]], new Rectangle((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16, spriteTiles[st, 0].Width, spriteTiles[st, 0].Height), null, transparentBlack, MathHelper.ToRadians(90 * t.IntData[0]), new Vector2(16, 16), SpriteEffects.None, 0.0f);
                                        }
                                        else
                                        {
                                            spriteBatch.Draw(spriteTiles[st, 0], new Rectangle((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16, spriteTiles[st, 0].Width, spriteTiles[st, 0].Height), null, transparentBlack, MathHelper.ToRadians(90 * t.IntData[0]), new Vector2(16, 16), SpriteEffects.None, 0.0f);
                                        }
                                    }
                                    else if (ItemData.GetProperty(st, "ItemScreen"))
                                    {
                                        spriteBatch.Draw(spriteTiles[st, 0], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), spriteTiles[st, 0].Width, spriteTiles[st, 0].Height), transparentBlack);
                                    }
                                    else if (ItemData.GetProperty(st, "Flow"))
                                    {
                                    }
                                    else if (ItemData.GetProperty(st, "SwitcherinoBlock"))
                                    {
                                        if (SwitchingBlockOnPosition)
                                        {
                                            spriteBatch.Draw(spriteTiles[st, 0], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), spriteTiles[st, 0].Width, spriteTiles[st, 0].Height), transparentBlack);
                                        }
                                        else
                                        {
                                            spriteBatch.Draw(spriteTiles[st, 1], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), spriteTiles[st, 0].Width, spriteTiles[st, 0].Height), transparentBlack);
                                        }
                                    }
                                    else if (ItemData.GetProperty(st, "SwitchedBlockOn"))
                                    {
                                        if (SwitchingBlockOnPosition)
                                        {
                                            spriteBatch.Draw(spriteTiles[st, 0], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), spriteTiles[st, 0].Width, spriteTiles[st, 0].Height), transparentBlack);
                                        }
                                        else
                                        {
                                            spriteBatch.Draw(spriteTiles[st, 1], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), spriteTiles[st, 0].Width, spriteTiles[st, 0].Height), transparentBlack);
                                        }
                                    }
                                    else if (ItemData.GetProperty(st, "SwitchedBlockOff"))
                                    {
                                        if (!SwitchingBlockOnPosition)
                                        {
                                            spriteBatch.Draw(spriteTiles[st, 0], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), spriteTiles[st, 0].Width, spriteTiles[st, 0].Height), transparentBlack);
                                        }
                                        else
                                        {
                                            spriteBatch.Draw(spriteTiles[st, 1], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), spriteTiles[st, 0].Width, spriteTiles[st, 0].Height), transparentBlack);
                                        }
                                    }
                                    else if (ItemData.GetProperty(st, "SwitcherinoBlockNJ"))
                                    {
                                        if (SwitchingBlockNOnPosition)
                                        {
                                            spriteBatch.Draw(spriteTiles[st, 0], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), spriteTiles[st, 0].Width, spriteTiles[st, 0].Height), transparentBlack);
                                        }
                                        else
                                        {
                                            spriteBatch.Draw(spriteTiles[st, 1], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), spriteTiles[st, 0].Width, spriteTiles[st, 0].Height), transparentBlack);
                                        }
                                    }
                                    else if (ItemData.GetProperty(st, "SwitchedBlockI"))
                                    {
                                        if (SwitchingBlockNOnPosition)
                                        {
                                            spriteBatch.Draw(spriteTiles[st, 0], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), spriteTiles[st, 0].Width, spriteTiles[st, 0].Height), transparentBlack);
                                        }
                                        else
                                        {
                                            spriteBatch.Draw(spriteTiles[st, 1], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), spriteTiles[st, 0].Width, spriteTiles[st, 0].Height), transparentBlack);
                                        }
                                    }
                                    else if (ItemData.GetProperty(st, "SwitchedBlockO"))
                                    {
                                        if (!SwitchingBlockNOnPosition)
                                        {
                                            spriteBatch.Draw(spriteTiles[st, 0], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), spriteTiles[st, 0].Width, spriteTiles[st, 0].Height), transparentBlack);
                                        }
                                        else
                                        {
                                            spriteBatch.Draw(spriteTiles[st, 1], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), spriteTiles[st, 0].Width, spriteTiles[st, 0].Height), transparentBlack);
                                        }
                                    }
                                    else if (ItemData.GetProperty(st, "SwitcherinoBlockTF"))
                                    {
                                        if (SwitchingBlockTruePosition)
                                        {
                                            spriteBatch.Draw(spriteTiles[st, 0], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), spriteTiles[st, 0].Width, spriteTiles[st, 0].Height), transparentBlack);
                                        }
                                        else
                                        {
                                            spriteBatch.Draw(spriteTiles[st, 1], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), spriteTiles[st, 0].Width, spriteTiles[st, 0].Height), transparentBlack);
                                        }
                                    }
                                    else if (ItemData.GetProperty(st, "SwitchedBlockTrue"))
                                    {
                                        if (SwitchingBlockTruePosition)
                                        {
                                            spriteBatch.Draw(spriteTiles[st, 0], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), spriteTiles[st, 0].Width, spriteTiles[st, 0].Height), transparentBlack);
                                        }
                                        else
                                        {
                                            spriteBatch.Draw(spriteTiles[st, 1], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), spriteTiles[st, 0].Width, spriteTiles[st, 0].Height), transparentBlack);
                                        }
                                    }
                                    else if (ItemData.GetProperty(st, "SwitchedBlockFalse"))
                                    {
                                        if (!SwitchingBlockTruePosition)
                                        {
                                            spriteBatch.Draw(spriteTiles[st, 0], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), spriteTiles[st, 0].Width, spriteTiles[st, 0].Height), transparentBlack);
                                        }
                                        else
                                        {
                                            spriteBatch.Draw(spriteTiles[st, 1], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), spriteTiles[st, 0].Width, spriteTiles[st, 0].Height), transparentBlack);
                                        }
                                    }
                                    else if (ItemData.GetProperty(st, "Door"))
                                    {
                                        // The door at growalone.DoorOpenX/Y uses its second
                                        // picture.
                                        if (growalone.DoorOpenX != sTileX || growalone.DoorOpenY != sTileY)
                                        {
                                            spriteBatch.Draw(spriteTiles[st, 0], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), spriteTiles[st, 0].Width, spriteTiles[st, 0].Height), transparentBlack);
                                        }
                                        else
                                        {
                                            spriteBatch.Draw(spriteTiles[st, 1], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), spriteTiles[st, 0].Width, spriteTiles[st, 0].Height), transparentBlack);
                                        }
                                    }
                                    else if (ItemData.GetProperty(st, "Pole"))
                                    {
                                        // A pole tile under another tile of the same pole uses the
                                        // first picture; the topmost uses the second.
                                        if (stAbove == st)
                                        {
                                            spriteBatch.Draw(spriteTiles[st, 0], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), spriteTiles[st, 0].Width, spriteTiles[st, 0].Height), transparentBlack);
                                        }
                                        else
                                        {
                                            spriteBatch.Draw(spriteTiles[st, 1], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), spriteTiles[st, 0].Width, spriteTiles[st, 0].Height), transparentBlack);
                                        }
                                    }
                                    else if (ItemData.GetProperty(st, "ProperTiling2"))
                                    {
                                        spriteBatch.Draw(spriteTiles[st, BlockConnection.ConnectTile(world.Map, sTileX, sTileY, st, growalone, 0)],
                                            new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), spriteTiles[st, 0].Width, spriteTiles[st, 0].Height), transparentBlack);
                                    }
                                    else if (ItemData.GetProperty(st, "ProperTiling"))
                                    {
                                        int iC = BlockConnection.MapTile(BlockConnection.ConnectTile(world.Map, sTileX, sTileY, st, growalone, 0));
                                        spriteBatch.Draw(spriteTiles[st, 0], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), nTileWidth, nTileHeight),
                                            new Rectangle(iC % 4 * 32, iC / 4 * 32, 32, 32), transparentBlack);
                                    }
                                    else if (ItemData.GetProperty(st, "Cannon"))
                                    {
                                        // The barrel turns by IntData[0] degrees about a pivot 30
                                        // pixels down its picture, which is the angle the cannon
                                        // controls in Update change.
                                        spriteBatch.Draw(spriteTiles[st, 1], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16), null, transparentBlack, 0, new Vector2(16, 16), 1.0f, SpriteEffects.None, 0);
                                        spriteBatch.Draw(spriteTiles[st, 2], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 30), null, transparentBlack, MathHelper.ToRadians(t.IntData[0]), new Vector2(16, 30), 1.0f, SpriteEffects.None, 0);
                                    }
                                    else if (ItemData.GetProperty(st, "Checkpoint"))
                                    {
                                        spriteBatch.Draw(spriteTiles[st, 0], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16), null, transparentBlack, 0, new Vector2(16, 16), 1.0f, SpriteEffects.None, 0);
                                    }
                                    else if (ItemData.GetProperty(st, "LogoWobble"))
                                    {
                                        spriteBatch.Draw(spriteTiles[st, 0], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16), null, transparentBlack, growalone.rotationOfLogo * 2, new Vector2(16, 16), growalone.scaleOfLogo, SpriteEffects.None, 0);
                                    }
                                    else if (ItemData.GetProperty(st, "CountryFlag"))
                                    {
                                        spriteBatch.Draw(spriteTiles[st, 0], new Vector2((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset)), null, transparentBlack, 0, new Vector2(0, 0), 1.0f, SpriteEffects.None, 0);
                                    } else if (ItemData.GetProperty(st, "ItemTree")) {
                                        // Growth scale: 0.0009803922 is 1/1020, so the tree is
                                        // scaled by (IntData[2] + 1) / 1020. It reaches full size
                                        // at 1019, is nearly invisible at 0, and is anchored at
                                        // its bottom centre.
                                        spriteBatch.Draw(spriteTiles[st, 0], new Vector2((int)(x * nTileWidth - xoffset) + 10, (int)(y * nTileHeight - yoffset) + 38), null, Color.FromNonPremultiplied(0, 0, 0, 100), 0, new Vector2(16, 32), (t.IntData[2] / 17f) / 60f + 0.0009803922f, SpriteEffects.None, 0);
                                        spriteBatch.Draw(spriteTiles[st, 1], new Vector2((int)(x * nTileWidth - xoffset) + 10, (int)(y * nTileHeight - yoffset) + 38), null, Color.FromNonPremultiplied(0, 0, 0, 100), 0, new Vector2(16, 32), (t.IntData[2] / 17f) / 60f + 0.0009803922f, SpriteEffects.None, 0);
                                    }
                                    else if (ItemData.GetProperty(st, "Prop"))
                                    {
                                        spriteBatch.Draw(spriteTiles[st, 0], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), spriteTiles[st, 0].Width, spriteTiles[st, 0].Height), transparentBlack);
                                    }
                                    else if (st != Int32.MaxValue)
                                    {
                                        if (!ItemData.GetProperty(st, "ItemTree"))
                                            spriteBatch.Draw(spriteTiles[st, 0], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), spriteTiles[st, 0].Width, spriteTiles[st, 0].Height), transparentBlack);
                                    }
                                }
                            }
                        }

                        spriteBatch.End();

                        // Restores the unshifted transform for the main tile pass.
                        spriteBatch.Begin(SpriteSortMode.Immediate, null,
                            SamplerState.PointClamp, null, null, null,
                            Matrix.CreateScale(scale * layerScale)
                            * Matrix.CreateTranslation(diffX, diffY, 0));
                    }
                }

                // Main tile pass, drawn on every depth pass with full colour.
                for (int x = (int)nVisibleTilesX + 2; x > -4; x--)
                {
                    for (int y = -3; y < (nVisibleTilesY + 3f); y++)
                    {
                        Block t = GetTile(x + fOffsetX, y + fOffsetY, true);
                        Block tBG = GetTileBG(x + fOffsetX, y + fOffsetY, true);
                        int st = GetTile(x + fOffsetX, y + fOffsetY, true).ID;
                        int stAbove = GetTile(x + fOffsetX, y + fOffsetY - 1, true).ID;
                        int stBelow = GetTile(x + fOffsetX, y + fOffsetY + 1, true).ID;
                        int stBG = GetTileBG(x + fOffsetX, y + fOffsetY, true).ID;
                        int sTileX = (int)Math.Floor(x + fOffsetX);
                        int sTileY = (int)Math.Floor(y + fOffsetY);
                        int tileYModi = 0;
                        // This local scale holds the bump size and hides the static zoom inside
                        // the tile loops; the pass's Begin and the loop step still use the static
                        // one.
                        float scale = 1f;
                        if (sTileX == BlockBumpedX && sTileY == BlockBumpedY)
                        {
                            // A tile bumped t seconds ago rises by about sin(12t) × 10 pixels and
                            // grows by up to a quarter. Near t = 0.13 it peaks at 10 pixels and
                            // 1.25 size; at 0.25 seconds, just before the bump clears, it is back
                            // to about 1.4 pixels.
                            tileYModi = (int)(Math.Sin(BlockBumpTimer * 12) * -10);
                            scale = (float)Math.Sin(BlockBumpTimer * 12) * 0.25f + 1;
                        }

                        if (st != 0 && st <= 400)
                        {
                            if (ItemData.GetProperty(st, "HoloSign"))
                            {
                                spriteBatch.Draw(spriteTiles[st, 0], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16),
                                    null,
                                    Color.White, 0, new Vector2(16, 16 - tileYModi),
                                    scale, SpriteEffects.None, 0);
                            }
                            else if (ItemData.GetProperty(st, "DirtConnection"))
                            {
                                // The second picture marks the top of a run of connecting tiles,
                                // chosen when the tile above lacks the DirtConnection property.
                                if (ItemData.GetProperty(stAbove, "DirtConnection"))
                                {
                                    spriteBatch.Draw(spriteTiles[st, 0], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16), null, Color.White, 0, new Vector2(16, 16 - tileYModi), scale, SpriteEffects.None, 0);
                                }
                                else
                                {
                                    spriteBatch.Draw(spriteTiles[st, 1], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16), null, Color.White, 0, new Vector2(16, 16 - tileYModi), scale, SpriteEffects.None, 0);
                                }
                            }
                            else if (ItemData.GetProperty(st, "SemiSolid"))
                            {
                                if (st == stAbove)
                                {
                                    spriteBatch.Draw(spriteTiles[st, 0], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), spriteTiles[st, 0].Width, spriteTiles[st, 0].Height), Color.White);
                                }
                                else
                                {
                                    spriteBatch.Draw(spriteTiles[st, 0], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), spriteTiles[st, 0].Width, spriteTiles[st, 0].Height), Color.White);
                                    spriteBatch.Draw(spriteTiles[250, 0], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), spriteTiles[250, 0].Width, spriteTiles[250, 0].Height), Color.White);
                                }
                            }
                            else if (ItemData.GetProperty(st, "TableProp"))
                            {
                                if (ItemData.GetProperty(stBelow, "Table"))
                                {
                                    spriteBatch.Draw(spriteTiles[st, 0], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset) + 14, spriteTiles[st, 0].Width, spriteTiles[st, 0].Height), Color.White);
                                }
                                else
                                {
                                    spriteBatch.Draw(spriteTiles[st, 0], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), spriteTiles[st, 0].Width, spriteTiles[st, 0].Height), Color.White);
                                }
                            }
                            else if (ItemData.GetProperty(st, "QuestNPC"))
                            {
                            }
                            else if (ItemData.GetProperty(st, "ItemScreen"))
                            {
                                spriteBatch.Draw(spriteTiles[st, 0], new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), spriteTiles[st, 0].Width, spriteTiles[st, 0].Height), Color.White);
                                // Shows the item in IntData[0] at half the screen tile's size,
                                // inset 8 by 5 pixels, when that item has a texture.
                                if (t.IntData[0] != 0)
                                {
                                    if (spriteTiles[t.IntData[0], 0] != null)
                                    {
                                        spriteBatch.Draw(spriteTiles[t.IntData[0], 0], new Rectangle((int)(x * nTileWidth - xoffset) + 8, (int)(y * nTileHeight - yoffset) + 5, spriteTiles[st, 0].Width / 2, spriteTiles[st, 0].Height / 2), Color.White);
                                    }
                                }
                            }
                            else if (ItemData.GetProperty(st, "RotBlock"))
                            {
                                if (ItemData.GetProperty(st, "Piston"))
                                {
                                    spriteBatch.Draw(spriteTiles[st, t.IntData[1]], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16), null, Color.White, MathHelper.ToRadians(90 * t.IntData[0]),
                                        new Vector2(16, 16 - tileYModi), scale, SpriteEffects.None, 0);
                                }
                                else
                                {
                                    spriteBatch.Draw(spriteTiles[st, 0], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16), null, Color.White, MathHelper.ToRadians(90 * t.IntData[0]),
                                        new Vector2(16, 16 - tileYModi), scale, SpriteEffects.None, 0);
                                }
                            }
                            else if (ItemData.GetProperty(st, "Flow"))
                            {
                                // In 3D, this tile is drawn only on the passes with layer scales
                                // between 0.985 and 0.995, so it sits at a middle depth instead of
                                // being stacked through the whole range. Tiles drawn on every pass
                                // gain visible thickness instead.
                                if ((0.985f < layerScale && 0.995f > layerScale) || !growalone.playerData.Experimental3D)
                                {
                                    // The source cell is column |IntData[0]| and row |IntData[1]|,
                                    // and a negative IntData[0] mirrors it.
                                    spriteBatch.Draw(spriteTiles[st, 0], new Rectangle((int)(x * nTileWidth - xoffset) - 3, (int)(y * nTileHeight - yoffset), 32, 32), new Rectangle(Math.Abs(t.IntData[0]) * 32, Math.Abs(t.IntData[1]) * 32, 32, 32), Color.White, 0.0f, new Vector2(0, 0), t.IntData[0] < 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0.0f);
                                }
                            }
                            else if (ItemData.GetProperty(st, "ProperTiling2"))
                            {
                                spriteBatch.Draw(spriteTiles[st, BlockConnection.ConnectTile(world.Map, sTileX, sTileY, st, growalone, 0)], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16),
                                    null,
                                    Color.White, 0, new Vector2(16, 16 - tileYModi),
                                    scale, SpriteEffects.None, 0);
                            }
                            else if (ItemData.GetProperty(st, "ProperTiling"))
                            {
                                int iC = BlockConnection.MapTile(BlockConnection.ConnectTile(world.Map, sTileX, sTileY, st, growalone, 0));
                                spriteBatch.Draw(spriteTiles[st, 0], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16),
                                    new Rectangle(iC % 4 * 32, iC / 4 * 32, 32, 32), Color.White, 0, new Vector2(16, 16 - tileYModi),
                                    scale, SpriteEffects.None, 0);
                            }
                            else if (ItemData.GetProperty(st, "Animation4Frames"))
                            {
                                spriteBatch.Draw(spriteTiles[st, 0], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16), new Rectangle(Anim4FrameCount * 32, 0, 32, 32),
                                    Color.White, 0, new Vector2(16, 16 - tileYModi),
                                    scale, SpriteEffects.None, 0);
                            }
                            else if (ItemData.GetProperty(st, "Cannon"))
                            {
                                if ((0.985f < layerScale && 0.995f > layerScale) || !growalone.playerData.Experimental3D)
                                {
                                    spriteBatch.Draw(spriteTiles[st, 1], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16), null, Color.White, 0, new Vector2(16, 16), 1.0f, SpriteEffects.None, 0);
                                    spriteBatch.Draw(spriteTiles[st, 2], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 30), null, Color.White, MathHelper.ToRadians(t.IntData[0]), new Vector2(16, 30), 1.0f, SpriteEffects.None, 0);
                                }
                            }
                            else if (ItemData.GetProperty(st, "Checkpoint"))
                            {
                                if ((0.985f < layerScale && 0.995f > layerScale) || !growalone.playerData.Experimental3D)
                                {
                                    // The checkpoint that matches the current spawn point uses its
                                    // second picture.
                                    if (growalone.SpawnPointX == sTileX && growalone.SpawnPointY == sTileY)
                                    {
                                        spriteBatch.Draw(spriteTiles[st, 1], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16), null, Color.White, 0, new Vector2(16, 16 - tileYModi), scale, SpriteEffects.None, 0);
                                    }
                                    else
                                    {
                                        spriteBatch.Draw(spriteTiles[st, 0], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16), null, Color.White, 0, new Vector2(16, 16 - tileYModi), scale, SpriteEffects.None, 0);
                                    }
                                }
                            }
                            else if (ItemData.GetProperty(st, "LogoWobble"))
                            {
                                spriteBatch.Draw(spriteTiles[st, 0], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16), null, Color.White, growalone.rotationOfLogo * 2, new Vector2(16, 16), growalone.scaleOfLogo, SpriteEffects.None, 0);
                            }
                            else if (ItemData.GetProperty(st, "CountryFlag"))
                            {
                                if ((0.985f < layerScale && 0.995f > layerScale) || !growalone.playerData.Experimental3D)
                                {
                                    spriteBatch.Draw(spriteTiles[st, 0], new Vector2((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset)), null, Color.White, 0, new Vector2(0, 0), 1.0f, SpriteEffects.None, 0);
                                    Texture2D flagTexture;
                                    // Overlays the flag texture named by StringData[0] at (9, 6)
                                    // within the tile, when the game has one under that name.
                                    if (growalone.flags.TryGetValue(t.StringData[0], out flagTexture))
                                    {
                                        spriteBatch.Draw(flagTexture, new Vector2((int)(x * nTileWidth - xoffset) + 9, (int)(y * nTileHeight - yoffset) + 6), null, Color.White, 0, new Vector2(0, 0), 1.0f, SpriteEffects.None, 0);
                                    }
                                }
                            }
                            else if (ItemData.GetProperty(st, "SwitcherinoBlock"))
                            {
                                if (SwitchingBlockOnPosition)
                                {
                                    spriteBatch.Draw(spriteTiles[st, 0], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16), null, Color.White, 0, new Vector2(16, 16 - tileYModi), scale, SpriteEffects.None, 0);
                                }
                                else
                                {
                                    spriteBatch.Draw(spriteTiles[st, 1], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16), null, Color.White, 0, new Vector2(16, 16 - tileYModi), scale, SpriteEffects.None, 0);
                                }
                            }
                            else if (ItemData.GetProperty(st, "SwitchedBlockOn"))
                            {
                                if (SwitchingBlockOnPosition)
                                {
                                    spriteBatch.Draw(spriteTiles[st, 0], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16), null, Color.White, 0, new Vector2(16, 16 - tileYModi), scale, SpriteEffects.None, 0);
                                }
                                else
                                {
                                    spriteBatch.Draw(spriteTiles[st, 1], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16), null, Color.White, 0, new Vector2(16, 16 - tileYModi), scale, SpriteEffects.None, 0);
                                }
                            }
                            else if (ItemData.GetProperty(st, "SwitchedBlockOff"))
                            {
                                if (!SwitchingBlockOnPosition)
                                {
                                    spriteBatch.Draw(spriteTiles[st, 0], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16), null, Color.White, 0, new Vector2(16, 16 - tileYModi), scale, SpriteEffects.None, 0);
                                }
                                else
                                {
                                    spriteBatch.Draw(spriteTiles[st, 1], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16), null, Color.White, 0, new Vector2(16, 16 - tileYModi), scale, SpriteEffects.None, 0);
                                }
                            }
                            else if (ItemData.GetProperty(st, "SwitcherinoBlockNJ"))
                            {
                                if (SwitchingBlockNOnPosition)
                                {
                                    spriteBatch.Draw(spriteTiles[st, 0], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16), null, Color.White, 0, new Vector2(16, 16 - tileYModi), scale, SpriteEffects.None, 0);
                                }
                                else
                                {
                                    spriteBatch.Draw(spriteTiles[st, 1], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16), null, Color.White, 0, new Vector2(16, 16 - tileYModi), scale, SpriteEffects.None, 0);
                                }
                            }
                            else if (ItemData.GetProperty(st, "SwitchedBlockI"))
                            {
                                if (SwitchingBlockNOnPosition)
                                {
                                    spriteBatch.Draw(spriteTiles[st, 0], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16), null, Color.White, 0, new Vector2(16, 16 - tileYModi), scale, SpriteEffects.None, 0);
                                }
                                else
                                {
                                    spriteBatch.Draw(spriteTiles[st, 1], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16), null, Color.White, 0, new Vector2(16, 16 - tileYModi), scale, SpriteEffects.None, 0);
                                }
                            }
                            else if (ItemData.GetProperty(st, "SwitchedBlockO"))
                            {
                                if (!SwitchingBlockNOnPosition)
                                {
                                    spriteBatch.Draw(spriteTiles[st, 0], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16), null, Color.White, 0, new Vector2(16, 16 - tileYModi), scale, SpriteEffects.None, 0);
                                }
                                else
                                {
                                    spriteBatch.Draw(spriteTiles[st, 1], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16), null, Color.White, 0, new Vector2(16, 16 - tileYModi), scale, SpriteEffects.None, 0);
                                }
                            }
                            else if (ItemData.GetProperty(st, "SwitcherinoBlockTF"))
                            {
                                if (SwitchingBlockTruePosition)
                                {
                                    spriteBatch.Draw(spriteTiles[st, 0], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16), null, Color.White, 0, new Vector2(16, 16 - tileYModi), scale, SpriteEffects.None, 0);
                                }
                                else
                                {
                                    spriteBatch.Draw(spriteTiles[st, 1], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16), null, Color.White, 0, new Vector2(16, 16 - tileYModi), scale, SpriteEffects.None, 0);
                                }
                            }
                            else if (ItemData.GetProperty(st, "SwitchedBlockTrue"))
                            {
                                if (SwitchingBlockTruePosition)
                                {
                                    spriteBatch.Draw(spriteTiles[st, 0], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16), null, Color.White, 0, new Vector2(16, 16 - tileYModi), scale, SpriteEffects.None, 0);
                                }
                                else
                                {
                                    spriteBatch.Draw(spriteTiles[st, 1], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16), null, Color.White, 0, new Vector2(16, 16 - tileYModi), scale, SpriteEffects.None, 0);
                                }
                            }
                            else if (ItemData.GetProperty(st, "SwitchedBlockFalse"))
                            {
                                if (!SwitchingBlockTruePosition)
                                {
                                    spriteBatch.Draw(spriteTiles[st, 0], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16), null, Color.White, 0, new Vector2(16, 16 - tileYModi), scale, SpriteEffects.None, 0);
                                }
                                else
                                {
                                    spriteBatch.Draw(spriteTiles[st, 1], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16), null, Color.White, 0, new Vector2(16, 16 - tileYModi), scale, SpriteEffects.None, 0);
                                }
                            }
                            else if (ItemData.GetProperty(st, "Door"))
                            {
                                if ((0.985f < layerScale && 0.995f > layerScale) || !growalone.playerData.Experimental3D)
                                {
                                    if (growalone.DoorOpenX != sTileX || growalone.DoorOpenY != sTileY)
                                    {
                                        spriteBatch.Draw(spriteTiles[st, 0], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16), null, Color.White, 0, new Vector2(16, 16 - tileYModi), scale, SpriteEffects.None, 0);
                                    }
                                    else
                                    {
                                        spriteBatch.Draw(spriteTiles[st, 1], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16), null, Color.White, 0, new Vector2(16, 16 - tileYModi), scale, SpriteEffects.None, 0);
                                    }
                                }
                            }
                            else if (ItemData.GetProperty(st, "Pole"))
                            {
                                if ((0.985f < layerScale && 0.995f > layerScale) || !growalone.playerData.Experimental3D)
                                {
                                    if (stAbove == st)
                                    {
                                        spriteBatch.Draw(spriteTiles[st, 0], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16), null, Color.White, 0, new Vector2(16, 16 - tileYModi), scale, SpriteEffects.None, 0);
                                    }
                                    else
                                    {
                                        spriteBatch.Draw(spriteTiles[st, 1], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16), null, Color.White, 0, new Vector2(16, 16 - tileYModi), scale, SpriteEffects.None, 0);
                                    }
                                }
                            }
                            else if (ItemData.GetProperty(st, "ItemTree")) {
                                if ((0.985f < layerScale && 0.995f > layerScale) || !growalone.playerData.Experimental3D) {
                                    // IntData[0] chooses the seed colours and, when IntData[3] is
                                    // 1, is also drawn as a half-size item icon inset 8 pixels.
                                    var colours = growalone.GetSeedColours(t.IntData[0]);
                                    spriteBatch.Draw(spriteTiles[st, 0], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 32), null, colours[0], 0, new Vector2(16, 32), (t.IntData[2] / 17f) / 60f + 0.0009803922f, SpriteEffects.None, 0);
                                    spriteBatch.Draw(spriteTiles[st, 1], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 32), null, colours[1], 0, new Vector2(16, 32), (t.IntData[2] / 17f) / 60f + 0.0009803922f, SpriteEffects.None, 0);
                                    if (t.IntData[0] != 0)
                                    {
                                        if (t.IntData[3] == 1)
                                        {
                                            int it = t.IntData[0];
                                            if (it >= 0)
                                            {
                                                if (spriteTiles[t.IntData[0], 0] != null)
                                                {
                                                    if (ItemData.GetProperty(t.IntData[0], "ProperTiling"))
                                                        spriteBatch.Draw(spriteTiles[t.IntData[0], 0], new Rectangle((int)(x * nTileWidth - xoffset) + 8, (int)(y * nTileHeight - yoffset) + 8, spriteTiles[st, 0].Width / 2, spriteTiles[st, 0].Height / 2), new Rectangle(96, 96, 32, 32), Color.White);
                                                    else
                                                        spriteBatch.Draw(spriteTiles[t.IntData[0], 0], new Rectangle((int)(x * nTileWidth - xoffset) + 8, (int)(y * nTileHeight - yoffset) + 8, spriteTiles[st, 0].Width / 2, spriteTiles[st, 0].Height / 2), Color.White);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else if (ItemData.GetProperty(st, "Prop"))
                            {
                                if ((0.985f < layerScale && 0.995f > layerScale) || !growalone.playerData.Experimental3D)
                                {
                                    spriteBatch.Draw(spriteTiles[st, 0], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16), null, Color.White, 0, new Vector2(16, 16 - tileYModi), scale, SpriteEffects.None, 0);
                                }
                            }
                            else if (st != Int32.MaxValue)
                            {
                                spriteBatch.Draw(spriteTiles[st, 0], new Vector2((int)(x * nTileWidth - xoffset) + 16, (int)(y * nTileHeight - yoffset) + 16), null,
                                    Color.White, 0, new Vector2(16, 16 - tileYModi),
                                    scale, SpriteEffects.None, 0);
                            }
                        }

                        if (doesShowAxes)
                        {
                            // Prints each tile's map coordinates in yellow.
                            spriteBatch.DrawString(growalone.defaultFont, sTileX.ToString() + "," + sTileY.ToString(), new Vector2((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset)), Color.Yellow, 0, Vector2.Zero, growalone.fontSize * 0.85f, SpriteEffects.None, 1);
                        }

                        // Whole-tile map coordinates of this screen cell, equal to sTileX and
                        // sTileY.
                        Point mapTile = new Point(x + (int)Math.Floor(fOffsetX), y + (int)Math.Floor(fOffsetY));

                        if (mapTile.X >= 0 && mapTile.X < world.Width && mapTile.Y >= 0 && mapTile.Y < world.Height)
                        {
                            // Locked tiles are outlined red when growalone.WorldLocked is false
                            // and yellow when it is true.
                            if (world.Locked[mapTile.X, mapTile.Y] == 1)
                            {
                                if (!growalone.WorldLocked)
                                {
                                    spriteBatch.Draw(BlockConnection.ConnectLocked(growalone.world.Locked, 1, growalone, mapTile.X, mapTile.Y),
                                    new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), nTileWidth, nTileHeight), Color.Red);
                                }
                                else
                                {
                                    spriteBatch.Draw(BlockConnection.ConnectLocked(growalone.world.Locked, 1, growalone, mapTile.X, mapTile.Y),
                                    new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), nTileWidth, nTileHeight), Color.Yellow);
                                }
                            }
                            if (world.Cracks[mapTile.X, mapTile.Y] != 0)
                            {
                                // The crack stage is damage divided by a third of MaxDurability:
                                // with MaxDurability 30, damage 25 picks texture 2.
                                spriteBatch.Draw(growalone.crackTextures[world.Cracks[mapTile.X, mapTile.Y] / (growalone.MaxDurability / 3)], new Rectangle(
                                        (int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), nTileWidth, nTileHeight),
                                    Color.White);
                            }
                        }
                    }
                }

                spriteBatch.End();
                firstPass = false; // draw background tiles only once
            }

            #region SPRITE BATCH POSITON STUFF

            // World-space batch at the plain zoom with no depth scaling, for overlays drawn once
            // per frame.
            spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp, null, null, null, Matrix.CreateScale(scale));

            // render sign texts and lock overlays
            for (int x = -3; x < nVisibleTilesX + 3; x++)
            {
                for (int y = -3; y < (nVisibleTilesY + 3f); y++)
                {
                    Block t = GetTile(x + fOffsetX, y + fOffsetY, true);
                    Block tBG = GetTileBG(x + fOffsetX, y + fOffsetY, true);
                    int st = GetTile(x + fOffsetX, y + fOffsetY, true).ID;
                    int stAbove = GetTile(x + fOffsetX, y + fOffsetY - 1, true).ID;
                    int stBG = GetTileBG(x + fOffsetX, y + fOffsetY, true).ID;
                    if (st != 0)
                    {
                        if (ItemData.GetProperty(st, "HoloSign"))
                        {
                            // Hologram text is centred 40 pixels above the tile's top edge, using
                            // a quarter of the measured string size for the centring.
                            Vector2 textSize = growalone.defaultFont.MeasureString(t.StringData[0]) / 4;
                            int sTileX = (int)Math.Floor(x + fOffsetX);
                            int sTileY = (int)Math.Floor(y + fOffsetY);
                            Vector2 textCentre = new Vector2((int)(((sTileX - fOffsetX) * 32)) + 16,
                                (int)(((sTileY - fOffsetY) * 32)) - 40);
                            Vector2 textPosition = new Vector2((int)(textCentre.X - (textSize.X) / 2), (int)(textCentre.Y - (textSize.Y) / 2));
                            spriteBatch.DrawString(growalone.defaultFont, t.StringData[0],
                                textPosition, Color.White, 0, Vector2.Zero, growalone.fontSize, SpriteEffects.None, 0);
                        }
                    }
                    Point mapTile = new Point(x + (int)Math.Floor(fOffsetX), y + (int)Math.Floor(fOffsetY));

                    if (mapTile.X >= 0 && mapTile.X < world.Width && mapTile.Y >= 0 && mapTile.Y < world.Height)
                    {
                        if (world.Locked[mapTile.X, mapTile.Y] == 1)
                        {
                            if (!growalone.WorldLocked)
                            {
                            spriteBatch.Draw(BlockConnection.ConnectLocked(growalone.world.Locked, 1, growalone, mapTile.X, mapTile.Y),
                                new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), nTileWidth, nTileHeight), Color.Red);

                            }
                            else
                            {
                            spriteBatch.Draw(BlockConnection.ConnectLocked(growalone.world.Locked, 1, growalone, mapTile.X, mapTile.Y),
                                new Rectangle((int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), nTileWidth, nTileHeight), Color.Yellow);
                            }
                        }
                        if (world.Cracks[mapTile.X, mapTile.Y] != 0)
                        {
                            spriteBatch.Draw(growalone.crackTextures[growalone.world.Cracks[mapTile.X, mapTile.Y] / (growalone.MaxDurability / 3)], new Rectangle(
                                    (int)(x * nTileWidth - xoffset), (int)(y * nTileHeight - yoffset), nTileWidth, nTileHeight),
                                Color.White);

                        }
                    }
                    }
                }

            // render particles
            foreach (var p in particles)
            {
                // Block particles take the first seed colour of their tile; smoke is drawn black
                // and the rest untinted.
                if (p is BlockParticle)
                {
                    var cp = (BlockParticle)p;
                    p.Draw(growalone, growalone.GetSeedColours(cp.tile)[0]);
                }
                else if (p is SmokeParticle)
                {
                    p.Draw(growalone, Color.Black);
                }
                else
                {
                    p.Draw(growalone, Color.White);
                }
            }

            #endregion

            // Front player layer at full colour: wings behind the body, then the suit, then the
            // mask shifted by HeadMaskOffsetX/Y, then the pet. Unlike the shadow pass, the mask
            // and pet still show during the peace sign.
            if (!IsInCannon && !ItemData.GetProperty(growalone.playerData.MaskCloth, "VanishCap"))
            {
                SpriteEffects headMaskSE = HeadMaskSpriteEffects;
                if (!bDead)
                {
                    if (growalone.playerData.WingCloth != 0)
                    {
                        if (ItemData.GetProperty(growalone.playerData.WingCloth, "SeparatePicture"))
                        {
                            spriteBatch.Draw(spriteTiles[growalone.playerData.WingCloth, 1], new Rectangle((int)((fPlayerPosX - fOffsetX) * nTileWidth),
                                (int)((fPlayerPosY - fOffsetY) * nTileHeight), nTileWidth, nTileHeight), null,
                                Color.White, 0.0f, Vector2.Zero, headMaskSE, 0.0f);
                        }
                        else
                        {
                            spriteBatch.Draw(spriteTiles[growalone.playerData.WingCloth, 0], new Rectangle((int)((fPlayerPosX - fOffsetX) * nTileWidth),
                                (int)((fPlayerPosY - fOffsetY) * nTileHeight), nTileWidth, nTileHeight), null,
                                Color.White, 0.0f, Vector2.Zero, headMaskSE, 0.0f);
                        }
                    }
                }

                Texture2D tmp = null;
                if (spriteMan.TryGetValue(growalone.playerData.Set_ID, out tmp))
                {
                    playerSprite.texture = tmp;
                    playerSprite.Draw(spriteBatch, (float)gameTime.ElapsedGameTime.TotalSeconds,
                        (int)((fPlayerPosX - fOffsetX)* nTileWidth),
                        (int)((fPlayerPosY - fOffsetY)* nTileHeight),
                        Color.White,
                        growalone.Inventory[0].ID == 247);
                }
                if (!bDead)
                {
                    if (growalone.playerData.MaskCloth != 0)
                    {
                        if (ItemData.GetProperty(growalone.playerData.MaskCloth, "SeparatePicture"))
                        {
                            spriteBatch.Draw(spriteTiles[growalone.playerData.MaskCloth, 1],
                                new Rectangle((int)((fPlayerPosX - fOffsetX) * nTileWidth) + HeadMaskOffsetX,
                                    (int)((fPlayerPosY - fOffsetY) * nTileHeight) + HeadMaskOffsetY, nTileWidth, nTileHeight),
                                null, Color.White, 0.0f, Vector2.Zero, headMaskSE, 0.0f);
                        }
                        else
                        {
                            spriteBatch.Draw(spriteTiles[growalone.playerData.MaskCloth, 0],
                                new Rectangle((int)((fPlayerPosX - fOffsetX) * nTileWidth) + HeadMaskOffsetX,
                                    (int)((fPlayerPosY - fOffsetY) * nTileHeight) + HeadMaskOffsetY, nTileWidth, nTileHeight),
                                null, Color.White, 0.0f, Vector2.Zero, headMaskSE, 0.0f);
                        }
                    }
                    if (growalone.playerData.PetsCloth != 0)
                    {
                        if (ItemData.GetProperty(growalone.playerData.PetsCloth, "SeparatePicture"))
                        {
                            spriteBatch.Draw(spriteTiles[growalone.playerData.PetsCloth, 1],
                                new Rectangle((int)((fPlayerPosX - fOffsetX) * nTileWidth) +
                                    32 * (playerSprite.nSheetOffsetY == 1 ? 1 : -1), (int)((fPlayerPosY - fOffsetY) * nTileHeight),
                                    nTileWidth, nTileHeight), null, Color.White, 0.0f, Vector2.Zero, headMaskSE, 0.0f);
                        }
                        else
                        {
                            spriteBatch.Draw(spriteTiles[growalone.playerData.PetsCloth, 0],
                                new Rectangle((int)((fPlayerPosX - fOffsetX) * nTileWidth) +
                                    32 * (playerSprite.nSheetOffsetY == 1 ? 1 : -1), (int)((fPlayerPosY - fOffsetY) * nTileHeight),
                                    nTileWidth, nTileHeight), null, Color.White, 0.0f, Vector2.Zero, headMaskSE, 0.0f);
                        }
                    }
                }
            }

            spriteBatch.End();

            // Deferred batch at the plain zoom for the placement preview, world items and enemies.
            spriteBatch.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null, null, Matrix.CreateScale(scale));

            MouseState vmo = VMouse.GetState();

            // The preview follows the virtual mouse; out of reach it is drawn at tile (-4, -4),
            // above and left of the map.
            Point p2 = MouseToWorldINT(vmo.Position.ToVector2());

            // Both explore-mode labels share (0, 150); the inactive one draws an empty string.
            spriteBatch.DrawString(growalone.defaultFont2, doesWorldExploring ? "World Explorer Mode" : "", new Vector2(0, 150), Color.Yellow);

            spriteBatch.DrawString(growalone.defaultFont2, doesWorldExploringV2? "World Explorer Mode v2": "", new Vector2(0, 150), Color.Yellow);

            // With slot 0 selected the target tile is shaded dark. Otherwise the selected item is
            // ghosted at alpha 100: connected-texture items from their (96, 96) cell, and items
            // without a texture as a single pixel of tile 2 stretched over the tile.
            if (growalone.selectedItem == 0)
            {
                spriteBatch.Draw(growalone.flatPanel, new Rectangle((int)(-(fOffsetX - p2.X) * nTileWidth), (int)(-(fOffsetY - p2.Y) * nTileHeight), nTileWidth, nTileHeight),
            Color.FromNonPremultiplied(0, 0, 0, 100));
            }
            else
            {
                if (growalone.Inventory[growalone.selectedItem].ID < 400)
                {
                    if (spriteTiles[growalone.Inventory[growalone.selectedItem].ID, 0] != null)
                    {
                        if (ItemData.GetProperty(growalone.SelectedItemID, "ProperTiling"))
                            spriteBatch.Draw(spriteTiles[growalone.Inventory[growalone.selectedItem].ID, 0],
                                new Rectangle((int)(-(fOffsetX - p2.X) * nTileWidth), (int)(-(fOffsetY - p2.Y) * nTileHeight), nTileWidth, nTileHeight),
                                new Rectangle(96, 96, 32, 32),
                                Color.FromNonPremultiplied(255, 255, 255, 100));
                        else
                            spriteBatch.Draw(spriteTiles[growalone.Inventory[growalone.selectedItem].ID, 0],
                                new Rectangle((int)(-(fOffsetX - p2.X) * nTileWidth), (int)(-(fOffsetY - p2.Y) * nTileHeight),
                                    spriteTiles[growalone.Inventory[growalone.selectedItem].ID, 0].Width,
                                    spriteTiles[growalone.Inventory[growalone.selectedItem].ID, 0].Height),
                                Color.FromNonPremultiplied(255, 255, 255, 100));
                    }
                    else
                    {
                        spriteBatch.Draw(spriteTiles[2, 0], new Rectangle((int)(-(fOffsetX - p2.X) * nTileWidth), (int)(-(fOffsetY - p2.Y) * nTileHeight), nTileWidth, nTileHeight), new Rectangle(33, 33, 1, 1), Color.White);
                    }
                }
            }

            WorldItem[] worldItems = world.worldItems;

            for (int i = 0; i < worldItems.Length; i++)
            {
                WorldItem item = worldItems[i];
                // Null slots are skipped. Each item's Update also runs from here, once per drawn
                // frame, with the player's position in world pixels.
                if (item != null && item != new WorldItem(0, 0, -100, -100) && item != null)
                {
                    item.Draw(spriteBatch, growalone, new Vector2((float)fOffsetX * 32.0f, (float)fOffsetY * 32.0f), (int)(fOffsetX * 32.0f));
                    item.Update((int)(fPlayerPosX * 32.0f), (int)(fPlayerPosY * 32.0f), growalone, gameTime);
                }
            }

            // draw enemies
            for (int i = 0; i < world.enemies_.Count; i++)
            {
                // Enemies draw themselves through the game object, inside this zoomed batch.
                world.enemies_[i].Draw(growalone);
            }

            spriteBatch.End();

            // Screen-space batch with no transform, left open for the caller to end.
            spriteBatch.Begin(SpriteSortMode.Deferred,
                null, SamplerState.PointWrap, null, null);

            if (growalone.isDeveloper)
            {
                // Developers see the enemy count with a one-pixel black shadow.
                if (world.enemies_.Count > 0)
                {
                    string s = world.enemies_.Count.ToString();
                    spriteBatch.DrawString(growalone.defaultFont, s, new Vector2(11, 30 + 1), Color.Black, 0, Vector2.Zero, growalone.fontSize, SpriteEffects.None, 0);
                    spriteBatch.DrawString(growalone.defaultFont, s, new Vector2(10, 30), Color.White, 0, Vector2.Zero, growalone.fontSize, SpriteEffects.None, 0);
                }
            }

            // The race clock is centred horizontally 50 pixels above growalone.handleY at half
            // size, with a one-pixel black shadow.
            if (isRacing)
            {
                string betterFormat2 = raceTime.ToString(@"mm\:ss\.f");
                growalone.customFontEngine.DrawString(growalone.defaultFont, betterFormat2,
                    new Vector2((ScreenWidth() * scale - growalone.customFontEngine.MeasureString(growalone.defaultFont, betterFormat2).X * 0.5f) / 2 + 1, growalone.handleY - 50 + 1)
                    , Color.Black, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                growalone.customFontEngine.DrawString(growalone.defaultFont, betterFormat2,
                    new Vector2((ScreenWidth() * scale - growalone.customFontEngine.MeasureString(growalone.defaultFont, betterFormat2).X * 0.5f) / 2, growalone.handleY - 50)
                    , Color.White, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
            }
        }

        #region INFO STUFF

        // INFO STUFF
        
        public Vector2 playerPosition = new Vector2();
        /// <summary>
        /// Snapshots of the player and camera positions, refreshed at the start of each unpaused
        /// Update, so they lag the physics by one frame.
        /// </summary>
        public Vector2 cameraPosition = new Vector2();
        #endregion
    }
}
