using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace GrowaloneXNAEdition
{
    /// <summary>
    /// Runs queued commands strictly in order, advancing only the head each frame, and grants
    /// UserControl only when the queue is empty.
    /// </summary>
    public class ScriptProcessor
    {
        public bool UserControl;
        public bool StarCuts = false;
        public List<Command> commandQueue = new List<Command>();

        public void Update(GameTime gameTime)
        {
            if (commandQueue.Count > 0)
            {
                Command command = commandQueue[0];
                command.Update(gameTime);

                if (command.Completed)
                    commandQueue.RemoveAt(0);
            }

            // Recomputed after removal, so control returns on the same frame the last command
            // completes; before the first Update it is false.
            UserControl = commandQueue.Count == 0;
        }

        public void AddCommand(Command command)
        {
            commandQueue.Add(command);
            command.Start();
        }
    }
}
