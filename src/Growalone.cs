/*
 * Runs a tile-building platformer game on the XNA framework. It has two screens: a world list
 * where the player picks or types a world name, and a playground where the player plays inside the
 * loaded world. Update records which keys were newly pressed and whether a mouse button was newly
 * clicked, then passes them to UpdateGame. UpdateGame sends clicks to an open message or input box
 * first, then to whichever screen is showing. The Inventory array is shared with playerData, and
 * the world is shared with the Platformer. A box keeps its pending action in fields until
 * AnswerMsgBox or AnswerInputBox runs it. Draw uses one sprite batch and draws the boxes and the
 * pause dialog last, so they sit on top of everything else. The world and the player are saved
 * when the player leaves a world or the game exits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace GrowaloneXNAEdition
{
    /// <summary>
    /// A line of the on-screen console and how long it has been shown.
    /// </summary>
    public class ConsoleLine
    {
        /// <summary>
        /// Shown as given. DrawConsole puts line i at y = 60 + 18·i.
        /// </summary>
        public string Text;
        /// <summary>
        /// Seconds since the line was added. UpdateGame adds the frame time and removes the line
        /// once this passes ConsoleLineSeconds.
        /// </summary>
        public float Age;
    }

    /// <summary>
    /// The game: loads the content, holds the player, the inventory and the world, and runs the
    /// world select screen, the playground with its HUD, and the in-game boxes.
    /// </summary>
    public class Growalone : Game
    {
        /// <summary>
        /// A world named N is stored as N + ".gaw" in this folder. RefreshWorldList lists the names
        /// back from these files.
        /// </summary>
        public const string WorldsFolder = "C:/growalone_maps/worlds/";
        /// <summary>
        /// LoadPlayer reads this file if it exists. SavePlayer creates its folder and writes the
        /// file.
        /// </summary>
        public const string PlayerFile = "C:/growalone_maps/player.dat";
        /// <summary>
        /// Seconds between crack steps while a punch is held. punchTimer is reset to this value, so
        /// the first frame of a new hold cracks the tile at once.
        /// </summary>
        public const float PunchInterval = 0.25f;
        /// <summary>
        /// Handed to each tree planted by PlantOrSplice. GrowTrees counts one tick per playground
        /// update against the tree's IntData[1].
        /// </summary>
        public const int TreeGrowTicks = 600;
        /// <summary>
        /// How long a console line lives. DrawConsole fades it out over the last of these seconds.
        /// </summary>
        public const float ConsoleLineSeconds = 8f;

        GraphicsDeviceManager graphics;
        public SpriteBatch spriteBatch;
        public SpriteFont defaultFont;
        public SpriteFont defaultFont2;
        /// <summary>
        /// Scale used for defaultFont when it is drawn through customFontEngine. BoxRect uses the
        /// same scale to size boxes, so drawing and hit tests agree.
        /// </summary>
        public float fontSize = 0.25f;
        public Texture2D flatPanel;
        public CustomFontEngine customFontEngine;
        public FontEngine fontEngine;
        public BasicShapes basicShapes;
        /// <summary>
        /// Indexed [item id, frame]. Ids run from 0 to 400 and frames from 0 to 15. A slot stays
        /// null where the item has no texture name, and readers check the id range before indexing.
        /// </summary>
        public Texture2D[,] tileTextures = new Texture2D[401, 16];
        public Texture2D[] LockedTile = new Texture2D[16];
        public Texture2D[] crackTextures = new Texture2D[3];
        /// <summary>
        /// Filled in LoadContent in the order sunny, night, space, monochrome.
        /// </summary>
        public Texture2D[] Skies = new Texture2D[4];
        public Texture2D sun, Moon, mnt1, mnt2, MonochromeSun, MonochromeMnt1, MonochromeMnt2, spaceBackground, slot, particles;
        /// <summary>
        /// Keyed by PNG file name without the extension. Loaded from disk, not through the content
        /// pipeline.
        /// </summary>
        public Dictionary<string, Texture2D> flags = new Dictionary<string, Texture2D>();
        public SoundEffect JumpEffect, SplashEffect, DeathEffect;
        Texture2D zombieTexture, walkerTexture;

        /// <summary>
        /// Static, so every Growalone shares it. UpdateGame ticks it first on every update.
        /// </summary>
        public static ScriptProcessor scriptProcessor = new ScriptProcessor();
        public Platformer platformer;
        public World world;
        public string worldName;
        public PlayerData playerData;
        /// <summary>
        /// After LoadPlayer this is the same array as playerData.Inventory. SavePlayer writes it
        /// back. Slot 0 holds the fist, and most inventory actions skip that slot.
        /// </summary>
        public Item[] Inventory;
        /// <summary>
        /// Index into Inventory. Value 0 means the fist is selected, which UseTile treats as
        /// punching or opening chests.
        /// </summary>
        public int selectedItem;
        public int SelectedItemID { get { return Inventory[selectedItem].ID; } }
        /// <summary>
        /// Picks which update and draw path runs. EnterWorld sets it to Playground, and LeaveWorld
        /// sets it back to WorldSelect.
        /// </summary>
        public ScreenType screen = ScreenType.WorldSelect;

        public bool isPunching;
        public bool isDeveloper;
        public bool msgBoxShown;
        public bool inputBoxShown;
        public bool isTypingThings;
        /// <summary>
        /// Set to the main door by TeleportToMainDoor. Moved by UpdateTileEvents while the player
        /// stands on a checkpoint.
        /// </summary>
        public int SpawnPointX, SpawnPointY;
        /// <summary>
        /// The tile of the door the player is standing in, or -1 in both values when the player is
        /// not in a door. Recomputed by every UpdateTileEvents call.
        /// </summary>
        public int DoorOpenX = -1, DoorOpenY = -1;
        public bool ShowsChestMenu;
        public int ChestX, ChestY;
        public bool WorldLocked;
        /// <summary>
        /// Number of crack steps a tile takes before it breaks.
        /// </summary>
        public int MaxDurability = 6;
        /// <summary>
        /// Top of the 52-pixel HUD bar. DrawHud recomputes it each frame, so a change in window
        /// size takes effect one frame later in Update. The button row sits 30 pixels above it.
        /// </summary>
        public int handleY;
        public int cameraX, cameraY, ActualCameraX;
        public float rotationOfLogo;
        /// <summary>
        /// Ranges from 1 to 1.1 and follows the logo rotation.
        /// </summary>
        public float scaleOfLogo = 1f;

        /// <summary>
        /// Holds at most 8 lines; ConsoleWrite drops the oldest when a ninth arrives.
        /// </summary>
        public List<ConsoleLine> consoleLines = new List<ConsoleLine>();
        string dialogText;
        /// <summary>
        /// Counted down once per UpdateGame call. The dialog text is drawn only while this is above
        /// zero.
        /// </summary>
        int dialogTicks;
        Color dialogColour;

        MessageBoxAction msgBoxAction;
        string msgBoxMessage, msgBoxTitle;
        int msgBoxIcon;

        InputBoxAction inputBoxAction;
        string inputBoxPrompt;
        public string inputBoxText;
        /// <summary>
        /// Run after the input box's action on OK. May be null.
        /// </summary>
        Action inputBoxOnOk;

        public string typedWorldName = "";
        /// <summary>
        /// Sorted world names without the file extension. Each entry maps to row i of
        /// WorldListRect.
        /// </summary>
        public string[] savedWorlds = new string[0];
        /// <summary>
        /// Null while not typing. If it is null while isTypingThings is still true, Escape
        /// cancelled the chat and UpdateChat is waiting for Escape to be released.
        /// </summary>
        public string chatText;
        public CustomDialogue pauseDialog;
        List<Plugin> plugins = new List<Plugin>();

        float punchTimer = PunchInterval;
        /// <summary>
        /// True only when the current mouse press started over the world area. A press that started
        /// on the HUD, a box or the chest menu therefore never punches or places, even if it is
        /// dragged onto the world.
        /// </summary>
        bool pressOnWorld;
        /// <summary>
        /// The tile the player was in at the last UpdateTileEvents call. Comparing against it
        /// detects stepping into a new tile, so tile events fire once rather than every frame.
        /// </summary>
        Point lastTile;
        /// <summary>
        /// Kept from the last Update so the next one can tell new presses apart from keys that are
        /// held down.
        /// </summary>
        KeyboardState prevKeyboard;
        MouseState prevMouse;
        Random rnd = new Random();
        /// <summary>
        /// Caches GetSeedColours results per id, including the all-white result for ids that have
        /// no texture.
        /// </summary>
        Dictionary<int, Color[]> seedColours = new Dictionary<int, Color[]>();

        /// <summary>
        /// The order here must match the actions array in ClickHud and the rectangles from
        /// HudButtonRect.
        /// </summary>
        static readonly string[] HudButtons = { "Use", "Drop", "Info", "Trash" };
        /// <summary>
        /// Item property names. An item with any of these properties is never placed as a block.
        /// </summary>
        static readonly string[] NotPlaceable = { "Infinite", "Component", "Consumable", "Mask", "Wing", "Pet", "OldCloth" };

        public Growalone()
        {
            // Sets a 1024×640 back buffer. The chest menu, box and HUD layouts are centred on
            // whatever viewport size is current.
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1024;
            graphics.PreferredBackBufferHeight = 640;
            Content.RootDirectory = "Content";
            IsMouseVisible = true;
            Window.Title = "Growalone";
        }

        protected override void LoadContent()
        {
            // ItemData must be initialized before the texture loop below, because the loop walks
            // ItemData.s.
            spriteBatch = new SpriteBatch(GraphicsDevice);
            ItemData.Initialize();
            SuitData.Initialize();
            defaultFont = Content.Load<SpriteFont>("Fonts/defaultFont");
            defaultFont2 = Content.Load<SpriteFont>("Fonts/defaultFont2");
            flatPanel = new Texture2D(GraphicsDevice, 1, 1);
            flatPanel.SetData(new[] { Color.White });
            customFontEngine = new CustomFontEngine(this);
            fontEngine = new FontEngine(spriteBatch, Content);
            basicShapes = new BasicShapes(GraphicsDevice, spriteBatch);

            // Loads each item's non-empty texture names into frames 0 upward. An item id above 400
            // or more than 16 names would fall outside tileTextures.
            foreach (KeyValuePair<int, AnItemData> entry in ItemData.s)
            {
                for (int f = 0; f < entry.Value.texturenames.Length; f++)
                {
                    if (entry.Value.texturenames[f] != "")
                        tileTextures[entry.Key, f] = Program.LoadTexture2D(Content, "tiles/" + entry.Value.texturenames[f]);
                }
            }
            for (int i = 0; i < LockedTile.Length; i++)
                LockedTile[i] = Program.LoadTexture2D(Content, "locked/locked_" + i);
            for (int i = 0; i < crackTextures.Length; i++)
                crackTextures[i] = Program.LoadTexture2D(Content, "cracks/crack_" + i);
            string[] skies = { "sky_sunny", "sky_night", "sky_space", "sky_monochrome" };
            for (int i = 0; i < Skies.Length; i++)
                Skies[i] = Program.LoadTexture2D(Content, "backgrounds/" + skies[i]);
            sun = Program.LoadTexture2D(Content, "backgrounds/sun");
            Moon = Program.LoadTexture2D(Content, "backgrounds/moon");
            mnt1 = Program.LoadTexture2D(Content, "backgrounds/mnt1");
            mnt2 = Program.LoadTexture2D(Content, "backgrounds/mnt2");
            MonochromeSun = Program.LoadTexture2D(Content, "backgrounds/monochrome_sun");
            MonochromeMnt1 = Program.LoadTexture2D(Content, "backgrounds/monochrome_mnt1");
            MonochromeMnt2 = Program.LoadTexture2D(Content, "backgrounds/monochrome_mnt2");
            spaceBackground = Program.LoadTexture2D(Content, "backgrounds/space");
            slot = Program.LoadTexture2D(Content, "slot");
            particles = Program.LoadTexture2D(Content, "particles");
            // The flags folder is optional; nothing is loaded if it is missing.
            if (Directory.Exists("Content/flags"))
            {
                foreach (string file in Directory.GetFiles("Content/flags", "*.png"))
                    flags[Path.GetFileNameWithoutExtension(file)] = Texture2D.FromFile(GraphicsDevice, file);
            }
            JumpEffect = Content.Load<SoundEffect>("sound_fx/jump");
            SplashEffect = Content.Load<SoundEffect>("sound_fx/splash");
            DeathEffect = Content.Load<SoundEffect>("sound_fx/death");
            zombieTexture = Program.LoadTexture2D(Content, "enemies/zombie");
            walkerTexture = Program.LoadTexture2D(Content, "enemies/walker");

            // The Platformer gets a back reference to this game and the shared tile textures
            // before any world exists. EnterWorld later gives it the world.
            platformer = new Platformer();
            platformer.growalone = this;
            platformer.playerSprite = new PlayerSprite(Program.LoadTexture2D(Content, "minijario"), Program.LoadTexture2D(Content, "ironfist"));
            platformer.LoadContent(spriteBatch, Content, GraphicsDevice, tileTextures);

            // Set here so Update has a HUD line before the first DrawHud call.
            handleY = GraphicsDevice.Viewport.Height - 52;
            LoadPlayer();
            RefreshWorldList();
            // Plugins load last, so their start hooks can see the loaded content, the player and
            // the world list.
            LoadPlugins();
        }

        /// <summary>
        /// Loads every Plugins/*.dll in the app folder and starts it.
        /// </summary>
        public void LoadPlugins()
        {
            // Looks in a Plugins folder next to the app, not next to the current working folder.
            string folder = Path.Combine(AppContext.BaseDirectory, "Plugins");
            if (!Directory.Exists(folder))
                return;
            // Each DLL is loaded, then started, then given content, in that order, before it is
            // added. Only added plugins receive the per-frame and world hooks.
            foreach (string file in Directory.GetFiles(folder, "*.dll"))
            {
                Plugin plugin = new Plugin();
                plugin.Load(file);
                plugin.OnStart(spriteBatch, GraphicsDevice, Content, this);
                plugin.OnLoadContent(Content, this);
                plugins.Add(plugin);
            }
        }

        #region Player and world files

        public void LoadPlayer()
        {
            // A saved player is used exactly as it was stored. The starter kit below is built only
            // when no file exists.
            if (File.Exists(PlayerFile))
            {
                playerData = (PlayerData)DataHandler.DeserializeData(File.OpenRead(PlayerFile));
            }
            else
            {
                playerData = new PlayerData();
                // Needs at least 9 slots, because the starter kit below fills indices 0 through 8.
                playerData.Inventory = new Item[playerData.BackPackSlotsUpgraded * 10];
                for (int i = 0; i < playerData.Inventory.Length; i++)
                    playerData.Inventory[i] = new Item();
                // The fist, with id 0 and amount 255. Its non-zero amount keeps AddItem from
                // treating slot 0 as empty, even though AddItem starts searching from slot 1
                // anyway.
                playerData.Inventory[0] = new Item(0, 255);
                playerData.Inventory[1] = new Item(BlockIDs.WRENCH, 1);
                playerData.Inventory[2] = new Item(BlockIDs.DIRT, 50);
                playerData.Inventory[3] = new Item(BlockIDs.GRASS, 50);
                playerData.Inventory[4] = new Item(BlockIDs.WOODEN_PLANKS, 20);
                // Each "+ 1" id is the item one above the block. Punch treats that item as the
                // block's seed when it is plantable, and PlantOrSplice plants seedId − 1 as the
                // tree's item.
                playerData.Inventory[5] = new Item(BlockIDs.DIRT + 1, 5);
                playerData.Inventory[6] = new Item(BlockIDs.GRASS + 1, 5);
                playerData.Inventory[7] = new Item(BlockIDs.WOODEN_PLANKS + 1, 5);
                playerData.Inventory[8] = new Item(BlockIDs.ROSE + 1, 5);
            }
            // From here on, Inventory and playerData.Inventory are one array, so changes to either
            // show in both.
            Inventory = playerData.Inventory;
            selectedItem = 0;
        }

        public void SavePlayer()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(PlayerFile));
            // Copied back in case Inventory was ever replaced by a different array.
            playerData.Inventory = Inventory;
            DataHandler.SerializeData(playerData, File.Create(PlayerFile));
        }

        public void RefreshWorldList()
        {
            // If the folder does not exist yet, the list is empty instead of an exception being
            // thrown.
            savedWorlds = Directory.Exists(WorldsFolder)
                ? Directory.GetFiles(WorldsFolder, "*.gaw").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n).ToArray()
                : new string[0];
        }

        /// <summary>
        /// Loads the saved world of that name, or builds the recipe world or a new one, and puts
        /// the player at its main door.
        /// </summary>
        public void EnterWorld(string name)
        {
            // A saved file takes precedence, even for the name RECIPES. Only if no file exists is
            // the recipe world built. Any other unknown name gets a freshly generated world, which
            // is not written to disk until SaveWorld runs.
            string path = WorldsFolder + name + ".gaw";
            if (File.Exists(path))
                world = (World)DataHandler.LoadMap(path);
            else if (name == "RECIPES")
                world = RecipeWorldBuilder.BuildRecipeWorld();
            else
                world = GenerateWorld();

            worldName = name;
            typedWorldName = "";
            platformer.world = world;
            WorldLocked = false;
            // Enumerating a three-dimensional array visits every layer. A world lock in either the
            // foreground or the background layer marks the world as locked.
            foreach (Block b in world.Map)
            {
                if (b != null && b.ID == BlockIDs.WORLD_LOCK)
                    WorldLocked = true;
            }
            // Clears state left over from the previous world: the chest menu, door highlight,
            // particles, pause and velocity.
            ShowsChestMenu = false;
            DoorOpenX = DoorOpenY = -1;
            platformer.particles.Clear();
            platformer.Paused = false;
            platformer.firstTimeRun = false;
            platformer.fPlayerVelX = platformer.fPlayerVelY = 0;
            // Sets the player position and spawn point first, so the camera can snap straight onto
            // the player without panning in from the old place.
            TeleportToMainDoor();
            platformer.fCameraPosX = platformer.fPlayerPosX;
            platformer.fCameraPosY = platformer.fPlayerPosY;
            // Plugins are told after the world and the player are in place, and before the screen
            // switches to the playground.
            foreach (Plugin plugin in plugins)
                plugin.OnLoadGame(this);
            screen = ScreenType.Playground;
        }

        /// <summary>
        /// Sky, a grass surface on dirt, granite, bedrock at the bottom, the main door on the
        /// surface with bedrock under it, and a zombie and a walking enemy.
        /// </summary>
        public World GenerateWorld()
        {
            World w = new World();
            // Example with Height 60: the surface is row 30. Rows 0–29 are air, row 30 is grass,
            // rows 31–34 are dirt, rows 35–57 are granite, and rows 58–59 are bedrock.
            int surface = w.Height / 2;
            for (int x = 0; x < w.Width; x++)
            {
                for (int y = 0; y < w.Height; y++)
                {
                    // The checks run top-down. Air lies above the surface, grass is the surface
                    // row, dirt fills the next four rows, granite runs until two rows from the
                    // bottom, and bedrock fills the last two rows.
                    int id = y < surface ? 0 : y == surface ? BlockIDs.GRASS : y < surface + 5 ? BlockIDs.DIRT : y < w.Height - 2 ? BlockIDs.GRANITE : BlockIDs.BEDROCK;
                    w.Map[x, y, 0] = new Block(id);
                    // Cave wall fills the background layer below the grass row. At and above the
                    // surface the background is empty.
                    w.Map[x, y, 1] = new Block(y > surface ? BlockIDs.CAVE_WALL : 0);
                }
            }
            int doorX = w.Width / 2;
            // The main door stands on the row above the middle of the surface, with bedrock placed
            // under it. TeleportToMainDoor finds this door, because nothing else in the generated
            // map is a white door.
            w.Map[doorX, surface - 1, 0] = new Block(BlockIDs.WHITE_DOOR);
            w.Map[doorX, surface, 0] = new Block(BlockIDs.BEDROCK);
            // One zombie and one walker stand on the surface row, 12 tiles to the left and right
            // of the door.
            EnemyZombie zombie = new EnemyZombie(zombieTexture);
            zombie.X = doorX - 12;
            zombie.Y = surface - 1;
            w.SpawnEnemy(zombie);
            EnemyWalking walker = new EnemyWalking(walkerTexture);
            walker.X = doorX + 12;
            walker.Y = surface - 1;
            w.SpawnEnemy(walker);
            return w;
        }

        public void SaveWorld()
        {
            Directory.CreateDirectory(WorldsFolder);
            // Overwrites the file for the current worldName.
            DataHandler.SaveMap(world, WorldsFolder + worldName + ".gaw");
        }

        public void LeaveWorld()
        {
            // Saves before the screen changes, so the refreshed list below includes a world that
            // was just created.
            SaveWorld();
            SavePlayer();
            platformer.Paused = false;
            pauseDialog = null;
            ShowsChestMenu = false;
            isPunching = false;
            screen = ScreenType.WorldSelect;
            RefreshWorldList();
        }

        protected override void OnExiting(object sender, ExitingEventArgs args)
        {
            // The world is saved only if the player is inside one. The player is saved whenever it
            // has been loaded.
            if (screen == ScreenType.Playground)
                SaveWorld();
            if (playerData != null)
                SavePlayer();
            base.OnExiting(sender, args);
        }

        #endregion

        #region Members the game's parts call

        public void ConsoleWrite(string text)
        {
            // Also written to standard output. The on-screen list keeps the newest 8 lines.
            Console.WriteLine(text);
            consoleLines.Add(new ConsoleLine { Text = text });
            if (consoleLines.Count > 8)
                consoleLines.RemoveAt(0);
        }

        public void ShowDialog(string text, int ticks, Color colour)
        {
            // Only one dialog exists at a time. A later call replaces the text, colour and
            // remaining ticks.
            dialogText = text;
            dialogTicks = ticks;
            dialogColour = colour;
        }

        /// <summary>
        /// The in-game message box: OK runs the action, Cancel only closes.
        /// </summary>
        public void ShowMsgBox(MessageBoxAction action, string message, string title, int iconItemID)
        {
            // Replaces any pending action, so a box that is already open loses its action.
            msgBoxAction = action;
            msgBoxMessage = message;
            msgBoxTitle = title;
            msgBoxIcon = iconItemID;
            msgBoxShown = true;
        }

        public void AnswerMsgBox(bool ok)
        {
            // The flag is cleared before the action runs, so an action may open a new box that
            // stays open.
            msgBoxShown = false;
            if (ok)
                msgBoxAction.Execute();
            // Refreshes the list on the world screen so that a world deleted by the confirmed
            // action disappears from it.
            if (screen == ScreenType.WorldSelect)
                RefreshWorldList();
        }

        /// <summary>
        /// The in-game input box: OK puts the typed text into the action's last argument, runs
        /// the action, then onOk.
        /// </summary>
        public void ShowInputBox(InputBoxAction action, string prompt, Action onOk)
        {
            // Opening the box clears any text typed earlier.
            inputBoxAction = action;
            inputBoxPrompt = prompt;
            inputBoxText = "";
            inputBoxOnOk = onOk;
            inputBoxShown = true;
        }

        public void AnswerInputBox(bool ok)
        {
            // Cancel only closes the box; the action and onOk never run.
            inputBoxShown = false;
            if (!ok)
                return;
            // The action's last argument is a placeholder. It is replaced here with the typed text
            // after Censor has been applied. An action with no arguments would make this index −1.
            inputBoxAction.args[inputBoxAction.args.Length - 1] = new MessageActionArgument(inputBoxText.Censor());
            inputBoxAction.Execute();
            // onOk runs after the action, so it can check what the action did. Place uses this to
            // take the item only if the block was actually placed.
            if (inputBoxOnOk != null)
                inputBoxOnOk();
        }

        /// <summary>
        /// Stacks onto a slot holding that item, else fills the first empty slot; slot 0 is the
        /// fist's.
        /// </summary>
        public void AddItem(int id, int amount)
        {
            // Searches from slot 1, so the fist slot is never filled. Example: with slots [fist,
            // dirt 50, empty], adding 3 dirt makes slot 1 hold dirt 53. If no slot fits, nothing
            // is added.
            int index = Array.FindIndex(Inventory, 1, item => item.ID == id && item.Amount > 0);
            if (index < 0)
                index = Array.FindIndex(Inventory, 1, item => item.Amount == 0);
            if (index < 0)
                return;
            // There is no stack limit here; the amounts are just added together.
            Inventory[index] = new Item(id, Inventory[index].Amount + amount);
        }

        public int FindItemIndex(int id)
        {
            // Unlike AddItem, this also searches slot 0. Returns −1 when no slot holds the item.
            return Array.FindIndex(Inventory, item => item.ID == id && item.Amount > 0);
        }

        public void DrainItem(int index, int amount)
        {
            // Changes the slot in place. A slot at zero or below is reset to an empty Item, so an
            // id is never left with no amount.
            Inventory[index].Amount -= amount;
            if (Inventory[index].Amount <= 0)
                Inventory[index] = new Item();
        }

        public void GiveEnemyPoints(int points)
        {
            // Level is 1 + points / 100 with integer division. For example, 250 points gives level
            // 3. The level is only ever raised, and each rise is announced once.
            playerData.EnemyPoints += points;
            int level = 1 + playerData.EnemyPoints / 100;
            if (level > playerData.Level)
            {
                playerData.Level = level;
                ConsoleWrite("You reached level " + level + "!");
            }
        }

        /// <summary>
        /// The top-left and centre pixels of the item's first tile; white for an item without one.
        /// </summary>
        public Color[] GetSeedColours(int id)
        {
            Color[] colours;
            // Results are cached per id forever, so a texture changed later would not update the
            // colours.
            if (seedColours.TryGetValue(id, out colours))
                return colours;
            colours = new[] { Color.White, Color.White };
            // The range check keeps ids outside 0–400 from indexing tileTextures. Such ids keep
            // the white fallback.
            Texture2D texture = id >= 0 && id < tileTextures.GetLength(0) ? tileTextures[id, 0] : null;
            if (texture != null)
            {
                Color[] pixel = new Color[1];
                // Reads one pixel at a time from mip level 0: first the top-left pixel, then the
                // centre pixel.
                texture.GetData(0, new Rectangle(0, 0, 1, 1), pixel, 0, 1);
                colours[0] = pixel[0];
                texture.GetData(0, new Rectangle(texture.Width / 2, texture.Height / 2, 1, 1), pixel, 0, 1);
                colours[1] = pixel[0];
            }
            seedColours[id] = colours;
            return colours;
        }

        /// <summary>
        /// IntData[0] is the facing (0 up, 1 right, 2 down, 3 left), IntData[1] the frame (0 in,
        /// 1 out). Extending pushes the breakable block in front one tile on, into an empty tile.
        /// </summary>
        public void ExtendPiston(int x, int y)
        {
            Block piston = world.Map[x, y, 0];
            // Each call flips the frame. A call that pulls the piston in only changes its frame.
            piston.IntData[1] = 1 - piston.IntData[1];
            if (piston.IntData[1] == 0)
                return;
            int[] dx = { 0, 1, 0, -1 };
            int[] dy = { -1, 0, 1, 0 };
            // The "& 3" keeps any stored facing value within 0–3. dx and dy then give the step for
            // up, right, down and left.
            int facing = piston.IntData[0] & 3;
            // Example: a piston at (5,5) facing right has its front tile at (6,5) and its target
            // at (7,5). If the target is inside the world, the front tile is too.
            int fx = x + dx[facing], fy = y + dy[facing];
            int tx = fx + dx[facing], ty = fy + dy[facing];
            if (tx < 0 || ty < 0 || tx >= world.Width || ty >= world.Height)
                return;
            Block front = world.Map[fx, fy, 0];
            // The block moves only if the front tile is not empty, it can be broken, and the
            // target tile is empty. The same Block object moves, so its data moves with it.
            if (front.ID != 0 && ItemData.GetBreakableness(front.ID) && world.Map[tx, ty, 0].ID == 0)
            {
                world.Map[tx, ty, 0] = front;
                world.Map[fx, fy, 0] = new Block(0);
            }
        }

        public void TeleportToMainDoor()
        {
            // Scans column by column, from x = 0, and takes the first white door it finds. With no
            // white door, the position, spawn point and lastTile stay as they were.
            for (int x = 0; x < world.Width; x++)
            {
                for (int y = 0; y < world.Height; y++)
                {
                    if (world.Map[x, y, 0] != null && world.Map[x, y, 0].ID == BlockIDs.WHITE_DOOR)
                    {
                        platformer.fPlayerPosX = SpawnPointX = x;
                        platformer.fPlayerPosY = SpawnPointY = y;
                        // Setting lastTile stops UpdateTileEvents from treating the arrival as a
                        // step onto the door.
                        lastTile = new Point(x, y);
                        return;
                    }
                }
            }
        }

        #endregion

        #region Update

        protected override void Update(GameTime gameTime)
        {
            KeyboardState keyboard = Keyboard.GetState();
            // Both the mouse and touch input come from VMouse and VirtualTouchPanel rather than
            // the framework types.
            MouseState mouse = VMouse.GetState();
            // Shift counts as pressed while held, so TextBoxHelper sees it beside the new keys.
            Keys[] newKeys = keyboard.GetPressedKeys().Where(k => !prevKeyboard.IsKeyDown(k) || k == Keys.LeftShift || k == Keys.RightShift).ToArray();
            // True only on the frame when the button goes down. A held button stays false after
            // that.
            bool clicked = mouse.LeftButton == ButtonState.Pressed && prevMouse.LeftButton == ButtonState.Released;
            bool rightClicked = mouse.RightButton == ButtonState.Pressed && prevMouse.RightButton == ButtonState.Released;
            UpdateGame(gameTime, keyboard, newKeys, mouse, VirtualTouchPanel.GetState(), clicked, rightClicked);
            // The previous states are saved after the update, so this frame's presses count as new
            // exactly once.
            prevKeyboard = keyboard;
            prevMouse = mouse;
            base.Update(gameTime);
        }

        public void UpdateGame(GameTime gameTime, KeyboardState keyboard, Keys[] newKeys, MouseState mouse, TouchCollection touches, bool clicked, bool rightClicked)
        {
            scriptProcessor.Update(gameTime);
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Moves 0.4 per second toward 0.2. When it gets there it jumps back to −0.2, so one
            // sweep takes one second.
            rotationOfLogo = GrowaloneMath.MoveTowards(rotationOfLogo, 0.2f, 0.4f * elapsed);
            if (rotationOfLogo >= 0.2f)
                rotationOfLogo = -0.2f;
            // |rotation| / 2 gives 1.1 at either end of the sweep and 1.0 in the middle.
            scaleOfLogo = 1f + Math.Abs(rotationOfLogo) / 2f;
            foreach (ConsoleLine line in consoleLines)
                line.Age += elapsed;
            consoleLines.RemoveAll(line => line.Age > ConsoleLineSeconds);
            if (dialogTicks > 0)
                dialogTicks--;
            // Plugins update on both screens every frame, even while a box is open.
            foreach (Plugin plugin in plugins)
                plugin.OnUpdate(this, gameTime);

            // A new press of the left button, as touches for the UI hit tests.
            TouchCollection clicks = clicked ? touches : new TouchCollection();
            if (clicked)
                pressOnWorld = false;
            // Taken before any box is answered. The click that closes a box therefore does not
            // also reach the world or the list in the same frame.
            bool boxOpen = msgBoxShown || inputBoxShown;
            if (msgBoxShown)
            {
                // OK is tested before Cancel. The button rectangles come from the current message,
                // so they match what DrawMsgBox draws.
                if (MsgBoxButton(0).IntersectsTouch(clicks))
                    AnswerMsgBox(true);
                else if (MsgBoxButton(1).IntersectsTouch(clicks))
                    AnswerMsgBox(false);
            }
            else if (inputBoxShown)
            {
                // Enter counts as OK. Any other new keys are turned into text and added to the
                // box.
                if (newKeys.Contains(Keys.Enter) || InputBoxButton(0).IntersectsTouch(clicks))
                    AnswerInputBox(true);
                else if (InputBoxButton(1).IntersectsTouch(clicks))
                    AnswerInputBox(false);
                else
                    inputBoxText += TextBoxHelper.Convert(newKeys);
            }

            if (screen == ScreenType.WorldSelect)
            {
                // The world list ignores input while a box is open. The playground below keeps
                // running its simulation and only ignores input.
                if (!boxOpen)
                    UpdateWorldSelect(newKeys, mouse.Position, clicks, rightClicked);
            }
            else if (screen == ScreenType.Playground)
            {
                UpdatePlayground(gameTime, keyboard, newKeys, mouse, touches, clicks, boxOpen);
            }
        }

        public void UpdateWorldSelect(Keys[] newKeys, Point mouse, TouchCollection clicks, bool rightClicked)
        {
            // Enter with a blank or whitespace-only name does nothing except stop this frame's
            // handling.
            if (newKeys.Contains(Keys.Enter))
            {
                if (typedWorldName.Trim() != "")
                    EnterWorld(typedWorldName.Trim());
                return;
            }
            typedWorldName += TextBoxHelper.Convert(newKeys);
            // Left click uses touch hit tests, and right click uses the mouse position. The first
            // matching row acts, then the loop returns, so at most one row reacts per frame.
            for (int i = 0; i < savedWorlds.Length; i++)
            {
                if (WorldListRect(i).IntersectsTouch(clicks))
                    EnterWorld(savedWorlds[i]);
                else if (rightClicked && WorldListRect(i).Contains(mouse))
                    ShowMsgBox(new DeleteWorldAction(ShowMsgBox, savedWorlds[i]), "Delete the world " + savedWorlds[i] + " for good?", "Delete world", BlockIDs.WORLD_LOCK);
                else
                    continue;
                return;
            }
        }

        void UpdatePlayground(GameTime gameTime, KeyboardState keyboard, Keys[] newKeys, MouseState mouse, TouchCollection touches, TouchCollection clicks, bool boxOpen)
        {
            foreach (Plugin plugin in plugins)
                plugin.OnUpdatePG(this, gameTime);
            // The Platformer updates even while a box is open; only player input is held back
            // below.
            platformer.Update(gameTime, this, touches);
            // Chat is skipped while a box is open, so the Enter that confirms an input box does
            // not also open chat.
            if (!boxOpen)
                UpdateChat(newKeys, keyboard);
            if (platformer.Paused)
            {
                // The dialog is rebuilt when none exists, or when its elements have gone inactive
                // and the button has been released. Rebuilding is how the on/off labels of the
                // toggle buttons refresh.
                if (pauseDialog == null || (pauseDialog.uiElementCollection.IsInactive && mouse.LeftButton == ButtonState.Released))
                    BuildPauseDialog();
                pauseDialog.Update(gameTime, this);
                // Returning here stops trees growing, tile events and world input while the game
                // is paused.
                return;
            }
            // Clearing the dialog means the next pause builds a fresh one.
            pauseDialog = null;
            GrowTrees();
            UpdateTileEvents();
            // Checked again because UpdateTileEvents may have just opened a Level Starter box.
            if (boxOpen || msgBoxShown || inputBoxShown || screen != ScreenType.Playground)
                return;
            // While the chest menu is open, clicks go only to the chest slots and to selecting
            // inventory slots.
            if (ShowsChestMenu)
            {
                ClickChestMenu(clicks);
                SelectSlot(clicks);
                return;
            }
            // The HUD area starts at the top of the button row, 30 pixels above handleY.
            if (mouse.Y >= handleY - 30)
            {
                isPunching = false;
                ClickHud(clicks);
                return;
            }
            // A press that answered a box or a menu, or began on the HUD, neither punches nor places.
            pressOnWorld |= clicks.Count > 0;
            UseTile(platformer.MouseToWorld(touches), pressOnWorld && mouse.LeftButton == ButtonState.Pressed, clicks.Count > 0, gameTime);
        }

        /// <summary>
        /// Enter starts typing and sends the line; Escape cancels, and typing ends only once
        /// Escape is let go, so the Platformer does not take it as a pause.
        /// </summary>
        public void UpdateChat(Keys[] newKeys, KeyboardState keyboard)
        {
            // Chat has three states: not typing; typing with chatText set; and cancelled, with
            // chatText null, waiting for Escape to be released.
            if (isTypingThings)
            {
                if (chatText == null)
                {
                    if (keyboard.IsKeyUp(Keys.Escape))
                        isTypingThings = false;
                }
                else if (newKeys.Contains(Keys.Enter))
                {
                    // A blank line is dropped. Any other line is sent to the console with the
                    // player's name, after Censor has been applied.
                    if (chatText.Trim() != "")
                        ConsoleWrite("<" + playerData.PlayerName + "> " + chatText.Censor());
                    chatText = null;
                    isTypingThings = false;
                }
                else if (newKeys.Contains(Keys.Escape))
                    chatText = null;
                else
                    chatText += TextBoxHelper.Convert(newKeys);
            }
            else if (newKeys.Contains(Keys.Enter) && !platformer.Paused)
            {
                isTypingThings = true;
                chatText = "";
            }
        }

        void BuildPauseDialog()
        {
            // One element per line, with fields separated by "|", in the format CustomDialogue
            // reads. The two toggle labels show their current on/off values.
            string dialog = "add_label|Paused|0.5\n" +
                "add_button|Resume|0.4|3050C0\n" +
                "add_button|Fancy graphics: " + (playerData.DoesShowFancyGraphics ? "on" : "off") + "|0.4|3050C0\n" +
                "add_button|Experimental 3D: " + (playerData.Experimental3D ? "on" : "off") + "|0.4|3050C0\n" +
                "add_button|Exit world|0.4|C03030";
            pauseDialog = new CustomDialogue(dialog, defaultFont, tileTextures);
            foreach (UIElement element in pauseDialog.uiElementCollection.Items)
            {
                Button button = element as Button;
                if (button != null)
                {
                    // A local copy per button gives each handler its own label. Without it, every
                    // handler would share one variable.
                    string text = button.text;
                    button.ClickedFunction += () => PauseButton(text);
                }
            }
        }

        void PauseButton(string text)
        {
            // Buttons are matched by their label. The toggles are matched by prefix, because their
            // labels end in "on" or "off". Toggling leaves the game paused.
            if (text == "Resume")
                platformer.Paused = false;
            else if (text.StartsWith("Fancy graphics"))
                playerData.DoesShowFancyGraphics = !playerData.DoesShowFancyGraphics;
            else if (text.StartsWith("Experimental 3D"))
                playerData.Experimental3D = !playerData.Experimental3D;
            else if (text == "Exit world")
                LeaveWorld();
        }

        /// <summary>
        /// Trees grow to 1020 over IntData[1] ticks (IntData[4] counts them) and then bear fruit.
        /// </summary>
        public void GrowTrees()
        {
            foreach (Block b in world.Map)
            {
                // Skips null tiles, non-trees and trees already marked ripe in IntData[3]. This
                // stops the tick count once a tree is grown.
                if (b == null || !ItemData.GetProperty(b.ID, "ItemTree") || b.IntData[3] == 1)
                    continue;
                b.IntData[4]++;
                // Progress is the larger of the old value and ticks × 1020 / duration, capped at
                // 1020. Example: with a duration of 600, tick 300 gives 510 and tick 600 gives
                // 1020. A duration of 0 or less means the tree is grown at once.
                b.IntData[2] = b.IntData[1] <= 0 ? 1020 : Math.Min(1020, Math.Max(b.IntData[2], b.IntData[4] * 1020 / b.IntData[1]));
                if (b.IntData[2] >= 1020)
                    b.IntData[3] = 1;
            }
        }

        /// <summary>
        /// What the tile the player stands in does: doors open, checkpoints move the spawn point,
        /// teleporter doors and level starters act on stepping in.
        /// </summary>
        public void UpdateTileEvents()
        {
            // Adding 0.5 before truncating rounds the player's position to the nearest tile.
            // Outside the world nothing happens, and lastTile is left alone.
            int px = (int)(platformer.fPlayerPosX + 0.5f), py = (int)(platformer.fPlayerPosY + 0.5f);
            if (px < 0 || py < 0 || px >= world.Width || py >= world.Height)
                return;
            Block b = world.Map[px, py, 0];
            bool stepped = lastTile != new Point(px, py);
            lastTile = new Point(px, py);
            // Door and checkpoint effects apply on every frame the player stands on the tile, not
            // just when stepping in.
            bool door = ItemData.GetProperty(b.ID, "Door");
            DoorOpenX = door ? px : -1;
            DoorOpenY = door ? py : -1;
            if (ItemData.GetProperty(b.ID, "Checkpoint"))
            {
                SpawnPointX = px;
                SpawnPointY = py;
            }

            // Teleporters and level starters act only on the frame the player enters a new tile.
            if (!stepped)
                return;
            if (ItemData.GetProperty(b.ID, "TpDoor"))
            {
                for (int x = 0; x < world.Width; x++)
                {
                    for (int y = 0; y < world.Height; y++)
                    {
                        Block target = world.Map[x, y, 0];
                        // The destination is the first other door, in column order, whose
                        // non-empty StringData[2] equals this door's StringData[1]. With no match
                        // the player stays put.
                        if ((x != px || y != py) && ItemData.GetProperty(target.ID, "Door") && target.StringData[2] != "" && target.StringData[2] == b.StringData[1])
                        {
                            platformer.fPlayerPosX = x;
                            platformer.fPlayerPosY = y;
                            // Setting lastTile to the destination stops the arrival from counting
                            // as a step, which would otherwise send the player straight through
                            // that door as well.
                            lastTile = new Point(x, y);
                            return;
                        }
                    }
                }
            }
            else if (ItemData.GetProperty(b.ID, "LevelStart"))
            {
                // The level starts only if the player confirms. px and py are captured in the
                // lambda, so the play mode starts from this tile.
                ShowMsgBox(new ExecuteLambdaAction(() => platformer.StartPlayMode(px, py)),
                    "Start the level " + b.StringData[2] + "? You have 8:20 to reach its end.", "Level Starter", b.ID);
            }
        }

        /// <summary>
        /// The left button on a tile in reach: the wrench, the item sucker, seeds, punching, and
        /// placing. Punching goes on while the button is held; the rest act once per click.
        /// </summary>
        public void UseTile(Point tile, bool held, bool clicked, GameTime gameTime)
        {
            int x = tile.X, y = tile.Y;
            // Releasing the button or pointing outside the world stops any punch and resets the
            // timer. The next press then cracks at once.
            if (!held || x < 0 || y < 0 || x >= world.Width || y >= world.Height)
            {
                isPunching = false;
                punchTimer = PunchInterval;
                return;
            }
            int id = SelectedItemID;
            Block fg = world.Map[x, y, 0];
            // The wrench acts only on a click. If Wrench finds nothing to do, the steps below
            // still run.
            if (clicked && id == BlockIDs.WRENCH && Wrench(x, y, fg))
                return;
            // With any selected item other than the fist or the wrench, an Item Sucker tile takes
            // that item instead of being punched or built on.
            if (selectedItem != 0 && id != BlockIDs.WRENCH && ItemData.GetProperty(fg.ID, "ItemSucker"))
            {
                if (clicked)
                    SuckItem(fg, id);
                return;
            }
            // Seeds never punch. A held press after the click does nothing more.
            if (ItemData.IsPlantable(id))
            {
                if (clicked)
                    PlantOrSplice(x, y, id);
                return;
            }
            // With the fist selected, a click opens a chest. Otherwise the fist, or any item that
            // cannot be placed, punches a tile that has a foreground or background block.
            if (selectedItem == 0 || !IsPlaceable(id))
            {
                if (clicked && selectedItem == 0 && fg.ID == BlockIDs.CHEST)
                {
                    ShowsChestMenu = true;
                    ChestX = x;
                    ChestY = y;
                }
                else if (fg.ID != 0 || world.Map[x, y, 1].ID != 0)
                    Punch(x, y, gameTime);
                return;
            }
            isPunching = false;
            // Placing happens once per click, so holding the button does not place a row of
            // blocks.
            if (clicked)
                Place(x, y, id);
        }

        public static bool IsPlaceable(int id)
        {
            // Seeds are left out because PlantOrSplice handles them.
            return id != 0 && !ItemData.IsPlantable(id) && !NotPlaceable.Any(p => ItemData.GetProperty(id, p));
        }

        void Punch(int x, int y, GameTime gameTime)
        {
            isPunching = true;
            // Time adds up only while punching continues. Example: 6 steps at 0.25 s each, with
            // the first step immediate, breaks a tile after about 1.25 s.
            punchTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (punchTimer < PunchInterval)
                return;
            punchTimer = 0;
            world.Cracks[x, y]++;
            if (world.Cracks[x, y] < MaxDurability)
                return;
            // Cracks reset even when the block turns out to be unbreakable, so punching such a
            // block just repeats the cycle.
            world.Cracks[x, y] = 0;
            // The foreground is broken first. The background block breaks only once the foreground
            // tile is empty.
            int layer = world.Map[x, y, 0].ID != 0 ? 0 : 1;
            Block b = world.Map[x, y, layer];
            if (!ItemData.GetBreakableness(b.ID))
                return;
            world.Map[x, y, layer] = new Block(0);
            // Eight particles are spread over the tile's 32×32 pixel area.
            for (int i = 0; i < 8; i++)
                platformer.particles.Add(new BlockParticle(x * 32 + rnd.Next(32), y * 32 + rnd.Next(32), b.ID));
            if (ItemData.GetProperty(b.ID, "ItemTree"))
            {
                // Only a ripe tree drops its item. Next(1, m + 1) gives 1 to m fruit. An unripe
                // tree drops nothing.
                if (b.IntData[3] == 1)
                    DropItem(b.IntData[0], rnd.Next(1, ItemData.GetMaxTreeFruitDrop(b.IntData[0]) + 1), x * 32 + 8, y * 32 + 8);
            }
            else
            {
                DropItem(b.ID, 1, x * 32 + 8, y * 32 + 8);
                // Any other block drops itself, and also its seed when the next id is plantable.
                if (ItemData.IsPlantable(b.ID + 1))
                    DropItem(b.ID + 1, 1, x * 32 + 12, y * 32 + 8);
            }
            playerData.statistics.BlocksBroken++;
            // The star cutscene plays only on the first block broken, ever.
            if (playerData.statistics.BlocksBroken == 1)
                platformer.InitiateStarCutscene("First block broken");
        }

        /// <summary>
        /// Puts a WorldItem at a pixel position, in the first free slot of the world's items.
        /// </summary>
        public void DropItem(int id, int amount, int x, int y)
        {
            WorldItem empty = new WorldItem(0, 0, -100, -100);
            // Takes the first slot that is null or equal to a placeholder WorldItem. If no slot
            // matches, nothing is dropped.
            int index = Array.FindIndex(world.worldItems, item => item == null || item == empty);
            if (index >= 0)
                world.worldItems[index] = new WorldItem(id, amount, x, y);
        }

        void Place(int x, int y, int id)
        {
            // Items with the Background property go to layer 1. An occupied tile on that layer
            // refuses the item.
            int layer = ItemData.GetProperty(id, "Background") ? 1 : 0;
            if (world.Map[x, y, layer].ID != 0)
                return;
            // The last argument is the placeholder that AnswerInputBox fills with the typed text.
            MessageActionArgument[] args = { new MessageActionArgument(x), new MessageActionArgument(y), new MessageActionArgument(layer), new MessageActionArgument(id), new MessageActionArgument("") };
            // The door and level starter actions swallow a bad text and place nothing.
            Action placedIfThere = () => { if (world.Map[x, y, layer].ID == id) Placed(); };
            if (ItemData.GetProperty(id, "Sign"))
                ShowInputBox(new PlaceSignAction(world, args), "What should the sign say?", placedIfThere);
            else if (ItemData.GetProperty(id, "TpDoor"))
                ShowInputBox(new PlaceDoorAction(world, args), "Door text, as destination:ID:label", placedIfThere);
            else if (ItemData.GetProperty(id, "LevelStart"))
                ShowInputBox(new PlaceLevelStarterAction(world, x, y, id), "What is the level called?", placedIfThere);
            else
            {
                world.Map[x, y, layer] = new Block(id);
                // The lock sizes cover squares of radius 1, 2 or 3 around the lock: 3×3, 5×5 or
                // 7×7 tiles.
                if (ItemData.GetProperty(id, "SmallLock"))
                    Lock(x - 1, y - 1, x + 1, y + 1);
                else if (ItemData.GetProperty(id, "MediumLock"))
                    Lock(x - 2, y - 2, x + 2, y + 2);
                else if (ItemData.GetProperty(id, "LargeLock"))
                    Lock(x - 3, y - 3, x + 3, y + 3);
                else if (ItemData.GetProperty(id, "WorldLock"))
                {
                    Lock(0, 0, world.Width - 1, world.Height - 1);
                    WorldLocked = true;
                }
                // An ordinary block takes the item at once.
                Placed();
            }
        }

        void Placed()
        {
            // Drains whichever slot is selected when the placement completes. Boxes block HUD
            // clicks, so this is still the slot the item came from.
            DrainItem(selectedItem, 1);
            playerData.statistics.BlocksPlaced++;
            if (playerData.statistics.BlocksPlaced == 1)
                platformer.InitiateStarCutscene("First block placed");
        }

        /// <summary>
        /// Marks world.Locked in a rectangle, cut to the world.
        /// </summary>
        void Lock(int x1, int y1, int x2, int y2)
        {
            // Both corners are inclusive and clamped to the world. Example: a small lock at (0,0)
            // marks only x 0–1 and y 0–1.
            for (int x = Math.Max(0, x1); x <= Math.Min(world.Width - 1, x2); x++)
                for (int y = Math.Max(0, y1); y <= Math.Min(world.Height - 1, y2); y++)
                    world.Locked[x, y] = 1;
        }

        void PlantOrSplice(int x, int y, int seedId)
        {
            Block fg = world.Map[x, y, 0];
            // A seed is planted only on an empty foreground tile. The seed id minus one is the
            // tree's item.
            if (fg.ID == 0)
            {
                world.Map[x, y, 0] = new Block(BlockIDs.TREE, TreeGrowTicks, seedId - 1);
                DrainItem(selectedItem, 1);
                playerData.statistics.TreesPlanted++;
                if (playerData.statistics.TreesPlanted == 1)
                    platformer.InitiateStarCutscene("First tree planted");
            }
            else if (fg.ID == BlockIDs.TREE && fg.IntData[3] == 0)
            {
                SpliceData result;
                string names = ItemData.ReturnItemName(fg.IntData[0]) + " and " + ItemData.ReturnItemName(seedId - 1);
                // Both orders of the two ingredients are tried, so it does not matter which one
                // was planted first.
                if (Splicing.spliceData.TryGetValue(new SpliceIngredients(fg.IntData[0], seedId - 1), out result)
                    || Splicing.spliceData.TryGetValue(new SpliceIngredients(seedId - 1, fg.IntData[0]), out result))
                {
                    // Only the tree's item changes, so the growth already made is kept.
                    fg.IntData[0] = result.result;
                    DrainItem(selectedItem, 1);
                    ConsoleWrite(names + " spliced into " + ItemData.ReturnItemName(result.result) + "!");
                }
                else
                    ConsoleWrite(names + " don't splice.");
            }
        }

        void SuckItem(Block sucker, int id)
        {
            // IntData[0] is the held item and IntData[1] the count. A sucker that is holding items
            // refuses a different item, but an empty one takes any.
            if (sucker.IntData[1] > 0 && sucker.IntData[0] != id)
            {
                ConsoleWrite("This Item Sucker holds " + ItemData.ReturnItemName(sucker.IntData[0]) + ".");
                return;
            }
            sucker.IntData[0] = id;
            sucker.IntData[1]++;
            // Takes one item per click.
            DrainItem(selectedItem, 1);
        }

        bool Wrench(int x, int y, Block fg)
        {
            // Wrenching the player's own tile opens the player info box instead of acting on the
            // block.
            int px = (int)(platformer.fPlayerPosX + 0.5f), py = (int)(platformer.fPlayerPosY + 0.5f);
            if (x == px && y == py)
            {
                platformer.ShowPlayerInfoDialog();
                return true;
            }
            MessageActionArgument[] args = { new MessageActionArgument(x), new MessageActionArgument(y), new MessageActionArgument(0), new MessageActionArgument(fg.ID), new MessageActionArgument("") };
            // Uses the first property in the Platformer's WrenchableProperties list that the block
            // has. With no match the switch falls through and Wrench returns false.
            switch (platformer.WrenchableProperties.FirstOrDefault(p => ItemData.GetProperty(fg.ID, p)))
            {
                case "Sign":
                    // Editing a sign or door again passes no onOk, so no item is used.
                    ShowInputBox(new PlaceSignAction(world, args), "What should the sign say?", null);
                    return true;
                case "TpDoor":
                    ShowInputBox(new PlaceDoorAction(world, args), "Door text, as destination:ID:label", null);
                    return true;
                case "ItemSucker":
                    ShowMsgBox(new ItemSuckerAction(this, x, y), "Take the " + fg.IntData[1] + " items out of the Item Sucker?", "Item Sucker", fg.ID);
                    return true;
                case "GamerNPC":
                    // The NPC uses the player's texture and appears at the wrenched tile.
                    EnemyBuilder builder = new EnemyBuilder(platformer.playerSprite.texture);
                    builder.X = x;
                    builder.Y = y;
                    world.SpawnEnemy(builder);
                    ConsoleWrite("<" + builder.Name + "> Hi! I'm coming with you.");
                    return true;
            }
            return false;
        }

        Rectangle ChestMenuRect()
        {
            // A 320×200 box centred in the viewport. On 1024×640 it sits at (352,220).
            return new Rectangle((GraphicsDevice.Viewport.Width - 320) / 2, (GraphicsDevice.Viewport.Height - 200) / 2, 320, 200);
        }

        /// <summary>
        /// Slot and Exit areas as Platformer.DrawChestMenu lays them out.
        /// </summary>
        void ClickChestMenu(TouchCollection clicks)
        {
            Rectangle menu = ChestMenuRect();
            // The Exit label is measured at a quarter of the font's size and padded 5 pixels on
            // each side, centred on the screen, 155 pixels below the menu's top.
            Vector2 exit = defaultFont.MeasureString("Exit") / 4f;
            if (new Rectangle((int)(GraphicsDevice.Viewport.Width - exit.X) / 2 - 5, menu.Y + 155, (int)exit.X + 10, (int)exit.Y + 10).IntersectsTouch(clicks))
            {
                ShowsChestMenu = false;
                return;
            }
            for (int i = 0; i < 5; i++)
            {
                // Slot i's x is menu.X + 60 + 40i + 106 + 10, where 320 / 3 is 106 in integer
                // division. On 1024×640, slot 0 is at (528,320) and slot 1 at (568,320).
                if (new Rectangle(menu.X + 60 + 40 * i + 320 / 3 + 10, 100 + menu.Y, slot.Width, slot.Height).IntersectsTouch(clicks))
                    ClickChestSlot(i);
            }
        }

        /// <summary>
        /// A full chest slot goes into the inventory; an empty one takes the selected stack.
        /// </summary>
        public void ClickChestSlot(int i)
        {
            Block chest = world.Map[ChestX, ChestY, 0];
            Item inside = chest.GetItemFromChest(i);
            // A slot that is not empty empties into the inventory through AddItem, whatever item
            // is selected.
            if (inside.ID != 0)
            {
                AddItem(inside.ID, inside.Amount);
                chest.SetItemInChest(i, new Item());
            }
            else if (selectedItem != 0 && Inventory[selectedItem].Amount > 0)
            {
                chest.SetItemInChest(i, Inventory[selectedItem]);
                Inventory[selectedItem] = new Item();
            }
        }

        public Rectangle SlotRect(int i)
        {
            // Slots are 40 pixels wide on a 44-pixel pitch: slot i starts at x = 8 + 44i, so slot
            // 3 starts at 140.
            return new Rectangle(8 + i * 44, handleY + 6, 40, 40);
        }

        Rectangle HudButtonRect(int i)
        {
            // Right-aligned on an 84-pixel pitch. At width 1024, Use starts at x 688 and Trash at
            // x 940.
            return new Rectangle(GraphicsDevice.Viewport.Width - (HudButtons.Length - i) * 84, handleY - 30, 80, 26);
        }

        void SelectSlot(TouchCollection clicks)
        {
            // Slot rectangles do not overlap, so at most one slot matches a click.
            for (int i = 0; i < Inventory.Length; i++)
            {
                if (SlotRect(i).IntersectsTouch(clicks))
                    selectedItem = i;
            }
        }

        void ClickHud(TouchCollection clicks)
        {
            // The slot is selected before the buttons are tested. The buttons sit above the slot
            // row, so one click does only one of the two.
            SelectSlot(clicks);
            Action[] actions = { UseSelected, DropSelected, InfoSelected, TrashSelected };
            for (int i = 0; i < HudButtons.Length; i++)
            {
                if (HudButtonRect(i).IntersectsTouch(clicks))
                    actions[i]();
            }
        }

        /// <summary>
        /// Wears or takes off clothes, switches the suit the item triggers, puts the Iron Fist on,
        /// and asks to smash it with the Iron Smasher.
        /// </summary>
        public void UseSelected()
        {
            int id = SelectedItemID;
            // An empty slot does nothing.
            if (Inventory[selectedItem].Amount == 0)
                return;
            // Using the item already worn takes it off. Using another item of the same kind
            // replaces the worn one.
            if (ItemData.GetProperty(id, "Mask"))
                playerData.MaskCloth = playerData.MaskCloth == id ? 0 : id;
            else if (ItemData.GetProperty(id, "Wing"))
                playerData.WingCloth = playerData.WingCloth == id ? 0 : id;
            else if (ItemData.GetProperty(id, "Pet"))
                playerData.PetsCloth = playerData.PetsCloth == id ? 0 : id;
            else if (id == 247)
            {
                // Moves one id-247 item into the fist slot, replacing the fist, unless that slot
                // already holds one.
                if (Inventory[0].ID != 247)
                {
                    Inventory[0] = new Item(247, 1);
                    DrainItem(selectedItem, 1);
                }
            }
            else if (id == 248)
            {
                if (Inventory[0].ID == 247)
                    ShowMsgBox(new SmashIronFistAction(this), "Smash your Iron Fist into Iron Scrap?", "Iron Smasher", 248);
            }
            else
            {
                // Any suit whose triggering item is this id becomes the set. If several match, the
                // last one enumerated wins. The item is not used up.
                foreach (KeyValuePair<int, SuitDataSubclass> suit in SuitData.suitDatas)
                {
                    if (suit.Value.TriggererID == id)
                        playerData.Set_ID = suit.Key;
                }
            }
        }

        public void DropSelected()
        {
            Item item = Inventory[selectedItem];
            // The fist, empty slots and items that cannot be removed cannot be dropped.
            if (selectedItem == 0 || item.Amount == 0 || !ItemData.IsRemovable(item.ID))
                return;
            // The stack lands two tiles ahead of the player in the direction the player faces,
            // converted to pixels at 32 per tile plus an 8-pixel offset.
            float x = platformer.fPlayerPosX + (platformer.playerSprite.facesRight ? 2 : -2);
            DropItem(item.ID, item.Amount, (int)(x * 32) + 8, (int)(platformer.fPlayerPosY * 32) + 8);
            Inventory[selectedItem] = new Item();
        }

        public void InfoSelected()
        {
            if (Inventory[selectedItem].Amount == 0)
                return;
            // Counted whenever an info box is shown, whether or not it is confirmed.
            playerData.statistics.HowManyTimesThePlayerHasReadInfos++;
            ShowMsgBox(new DefaultMsgAction(), ItemData.ReturnItemInfo(SelectedItemID), ItemData.ReturnItemName(SelectedItemID), SelectedItemID);
        }

        public void TrashSelected()
        {
            Item item = Inventory[selectedItem];
            if (item.Amount == 0)
                return;
            if (!ItemData.IsRemovable(item.ID))
            {
                ConsoleWrite("You can't trash the " + ItemData.ReturnItemName(item.ID) + ".");
                return;
            }
            // The action gets the slot index as it is now. Nothing is removed until the player
            // confirms.
            ShowMsgBox(new TrashItemAction(this, selectedItem), "Trash " + item.Amount + " " + ItemData.ReturnItemName(item.ID) + "?", "Trash", item.ID);
        }

        #endregion

        #region Draw

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);
            // A single batch covers the whole frame and is ended once at the bottom.
            // Platformer.Draw swaps in its own batch partway through.
            spriteBatch.Begin();
            if (screen == ScreenType.Playground)
            {
                // Platformer.Draw ends this batch and leaves one of its own begun.
                platformer.Draw(gameTime, this);
                foreach (Plugin plugin in plugins)
                    plugin.OnDrawPG(this, gameTime);
                platformer.DrawChestMenu(this);
                DrawHud();
                // The chat line is hidden once Escape has cancelled it, even while typing has not
                // yet ended.
                if (isTypingThings && chatText != null)
                    DrawPanelText("Say: " + chatText + "_", new Vector2(10, handleY - 30), Color.Black * 0.6f);
            }
            else
            {
                DrawWorldSelect();
            }
            // Items drawn from here on show on both screens, above the world and the HUD. Boxes
            // come last so they are on top of everything.
            foreach (Plugin plugin in plugins)
                plugin.OnDraw(this, gameTime);
            DrawConsole();
            if (dialogTicks > 0)
            {
                Vector2 size = defaultFont2.MeasureString(dialogText);
                // Centred across the screen, 40 pixels from the top.
                DrawPanelText(dialogText, new Vector2((GraphicsDevice.Viewport.Width - size.X) / 2, 40), dialogColour);
            }
            if (msgBoxShown)
                DrawMsgBox();
            if (inputBoxShown)
                DrawInputBox();
            if (screen == ScreenType.Playground && platformer.Paused && pauseDialog != null)
                pauseDialog.Draw(gameTime, this);
            spriteBatch.End();
            base.Draw(gameTime);
        }

        void DrawPanelText(string text, Vector2 position, Color panel)
        {
            Vector2 size = defaultFont2.MeasureString(text);
            // A panel with 6 pixels of padding on each side and 4 above and below sits behind
            // white text.
            spriteBatch.Draw(flatPanel, new Rectangle((int)position.X - 6, (int)position.Y - 4, (int)size.X + 12, (int)size.Y + 8), panel);
            spriteBatch.DrawString(defaultFont2, text, position, Color.White);
        }

        void DrawItemIcon(int id, Rectangle rect)
        {
            if (id < 0 || id >= tileTextures.GetLength(0) || tileTextures[id, 0] == null)
                return;
            // Items with ProperTiling use the 32×32 cell at (96,96) of their texture; others use
            // the top-left cell.
            Rectangle source = ItemData.GetProperty(id, "ProperTiling") ? new Rectangle(96, 96, 32, 32) : new Rectangle(0, 0, 32, 32);
            spriteBatch.Draw(tileTextures[id, 0], rect, source, Color.White);
        }

        void DrawButton(string text, Rectangle rect, Color colour)
        {
            spriteBatch.Draw(flatPanel, rect, colour);
            Vector2 size = defaultFont2.MeasureString(text);
            // The label is centred in the button both ways.
            spriteBatch.DrawString(defaultFont2, text, new Vector2(rect.X + (rect.Width - size.X) / 2, rect.Y + (rect.Height - size.Y) / 2), Color.White);
        }

        public Rectangle WorldListRect(int i)
        {
            // Rows are 28 pixels apart from y 300. The same rectangle is used for drawing and for
            // hit tests.
            return new Rectangle(20, 300 + i * 28, 320, 24);
        }

        void DrawWorldSelect()
        {
            // Clearing inside the batch is fine, because the batch draws only at End, after this
            // clear.
            GraphicsDevice.Clear(Color.SkyBlue);
            fontEngine.DrawString("GROWALONE", 4, new Vector2(20, 20));
            customFontEngine.DrawString(defaultFont, TheGrowaloneGazette.Text, new Vector2(20, 70), Color.White, 0, Vector2.Zero, fontSize, SpriteEffects.None, 0);
            DrawPanelText("World name: " + typedWorldName + "_   (Enter to go there)", new Vector2(26, 240), Color.DarkBlue);
            spriteBatch.DrawString(defaultFont2, "Your worlds (left click enters, right click deletes):", new Vector2(20, 275), Color.Black);
            for (int i = 0; i < savedWorlds.Length; i++)
            {
                Rectangle rect = WorldListRect(i);
                spriteBatch.Draw(flatPanel, rect, Color.SteelBlue);
                spriteBatch.DrawString(defaultFont2, savedWorlds[i], new Vector2(rect.X + 6, rect.Y + 3), Color.White);
            }
        }

        void DrawHud()
        {
            // Recomputed here so the HUD follows a resized window. Update reads this value on the
            // next frame.
            handleY = GraphicsDevice.Viewport.Height - 52;
            spriteBatch.Draw(flatPanel, new Rectangle(0, handleY, GraphicsDevice.Viewport.Width, 52), Color.Black * 0.5f);
            for (int i = 0; i < Inventory.Length; i++)
            {
                Rectangle rect = SlotRect(i);
                Item item = Inventory[i];
                // A filled slot is tinted with its item type's colour; an empty slot is gray.
                spriteBatch.Draw(slot, rect, item.Amount > 0 ? ItemType.ItemTypeToColor(item.ID) : Color.Gray);
                if (item.Amount > 0)
                {
                    DrawItemIcon(item.ID, new Rectangle(rect.X + 4, rect.Y + 4, 32, 32));
                    spriteBatch.DrawString(defaultFont2, item.Amount.ToString(), new Vector2(rect.X + 3, rect.Y + 22), Color.White);
                }
                if (i == selectedItem)
                    basicShapes.DrawRectangle(rect, Color.Yellow);
            }
            for (int i = 0; i < HudButtons.Length; i++)
                DrawButton(HudButtons[i], HudButtonRect(i), Color.DarkSlateBlue);
            string status = "Gems: " + playerData.Gems + "   Hits: " + platformer.hits + "/" + platformer.MaxHits;
            Vector2 size = defaultFont2.MeasureString(status);
            DrawPanelText(status, new Vector2(GraphicsDevice.Viewport.Width - size.X - 10, 10), Color.Black * 0.5f);
        }

        void DrawConsole()
        {
            for (int i = 0; i < consoleLines.Count; i++)
            {
                // Alpha is the time left, clamped to 0–1, so a line fades over its last second.
                // Example: an age of 7.5 gives half opacity.
                float alpha = MathHelper.Clamp(ConsoleLineSeconds - consoleLines[i].Age, 0, 1);
                // A black copy one pixel down and to the right gives the white text a shadow.
                spriteBatch.DrawString(defaultFont2, consoleLines[i].Text, new Vector2(11, 61 + i * 18), Color.Black * alpha);
                spriteBatch.DrawString(defaultFont2, consoleLines[i].Text, new Vector2(10, 60 + i * 18), Color.White * alpha);
            }
        }

        Rectangle BoxRect(string text)
        {
            // Measured with the same font and scale used to draw the text, so the box fits it.
            Vector2 size = customFontEngine.MeasureString(defaultFont, text) * fontSize;
            // At least 360 pixels wide. The 120 extra pixels of height leave room for the title
            // above the text and the buttons below it.
            int width = Math.Max(360, (int)size.X + 40), height = (int)size.Y + 120;
            return new Rectangle((GraphicsDevice.Viewport.Width - width) / 2, (GraphicsDevice.Viewport.Height - height) / 2, width, height);
        }

        Rectangle BoxButton(Rectangle box, int i)
        {
            // Two 100×30 buttons sit 40 pixels above the bottom edge: OK at centre − 110 and
            // Cancel at centre + 10.
            return new Rectangle(box.Center.X - 110 + i * 120, box.Bottom - 40, 100, 30);
        }

        public Rectangle MsgBoxButton(int i)
        {
            return BoxButton(BoxRect(msgBoxMessage), i);
        }

        /// <summary>
        /// Used both to size the box and to draw it, so the box grows as text is typed. The
        /// underscore acts as a cursor.
        /// </summary>
        string InputBoxContent { get { return inputBoxPrompt + "\n" + inputBoxText + "_"; } }

        Rectangle InputBoxButton(int i)
        {
            return BoxButton(BoxRect(InputBoxContent), i);
        }

        void DrawBox(string title, int icon, string text)
        {
            Rectangle box = BoxRect(text);
            spriteBatch.Draw(flatPanel, box, Color.Navy * 0.9f);
            DrawItemIcon(icon, new Rectangle(box.X + 10, box.Y + 10, 32, 32));
            // The title is drawn at 1.3 times the body scale, and a null title draws as empty.
            spriteBatch.DrawString(defaultFont, title ?? "", new Vector2(box.X + 50, box.Y + 12), Color.White, 0, Vector2.Zero, fontSize * 1.3f, SpriteEffects.None, 0);
            customFontEngine.DrawString(defaultFont, text, new Vector2(box.X + 20, box.Y + 55), Color.White, 0, Vector2.Zero, fontSize, SpriteEffects.None, 0);
            DrawButton("OK", BoxButton(box, 0), Color.SeaGreen);
            DrawButton("Cancel", BoxButton(box, 1), Color.Firebrick);
        }

        void DrawMsgBox()
        {
            DrawBox(msgBoxTitle, msgBoxIcon, msgBoxMessage);
        }

        void DrawInputBox()
        {
            // The input box shows the selected item's icon and no title.
            DrawBox("", SelectedItemID, InputBoxContent);
        }

        #endregion
    }
}
