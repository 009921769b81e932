/*
 * Records one blood decal: which cell of the blood sheet to draw, where, and at what angle. The
 * origin is the cell centre, and integer division turns a 25 by 15 cell into (12,7).
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace MonkeyPartSplatter
{
    public class BloodSplatter
    {
        public Vector2 Pos;
        public Rectangle SourceRect;
        public Vector2 Origin;
        public float Rotation;

        public BloodSplatter(Rectangle Source, Vector2 Pos, float Rotation)
        {
            SourceRect = Source;

            Origin = new Vector2(SourceRect.Width / 2, SourceRect.Height / 2);

            this.Pos = Pos;
            this.Rotation = Rotation;
        }
    }
}
