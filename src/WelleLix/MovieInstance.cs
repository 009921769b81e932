/*
 * Plays an animation from a sprite sheet laid out as a grid of equally sized frames. The
 * constructors measure one frame from the sheet size, and Activate resets playback and may set
 * where the animation is drawn. Each Update call advances the frame on a timer and recomputes
 * sourceRect, which the caller pairs with destinationRect to draw Sprite. The Vector3 overload of
 * Update also sizes and centers destinationRect on a position, scaled by depth.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace WelleLix
{
    class MovieInstance
    {
        float timer = 0;
        int currentFrameW = 0;
        int currentFrameH = 0;

        int frameCountH = 10;
        int frameCountW = 6;

        public float interval = 33.333332f;
        public Rectangle sourceRect;
        public Rectangle destinationRect;
        public Texture2D Sprite;
        public int spriteHeight = 300;
        public int spriteWidth = 450;
        public bool done = false;
        public bool loop = false;
        public Vector3 Offset = Vector3.Zero;
        public int currentFrameCount = 0;
        public float Scale = 1.0f;
        public float ScaleAmount = 15.0f;

        /// <summary>
        /// frameW is the column count and frameH the row count, and both must be positive. Passing
        /// Done as true keeps the animation frozen until Activate is called.
        /// </summary>
        public MovieInstance(int frameW, int frameH, Rectangle Destination, ref Texture2D SpriteSheet, bool Done)
        {
            frameCountH = frameH;
            frameCountW = frameW;
            destinationRect = Destination;
            // Integer division sizes one frame: a 2700 by 3000 sheet with 6 columns and 10 rows
            // gives frames of 450 by 300.
            spriteHeight = SpriteSheet.Height / frameCountH;
            spriteWidth = SpriteSheet.Width / frameCountW;
            currentFrameCount = 0;
            Sprite = SpriteSheet;
            done = Done;
        }

        public MovieInstance(int frameW, int frameH, ref Texture2D SpriteSheet, bool Done)
        {
            frameCountH = frameH;
            frameCountW = frameW;
            destinationRect = new Rectangle(0, 0, 100, 100);
            spriteHeight = SpriteSheet.Height / frameCountH;
            spriteWidth = SpriteSheet.Width / frameCountW;
            Sprite = SpriteSheet;
            done = Done;
        }

        /// <summary>
        /// Restarts from the first frame without changing loop or destinationRect.
        /// </summary>
        public void Activate()
        {
            timer = 0;
            currentFrameH = 0;
            currentFrameW = 0;
            done = false;
            currentFrameCount = 0;
        }
        public void Activate(Vector2 pos, int RockType)
        {
            timer = 0;
            currentFrameH = 0;
            currentFrameW = 0;
            // Types 1, 2 and 3 give 100, 200 and 400 pixel squares centered on pos; any other
            // value keeps the previous destinationRect.
            if (RockType == 1)destinationRect = new Rectangle((int)pos.X-50 , (int)pos.Y - 50, 100, 100);
            if (RockType == 2)destinationRect = new Rectangle((int)pos.X - 100, (int)pos.Y - 100, 200, 200);
            if (RockType == 3)destinationRect = new Rectangle((int)pos.X - 200, (int)pos.Y - 200, 400, 400);

            done = false;
            loop = false;
            currentFrameCount = 0;
        }
        public void Activate(Rectangle Destination)
        {
            currentFrameCount = 0;
            timer = 0;
            currentFrameH = 0;
            currentFrameW = 0;
            done = false;
            loop = false;
            destinationRect = Destination;
        }

        public void Update(GameTime gameTime, Vector3 Pos)
        {
            // A depth at or beyond 1 gives scale 0 and a zero-size rectangle. With Z 0.9 and
            // ScaleAmount 15, Scale is 1.5, so a 450 by 300 frame is drawn at 675 by 450 with its
            // left edge at X - 337.5, truncated.
            if (Pos.Z < 1)
            {
                Scale = (1-Pos.Z)*ScaleAmount;
            }
            else Scale = 0;

            //ADJUST SPRITES TO ALWAYS BE FACING CAMERA 
            destinationRect = new Rectangle(
                (int)(Pos.X - (spriteWidth / 2) * (Scale)),
                (int)(Pos.Y - (spriteHeight / 2) * (Scale)),
                (int)(spriteWidth * Scale),
                (int)(spriteHeight * Scale));
            
            UpdateFilm(gameTime);
        }

        //Update with no 3D input, used for 2D films
        public void Update(GameTime gameTime)
        {
            UpdateFilm(gameTime);
        }

        void UpdateFilm(GameTime gameTime)
        {
            if (!done)
            {
                timer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                // Advances at most one frame per call, once more than interval ms have built up;
                // timer then resets to 0 and does not carry the excess. Frames run across each
                // row, then down to the next row. After the last frame, playback wraps to the
                // first frame and sets done unless loop is true, so a 6 by 10 sheet finishes after
                // 60 steps.
                if (timer > interval)
                {
                    currentFrameCount += 1;
                    currentFrameW += 1;
                    if (currentFrameW > frameCountW - 1)
                    {
                        currentFrameW = 0;
                        currentFrameH += 1;
                        if (currentFrameH > frameCountH - 1)
                        {
                            currentFrameH = 0;
                            if (!loop)
                            {
                                done = true;
                            }
                        }
                    }
                    timer = 0;
                }
            }
            // sourceRect is rebuilt even while done, so a finished non-looping film shows its
            // first frame.
            sourceRect = new Rectangle(currentFrameW * spriteWidth, currentFrameH * spriteHeight, spriteWidth, spriteHeight);
        }

        void ClearInstance()
        {
            Offset = Vector3.Zero;
            destinationRect = Rectangle.Empty;
        }
    }
}
