using System;
using KangarooSolver;
using KangarooSolver.Goals;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using System.Collections.Generic;

namespace ConnectionsUI.KangarooWrapper
{
    /// <summary>
    /// Only Move[1] and Move[2] are ever written. Move[0] and Move[3] stay zero, so only the inner
    /// beam ends P[1] and P[2] are pushed.
    /// </summary>
    public class TangentArc : GoalObject
    {

        public TangentArc(Point3d[] pts, double K)
        {
            PPos = pts;
            Move = new Vector3d[4];
            Weighting = new double[] { K, K, K, K };
        }

        public override void Calculate(List<Particle> p)
        {
            var P = GetCurrentPositions(p);

            // get the lines representing the beams
            Line L1 = new Line(P[0], P[1]);
            Line L2 = new Line(P[2], P[3]);

            // direction of the beams (tangent lines)
            var V11 = L1.Direction;
            var V12 = L2.Direction;

            // find angle between lines
            double angle = Vector3d.VectorAngle(V11, V12) / Math.PI;

            bool meet = Intersection.LineLine(L1, L2, out double a, out double b);
            var P5 = L1.PointAt(a);

            // get vectors that point from the start of the beams to the point of intersection
            var Vec1 = new Vector3d(P5 - P[1]);
            var Vec2 = new Vector3d(P5 - P[2]);

            V11.Unitize();
            V12.Unitize();

            // get distance from end of beam to intersection
            double dist1 = Vec1 * V11;
            // The sign is flipped so that dist2 is positive when the intersection lies before the
            // start of the second beam.
            double dist2 = -Vec2 * V12;

            // find representative length from start of beam to intersection
            double length = 0.5 * (dist1 + dist2);

            // find components of vectors pointing from the end of a beam to the intersection
            // parallel lines have no intersection to move towards
            Vector3d move11 = meet ? V11 * 0.0125 * (dist1 - length) : Vector3d.Zero;
            // Example: dist1 = 4, dist2 = 2 gives length 3. Before weighting, P[1] moves 0.0125
            // along its beam and P[2] 0.0125 along its own, shrinking dist1 and growing dist2
            // toward equal tangent lengths.
            Vector3d move12 = meet ? V12 * 0.0125 * (length - dist2) : Vector3d.Zero;

            // get lines that express the normal to the tangent lines
            L1.Transform(Transform.Rotation(0.5 * Math.PI, P[1]));
            // Rotation about a point turns around the world Z axis through it, so the normals are
            // taken in planes parallel to world XY.
            L2.Transform(Transform.Rotation(-0.5 * Math.PI, P[2]));

            // find direction of beams
            V11 = L1.Direction;
            V12 = L2.Direction;

            meet = Intersection.LineLine(L1, L2, out a, out b);
            P5 = L1.PointAt(a);

            // get vector that points from the start point to the point of intersection
            Vec1 = new Vector3d(P5 - P[1]);
            var Vec3 = new Vector3d(P5 - P[2]);

            V11.Unitize(); V12.Unitize();

            // distance of the intersection from the end point
            dist1 = Vec1 * V11;
            dist2 = -Vec3 * V12;

            // find distance of the intersection from the intersection of the beams
            length = 0.5 * (dist1 + dist2);

            // Same balancing, now toward equal distances from P[1] and P[2] to where the normals
            // cross. Such a point is the centre of a circle through both.
            Vector3d move21 = meet ? V11 * 0.0125 * (dist1 - length) : Vector3d.Zero;
            Vector3d move22 = meet ? V12 * 0.0125 * (length - dist2) : Vector3d.Zero;

            // VectorAngle / π lies in 0..1. Near 0 the normal-based move dominates; near 1 the
            // tangent-based move dominates.
            Move[1] = angle * move11 + (1.0 - angle) * move21;
            Move[2] = angle * move12 + (1.0 - angle) * move22;
        }

        public override object Output(List<Particle> p)
        {
            // The arc starts at P[1] with its tangent along P[0]→P[1] and ends at P[2].
            return new Arc(p[PIndex[1]].Position, p[PIndex[1]].Position - p[PIndex[0]].Position, p[PIndex[2]].Position);
        }
    }
}
