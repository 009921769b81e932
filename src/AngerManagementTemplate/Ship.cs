/*
 * Holds the player ship's state as public fields: position, motion, health, collision radius and
 * several countdown values. Reset restores each field to its starting value, and the constructor
 * calls Reset.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace AngerManagementTemplate
{
    class Ship
    {
          public Vector2 Position;
        public float Rotation;
        public Vector2 Velocity;
        public float Health;
        public float Radius;
        public Vector2 Offset;
        public int FireCountValue = 30;
        public int FireCount;
        public float Thrust = 0.0f;
        public int AngerCountValue = 100;
        public int AngerCount = 0;
        public bool InverseControls = false;
        public int InvincivleCountValue = 100;
        public int InvincibleCount = 0;

        public Ship()
        {
            Reset();
        }

        public void Reset()
        {
            InverseControls = false;
            // Each counter is restored from its matching ...Value field, so changing a ...Value
            // field changes the starting value used by the next Reset.
            AngerCount = AngerCountValue;
            FireCount = FireCountValue;
            InvincibleCount = InvincivleCountValue;
            Radius = 15;
            Health = 100;
            Velocity = Vector2.Zero;
            Rotation = 0;
            Position = new Vector2(400, 400);
            Thrust = 0;
            // Offset is derived from Radius, so Radius must be set first; with Radius 15 the
            // Offset is (15, 15).
            Offset = new Vector2(Radius, Radius);
        }

        private void Update()
        {
          

            
        }
        }

    }
