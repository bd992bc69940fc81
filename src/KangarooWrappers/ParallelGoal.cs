/*
 * Kangaroo goal that pulls two segments toward parallel: Calculate averages their directions,
 * negating the second when they point apart, and moves each segment's endpoints oppositely by a
 * quarter of its perpendicular offset.
 */
using System.Collections.Generic;
using KangarooSolver;
using Rhino.Geometry;

namespace ConnectionsUI.KangarooWrapper {
  public class ParallelGoal : GoalObject {
    public ParallelGoal(Line LA, Line LB, double k) {
      PPos = new Point3d[] { LA.From, LA.To, LB.From, LB.To };
      Move = new Vector3d[4];
      Weighting = new double[] { k, k, k, k };
    }

    public override void Calculate(List<Particle> p) {
      Point3d[] P = GetCurrentPositions(p);
      Vector3d V0 = P[1] - P[0];
      Vector3d V1 = P[3] - P[2];
      Vector3d VAB = V0 * V1 > 0 ? V0 + V1 : V0 - V1;
      VAB.Unitize();
      Move[0] = 0.25 * (V0 - VAB * (V0 * VAB));
      Move[1] = -Move[0];
      Move[2] = 0.25 * (V1 - VAB * (V1 * VAB));
      Move[3] = -Move[2];
    }
  }
}
