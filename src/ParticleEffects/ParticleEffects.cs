/*
 * Produces a rising smoke effect: a ParticleEmitter adds Particle objects at its origin on a fixed
 * schedule, then updates and draws them each frame. Each Particle picks a random drift, spin,
 * growth and lifetime in Initialize. It then moves a fixed step per Update call and fades linearly
 * over its lifetime. Expired particles are restarted by calling Initialize again rather than
 * removed, so the list only grows up to its cap. Draw must run inside a SpriteBatch Begin/End
 * pair.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion


namespace ParticleEffects
{

    class Particle
    {
        Texture2D t2dImage;
        Vector2 v2Origin;
        Vector2 v2Position;
        Vector2 v2Heading;
        float fScale;
        float fScaleDelta;
        float fRotation;
        float fRotationDelta;
        float fOpacity;
        Color clr;
        double dTimeBegin;
        double dTimeToLive;
        bool bActive;
        Random rnd;


        public Particle(ContentManager Content, ref GameTime gameTime, Vector2 v2Origin)
        {
            
            t2dImage = Content.Load<Texture2D>("Game/smoke");
            rnd = new Random();
            this.v2Origin = v2Origin;

            clr = new Color(new Vector4(1f, 1f, 1f, 1f));
            Initialize(ref gameTime, v2Origin);

            
        }

        public void Initialize(ref GameTime gameTime, Vector2 Origin)
        {
            v2Position = Origin;
            fOpacity = 1f;
            fScale = 0.1f;
            // Growth per Update is 0 to 9 steps of 1/300, so between 0 and 0.03. Rotation starts
            // at a random whole degree converted to radians.
            fScaleDelta = rnd.Next(0,10) / 300f;
            fRotation = (float)(rnd.Next(0, 360) * Math.PI / 180);
            // (0..199 - 100) / 10000 gives a spin between -0.01 and 0.0099 radians per Update.
            fRotationDelta = ((rnd.Next(0, 200) - 100f) / 10000f);

            dTimeBegin = gameTime.TotalGameTime.TotalMilliseconds;
            dTimeToLive = rnd.Next(300, 600);

            v2Heading = new Vector2();
            // Heading is measured in pixels per Update call: X drifts from -0.15 to 0.149 and Y
            // from -0.75 to -1.199, so particles move up the screen.
            v2Heading.X = ((rnd.Next(0, 300) - 150f) / 1000f);
            v2Heading.Y = (rnd.Next(750, 1200) / -1000f );
            bActive = true;
        }

        public void Update(ref GameTime gameTime)
        {
            v2Position += v2Heading;
            v2Heading.Y = (v2Heading.Y * 0.999f);
            // Opacity falls linearly with age: with a 400 ms lifetime, 100 ms after Initialize it
            // is 1 - 100/400 = 0.75.
            fOpacity = 1f - (float)((gameTime.TotalGameTime.TotalMilliseconds - dTimeBegin) / dTimeToLive);
            clr = new Color(new Vector4(1f, 1f, 1f, fOpacity));
            fScale = fScale + fScaleDelta;
            fRotation = fRotation + fRotationDelta;
            if (gameTime.TotalGameTime.TotalMilliseconds > dTimeBegin + dTimeToLive)
                bActive = false;
        }

        public void Draw(ref SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(t2dImage, v2Position, null, clr, fRotation, new Vector2(50, 50), fScale, SpriteEffects.None, 1f);
        }
        
        public bool Active
        {
            get { return bActive; }
            }
    }
    class ParticleEmitter
    {

        List<Particle> particle;
        public Vector2 v2Origin;
        uint iMaxParticles;
        public bool Active = false;

        public double dNextEmission;

        public ParticleEmitter(ContentManager Content, ref GameTime gameTime, Vector2 v2Origin)
        {
            this.v2Origin = v2Origin;
            iMaxParticles = 50;
            particle = new List<Particle>();
            Active = false;
        }

        public void Update(ContentManager Content, ref GameTime gameTime)
        {

            // dNextEmission starts at 0, so the first Update emits. After that, at most one
            // particle is added per 50 ms, up to iMaxParticles, whether or not Active is set.
            if (gameTime.TotalGameTime.TotalMilliseconds > dNextEmission)
            {
                if (particle.Count < iMaxParticles)
                {
                    particle.Add(new Particle(Content, ref gameTime, v2Origin));
                }
                

                dNextEmission = gameTime.TotalGameTime.TotalMilliseconds + 50;
            }

            foreach (Particle p in particle)
            {
                p.Update(ref gameTime);
                // Expired particles restart at the current v2Origin only while Active is true;
                // otherwise they stay inactive but are still updated and drawn.
                if (!p.Active && Active) p.Initialize(ref gameTime, v2Origin);
            }
        }
        
        public void Draw(ref SpriteBatch spriteBatch)
        {
            foreach (Particle p in particle)
            p.Draw(ref spriteBatch);
        }
    }
}
