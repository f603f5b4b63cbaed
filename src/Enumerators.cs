/*
 * Declares the enumerations shared across the game for sprite and player animation states, dialog
 * results and buttons, network packet kinds, player kinds, quest settings, screens and weather. It
 * also declares PluginInterface, whose callbacks receive the Growalone instance along with
 * graphics, content or timing objects.
 */
using System;

namespace GrowaloneXNAEdition
{
  public enum CharacterAnimatedSpriteMode
  {
    Still,
    Walking,
    Jumping,
    Falling,
    Dead,
    Crouching,
  }
  public enum DialogResult
  {
    OK,
    Yes,
    No,
    Cancel,
    Abort,
    Retry,
    Ignore,
    Invalid,
    /// <summary>
    /// EndOfEnum implicitly takes the value 8, which equals the number of dialog results declared
    /// before it.
    /// </summary>
    EndOfEnum,
  }
  public enum MessageBoxButtons
  {
    OkOnly,
    OkCancel,
    YesNo,
    YesNoCancel,
    AbortRetryIgnore,
  }
  /// <summary>
  /// Backed by byte, so each value fits in a single byte. Null is 0, the default value of any
  /// unassigned PacketType.
  /// </summary>
  internal enum PacketType : byte
  {
  Null = 0,
  PlayerPosition = 1,
  } 

  public enum PlayerAnimation
  {
    StandingStill,
    Walking,
    Jumping,
    Burnt,
    Like,
    Dislike,
    Wave,
    FaceCamera,
    Dead,
    Celebration,
    Punching,
    Swimming,
    SwimmingStatic,
    Climbing,
    HoldPole,
  }
  public enum PlayerType
  {
    Normal,
    MysticMaxi,
    Developer,
  }
  public interface PluginInterface
  {
    /// <summary>
    /// Only this callback is handed the SpriteBatch and GraphicsDevice.
    /// </summary>
    void OnStart(
      Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch,
      Microsoft.Xna.Framework.Graphics.GraphicsDevice graphicsDevice,
      Microsoft.Xna.Framework.Content.ContentManager contentManager,
      Growalone growalone);

    void OnLoadContent(Microsoft.Xna.Framework.Content.ContentManager contentManager, Growalone growalone);

    void OnLoadGame(Growalone growalone);

    void OnUpdate(Growalone growalone, Microsoft.Xna.Framework.GameTime gameTime);

    void OnDraw(Growalone growalone, Microsoft.Xna.Framework.GameTime gameTime);

    void OnUpdatePG(Growalone growalone, Microsoft.Xna.Framework.GameTime gameTime);

    void OnDrawPG(Growalone growalone, Microsoft.Xna.Framework.GameTime gameTime);
  }
  public enum QuestMsgBoxType
  {
    EmbarkOnNewQuest,
    QuestProgress,
  }
  [Serializable]
  public enum QuestRewardType
  {
    Gems,
    ItemsDirt,
    XP,
  }
  [Serializable]
  public enum QuestType
  {
    BreakTenBlocks,
  }
  public enum ScreenType
  {
    TitleScreen,
    WorldSelect,
    ShopScreen,
    Playground,
    PauseMenu,
    OptionsMenu,
    PlayerInfo,
    AboutScreen,
    PluginsMenu,
    LoadingWGWorld,
    GalleryOfWorlds,
  }
  [Serializable]
  public enum WeatherMachine
  {
    Sunny,
    Night,
    Space,
    Monochrome,
    /// <summary>
    /// END_OF_ENUM implicitly takes the value 4, which is the count of weather values before it.
    /// </summary>
    END_OF_ENUM,
  }
}
