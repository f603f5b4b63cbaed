using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GrowaloneXNAEdition
{
    /// <summary>
    /// One world: two tile layers in use (0 foreground, 1 background), locks, cracks, weather and
    /// dropped items. Saved whole with DataHandler; enemies are not saved.
    /// </summary>
    [Serializable]
    public class World
    {
        public int Width = 100;
        public int Height = 60;
        public Block[,,] Map = new Block[100, 60, 5];
        public byte[,] Locked = new byte[100, 60];
        public int[,] Cracks = new int[100, 60];
        public WeatherMachine weatherMachine;
        public WorldItem[] worldItems = new WorldItem[256];
        [NonSerialized]
        public List<Enemy> enemies_ = new List<Enemy>();

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            enemies_ = new List<Enemy>();
        }

        public void SpawnEnemy(Enemy enemy)
        {
            enemies_.Add(enemy);
        }
    }
}
