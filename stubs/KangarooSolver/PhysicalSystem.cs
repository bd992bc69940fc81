// Stand-in for the Kangaroo solver: particles, goals that say where their particles should go,
// and steps that move each particle by the weighted average of the moves on it.
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace KangarooSolver
{
  public class Particle
  {
    public Particle(Point3d position) { Position = position; }
    public Point3d Position;
  }

  public interface IGoal
  {
    Point3d[] PPos { get; set; }
    int[] PIndex { get; set; }
    Vector3d[] Move { get; set; }
    double[] Weighting { get; set; }
    void Calculate(List<Particle> p);
    object Output(List<Particle> p);
  }

  public abstract class GoalObject : IGoal
  {
    public Point3d[] PPos { get; set; }
    public int[] PIndex { get; set; }
    public Vector3d[] Move { get; set; }
    public double[] Weighting { get; set; }
    public abstract void Calculate(List<Particle> p);
    public virtual object Output(List<Particle> p) => null;
    public Point3d[] GetCurrentPositions(List<Particle> p) => PIndex.Select(i => p[i].Position).ToArray();
  }

  public class PhysicalSystem
  {
    double vSum;
    public List<Particle> Particles { get; } = new List<Particle>();

    // Points of the goal within tolerance of a particle share it; the others become new particles.
    public void AssignPIndex(IGoal goal, double tolerance)
    {
      goal.PIndex = goal.PPos.Select(point =>
      {
        var index = Particles.FindIndex(p => p.Position.DistanceTo(point) <= tolerance);
        if (index < 0)
        {
          Particles.Add(new Particle(point));
          index = Particles.Count - 1;
        }
        return index;
      }).ToArray();
    }

    /// <summary>
    /// parallel is ignored here, so goals are always calculated one after another, whereas Kangaroo
    /// can calculate them in parallel.
    /// </summary>
    public void Step(List<IGoal> goals, bool parallel, double tolerance)
    {
      var moves = new Vector3d[Particles.Count];
      var weights = new double[Particles.Count];
      foreach (var goal in goals)
      {
        goal.Calculate(Particles);
        for (int i = 0; i < goal.PIndex.Length; i++)
        {
          moves[goal.PIndex[i]] += goal.Move[i] * goal.Weighting[i];
          weights[goal.PIndex[i]] += goal.Weighting[i];
        }
      }
      vSum = 0;
      for (int i = 0; i < Particles.Count; i++)
      {
        if (weights[i] <= 0)
          continue;
        var move = moves[i] / weights[i];
        Particles[i].Position += move;
        vSum += move * move;
      }
    }

    public double GetvSum() => vSum;

    public object GetOutput(IGoal goal) => goal.Output(Particles);
  }
}
