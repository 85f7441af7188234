/*
 * Creates the extension (continuation) plate on one side of a fuse plate for one beam of a Tekla
 * connection, bolts it to the fuse plate and fillet-welds it to the cover plate. The plate is
 * either reused from partIndex, created as a plain extension beam, or, when the top plate's
 * extension length and width call for it, created as an extended plate plus a separate extension
 * beam. When a second beam's plate meets the first beam's plate on a common line, both are trimmed
 * to the intersection and joined by a bent plate or a CJP weld. Plates are looked up under beam
 * index 0, so the beam 0 call has to come before the beam 1 call.
 */
using System;
using Tekla.Structures;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Model.Operations;

namespace WelriVo
{
    public partial class ConnectionXBuilder
    {
        /// <summary>
        /// Returns the plate that the bolts and the main weld attach to. DragCond switches the bolt
        /// row counts to the top values; beam2edge and beam2spacing are read only when beam 0
        /// builds an extended plate while beam2 exists.
        /// </summary>
        private dynamic CreateExtContinuationPlates(int beamIndex, Part fusePlate, bool left, bool behind,
                                            double width, double depth, double edge, double spacing,
                                            WelriVo.ConnectionXData.PartAttributes attributes,
                                            BoltArray bolt, double weldStartHoldback, double weldEndHoldback, bool createWeld,
                                            bool addNewPlate, double heightc, double beam1weldEndHoldback,
                                            bool DragCond, dynamic beam2edge = null, dynamic beam2spacing = null)
        {
            dynamic retVal;
            bool IsExtendedExtContPlt = false;
            // Both beams must be present for the two-beam handling; otherwise beam 0's parameters
            // stand in for parameters1, so each Math.Max below just returns beam 0's value.
            bool beam2Exists = (beam1 != null && beam2 != null);

            var parameters = data.GetParameters(beamIndex);
            var parameters0 = data.GetParameters(0);
            var parameters1 = beam2Exists ? data.GetParameters(1) : data.GetParameters(0);
            int m = parameters.M;
            int p = parameters.P;

            // if conditions but edge condtions for beam 2 are different
            if (DragCond)
            {
                // With DragCond, beam 1 reads its top counts from parameters1, which holds beam
                // 1's data when beam2Exists.
                if (beamIndex == 0)
                {
                    m = parameters.MTop;
                    p = parameters.PTop;
                }
                else
                {
                    m = parameters1.MTop;
                    p = parameters1.PTop;
                }
            }

            // Places the plate just outside the fuse plate's half-width plus T1; for example,
            // width 200 and T1 10 give +110 on the left and -110 on the right.
            double outerOffset = (left ? 1 : -1) * (0.5 * width + parameters.T1);
            // A newly added plate for beam 1 lies on the mirrored side, so the sign flips.
            if ((beamIndex == 1) && addNewPlate)
            {
                // in case of new plate we have to swap the (-ve & +ve) places of plates for beam 2.
                outerOffset = (left ? -1 : 1) * (0.5 * width + parameters.T1);
            }

            // The plate runs from behind the bolt group to its last row; for example, p 3, spacing
            // 75 and edge 40 put the end at x = 190.
            Point beginPoint = new Point(-(parameters.C1 - parameters.C3 + heightc), outerOffset, 0);
            Point endPoint = new Point((p - 1) * spacing + edge, outerOffset, 0);

            PartCategory category = behind ? PartCategory.ExtensionBehind : PartCategory.ExtensionFront;
            // Plates are always looked up under beam index 0, so beam 1 finds the plate that beam
            // 0 registered.
            Beam extensionBeam = partIndex.GetPlate(category, 0, left ? 0 : 1) as Beam;
            BentPlate extendedExtPlate = null;

            // we need to keep befor the extBeam is updated
            Beam continuousPlt = extensionBeam;
            bool IsCopyOfContPlt = false;
            Point point1 = new Point(0, 0, 0);
            Point point2 = new Point(0, 0, 0);

            double lExt;
            double wExt;
            // Extension sizes apply only to the plate named "TOP PLATE"; with two beams, the
            // larger value on each side covers both.
            if (beam2Exists && (fusePlate.Name == "TOP PLATE"))
            {
                lExt = left ? Math.Max(parameters0.LExtLeft, parameters1.LExtLeft) : Math.Max(parameters0.LExtRight, parameters1.LExtRight);
                wExt = left ? Math.Max(parameters0.WExtLeft, parameters1.WExtLeft) : Math.Max(parameters0.WExtRight, parameters1.WExtRight);
            }
            else if (fusePlate.Name == "TOP PLATE")
            {
                lExt = left ? parameters0.LExtLeft : parameters0.LExtRight;
                wExt = left ? parameters0.WExtLeft : parameters0.WExtRight;
            }
            else
            {
                lExt = 0;
                wExt = 0;
            }

            // For example, width 200, C1 50, p 3, spacing 75 and edge 40 give 340, so an extended
            // plate is used only when lExt is below 340 and both sizes are non-zero.
            double edgeAvoidPt = width / 2 + parameters.C1 + (p - 1) * spacing + edge;
            if ((wExt != 0) && (lExt != 0) && ((lExt) < edgeAvoidPt))
            {
                IsExtendedExtContPlt = true;
                extensionBeam = partIndex.GetPlate(category, 0, left ? 0 : 1) as Beam;
                if (beamIndex == 1)
                {
                    // Beam 1 reuses the extended plate that beam 0 stored and creates nothing new.
                    retVal = partIndex.GetPlate(PartCategory.TopExtExtContPlate, 0, left ? 0 : 1);
                }
                else
                {
                    Part part = CreateExtendedExtContPlt(beamIndex, fusePlate, left, width, depth, edge, spacing
                        , parameters0, attributes, parameters1, heightc, DragCond);

                    // The plate is stored under index 0 so the beam 1 call retrieves it.
                    partIndex.AddPlate(part, PartCategory.TopExtExtContPlate, 0, left ? 0 : 1);

                    double thickness = parameters.T5;
                    double height = parameters.C4;
                    // On a coplanar side, the thicker and taller of the two beams' values is used,
                    // so one plate serves both beams.
                    if ((behind && MainBeamTopCoPlanar) || (behind == false && MainBeamBtmCoPlanar))
                    {
                        var parameters2 = data.GetParameters(beamIndex == 0 ? 1 : 0);
                        thickness = Math.Max(thickness, parameters2.T5);
                        height = Math.Max(height, parameters2.C4);
                    }

                    extensionBeam = attributes.InitBeam(thickness, height
                        , behind ? Position.DepthEnum.BEHIND : Position.DepthEnum.FRONT
                        , left ? Position.PlaneEnum.LEFT : Position.PlaneEnum.RIGHT
                        , Position.RotationEnum.FRONT);

                    extensionBeam.StartPoint = beginPoint;

                    // The start is pulled back by beam 2's bolt run, so the same extension beam
                    // also spans beam 2's side.
                    if ((beam2 != null))
                    {
                        int _P = parameters1.P;
                        if (DragCond)
                        {
                            _P = parameters1.PTop;
                        }
                        var theEdge = ((_P - 1) * beam2spacing + beam2edge) + parameters1.C1 - parameters1.C3;
                        extensionBeam.StartPoint.Translate(-theEdge, 0, 0);
                    }
                    extensionBeam.EndPoint = endPoint;

                    partIndex.AddPlate(extensionBeam, category, beamIndex, left ? 0 : 1);
                    retVal = part;
                }
            }
            else
            {
                extensionBeam = partIndex.GetPlate(category, 0, left ? 0 : 1) as Beam;

                // When beam 1 finds beam 0's existing plate and no new plate is wanted, that plate
                // is lengthened by beam 1's bolt run instead of being duplicated, and the shared
                // plate becomes the result.
                if (beamIndex == 1 && extensionBeam != null && extensionBeam.Select() && !addNewPlate)
                {
                    extensionBeam.StartPoint.Translate((p - 1) * spacing + edge + parameters.C1 - parameters.C3, 0, 0);
                    extensionBeam.Modify();
                }
                else
                {
                    double thickness = parameters.T5;
                    double height = parameters.C4;
                    if ((behind && MainBeamTopCoPlanar) || (behind == false && MainBeamBtmCoPlanar))
                    {
                        var parameters2 = data.GetParameters(beamIndex == 0 ? 1 : 0);
                        thickness = Math.Max(thickness, parameters2.T5);
                        height = Math.Max(height, parameters2.C4);
                    }

                    // The height grows by wExt, which stays 0 for any plate other than the top
                    // plate.
                    height += wExt;

                    var plane = left ? Position.PlaneEnum.LEFT : Position.PlaneEnum.RIGHT;
                    // Beam 1's plate is placed on the mirrored plane, matching the y sign flip of
                    // its bolts further down.
                    if (beamIndex == 1)
                    {
                        plane = left ? Position.PlaneEnum.RIGHT : Position.PlaneEnum.LEFT;
                    }

                    extensionBeam = attributes.InitBeam(thickness, height
                        , behind ? Position.DepthEnum.BEHIND : Position.DepthEnum.FRONT
                        , plane
                        , Position.RotationEnum.FRONT);

                    extensionBeam.StartPoint = beginPoint;
                    extensionBeam.EndPoint = endPoint;
                    extensionBeam.Insert();
                    partIndex.AddPlate(extensionBeam, category, beamIndex, left ? 0 : 1);
                }

                retVal = extensionBeam;
            }

            if (IsExtendedExtContPlt == false)
            {
                // Checks whether beam 1's new plate and beam 0's plate lie on a common line, for
                // example beams sloping into each other.
                if ((beamIndex == 1) && (continuousPlt != null) && continuousPlt.Select() && !IsSingleSlopedCxn)
                {
                    Line line = new Line(continuousPlt.StartPoint, continuousPlt.EndPoint);

                    Line line1 = new Line(extensionBeam.StartPoint, extensionBeam.EndPoint);

                    LineSegment ls = Intersection.LineToLine(line, line1);
                    double a1 = Distance.PointToLineSegment(ls.Point1, new LineSegment(continuousPlt.StartPoint, continuousPlt.EndPoint));

                    Point intersectionPoint = ls.Point1;
                    double a2 = Distance.PointToLineSegment(intersectionPoint, new LineSegment(extensionBeam.StartPoint, extensionBeam.EndPoint));
                    // They count as one continuous plate only when the line intersection lies
                    // within 0.0001 of both segments.
                    IsCopyOfContPlt = a1 <= 0.0001 && a2 <= 0.0001;

                    if (IsCopyOfContPlt)
                    {
                        point1 = new Point(ls.Point1);
                        point2 = new Point(continuousPlt.EndPoint);
                        // Both plates are trimmed to meet at the intersection; the weld start
                        // holdback becomes 0 because the plates butt there.
                        continuousPlt.StartPoint = ls.Point1;

                        continuousPlt.Modify();
                        extensionBeam.StartPoint = ls.Point1;
                        extensionBeam.Modify();

                        weldStartHoldback = 0;
                        var parameters2 = data.GetParameters(beamIndex == 0 ? 1 : 0);
                        // A bent-plate setting merges the two plates into one bent plate;
                        // otherwise they are CJP-welded, on the +Z side when both beams slope
                        // upward and on -Z otherwise.
                        if (IsExtBentPlate)
                        {
                            var thickness = Math.Max(parameters.T5, parameters2.T5);
                            extendedExtPlate = Operation.CreateBentPlateByParts(retVal as Part, continuousPlt, thickness);
                        }
                        else
                        {
                            if (Common.Tools.IsBeamSlopeUpward(beam1, primary, 0) &&
                                Common.Tools.IsBeamSlopeUpward(beam2, primary, 0))
                            {
                                InsertWeld(extensionBeam, continuousPlt,
                                    BaseWeld.WeldTypeEnum.WELD_TYPE_PARTIAL_PENETRATION_SINGLE_BEVEL_BUTT_PLUS_FILLET,
                                    BaseWeld.WeldTypeEnum.WELD_TYPE_NONE, parameters.T5, 0,
                                    Weld.WeldPositionEnum.WELD_POSITION_PLUS_Z, "CJP BACKGOUGE",
                                    60.0);
                            }
                            else
                            {
                                InsertWeld(extensionBeam, continuousPlt,
                                    BaseWeld.WeldTypeEnum.WELD_TYPE_PARTIAL_PENETRATION_SINGLE_BEVEL_BUTT_PLUS_FILLET,
                                    BaseWeld.WeldTypeEnum.WELD_TYPE_NONE, parameters.T5, 0,
                                    Weld.WeldPositionEnum.WELD_POSITION_MINUS_Z, "CJP BACKGOUGE",
                                    60.0);
                            }
                        }
                    }
                }
            }

            // The bolt line starts m-1 spacings plus the edge before C1+C2 and ends at the plate's
            // end x, offset sideways by C5 and lifted by the plate thickness T5.
            double x1 = -(parameters.C1 + parameters.C2 + (m - 1) * spacing + edge);
            double x2 = endPoint.X;
            double y = (left ? 1 : -1) * (0.5 * width + parameters.T1 + parameters.C5);
            // Beam 1's bolts lie on the mirrored side.
            if (beamIndex == 1)
            {
                y *= -1;
            }
            double z = parameters.T5;
            Point p1 = new Point(x1, y, z);
            Point p2 = new Point(x2, y, z);
            Spacing spacings = new Spacing(m - 1, spacing, 1, parameters.C1 + parameters.C2, p - 1, spacing);

            // Only one bolt hole set is active, chosen by whether the plate sits behind or in
            // front.
            bolt.Hole1 = behind;
            bolt.Hole2 = !behind;
            bolt.Position.Rotation = Position.RotationEnum.FRONT;
            InsertBolt(bolt, fusePlate, retVal, p1, p2, edge, spacings);

            // The weld is skipped when createWeld is off, and always for beam 1 on an extended
            // plate, since beam 0 already welded that plate.
            if (!createWeld && !IsExtendedExtContPlt)
                return retVal;
            else if (IsExtendedExtContPlt && beamIndex == 1)
            {
                return retVal;
            }

            // The cover plate on the opposite side index is used, except when both beams exist, in
            // which case the same index is used.
            Part secondaryPlate = partIndex.GetPlate(PartCategory.CoverPlate, 0, left ? 1 : 0);
            if (beam2Exists)
                secondaryPlate = partIndex.GetPlate(PartCategory.CoverPlate, 0, left ? 0 : 1);
            
            var ps = new Point(extensionBeam.StartPoint);
            var pe = new Point(extensionBeam.EndPoint);
            var dist = 0.0;
            // On a continuous joint, the weld starts 6.35 further along so it stays clear of the
            // butt weld.
            if (IsCopyOfContPlt)
                dist = 6.35;
            ps.Translate(weldStartHoldback + dist, 0, 0);
            pe.Translate(weldEndHoldback, 0, 0);
            var point = new[]
            {
                            ps,
                            pe
                        };
            var weldSizeNote = Weld2Note;
            if (IsCopyOfContPlt)
                weldSizeNote = Weld2Note_Continuous;

            var weld = InitializeSimpleWeld(BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET,
                BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, parameters.W2, parameters.W2, weldSizeNote);
            // On a continuous joint with a bent plate, the weld attaches to the merged bent plate
            // instead of the separate pieces.
            if (IsCopyOfContPlt && IsExtBentPlate && !(IsExtendedExtContPlt))
            {
                InsertPolyWeld(weld, secondaryPlate, extendedExtPlate, point);
            }
            else
            {
                InsertPolyWeld(weld, secondaryPlate, retVal, point);
            }

            // When beam 1 added its own plate, beam 0's plate also gets a fillet weld to the cover
            // plate.
            if (beamIndex == 1 && continuousPlt != null && addNewPlate)
            {
                CoordinateSystem coordinateSystem = beam1.GetCoordinateSystem();
                // The direction is flipped to point toward positive global X, so the holdbacks
                // shift the start back and the end forward.
                Vector yAxis = (coordinateSystem.AxisX.X > 0) ? coordinateSystem.AxisX : (-1) * coordinateSystem.AxisX;

                if (IsCopyOfContPlt)
                {
                    // For a continuous joint, the weld starts 6.35 back from the trimmed
                    // intersection point; otherwise it starts weldStartHoldback back from beam 0's
                    // plate start.
                    ps = point1 - yAxis.GetNormal() * dist;
                }
                else
                {
                    ps = continuousPlt.StartPoint - yAxis.GetNormal() * weldStartHoldback;
                }
                pe = continuousPlt.EndPoint + yAxis.GetNormal() * beam1weldEndHoldback;

                point = new[]
                {
                    ps,
                    pe
                };

                weld = InitializeSimpleWeld(BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET,
                    BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET, parameters.W2, parameters.W2, weldSizeNote);
                if (IsExtBentPlate && (IsCopyOfContPlt))
                {
                    InsertPolyWeld(weld, secondaryPlate, extendedExtPlate, point);
                }
                else
                {
                    InsertPolyWeld(weld, secondaryPlate, continuousPlt, point);
                }
            }

            return retVal;
        }
    }
}
