using System.Collections.Generic;
using KangarooSolver;
using Rhino.Geometry;

namespace ConnectionsUI.KangarooWrapper
{
    internal class DecayingAnchor : GoalObject
    {
        private Point3d startPoint = Point3d.Origin;

        // used to decay the strength of the anchor so that the actual
        // solution can proceed

        public DecayingAnchor(Point3d point)
        {
            startPoint = point;
            PPos = new []{point};
            Move = new[]{Vector3d.Zero};
            Weighting = new []{1.0};
        }

        public override void Calculate(List<Particle> p)
        {
            var pt = p[PIndex[0]].Position;
            Move[0] = startPoint - pt;

            // The weight halves on every call, so after 10 calls it is 1/1024.
            Weighting[0] = Weighting[0] / 2;
        }
    }
}
