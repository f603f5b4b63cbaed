using System;

namespace GrowaloneXNAEdition
{
    /// <summary>
    /// The ids of the achievements earned; each earns one star, the first time only.
    /// </summary>
    [Serializable]
    public class Achievements
    {
        public string[] earned = new string[0];

        public void AddAchievement(string id, Growalone g)
        {
            if (Array.IndexOf(earned, id) >= 0)
                return;
            Array.Resize(ref earned, earned.Length + 1);
            earned[earned.Length - 1] = id;
            g.playerData.Stars++;
            g.ConsoleWrite("Achievement earned: " + id + "! You got a star.");
        }
    }
}
