/*
 * Animates one body-part sprite flung from a point. The constructor picks a random cell of the
 * part sheet and records the blood sheet's grid. Activate sets random motion, spin and scale
 * speed, and must come before Update. Update moves and damps the part each frame, pulses its
 * scale, and appends splatters to a list the caller owns.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace MonkeyPartSplatter
{
    public class BodyPart
    {
        /// <summary>
        /// This is the floor of the shrinking phase: once Scale drops under it, the part starts
        /// growing again.
        /// </summary>
        private float MaxScale = 1f;

        public Rectangle TextRec;
        public Vector2 Position;
        public Vector2 Velocity;
        public Vector2 Offset;
        public float Scale;
        public bool ScaleUp;
        public float ScaleSpeed;
        public float RotationSpeed;

        public bool Moving;
        public float Rotation;

        private Rectangle SplatterDim;

        public BodyPart(ref Random rand, int Width, int Height, ref Texture2D SpriteSheet,
                        int BloodW, int BloodH, ref Texture2D BloodSpriteSheet, float maxScale)
        {
            MaxScale = maxScale;

            // X and Y hold the blood sheet's column and row counts, while Width and Height hold
            // the size of one cell.
            SplatterDim = new Rectangle(BloodW, BloodH, BloodSpriteSheet.Width / BloodW,
                                        BloodSpriteSheet.Height / BloodH);

            // Chooses a random cell. With a 256-pixel-wide sheet and Width 4, the cell is 64 wide
            // and X is 0, 64, 128 or 192.
            TextRec = new Rectangle(rand.Next(Width) * (SpriteSheet.Width / Width),
                                    rand.Next(Height) * (SpriteSheet.Height / Height),
                                    (SpriteSheet.Width / Width),
                                    (SpriteSheet.Height / Height));

            Position = Vector2.Zero;
            Velocity = Vector2.Zero;

            Offset = new Vector2(TextRec.Width / 2, TextRec.Height / 2);
            Rotation = 0;
            RotationSpeed = 0;
            Scale = 0;
            ScaleSpeed = 0;
            Moving = false;
            ScaleUp = false;
        }

        public void Activate(ref Random Rand, Vector2 EmitterPos)
        {
            Moving = true;
            Position = EmitterPos;


            // Each velocity component has a random magnitude below 4 and a random sign.
            int Sign = Rand.Next(2) == 1 ? 1 : -1;
            Velocity.X = (float) (Sign*Rand.NextDouble() * 4);

            Sign = Rand.Next(2) == 1 ? 1 : -1;
            Velocity.Y = (float) (Sign*Rand.NextDouble() * 4);

            Rotation = (float) (Rand.NextDouble() * MathHelper.TwoPi);

            // Spin is under 0.2 radians per frame in either direction. Scale speed is under 0.25.
            RotationSpeed = (float) (Rand.NextDouble()/5)*(Rand.Next(2) == 1 ? 1 : -1);
            ScaleSpeed = (float) (Rand.NextDouble()/4);

            Scale = 1;

            ScaleUp = true;
        }

        public void Update(ref Random Rand, ref List<BloodSplatter> Splatters)
        {
            // update position

            Position += Velocity;

            // reduce others

            const float DecreaseRate = 0.97f;

            Velocity*= DecreaseRate;
            RotationSpeed *= DecreaseRate;
            // ScaleSpeed decays by 0.99 per frame against 0.97 for motion, so pulsing outlasts
            // movement.
            ScaleSpeed *= (DecreaseRate + 0.02f); // make sure it doesnt become too small too fast


            // check moving

            if (Velocity.Length() < 1)
            {
                // Moving clears only once speed, scale speed and spin are all small. Update never
                // reads Moving; BodyPartExplosion is what skips stopped parts.
                if (ScaleSpeed < 0.05f) //make sure its small before stopping it
                {
                    if (Math.Abs(RotationSpeed) < 0.01f)
                    {
                        Moving = false;
                    }
                }
            }


            // rotate
            Rotation += RotationSpeed;

            // scale
            if (ScaleUp)
            {
                // get bigger

                Scale += ScaleSpeed;

                // Growth ends once Scale exceeds fifteen times the current ScaleSpeed. With
                // ScaleSpeed 0.2 that threshold is 3. Below 1/15, the starting scale of 1 already
                // passes it.
                if (Scale > (ScaleSpeed*15))
                {
                    ScaleUp = false;
                }
            }
            else
            {
                // get smaller
                Scale -= ScaleSpeed;

                if (Scale < MaxScale)
                {
                    ScaleUp = true;

                    //create a new splatter

                    if (Velocity.Length() > 0.2f)
                    {
                        // Each splatter uses a random blood cell and the part's current position
                        // and rotation. One is only added while the part still moves faster than
                        // 0.2.
                        Splatters.Add(new BloodSplatter(new Rectangle((Rand.Next(SplatterDim.X)*
                                                                       SplatterDim.Width),
                                                                      (Rand.Next(SplatterDim.Y)*
                                                                       SplatterDim.Height),
                                                                      SplatterDim.Width,
                                                                      SplatterDim.Height),
                                                        Position, Rotation));
                    }
                }
            }
        }

        public void Draw(ref SpriteBatch sprite, ref Texture2D BodyText)
        {
            sprite.Draw(BodyText, Position, TextRec, Color.White, Rotation, Offset, Scale, SpriteEffects.None, 1.0f);
        }
    }
}
