/*
 * Plain record of a character's position, velocity, the integers noffx and noffy, and facing.
 */
using Microsoft.Xna.Framework;

namespace GrowaloneXNAEdition
{
    public class CharacterState
    {
        public float x;
        public float y;
        public float velx;
        public float vely;
        public int noffx;
        public int noffy;
        public bool faceRight;
    }
}
