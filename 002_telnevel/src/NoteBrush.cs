/*
 * Records freehand strokes and draws them as a note. While CanDraw is set, MouseDown starts a new
 * GraphicsPath, MouseMove appends a segment for each mouse sample, and MouseUp adds the last
 * segment, grows Bounds to cover the stroke and converts it to coordinates relative to the note's
 * X and Y. Paint and Contains treat every finished stroke as note-local, while a stroke still
 * being drawn stays in client coordinates. BrushToRectangle and the distance helpers measure how
 * far a nearly closed stroke strays from its bounding rectangle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using telnevel;
using System.Drawing.Drawing2D;

namespace telnevel
{
    class NoteBrush : NoteObject
    {
        /// <summary>
        /// Enables only one stroke, because MouseUp clears it on every release; Paint also reads it
        /// to know the last path is still in client coordinates.
        /// </summary>
        public bool CanDraw = false;

        /// <summary>
        /// One path per stroke; MouseDown, MouseMove and MouseUp always work on the last entry.
        /// </summary>
        protected List<GraphicsPath> m_PathList = new List<GraphicsPath>();
        /// <summary>
        /// The previous mouse sample in client coordinates, where the next segment starts.
        /// </summary>
        protected Point m_Begin = Point.Empty;
        public NoteBrush( ) 
            : base( )
        {
            this.m_Inflate = 0;
            this.Color = Color.LightSkyBlue;
            this.m_ResizeEnable = false;
        }

        public List<GraphicsPath> PathList
        {
            get 
            {
                return this.m_PathList;
            }
        }

        /// <summary>
        /// Appends rather than replaces, and Paint draws these paths offset by X and Y, so they are
        /// treated as note-local.
        /// </summary>
        public void SetPathList(params GraphicsPath[] path_list)
        {
            this.m_PathList.AddRange(path_list);
        }

        public override void MouseDown(MouseEventArgs e)
        {
            base.MouseDown(e);
            if(this.CanDraw)
            {
                this.m_Begin = App.MousePositionClient;
                this.m_PathList.Add(new GraphicsPath());
            }
        }

        public override void MouseMove(MouseEventArgs e)
        {
            base.MouseMove(e);
            if (this.IsMouseDown && this.CanDraw)
            {
                // Each move adds a segment from the previous sample and then advances it, so a
                // stroke is a polyline of mouse samples.
                this.m_PathList[this.m_PathList.Count - 1].AddLine(this.m_Begin, App.MousePositionClient);
                this.m_Begin = App.MousePositionClient;
            }
        }

        public override void MouseUp(MouseEventArgs e)
        {
            if (this.IsMouseDown && this.CanDraw)
            {
                this.m_PathList[this.m_PathList.Count - 1].AddLine(this.m_Begin, App.MousePositionClient);
              
                // The bounds are grown before the translate below, so the new stroke is measured
                // while it is still in client coordinates; earlier strokes, already in note-local
                // space, lie inside the bounds.
                Point origin = this.Location;
                // Runs for only the newest path. Example: Bounds spanning (100,100) to (150,150)
                // and a stroke spanning (80,120) to (130,200) give Bounds from (80,100) to
                // (150,200).
                for (int i = this.m_PathList.Count - 1; i < this.m_PathList.Count; i++)
                {
                    Rectangle path_bound = Rectangle.Round(this.m_PathList[i].GetBounds());
                    this.Bounds = Rectangle.FromLTRB(
                        Math.Min(this.Bounds.X, path_bound.X),
                        Math.Min(this.Bounds.Y, path_bound.Y),
                        Math.Max(this.Bounds.Right, path_bound.Right),
                        Math.Max(this.Bounds.Bottom, path_bound.Bottom));
                }

                Matrix mat = new Matrix();
                // Uses the updated X and Y, so with X=80 and Y=100 a stroke point at client
                // (90,130) is stored as (10,30).
                mat.Translate(-this.X, -this.Y);
                this.m_PathList[this.m_PathList.Count - 1].Transform(mat);
                mat.Dispose();
                // Earlier paths follow the origin when the new stroke moved it.
                using (Matrix shift = new Matrix())
                {
                    // The shift is old origin minus new origin: (100,100) to (80,100) gives
                    // (20,0), so an earlier point at local (0,0) keeps its place on screen.
                    shift.Translate(origin.X - this.X, origin.Y - this.Y);
                    for (int i = 0; i < this.m_PathList.Count - 1; i++) this.m_PathList[i].Transform(shift);
                }

                this.m_NeedRefresh = true;

                this.m_NeedRefresh = true;
            }
            else
            {
                base.MouseUp(e);
            }
            // Cleared whether or not a stroke was drawn.
            this.CanDraw = false;
        }

        public double Distance(PointF p1, PointF p2)
        {
            return Math.Sqrt(Math.Pow(p1.X - p2.X, 2) + Math.Pow(p1.Y - p2.Y, 2));
        }

        /// <summary>
        /// Returns Rectangle.Empty with distance left at Double.MaxValue unless the stroke has at
        /// least five points and ends within 20 pixels of its start. Otherwise distance is the
        /// largest gap from a flattened stroke point to the rectangle outline, and the rectangle is
        /// the bounds taken before flattening.
        /// </summary>
        public Rectangle BrushToRectangle(GraphicsPath path,out double distance)
        {
            distance = Double.MaxValue;
            RectangleF bound = path.GetBounds();
            if (path.PointCount < 5)
            {
                return Rectangle.Empty;
            }
            if (Distance(path.PathPoints[0], path.PathPoints[path.PointCount - 1]) > 20)
            {
                return Rectangle.Empty;
            }
            Tips.Show(string.Format(Lang.t("PointCount"), path.PointCount), 2500);
            path.Flatten();
            Tips.Show(string.Format(Lang.t("PointCount"), path.PointCount), 3500);
            GraphicsPath boundPath = new GraphicsPath();
            // The rectangle becomes a closed path, so PointToPath also measures its closing edge.
            boundPath.AddRectangle(bound);
            distance = PathToPathMax(path, boundPath);
            return Rectangle.Round(bound);
        }

        /// <summary>
        /// Returns, over every point of path1, the largest of their nearest distances to path2, or
        /// 0 when path1 has no points.
        /// </summary>
        public double PathToPathMax(GraphicsPath path1, GraphicsPath path2)
        {
            double max = 0;
            for (int i = 0; i < path1.PointCount; i++)
            {
                max = Math.Max(max, PointToPath(path1.PathPoints[i], path2));

            }
            return max;
        }
    
        /// <summary>
        /// ratio locates the projection along the segment and offset is the signed perpendicular
        /// distance. Example: point (5,5) and segment (0,0) to (10,0) give ratio 0.5 and distance
        /// 5. A zero-length segment makes ratio NaN, so the endpoint distance is returned.
        /// </summary>
        public double PointToLine(PointF point, PointF lineStart, PointF lineEnd) 
        {
            double ratio = ((lineEnd.X - lineStart.X) * (point.X - lineStart.X) + (lineEnd.Y - lineStart.Y) *
                                                       (point.Y - lineStart.Y)) / Math.Pow(Distance(lineStart, lineEnd), 2);
            double offset = ((lineEnd.X - lineStart.X) * (point.Y - lineStart.Y) - (lineEnd.Y - lineStart.Y) *
                                                       (point.X - lineStart.X)) / Distance(lineStart, lineEnd);
            if (ratio >= 0 && ratio <= 1) 
            {
                return Math.Abs(offset);
            }
            return Math.Min(Distance(point, lineStart), Distance(point, lineEnd));
        }
        /// <summary>
        /// Example: pt (12,3) and segment (0,0) to (10,0) give t = 120/100 = 1.2, so closest is
        /// (10,0) and the distance is √13 ≈ 3.61.
        /// </summary>
        public double PointToLine(
    PointF pt, 
    PointF p1, 
    PointF p2, 
    out PointF closest)
        {
            float dx = p2.X - p1.X;
            float dy = p2.Y - p1.Y;
            if ((dx == 0) && (dy == 0))
            {
                // It's a point not a line segment.
                closest = p1;
                dx = pt.X - p1.X;
                dy = pt.Y - p1.Y;
                return Math.Sqrt(dx * dx + dy * dy);
            }

            // Calculate the t that minimizes the distance.
            float t = ((pt.X - p1.X) * dx + (pt.Y - p1.Y) * dy) /
                (dx * dx + dy * dy);

            // See if this represents one of the segment's
            // end points or a point in the middle.
            if (t < 0)
            {
                closest = new PointF(p1.X, p1.Y);
                dx = pt.X - p1.X;
                dy = pt.Y - p1.Y;
            }
            else if (t > 1)
            {
                closest = new PointF(p2.X, p2.Y);
                dx = pt.X - p2.X;
                dy = pt.Y - p2.Y;
            }
            else
            {
                closest = new PointF(p1.X + t * dx, p1.Y + t * dy);
                dx = pt.X - closest.X;
                dy = pt.Y - closest.Y;
            }

            return Math.Sqrt(dx * dx + dy * dy);
        }

        public double PointToPath(PointF p, GraphicsPath path)
        {
            double ret = Double.MaxValue;
            PointF closest;
            // Consecutive point pairs are measured, and a closed path also from its last point back
            // to its first; a path with fewer than two points returns Double.MaxValue.
            for (int i = 0; i < path.PointCount - 1; i++)
            {
                ret = Math.Min(ret, PointToLine(p, path.PathPoints[i], path.PathPoints[i + 1],out closest));
                // The closing flag is read from the path's last point, checked only on the final
                // pair.
                if (i == path.PointCount - 2 && (path.PathTypes[i + 1] & (byte)PathPointType.CloseSubpath) != 0)
                    ret = Math.Min(ret, PointToLine(p, path.PathPoints[i + 1], path.PathPoints[0], out closest));
               
            }
            return ret;
        }
    
         public override void Paint(Graphics g)
         {
             TextureBrush mask_brush = null;
             // A fully transparent color selects a textured pen from App.MaskBrush instead of a
             // solid color.
             if (this.Color == Color.FromArgb(0, 0, 0, 0))
             {
                 mask_brush = App.MaskBrush(Math.Max(this.RenderPenSize / 2, 1));
                 if (!this.CanDraw)
                 {
                     // Cancels the X and Y translation applied to g below, so the texture stays
                     // aligned with client coordinates; the offset is undone after drawing.
                     mask_brush.TranslateTransform(-this.X, -this.Y);
                 }
             }
             using (Pen pen = this.Color == Color.FromArgb(0, 0, 0, 0) ? new Pen(mask_brush, this.RenderPenWidth) : new Pen(this.Color, this.RenderPenWidth))
             {
                pen.LineJoin = LineJoin.Round;
                 pen.StartCap = pen.EndCap =  LineCap.Round;

                 g.TranslateTransform(this.X, this.Y);
                 for (int i = 0; i < this.m_PathList.Count - 1; i++)
                 {
                     g.DrawPath(pen, this.m_PathList[i]);
                 }
                 // A finished last stroke is note-local and drawn here, while an in-progress one
                 // is drawn after the translation is removed.
                 if (!this.CanDraw)
                 {
                     g.DrawPath(pen, this.m_PathList[this.m_PathList.Count - 1]);
                 }



                 g.TranslateTransform(-this.X, -this.Y);
                 if (this.CanDraw)
                 {
                     g.DrawPath(pen, this.m_PathList[this.m_PathList.Count - 1]);
                 }
             }
             if (mask_brush != null)
             {
                 if (!this.CanDraw)
                 {
                     mask_brush.TranslateTransform(this.X, this.Y);
                 }
             }
            
        }

        public override bool Contains(Point point)
        {
            // Point is a struct, so this shifts only the local copy into note-local coordinates.
            point.Offset(-this.X, -this.Y);
            float scalingFactor = App.MainForm.GetScalingFactor(this.Center);
            // The hit pen is 6 scaled pixels wider than the drawn stroke, which makes thin strokes
            // easier to hit.
            float pen_width = this.RenderPenWidth + ScreenExtensions.ScalePixel(6, scalingFactor);
            using (Pen pen = new Pen(this.Color, pen_width))
            {
                foreach (GraphicsPath path in this.m_PathList)
                {
                    if(path.IsOutlineVisible(point, pen))
                    {
                        return true;
                    }
                }
            }
            // When no stroke is hit, only the active note also accepts points inside its base
            // bounds, tested in client coordinates.
            if(NoteManager.ActivityNote == this)
            {
                point.Offset(this.X, this.Y);
                return base.Contains(point);
            }
            return false;
        }

        public override bool ShowActivityBorder
        {
            get
            {
                // Hidden while the mouse is held down with an empty MouseDownBounds.
                if(this.MouseDownBounds.IsEmpty && this.IsMouseDown)
                {
                    return false;
                }
                return this.m_ShowActivityBorder;
            }
            protected set
            {
                this.m_ShowActivityBorder = value;
            }
        }
    }
}
