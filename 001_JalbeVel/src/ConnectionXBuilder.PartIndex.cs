/*
 * Builds and catalogs the plates of a beam-to-column connection in a Tekla model. PartIndex is a
 * lookup of created parts keyed by category, beam index and side index, and the builder keeps one
 * instance of it in partIndex. Spacing turns bolt counts and pitches into the distance list that a
 * BoltArray takes. CreateR3NarrowTopBotPlate finds the column face along axisX and draws a flange
 * plate from it; the top version can widen on either side. It then inserts the plate, bolts it to
 * the beam in two rows and fillet-welds its inner edge to the column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Point = Tekla.Structures.Geometry3d.Point;
using Vector = Tekla.Structures.Geometry3d.Vector;
using WelriVo.Common;

namespace WelriVo
{
    public partial class ConnectionXBuilder
    {
        public enum PartCategory
        {
            CoverPlate,
            TopPlate,
            BtmPlate,
            TopFusePlate,
            BtmFusePlate,
            TopExtContPlate,
            TopExtExtContPlate,
            BtmExtContPlate,
            TopShearPlate,
            BtmShearPlate,
            ShearTab,
            ShearTabStop,
            BridgePlate,
            RoofCapPlate,
            R3TopShearPlate,
            R3BtmShearPlate,
            /// <summary>
            /// These aliases share the underlying values of TopExtContPlate and BtmExtContPlate, so
            /// storing or looking up a part under either name reaches the same entries.
            /// </summary>
            ExtensionBehind = TopExtContPlate,
            ExtensionFront = BtmExtContPlate
        }

        internal class PartIndex
        {
            /// <summary>
            /// Each entry holds category, beam index, side index and part, in that order. Duplicate
            /// keys are not rejected, and GetPlate returns the one added first.
            /// </summary>
            private readonly List<Tuple<PartCategory, int, int, Part>> index = new List<Tuple<PartCategory, int, int, Part>>();

            internal void AddPlate(Part plate, PartCategory category, int beamIndex, int sideIndex = 0)
            {
                // Appends with no checks, so a null part can be stored; Any ignores such entries.
                index.Add(new Tuple<PartCategory, int, int, Part>(category, beamIndex, sideIndex, plate));
            }

            internal void AddPlates(IList<Part> plates, PartCategory category, int beamIndex)
            {
                // The side index is the plate's position in the list, so plates[0] becomes side 0
                // and plates[1] side 1.
                for (var i = 0; i < plates.Count; i++)
                {
                    AddPlate(plates[i], category, beamIndex, i);
                }
            }

            internal Part GetPlate(PartCategory category, int beamIndex, int sideIndex = 0)
            {
                // A linear scan that yields null when no entry matches the key, or when the
                // matching entry holds a null part.
                var tuple = index.FirstOrDefault(item => item.Item1 == category && item.Item2 == beamIndex && item.Item3 == sideIndex);
                return tuple?.Item4;
            }

            internal bool Any()
            {
                // True only if at least one stored entry has a non-null part.
                return index.Any(item => item.Item4 != null);
            }
        }

        /// <summary>
        /// One index per builder instance, so parts recorded on it remain available to later calls
        /// on the same builder.
        /// </summary>
        private PartIndex partIndex = new PartIndex();

        internal class Spacing
        {
            /// <summary>
            /// Bolt distances in order. Every constructor seeds a leading 0.0, which places the
            /// first bolt at the array's start point.
            /// </summary>
            private readonly IList<double> spacing;

            internal Spacing(int count, double space)
            {
                // new double[1] supplies that leading zero. For example, new Spacing(3, 60) yields
                // 0, 60, 60, 60, which gives four bolts.
                this.spacing = new List<double>(new double[1]);
                AddRange(count, space);
            }

            internal Spacing(int count0, double space0, int count1, double space1)
            {
                this.spacing = new List<double>(new double[1]);
                AddRange(count0, space0);
                AddRange(count1, space1);
            }

            internal Spacing(int count0, double space0, int count1, double space1, int count2, double space2)
            {
                this.spacing = new List<double>(new double[1]);
                AddRange(count0, space0);
                AddRange(count1, space1);
                AddRange(count2, space2);
            }

            internal void AddRange(int count, double space)
            {
                // A count of zero or less adds nothing.
                for (var j = 0; j < count; j++)
                {
                    this.spacing.Add(space);
                }
            }

            internal void SetBoltSpacingX(BoltArray boltArray)
            {
                // An empty list still passes a single 0.0 distance to the array.
                if (this.spacing.Count == 0)
                {
                    boltArray.AddBoltDistX(0.0);
                }

                foreach (var item in this.spacing)
                {
                    boltArray.AddBoltDistX(item);
                }
            }

            internal void SetBoltSpacingY(BoltArray boltArray)
            {
                if (this.spacing.Count == 0)
                {
                    boltArray.AddBoltDistY(0.0);
                }

                foreach (var item in this.spacing)
                {
                    boltArray.AddBoltDistY(item);
                }
            }
        }

        private Part CreateR3NarrowTopBotPlate(Part beam, int beamIndex, bool topPlate, ConnectionXData.Parameters BMparam,
            ConnectionXData.Parameters BM2param, double width, double depth, double edge, double spacing,
            ConnectionXData.PartAttributes attributes, BoltArray bolt, double heightc, double wExtension,
            double lExtension, bool DragCond, Part column, Vector axisX)
        {
            var category = topPlate ? PartCategory.TopPlate : PartCategory.BtmPlate;
            var plateThickness = BMparam.T2;
            var plate = attributes.InitContourPlate(plateThickness, Position.DepthEnum.FRONT);
           
            // Intersects the column solid with the line through the origin along axisX. The X of
            // the hit nearest to (-C1, 0, 0) becomes position, the plate's edge at the column
            // face. At least one intersection is needed, or dic.Min throws.
            var colsoli = column.GetSolid(Solid.SolidCreationTypeEnum.NORMAL);
            var collist = colsoli.GetInterSections(new Point(), axisX).ToList();
            var position = -BMparam.C1;
            var dic = new Dictionary<double, double>();
            foreach (var point in collist)
            {
                dic.Add(Distance.PointToPoint(new Point(position, 0, 0), point),point.X);
            }
            position = dic[dic.Min(x => x.Key)];
            // tempk is the number of bolts per row. Top plates use MTop when DragCond is set and M
            // otherwise; bottom plates always use M.
            var tempk = BMparam.M;
            if (topPlate)
                tempk = DragCond ? BMparam.MTop : BMparam.M;
            // Top and bottom plates are created with opposite depth settings, FRONT and BEHIND.
            if (topPlate)
            {
                plate= attributes.InitContourPlate(plateThickness, Position.DepthEnum.FRONT);
            }
            else
            {
                plate= attributes.InitContourPlate(plateThickness, Position.DepthEnum.BEHIND);
            }
            #region ConnectionX逆側に定着板のためのはみ出し長設定

            double lExt, wExt;
            double lExtOpp;
            double wExtOpp;
            bool isExtEffect;
            bool isExtOppEffect;
            // Beam 0 takes the left extension values for its own +y side and the right values for
            // the opposite -y side. Any other beam index takes the reverse.
            if (beamIndex == 0)
            {
                lExt = BMparam.LExtLeft;
                wExt = BMparam.WExtLeft;
                lExtOpp = BMparam.LExtRight;
                wExtOpp = BMparam.WExtRight;
            }
            else
            {
                lExt = BMparam.LExtRight;
                wExt = BMparam.WExtRight;
                lExtOpp = BMparam.LExtLeft;
                wExtOpp = BMparam.WExtLeft;
            }
            // An extension counts only if both its width and its length are positive; a zero in
            // either disables it.
            isExtEffect = wExt > 0 && lExt > 0;
            isExtOppEffect = wExtOpp > 0 && lExtOpp > 0;
            
            #endregion

            #region ContourPlate点群座標
            var xb = -edge;
            // xt is the plate's far end, one edge distance past the last bolt. For tempk 4,
            // spacing 60 and edge 40: 3*60+40 = 220.
            var xt = (tempk - 1) * spacing + edge;
            var yb = width / 2;
            var yt1 = width / 2 + BMparam.T1 + BMparam.C4;
            var rad = BMparam.PltRad;
            // The x where widening starts, clamped so it never lies behind the column face. With
            // position -10, xt 220 and lExt 150, wpl = 70. With lExt 300, 220-300 = -80 is clamped
            // to -10.
            var wpl = isExtEffect ? Math.Max(position, xt - lExt) : position;
            var wpr = isExtOppEffect ? Math.Max(position, xt - lExtOpp) : position;

            // When the extension is effective, wExt is positive, so hpl equals yb + wExt.
            var hpl = isExtEffect ? Math.Max(yb, wExt + yb) : yb;
            var hpr = isExtOppEffect ? Math.Max(yb, wExtOpp + yb) : yb;

            // True when the widening runs all the way back to the column face, so that side needs
            // no step.
            var isProtrudeL = !isExtEffect || position == wpl;
            var isProtrudeR = !isExtOppEffect || position == wpr;
            // Bottom plates, or top plates with no effective extension, get a plain rectangle from
            // position to xt that is 2*yb wide.
            if (!(isExtEffect || isExtOppEffect) || !topPlate)
            {
                plate.Contour.AddContourPoint(new ContourPoint(new Point(position, yb, 0), new Chamfer()));
                plate.Contour.AddContourPoint(new ContourPoint(new Point(position, -yb, 0), new Chamfer()));
                plate.Contour.AddContourPoint(new ContourPoint(new Point(xt, -yb, 0), new Chamfer()));
                plate.Contour.AddContourPoint(new ContourPoint(new Point(xt, yb, 0), new Chamfer()));
            }
            else if ((isExtEffect && !isExtOppEffect) && topPlate)
            {
                // The left extension widens the +y side. Full-length widening needs only four
                // points. Otherwise the outline is a six-point step with a CUT_ROUND chamfer of
                // radius PltRad at the inner corner (wpl, yb).
                if (isProtrudeL)
                {
                    plate.Contour.AddContourPoint(new ContourPoint(new Point(wpl, hpl, 0), new Chamfer()));
                    plate.Contour.AddContourPoint(new ContourPoint(new Point(position, -yb, 0), new Chamfer()));
                    plate.Contour.AddContourPoint(new ContourPoint(new Point(xt, -yb, 0), new Chamfer()));
                    plate.Contour.AddContourPoint(new ContourPoint(new Point(xt, hpl, 0), new Chamfer()));
                }
                else
                {
                    plate.Contour.AddContourPoint(new ContourPoint(new Point(position, yb, 0), new Chamfer()));
                    plate.Contour.AddContourPoint(new ContourPoint(new Point(position, -yb, 0), new Chamfer()));
                    plate.Contour.AddContourPoint(new ContourPoint(new Point(xt, -yb, 0), new Chamfer()));
                    plate.Contour.AddContourPoint(new ContourPoint(new Point(xt, hpl, 0), new Chamfer()));
                    plate.Contour.AddContourPoint(new ContourPoint(new Point(wpl, hpl, 0), new Chamfer()));
                    plate.Contour.AddContourPoint(new ContourPoint(new Point(wpl, yb, 0), new Chamfer(rad,rad,Chamfer.ChamferTypeEnum.CUT_ROUND)));
                }
            }
            else if (!isExtEffect && isExtOppEffect && topPlate)
            {
                // Mirror of the left case on the -y side, using wpr and hpr.
                if (isProtrudeR)
                {
                    plate.Contour.AddContourPoint(new ContourPoint(new Point(position, yb, 0), new Chamfer()));
                    plate.Contour.AddContourPoint(new ContourPoint(new Point(wpr, -hpr, 0), new Chamfer()));
                    plate.Contour.AddContourPoint(new ContourPoint(new Point(xt, -hpr, 0), new Chamfer()));
                    plate.Contour.AddContourPoint(new ContourPoint(new Point(xt, yb, 0), new Chamfer()));
                }
                else
                {
                    plate.Contour.AddContourPoint(new ContourPoint(new Point(position, yb, 0), new Chamfer()));
                    plate.Contour.AddContourPoint(new ContourPoint(new Point(position, -yb, 0), new Chamfer()));
                    plate.Contour.AddContourPoint(new ContourPoint(new Point(wpr, -yb, 0), new Chamfer(rad,rad,Chamfer.ChamferTypeEnum.CUT_ROUND)));
                    plate.Contour.AddContourPoint(new ContourPoint(new Point(wpr, -hpr, 0), new Chamfer()));
                    plate.Contour.AddContourPoint(new ContourPoint(new Point(xt, -hpr, 0), new Chamfer()));
                    plate.Contour.AddContourPoint(new ContourPoint(new Point(xt, yb, 0), new Chamfer()));
                }
            }
            else if (isExtEffect && isExtOppEffect && topPlate)
            {
                // Points go in order: the +y corner at the column face, then the -y side, then the
                // far +y corner at hpl. The left step points are added last only when the left
                // side is stepped, which closes the outline.
                if (isProtrudeL)
                {
                    plate.Contour.AddContourPoint(new ContourPoint(new Point(wpl, hpl, 0), new Chamfer()));
                }
                else
                {
                    plate.Contour.AddContourPoint(new ContourPoint(new Point(position, yb, 0), new Chamfer()));
                }
                if (isProtrudeR)
                {
                    plate.Contour.AddContourPoint(new ContourPoint(new Point(wpr, -hpr, 0), new Chamfer()));
                    plate.Contour.AddContourPoint(new ContourPoint(new Point(xt, -hpr, 0), new Chamfer()));
                }
                else
                {
                    plate.Contour.AddContourPoint(new ContourPoint(new Point(position, -yb, 0), new Chamfer()));
                    plate.Contour.AddContourPoint(new ContourPoint(new Point(wpr, -yb, 0), new Chamfer(rad,rad,
                        Chamfer.ChamferTypeEnum.CUT_ROUND)));
                    plate.Contour.AddContourPoint(new ContourPoint(new Point(wpr, -hpr, 0), new Chamfer()));
                    plate.Contour.AddContourPoint(new ContourPoint(new Point(xt, -hpr, 0), new Chamfer()));
                }
                plate.Contour.AddContourPoint(new ContourPoint(new Point(xt, hpl, 0), new Chamfer()));
                if (!isProtrudeL)
                {
                    plate.Contour.AddContourPoint(new ContourPoint(new Point(wpl, hpl, 0), new Chamfer()));
                    plate.Contour.AddContourPoint(new ContourPoint(new Point(wpl, yb, 0), new Chamfer(rad,rad,
                        Chamfer.ChamferTypeEnum.CUT_ROUND)));
                }
            }
            #endregion
            // The plate is inserted before bolting and welding, since both reference it as a model
            // part.
            plate.Insert();
            bolt.Hole1 = topPlate;
            bolt.Hole2 = !topPlate;
            //ボルト座標設定
            var colb = (tempk - 1) * spacing + edge;
            // The two bolt rows sit at y = +C5 and y = -C5, offset by T5 along local z.
            var boltTop = BMparam.C5;
            var boltBottom = -BMparam.C5;
            var boltPos = BMparam.T5;

            var topStart = new Point(0, boltTop, boltPos);
            var topEnd = new Point(colb, boltTop, boltPos);
            var bottomStart = new Point(0, boltBottom, boltPos);
            var bottomEnd = new Point(colb, boltBottom, boltPos);
            // tempk-1 gaps after the leading zero give tempk bolts per row. For tempk 4 and
            // spacing 60, bolts fall at 0, 60, 120 and 180 from the row start.
            var cons = new Spacing(tempk - 1, spacing);

            bolt.Position.Rotation = Position.RotationEnum.FRONT;
            if (!topPlate)
            {
                bolt.Hole1 = false;
                bolt.Hole2 = true;
            }

            // Both rows reuse the same bolt object and spacing; only their y coordinate differs.
            InsertBolt(bolt, plate, beam, topStart, topEnd, 0, cons, 0);
            InsertBolt(bolt, plate, beam, bottomStart, bottomEnd, 0, cons, 0);
            // The weld path runs along the plate edge at the column face, from +yb to -yb. It is a
            // fillet on both sides of size W2.
            var points = new[] {new Point(position, yb, 0), new Point(position, -yb, 0)};
            var weld = InitializeSimpleWeld(BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET,
                BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, BMparam.W2, BMparam.W2, "TYP");
            InsertPolyWeld(weld, column, plate, points);
            // Returns the inserted plate; this method does not record it in partIndex.
            return plate;
        }
        
    }
}
