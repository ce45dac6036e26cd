/*
 * Straight two-point segment that splits itself into dash or dash-dot pieces. Dash and DashDot
 * compute once into the inherited caches, and later calls return the cached list and ignore new
 * arguments. Both builders step a distance along the unit direction and emit a child ShapeLine per
 * dash and per dot. Each child copies the parent's width, sheet, colour, net, bus and lock
 * settings. A segment shorter than one dash-plus-gap period gets a single piece, placed with the
 * help of NextPoint; longer segments are tiled period by period and end with a leftover piece.
 */
namespace BelreLio.Shapes
{
    public sealed class ShapeLine : ShapeBase
    {
        public ShapeLine(
            bool dotSizeAsLineWidth,
            bool adjustDashSize,
            bool allLayers,
            string layer,
            int layId,
            double lineWidth,
            List<PointD> points) : base(
                dotSizeAsLineWidth,
                adjustDashSize,
                allLayers,
                layer,
                layId,
                lineWidth,
                points)
        {
            ShapeName = "Line";
            Filled = false;
        }
        /// <summary>
        /// Computes only while the cache is empty; once it is filled, the first call's dash and gap
        /// stay in force for this instance.
        /// </summary>
        public override List<ShapeBase> Dash(double dash, double gap)
        {
            if (dashShapes.Count == 0)
                DoDash(dash, gap);
            return dashShapes;
        }
        public override List<ShapeBase> DashDot(double dash, double gap, double dot)
        {
            if (dashDotShapes.Count == 0)
                DoDashDot(dash, gap, dot);
            return dashDotShapes;
        }
        /// <summary>
        /// Fills dashShapes. Positions are distances along the unit vector, so a piece from
        /// distance a to b runs from start + a·v to start + b·v.
        /// </summary>
        private void DoDash(double dash, double gap)
        {
            // Length of one repeat: a dash followed by its gap.
            double periodLength = dash + gap;
            PointD vector = (Points[1] - Points[0]);
            double l = vector.Length;
            double x;
            double y;
            double startLength = 0.0;
            List<PointD> shapePoints = [];
            // Normalised after the length is taken, so vector becomes a unit direction while l
            // keeps the true segment length.
            vector.Normalize();
            // Taken when the segment is shorter than one period by more than PointD.Precision; a
            // segment within Precision of a full period goes to the tiling branch instead.
            if ((periodLength - l) > PointD.Precision)
            {
                // Zero-length segment: a copy of it is emitted as the only piece.
                if (l <= PointD.Precision)
                {
                    dashShapes.Add(new ShapeLine(
                        DotSizeAsLineWidth,
                        AdjustDashSize,
                        AllLayers,
                        Layer,
                        LayId,
                        LineWidth,
                        Points)
                    {
                        DefaultLineWidth = DefaultLineWidth,
                        Sheet = Sheet,
                        Color = Color,
                        NetId = NetId,
                        BusId = BusId,
                        Locked = Locked
                    });
                }
                else
                {
                    // Room for one full dash but not for a dash plus its gap, so one dash of the
                    // requested length is drawn and the rest is left blank.
                    if (l > dash)
                    {
                        PointD start = Points[0];
                        // With NextPoint set, the dash starts at the end farther from it and runs
                        // toward the nearer end, so the blank part lands next to NextPoint. For
                        // example, with Points (0,0),(10,0) and NextPoint (12,0), d1 is 12 and d2
                        // is 2, so the dash runs from (0,0) to (dash,0). Without NextPoint the
                        // dash starts at Points[0].
                        if (NextPoint != null)
                        {
                            double d1 = Points[0].Distance(NextPoint);
                            double d2 = Points[1].Distance(NextPoint);
                            if (d1 < d2)
                            {
                                start = Points[1];
                                vector = (Points[0] - Points[1]);
                                vector.Normalize();
                            }
                            else
                            {
                                start = Points[0];
                                vector = (Points[1] - Points[0]);
                                vector.Normalize();
                            }
                        }
                        startLength = 0.0;
                        x = start.X + startLength * vector.X;
                        y = start.Y + startLength * vector.Y;
                        shapePoints.Add(new PointD(x, y));
                        startLength += dash;
                        x = start.X + startLength * vector.X;
                        y = start.Y + startLength * vector.Y;
                        shapePoints.Add(new PointD(x, y));
                        dashShapes.Add(new ShapeLine(
                            DotSizeAsLineWidth,
                            AdjustDashSize,
                            AllLayers,
                            Layer,
                            LayId,
                            LineWidth,
                            shapePoints)
                        {
                            DefaultLineWidth = DefaultLineWidth,
                            Sheet = Sheet,
                            Color = Color,
                            NetId = NetId,
                            BusId = BusId,
                            Locked = Locked
                        });
                    }
                    else
                    {
                        // Segment no longer than one dash: the whole segment becomes the single
                        // piece.
                        dashShapes.Add(new ShapeLine(
                            DotSizeAsLineWidth,
                            AdjustDashSize,
                            AllLayers,
                            Layer,
                            LayId,
                            LineWidth,
                            Points)
                        {
                            DefaultLineWidth = DefaultLineWidth,
                            Sheet = Sheet,
                            Color = Color,
                            NetId = NetId,
                            BusId = BusId,
                            Locked = Locked
                        });
                    }
                }
            }
            else
            {
                // Counts the whole periods that fit and the leftover. For example, l 10, dash 2
                // and gap 1 give 3 periods and remainder 1, so the dashes are 0–2, 3–5 and 6–8,
                // with a final piece from 9 to 10.
                int patternCount = (int)(l / periodLength);
                double remainder = l - periodLength * patternCount;
                // Recomputes the dash so that n gaps and n + 1 dashes fill the length exactly and
                // the line ends on a full dash. With l 10, gap 1 and n 3, dash becomes (10 − 3)/4
                // = 1.75; the period 2.75 still fits 3 times, and the remainder 1.75 equals the
                // new dash.
                if (AdjustDashSize)
                {
                    dash = (l - gap * patternCount) / (patternCount + 1);
                    periodLength = dash + gap;
                    patternCount = (int)(l / periodLength);
                    remainder = l - periodLength * patternCount;
                }
                // In this branch dashes always start at Points[0]; NextPoint plays no part.
                for (int i = 0; i < patternCount; i++)
                {
                    // Reusing the list is harmless because each child's constructor copies the
                    // points into its own list.
                    shapePoints.Clear();
                    x = Points[0].X + startLength * vector.X;
                    y = Points[0].Y + startLength * vector.Y;
                    shapePoints.Add(new PointD(x, y));
                    startLength += dash;
                    x = Points[0].X + startLength * vector.X;
                    y = Points[0].Y + startLength * vector.Y;
                    shapePoints.Add(new PointD(x, y));
                    // Skips the gap before the next dash; after the loop, startLength sits at n
                    // periods, which is where the leftover piece begins.
                    startLength += gap;
                    dashShapes.Add(new ShapeLine(
                        DotSizeAsLineWidth,
                        AdjustDashSize,
                        AllLayers,
                        Layer,
                        LayId,
                        LineWidth,
                        shapePoints)
                    {
                        DefaultLineWidth = DefaultLineWidth,
                        Sheet = Sheet,
                        Color = Color,
                        NetId = NetId,
                        BusId = BusId,
                        Locked = Locked
                    });
                }
                // The leftover is always drawn as a piece of its own, even when it is shorter than
                // a dash; an exact fit adds nothing.
                if (remainder > 0.0)
                {
                    shapePoints.Clear();
                    x = Points[0].X + startLength * vector.X;
                    y = Points[0].Y + startLength * vector.Y;
                    shapePoints.Add(new PointD(x, y));
                    startLength += remainder;
                    x = Points[0].X + startLength * vector.X;
                    y = Points[0].Y + startLength * vector.Y;
                    shapePoints.Add(new PointD(x, y));
                    dashShapes.Add(new ShapeLine(
                        DotSizeAsLineWidth,
                        AdjustDashSize,
                        AllLayers,
                        Layer,
                        LayId,
                        LineWidth,
                        shapePoints)
                    {
                        DefaultLineWidth = DefaultLineWidth,
                        Sheet = Sheet,
                        Color = Color,
                        NetId = NetId,
                        BusId = BusId,
                        Locked = Locked
                    });
                }
            }
        }
        /// <summary>
        /// Fills dashDotShapes using the same tiling as DoDash, but each gap also gets a dot
        /// centred in it. The dot size is fixed first and may switch this shape into line-width dot
        /// mode.
        /// </summary>
        private void DoDashDot(double dash, double gap, double dot)
        {
            double periodLength = dash + gap;
            PointD vector = (Points[1] - Points[0]);
            double l = vector.Length;
            double x;
            double y;
            double startLength = 0.0;
            List<PointD> shapePoints = [];
            vector.Normalize();
            // Dot sizing: the dot is either the line width outright, or the requested dot clamped
            // so that dot plus 2.25 line widths fits in the gap, or the line width if the
            // requested dot is smaller than that.
            if (DotSizeAsLineWidth)
                dot = LineWidth;
            else
            {
                double ld = LineWidth * 2.25;
                // For example, with width 0.2 and gap 1 the clearance ld is 0.45, so a requested
                // dot of 0.9 is cut to 1 − 0.45 = 0.55, while a dot of 0.1 is raised to 0.2.
                if ((dot + ld) > gap)
                    dot = gap - ld;
                else if (dot < LineWidth)
                {
                    dot = LineWidth;
                    // Sets the shape's own flag, not a local value: the pieces made below are
                    // built with it, and the loop then draws every dot in the near-zero-length
                    // form.
                    DotSizeAsLineWidth = true;
                }
            }
            // The short-segment cases match DoDash: a zero-length copy, one dash placed using
            // NextPoint, or the whole segment. No dot is drawn in any of them.
            if ((periodLength - l) > PointD.Precision)
            {
                if (l <= PointD.Precision)
                {
                    dashDotShapes.Add(new ShapeLine(
                        DotSizeAsLineWidth,
                        AdjustDashSize,
                        AllLayers,
                        Layer,
                        LayId,
                        LineWidth,
                        Points)
                    {
                        DefaultLineWidth = DefaultLineWidth,
                        Sheet = Sheet,
                        Color = Color,
                        NetId = NetId,
                        BusId = BusId,
                        Locked = Locked
                    });
                }
                else
                {
                    if (l > dash)
                    {
                        PointD start = Points[0];
                        if (NextPoint != null)
                        {
                            double d1 = Points[0].Distance(NextPoint);
                            double d2 = Points[1].Distance(NextPoint);
                            if (d1 < d2)
                            {
                                start = Points[1];
                                vector = (Points[0] - Points[1]);
                                vector.Normalize();
                            }
                            else
                            {
                                start = Points[0];
                                vector = (Points[1] - Points[0]);
                                vector.Normalize();
                            }
                        }
                        startLength = 0.0;
                        x = start.X + startLength * vector.X;
                        y = start.Y + startLength * vector.Y;
                        shapePoints.Add(new PointD(x, y));
                        startLength += dash;
                        x = start.X + startLength * vector.X;
                        y = start.Y + startLength * vector.Y;
                        shapePoints.Add(new PointD(x, y));
                        dashDotShapes.Add(new ShapeLine(
                            DotSizeAsLineWidth,
                            AdjustDashSize,
                            AllLayers,
                            Layer,
                            LayId,
                            LineWidth,
                            shapePoints)
                        {
                            DefaultLineWidth = DefaultLineWidth,
                            Sheet = Sheet,
                            Color = Color,
                            NetId = NetId,
                            BusId = BusId,
                            Locked = Locked
                        });
                    }
                    else
                    {
                        dashDotShapes.Add(new ShapeLine(
                            DotSizeAsLineWidth,
                            AdjustDashSize,
                            AllLayers,
                            Layer,
                            LayId,
                            LineWidth,
                            Points)
                        {
                            DefaultLineWidth = DefaultLineWidth,
                            Sheet = Sheet,
                            Color = Color,
                            NetId = NetId,
                            BusId = BusId,
                            Locked = Locked
                        });
                    }
                }
            }
            else
            {
                int patternCount;
                double remainder;
                patternCount = (int)(l / periodLength);
                remainder = l - periodLength * patternCount;
                // Works as in DoDash, but each of the n gaps is charged an extra quarter dot,
                // while the period used afterwards is still dash + gap. With l 10, dash 2, gap 1
                // and dot 0.4: n is 3, dash becomes (10 − 3.3)/4 = 1.675, the period 2.675 fits 3
                // times, and the remainder is 1.975.
                if (AdjustDashSize)
                {
                    dash = (l - (gap + 0.25 * dot) * patternCount) / (patternCount + 1);
                    periodLength = dash + gap;
                    patternCount = (int)(l / periodLength);
                    remainder = l - periodLength * patternCount;
                }
                // Each pass emits a dash, then a dot centred half a gap later, then steps the
                // other half gap, so the next dash starts one period after this one.
                for (int i = 0; i < patternCount; i++)
                {
                    x = Points[0].X + startLength * vector.X;
                    y = Points[0].Y + startLength * vector.Y;
                    shapePoints.Add(new PointD(x, y));
                    startLength += dash;
                    x = Points[0].X + startLength * vector.X;
                    y = Points[0].Y + startLength * vector.Y;
                    shapePoints.Add(new PointD(x, y));
                    dashDotShapes.Add(new ShapeLine(
                        DotSizeAsLineWidth,
                        AdjustDashSize,
                        AllLayers,
                        Layer,
                        LayId,
                        LineWidth,
                        shapePoints)
                    {
                        DefaultLineWidth = DefaultLineWidth,
                        Sheet = Sheet,
                        Color = Color,
                        NetId = NetId,
                        BusId = BusId,
                        Locked = Locked
                    });
                    // Cleared before the dot so that its two points do not join the dash's. The
                    // end of the loop clears again, which also leaves the list empty for the
                    // leftover piece.
                    shapePoints.Clear();
                    // Line-width dots are segments only 0.001·dot long starting at mid-gap, so
                    // their visible size comes from LineWidth. Otherwise the dot is a segment of
                    // length dot centred on mid-gap.
                    if (DotSizeAsLineWidth)
                    {
                        startLength += gap / 2.0;
                        x = Points[0].X + startLength * vector.X;
                        y = Points[0].Y + startLength * vector.Y;
                        shapePoints.Add(new PointD(x, y));
                        x = Points[0].X + (startLength + 0.001 * dot) * vector.X;
                        y = Points[0].Y + (startLength + 0.001 * dot) * vector.Y;
                        shapePoints.Add(new PointD(x, y));
                        dashDotShapes.Add(new ShapeLine(
                            DotSizeAsLineWidth,
                            AdjustDashSize,
                            AllLayers,
                            Layer,
                            LayId,
                            LineWidth,
                            shapePoints)
                        {
                            DefaultLineWidth = DefaultLineWidth,
                            Sheet = Sheet,
                            Color = Color,
                            NetId = NetId,
                            BusId = BusId,
                            Locked = Locked
                        });
                    }
                    else
                    {
                        startLength += gap / 2.0;
                        x = Points[0].X + (startLength - 0.5 * dot) * vector.X;
                        y = Points[0].Y + (startLength - 0.5 * dot) * vector.Y;
                        shapePoints.Add(new PointD(x, y));
                        x = Points[0].X + (startLength + 0.5 * dot) * vector.X;
                        y = Points[0].Y + (startLength + 0.5 * dot) * vector.Y;
                        shapePoints.Add(new PointD(x, y));
                        dashDotShapes.Add(new ShapeLine(
                            DotSizeAsLineWidth,
                            AdjustDashSize,
                            AllLayers,
                            Layer,
                            LayId,
                            LineWidth,
                            shapePoints)
                        {
                            DefaultLineWidth = DefaultLineWidth,
                            Sheet = Sheet,
                            Color = Color,
                            NetId = NetId,
                            BusId = BusId,
                            Locked = Locked
                        });
                    }
                    startLength += gap / 2.0;
                    shapePoints.Clear();
                }
                // Leftover after the last period, drawn as a plain piece with no dot. When no
                // whole period fits (l is just under one period, within Precision), this piece
                // covers the whole segment.
                if (remainder > 0.0)
                {
                    x = Points[0].X + startLength * vector.X;
                    y = Points[0].Y + startLength * vector.Y;
                    shapePoints.Add(new PointD(x, y));
                    startLength += remainder;
                    x = Points[0].X + startLength * vector.X;
                    y = Points[0].Y + startLength * vector.Y;
                    shapePoints.Add(new PointD(x, y));
                    dashDotShapes.Add(new ShapeLine(
                        DotSizeAsLineWidth,
                        AdjustDashSize,
                        AllLayers,
                        Layer,
                        LayId,
                        LineWidth,
                        shapePoints)
                    {
                        DefaultLineWidth = DefaultLineWidth,
                        Sheet = Sheet,
                        Color = Color,
                        NetId = NetId,
                        BusId = BusId,
                        Locked = Locked
                    });
                }
            }
        }
        /// <summary>
        /// Box spanned by the two endpoints; the line width is not added.
        /// </summary>
        public override ShapeBoundingBox BoundingBox() => new ShapeBoundingBox(Points[0], Points[1]);
    }
}
