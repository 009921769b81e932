/*
 * Runs one burst of body parts and the blood they leave. Load stores the textures and sheet grid
 * sizes and marks the effect finished. Activate creates and launches a fresh set of parts from a
 * point. Update advances the moving parts each frame into a shared splatter list, and Draw renders
 * the splatters and then the parts.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace MonkeyPartSplatter
{
    internal class BodyPartExplosion
    {
        private List<BodyPart> Parts = new List<BodyPart>();
        public Vector2 Position;
        public List<BloodSplatter> Splatters = new List<BloodSplatter>();

        public Texture2D Texture;
        public Texture2D BloodTexture;

        private Random Rand;

        private int numRows;
        private int numColums;
        private int numBloodRows;
        private int numBloodColums;

        public bool Done = false;
        public bool Drawn = false;

        public void Load(ref Texture2D Texture, ref Texture2D BloodTexture, int numRow, int numCol,
                         int numBloodR, int numBloodCol, int NumParts)
        {
            numBloodRows = numBloodR;
            numBloodColums = numBloodCol;

            numRows = numRow;
            numColums = numCol;

            Parts = new List<BodyPart>();

            Rand = new Random();

            this.BloodTexture = BloodTexture;
            this.Texture = Texture;

            Splatters = new List<BloodSplatter>();

            // Because Done starts true, an explosion that is loaded but never activated reads as
            // finished.
            Done = true;
            Drawn = true;
        }

        public void Activate(Vector2 inPos, float inScale)
        {
            Rand = new Random();
            Parts = new List<BodyPart>();

            // The bound is re-rolled on every test and ranges from 4 to 11, so at least 4 and at
            // most 11 parts are made.
            for (int i = 0; i < Rand.Next(8) + 4; i++)
            {
                // inScale becomes each part's maxScale, the floor of its shrink phase.
                Parts.Add(new BodyPart(ref Rand, numRows, numColums, ref Texture,
                                       numBloodRows, numBloodColums, ref BloodTexture, inScale));
            }

            Position = inPos;

            for (int i = 0; i < Parts.Count; i++)
            {
                Parts[i].Activate(ref Rand, Position);
            }

            Splatters = new List<BloodSplatter>();

            Done = false;
            Drawn = false;
        }

        public void Update()
        {
            // Done stays true only if no part is still moving. Parts that have stopped are
            // skipped.
            Done = true;

            for (int i = 0; i < Parts.Count; i++)
            {
                if (Parts[i].Moving)
                {
                    Done = false;
                    Parts[i].Update(ref Rand, ref Splatters);
                }
            }
        }

        public void Draw(ref SpriteBatch Sprite)
        {
            // Splatters are drawn before the parts, at layer depth 0 against the parts' 1.
            for (int i = 0; i < Splatters.Count; i++)
            {
                Sprite.Draw(BloodTexture, Splatters[i].Pos, Splatters[i].SourceRect, Color.White,
                            Splatters[i].Rotation, Splatters[i].Origin, 1, SpriteEffects.None, 0.0f);
            }
            for (int i = 0; i < Parts.Count; i++)
            {
                Parts[i].Draw(ref Sprite, ref Texture);
            }
        }
    }
}
