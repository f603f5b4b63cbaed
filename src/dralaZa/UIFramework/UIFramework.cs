/*
 * Declares the handler signatures for character-entry and key events.
 */
namespace dralaZa.UIFramework
{
  public delegate void CharEnteredHandler(object sender, CharacterEventArgs e);
  public delegate void KeyEventHandler(object sender, KeyEventArgs e);
}
