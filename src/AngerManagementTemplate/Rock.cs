/*
 * Holds the state of one rock: position, velocity, rotation, a size-derived radius and health, an
 * alias flag and position, and an anger count. Both constructors map a size of 1, 2 or 3 to a
 * radius and health and set the drawing origin from that radius. The second constructor builds a
 * rock of a new size from another rock's motion.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace AngerManagementTemplate
{
    class Rock
    {
        public int Size;
        public float Radius;
        public float DrawSize;

        public Vector2 Velocity;
        public float Rotation;
        public Vector2 Position;

        public float Health;

        public Vector2 Origin;

        public bool Alias = false;
        public Vector2 AliasPos;

        public int AngerCount = 0;

        public Rock(Vector2 Pos, Vector2 Velo, int size, int AngerCountValue)
        {

            Rotation = 0;
            Position = Pos;
            Velocity = Velo;
            AngerCount = AngerCountValue;

            Alias = false;
            Size = size;

            // Sizes outside 1 to 3 match no case, so Radius and Health stay 0 and Origin becomes
            // (0,0). For example, size 2 gives radius 25, health 2 and origin (25,25).
            switch (size)
            {
                case 1:
                    Radius = 12.5f;
                    Health = 1;
                    break;
                case 2:
                    Radius = 25;
                    Health = 2;
                    break;
                case 3:
                    Radius = 50;
                    Health = 5;
                    break;
            }

            Origin = new Vector2(Radius, Radius);
        }

        /// <summary>
        /// Copies position, velocity, anger count and the alias flag from RHS. Rotation and
        /// AliasPos are not copied and keep their defaults.
        /// </summary>
        public Rock(Rock RHS, int size)
        {
            Position = RHS.Position;
            Velocity = RHS.Velocity;
            AngerCount = RHS.AngerCount;
            Alias = RHS.Alias;
            
            Size = size;

            switch (size)
            {
                case 1:
                    Radius = 12.5f;
                    Health = 1;
                    break;
                case 2:
                    Radius = 25;
                    Health = 2;
                    break;
                case 3:
                    Radius = 50;
                    Health = 5;
                    break;
            }

            Origin = new Vector2(Radius, Radius);
        }
    }
}
