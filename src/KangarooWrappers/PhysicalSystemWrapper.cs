/*
 * Owns one Kangaroo PhysicalSystem and the goals added to it. AddGoal records a goal and maps its
 * points to particles using a 0.0001 tolerance; Solve first gives every new particle a decaying
 * anchor, then steps at least once and at most 30 times while the velocity sum stays above 1e-10.
 */
using System.Collections.Generic;
using Rhino;
using KangarooSolver;
using KangarooSolver.Goals;

namespace ConnectionsUI.KangarooWrapper
{
    class PhysicalSystemWrapper
    {
        public PhysicalSystem PhysicalSystem { get; private set; } = new PhysicalSystem();

        List<IGoal> goals = new List<IGoal>();
        List<DecayingAnchor> anchors = new List<DecayingAnchor>();

        const double particleTolerance = 0.0001;
        const double solverTolerance = 1e-10;
        const int maxIterations = 30;

        public PhysicalSystemWrapper() {}

        public void AddGoal(GoalObject goal)
        {
            goals.Add(goal);
            PhysicalSystem.AssignPIndex(goal, particleTolerance);
        }

        public void Solve()
        {
            if (goals.Count > 0)
            {
                // ensure that we have an anchor for every particle to prevent solver explosions
                for (int i = anchors.Count; i < PhysicalSystem.Particles.Count; ++i)
                {
                    // Anchors cover particles from index anchors.Count on, so a later Solve
                    // anchors only particles created since; with 6 particles and 4 anchors, two
                    // are added.
                    var anchor = new DecayingAnchor(PhysicalSystem.Particles[i].Position);
                    AddGoal(anchor);
                    anchors.Add(anchor);
                }

                int numIterations = 0;
                do
                {
                    PhysicalSystem.Step(goals, false, solverTolerance);
                    numIterations++;
                } while (PhysicalSystem.GetvSum() > solverTolerance && numIterations < maxIterations);
            }
        }
    }
}
