/*
 * Exposes Kangaroo solving through handlers that read named parameters and write their results
 * back into the same argument object. Two static dictionaries hold solver systems and goals under
 * Guids generated here, which callers pass back as "physicalSystemId" and "goalId". The expected
 * order is: create a system, create goals, add each goal to the system, solve, then call the
 * matching getter to read the moved geometry from the system's particles. A missing parameter, an
 * unknown id or a goal of the wrong type makes a handler return without setting any output.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel.Types;
using KangarooSolver;
using KangarooSolver.Goals;
using Rhino;
using Rhino.Geometry;
using Rhino.Runtime;

namespace ConnectionsUI.KangarooWrapper
{
    static class KangarooWrapper
    {
        /// <summary>
        /// Systems live here until ReleasePhysicalSystem removes them; every key is a Guid made by
        /// CreatePhysicalSystem.
        /// </summary>
        static Dictionary<Guid, PhysicalSystemWrapper> physicalSystems = new Dictionary<Guid, PhysicalSystemWrapper>();
        /// <summary>
        /// Goals are registered separately from systems, so one goal id can be added to more than
        /// one system; removing an id here does not take the goal out of any system's own goal
        /// list.
        /// </summary>
        static Dictionary<Guid, GoalObject> goalObjects = new Dictionary<Guid, GoalObject>();

        /// <summary>
        /// Writes a fresh Guid to "physicalSystemId"; the new system starts with no goals and no
        /// particles.
        /// </summary>
        public static void CreatePhysicalSystem(object sender, NamedParametersEventArgs args)
        {
            var id = Guid.NewGuid();
            physicalSystems.Add(id, new PhysicalSystemWrapper());
            args.Set("physicalSystemId", id);
        }

        /// <summary>
        /// A missing parameter or an id already released is ignored, because Dictionary.Remove just
        /// returns false for an absent key.
        /// </summary>
        public static void ReleasePhysicalSystem(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid id))
                physicalSystems.Remove(id);
        }

        /// <summary>
        /// Only the registry entry goes; a system that already holds this goal keeps solving with
        /// it.
        /// </summary>
        public static void ReleaseGoal(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("goalId", out Guid id))
                goalObjects.Remove(id);
        }

        /// <summary>
        /// Builds a spring between the line's endpoints with rest length targetLength and strength
        /// 1.0, the same 1.0 weight every goal here uses. If either parameter is missing, no
        /// "goalId" is written.
        /// </summary>
        public static void CreateLengthGoal(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetLine("line", out Line line) && args.TryGetDouble("targetLength", out double targetLength))
            {
                Guid id = Guid.NewGuid();
                GoalObject goal = new Spring(line.From, line.To, targetLength, 1.0);
                goalObjects.Add(id, goal);
                args.Set("goalId", id);
            }
        }

        /// <summary>
        /// All four lookups must succeed or the call does nothing. Adding is what turns the goal's
        /// points into particles and fills its PIndex, so the getters that index Particles through
        /// PIndex only give meaningful results after this call.
        /// </summary>
        public static void AddGoalToPhysicalSystem(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid physicalSystemId) &&
                args.TryGetGuid("goalId", out Guid goalId) &&
                physicalSystems.TryGetValue(physicalSystemId, out PhysicalSystemWrapper physicalSystem) &&
                goalObjects.TryGetValue(goalId, out GoalObject goal))
            {
                physicalSystem.AddGoal(goal);
            }
        }

        /// <summary>
        /// Runs the bounded solve loop of the wrapper; with an unknown id nothing runs and the
        /// particles keep their previous positions.
        /// </summary>
        public static void SolvePhysicalSystem(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid physicalSystemId) &&
                physicalSystems.TryGetValue(physicalSystemId, out PhysicalSystemWrapper physicalSystem))
            {
                physicalSystem.Solve();
            }
        }

        /// <summary>
        /// Reads the spring's current geometry through the system's GetOutput; "lineOut" is set
        /// only when that output is a Line.
        /// </summary>
        public static void GetLengthGoalLine(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid physicalSystemId) &&
                args.TryGetGuid("goalId", out Guid goalId) &&
                physicalSystems.TryGetValue(physicalSystemId, out PhysicalSystemWrapper physicalSystem) &&
                goalObjects.TryGetValue(goalId, out GoalObject goal))
            {
                object output = physicalSystem.PhysicalSystem.GetOutput(goal);

                if (output is Line line)
                {
                    args.Set("lineOut", line);
                }
            }
        }

        /// <summary>
        /// Signed angle between the two lines, measured in the world XY plane, with strength 1.0.
        /// </summary>
        public static void CreateAngleGoal(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetLine("lineOne", out Line lineOne) && 
                args.TryGetLine("lineTwo", out Line lineTwo) &&
                args.TryGetDouble("targetAngle", out double targetAngle))
            {
                Guid id = Guid.NewGuid();
                GoalObject goal = new SignedAngle(lineOne, lineTwo, targetAngle, Plane.WorldXY, 1.0);
                goalObjects.Add(id, goal);
                args.Set("goalId", id);
            }
        }

        /// <summary>
        /// The SignedAngle type test means a goal id of any other kind returns no lines.
        /// </summary>
        public static void GetAngleGoalLines(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid physicalSystemId) &&
                args.TryGetGuid("goalId", out Guid goalId) &&
                physicalSystems.TryGetValue(physicalSystemId, out PhysicalSystemWrapper physicalSystem) &&
                goalObjects.TryGetValue(goalId, out GoalObject goal) &&
                goal is SignedAngle angle)
            {

                // GetLines rebuilds both lines from the current particle positions, not from the
                // lines given at creation.
                angle.GetLines(physicalSystem.PhysicalSystem.Particles, out Line lineOne, out Line lineTwo);

                args.Set("lineOneOut", lineOne);
                args.Set("lineTwoOut", lineTwo);               
            }
        }

        /// <summary>
        /// Pins one point with strength 1.0; the point becomes a particle only once the goal is
        /// added to a system.
        /// </summary>
        public static void CreateAnchorGoal(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetPoint("point", out Point3d point))
            {
                Anchor anchor = new Anchor(point, 1.0);

                Guid guid = Guid.NewGuid();
                goalObjects.Add(guid, anchor);

                args.Set("goalId", guid);
            }
        }

        public static void AnchorGoalGetPoint(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid physicalSystemId) &&
                args.TryGetGuid("goalId", out Guid goalId) &&
                physicalSystems.TryGetValue(physicalSystemId, out PhysicalSystemWrapper physicalSystem) &&
                goalObjects.TryGetValue(goalId, out GoalObject goal) &&
                goal is Anchor anchor)
            {
                // An anchor with an empty index list returns nothing; otherwise its first index
                // picks the particle whose current position is written to "pointOut".
                if (anchor.PIndex.Length > 0)
                {
                    int index = anchor.PIndex[0];
                    args.Set("pointOut", physicalSystem.PhysicalSystem.Particles[index].Position);
                }
            }
        }

        /// <summary>
        /// Only the first geometry item is used, and only if it is a PolylineCurve; further items
        /// are ignored. The mesh variant below instead demands exactly one item.
        /// </summary>
        public static void CreatePolylineLocatorGoal(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGeometry("polyline", out GeometryBase[] geometry) &&
                geometry.Length > 0)
            {
                if (geometry[0] is PolylineCurve curve)
                {
                    Locator locator = new Locator(curve);

                    Guid id = Guid.NewGuid();
                    goalObjects.Add(id, locator);

                    args.Set("goalId", id);
                }
            }
        }

        /// <summary>
        /// Same registration pattern as the polyline locator, with the line itself handed to
        /// Locator as the target.
        /// </summary>
        public static void CreateLineLocatorGoal(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetLine("line", out Line line))
            {
                Locator locator = new Locator(line);

                Guid id = Guid.NewGuid();
                goalObjects.Add(id, locator);

                args.Set("goalId", id);
            }
        }

        /// <summary>
        /// Same pattern again, with the arc handed to Locator.
        /// </summary>
        public static void CreateArcLocatorGoal(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetArc("arc", out Arc arc))
            {
                Locator locator = new Locator(arc);

                Guid id = Guid.NewGuid();
                goalObjects.Add(id, locator);

                args.Set("goalId", id);
            }
        }

        /// <summary>
        /// Needs exactly one geometry item and it must be a Mesh; two items, or one that is not a
        /// mesh, create no goal.
        /// </summary>
        public static void CreateMeshLocatorGoal(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGeometry("mesh", out GeometryBase[] geometry) &&
                geometry.Length == 1)
            {
                if (geometry[0] is Mesh mesh)
                {
                    Locator locator = new Locator(mesh);

                    Guid id = Guid.NewGuid();
                    goalObjects.Add(id, locator);

                    args.Set("goalId", id);
                }
            }
        }

        /// <summary>
        /// Converts a Polyline output into a PolylineCurve before storing it as "polylineCurveOut";
        /// any other output type sets nothing.
        /// </summary>
        public static void GetLocatorGoalPolyline(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid physicalSystemId) &&
                physicalSystems.TryGetValue(physicalSystemId, out PhysicalSystemWrapper physicalSystem) &&
                args.TryGetGuid("goalId", out Guid goalId) &&
                goalObjects.TryGetValue(goalId, out GoalObject goal) &&
                goal is Locator locator)
            {
                object output = physicalSystem.PhysicalSystem.GetOutput(locator);

                if (output is Polyline polyline)
                {
                    var polylineCurve = new PolylineCurve(polyline);
                    args.Set("polylineCurveOut", polylineCurve);
                }
            }
        }

        /// <summary>
        /// Sets "lineOut" only when the locator's output is a Line.
        /// </summary>
        public static void GetLocatorGoalLine(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid physicalSystemId) &&
                physicalSystems.TryGetValue(physicalSystemId, out PhysicalSystemWrapper physicalSystem) &&
                args.TryGetGuid("goalId", out Guid goalId) &&
                goalObjects.TryGetValue(goalId, out GoalObject goal) &&
                goal is Locator locator)
            {
                object output = physicalSystem.PhysicalSystem.GetOutput(locator);

                if (output is Line line)
                {
                    args.Set("lineOut", line);
                }
            }
        }

        /// <summary>
        /// Sets "arcOut" only when the locator's output is an Arc.
        /// </summary>
        public static void GetLocatorGoalArc(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid physicalSystemId) &&
                physicalSystems.TryGetValue(physicalSystemId, out PhysicalSystemWrapper physicalSystem) &&
                args.TryGetGuid("goalId", out Guid goalId) &&
                goalObjects.TryGetValue(goalId, out GoalObject goal) &&
                goal is Locator locator)
            {
                object output = physicalSystem.PhysicalSystem.GetOutput(locator);

                if (output is Arc arc)
                {
                    args.Set("arcOut", arc);
                }
            }
        }

        /// <summary>
        /// Unlike the other locator getters, this one does not test for a Locator: any goal whose
        /// output is a GH_Mesh passes, and the wrapped Mesh is returned through Value.
        /// </summary>
        public static void GetLocatorGoalMesh(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid physicalSystemId) &&
                physicalSystems.TryGetValue(physicalSystemId, out PhysicalSystemWrapper physicalSystem) &&
                args.TryGetGuid("goalId", out Guid goalId) &&
                goalObjects.TryGetValue(goalId, out GoalObject goal))
            {
                if (physicalSystem.PhysicalSystem.GetOutput(goal) is GH_Mesh outputMesh)
                {
                    args.Set("meshOut", outputMesh.Value);
                }
            }
        }

        /// <summary>
        /// Equal-length goal over the two lines with strength 1.0.
        /// </summary>
        public static void CreateEqualLengthGoal(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetLine("lineOne", out Line lineOne) &&
                args.TryGetLine("lineTwo", out Line lineTwo))
            {
                var goal = new EqualLength(lineOne, lineTwo, 1.0);

                Guid id = Guid.NewGuid();
                goalObjects.Add(id, goal);
                args.Set("goalId", id);
            }
        }

        public static void GetEqualLengthGoalLines(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid physicalSystemId) &&
                physicalSystems.TryGetValue(physicalSystemId, out PhysicalSystemWrapper physicalSystem) &&
                args.TryGetGuid("goalId", out Guid goalId) &&
                goalObjects.TryGetValue(goalId, out GoalObject goal))
            {
                // GetLinesOut reports whether it could build the lines; when it returns false,
                // neither output is set.
                if (goal is EqualLength length &&
                    length.GetLinesOut(physicalSystem.PhysicalSystem.Particles, out Line lineOne, out Line lineTwo))
                {
                    args.Set("lineOneOut", lineOne);
                    args.Set("lineTwoOut", lineTwo);
                }
            }
        }

        /// <summary>
        /// The inputs are grouped as {lineOne, lineThree} and {lineTwo, lineFour} before being
        /// handed to EqualAngle.
        /// </summary>
        public static void CreateEqualAngleGoal(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetLine("lineOne", out Line lineOne) && 
                args.TryGetLine("lineTwo", out Line lineTwo) &&
                args.TryGetLine("lineThree", out Line lineThree) &&
                args.TryGetLine("lineFour", out Line lineFour))
            {
                List<Line> linesOne = new List<Line>();
                linesOne.Add(lineOne);
                linesOne.Add(lineThree);

                List<Line> linesTwo = new List<Line>() { lineTwo, lineFour };
                var goal = new EqualAngle(linesOne, linesTwo, 1.0);

                Guid id = Guid.NewGuid();
                goalObjects.Add(id, goal);
                args.Set("goalId", id);
            }
        }

        /// <summary>
        /// Results go under "lineOne" to "lineFour", without the "Out" suffix other getters use.
        /// </summary>
        public static void GetEqualAngleGoalLines(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid physicalSystemId) &&
                physicalSystems.TryGetValue(physicalSystemId, out PhysicalSystemWrapper physicalSystem) &&
                args.TryGetGuid("goalId", out Guid goalId) &&
                goalObjects.TryGetValue(goalId, out GoalObject goal))
            {
                if (goal is EqualAngle angle)
                {
                    var particles = physicalSystem.PhysicalSystem.Particles;

                    // Endpoints are read interleaved: indices 0 and 2 give the first line, 1 and 3
                    // the second, 4 and 6 the third, 5 and 7 the fourth, so the goal must carry at
                    // least eight indices.
                    Line lineOne = new Line(particles[angle.PIndex[0]].Position, particles[angle.PIndex[2]].Position);
                    Line lineTwo = new Line(particles[angle.PIndex[1]].Position, particles[angle.PIndex[3]].Position);
                    Line lineThree= new Line(particles[angle.PIndex[4]].Position, particles[angle.PIndex[6]].Position);
                    Line lineFour = new Line(particles[angle.PIndex[5]].Position, particles[angle.PIndex[7]].Position);
                    
                    args.Set("lineOne", lineOne);
                    args.Set("lineTwo", lineTwo);
                    args.Set("lineThree", lineThree);
                    args.Set("lineFour", lineFour);
                }
            }
        }

        /// <summary>
        /// The native ValidTangentArc check must pass before any goal is made. The lines go by ref,
        /// so the goal is built from their values as they stand after that call, and the arc itself
        /// is used only for the check.
        /// </summary>
        public static void CreateTangentArcGoal(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetLine("lineOne", out Line lineOne) &&
                args.TryGetLine("lineTwo", out Line lineTwo) &&
                args.TryGetArc("arc", out Arc arc))
            {
                if (ConnectionNativeMethods.UnsafeNativeMethods.ValidTangentArc(ref lineOne, ref lineTwo, ref arc))
                {
                    // Point order matters: TangentArc.Output builds an arc starting at point 1,
                    // tangent along point 1 minus point 0, ending at point 2.
                    var goal = new TangentArc(new Point3d[] { lineOne.From, lineOne.To, lineTwo.From, lineTwo.To }, 1.0);

                    Guid id = Guid.NewGuid();
                    goalObjects.Add(id, goal);
                    args.Set("goalId", id);
                }
            }
        }

        /// <summary>
        /// The arc comes from TangentArc.Output; the two lines are rebuilt from particles 0–1 and
        /// 2–3, and nothing is set when the output is not an Arc.
        /// </summary>
        public static void GetTangentArcGoalOutput(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid physicalSystemId) &&
                physicalSystems.TryGetValue(physicalSystemId, out PhysicalSystemWrapper physicalSystem) &&
                args.TryGetGuid("goalId", out Guid goalId) &&
                goalObjects.TryGetValue(goalId, out GoalObject goal))
            {
                object output = physicalSystem.PhysicalSystem.GetOutput(goal);

                if (output is Arc arc)
                {
                    Line lineOne = new Line(physicalSystem.PhysicalSystem.Particles[goal.PIndex[0]].Position, physicalSystem.PhysicalSystem.Particles[goal.PIndex[1]].Position);
                    Line lineTwo = new Line(physicalSystem.PhysicalSystem.Particles[goal.PIndex[2]].Position, physicalSystem.PhysicalSystem.Particles[goal.PIndex[3]].Position);
                    args.Set("lineOne", lineOne);
                    args.Set("lineTwo", lineTwo);
                    args.Set("arc", arc);
                }
            }
        }

        public static void CreateCollinearGoal(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetLine("lineOne", out Line lineOne) &&
                args.TryGetLine("lineTwo", out Line lineTwo))
            {
                // All four endpoints go into a single CoLinear goal as one point list, in the
                // order lineOne start, end, lineTwo start, end.
                var colinear = new CoLinear(new List<Point3d>() { lineOne.From, lineOne.To, lineTwo.From, lineTwo.To }, 1.0);

                Guid id = Guid.NewGuid();
                goalObjects.Add(id, colinear);
                args.Set("goalId", id);
            }
        }

        public static void GetCollinearGoalOutput(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid physicalSystemId) &&
                physicalSystems.TryGetValue(physicalSystemId, out PhysicalSystemWrapper physicalSystem) &&
                args.TryGetGuid("goalId", out Guid goalId) &&
                goalObjects.TryGetValue(goalId, out GoalObject goal))
            {
                // The length check ensures four indices exist before particles 0 to 3 are read
                // back as two lines.
                if (goal is CoLinear collinear && goal.PIndex.Length == 4)
                {
                    var particles = physicalSystem.PhysicalSystem.Particles;
                    var line1 = new Line(particles[goal.PIndex[0]].Position, particles[goal.PIndex[1]].Position);
                    var line2 = new Line(particles[goal.PIndex[2]].Position, particles[goal.PIndex[3]].Position);
                    args.Set("lineOne", line1);
                    args.Set("lineTwo", line2);
                }
            }
        }

        public static void CreateLengthRatioGoal(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetLine("lineOne", out Line lineOne) &&
                args.TryGetLine("lineTwo", out Line lineTwo) &&
                args.TryGetDouble("ratio", out double ratio))
            {
                // Target length ratio between the two lines, strength 1.0.
                var ratioGoal = new LengthRatio(lineOne, lineTwo, ratio, 1.0);

                Guid id = Guid.NewGuid();
                goalObjects.Add(id, ratioGoal);
                args.Set("goalId", id);
            }
        }

        public static void GetLengthRatioGoalOutput(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid physicalSystemId) &&
                physicalSystems.TryGetValue(physicalSystemId, out PhysicalSystemWrapper physicalSystem) &&
                args.TryGetGuid("goalId", out Guid goalId) &&
                goalObjects.TryGetValue(goalId, out GoalObject goal))
            {
                // Lines are rebuilt from indices 0–1 and 2–3, matching the order the endpoints
                // were given at creation.
                if (goal is LengthRatio ratioGoal)
                {
                    var particles = physicalSystem.PhysicalSystem.Particles;
                    var lineOne = new Line(particles[goal.PIndex[0]].Position, particles[goal.PIndex[1]].Position);
                    var lineTwo = new Line(particles[goal.PIndex[2]].Position, particles[goal.PIndex[3]].Position);
                    args.Set("lineOne", lineOne);
                    args.Set("lineTwo", lineTwo);
                }
            }
        }

        public static void CreateUnsignedAngleGoal(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetLine("lineOne", out Line lineOne) &&
                args.TryGetLine("lineTwo", out Line lineTwo) &&
                args.TryGetDouble("angle", out double angle))
            {
                // Angle between the two lines with strength 1.0; unlike CreateAngleGoal no
                // reference plane is given.
                var goal = new Angle2(lineOne, lineTwo, angle, 1.0);

                Guid id = Guid.NewGuid();
                goalObjects.Add(id, goal);
                args.Set("goalId", id);
            }
        }

        public static void GetUnsignedAngleGoalOutput(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid physicalSystemId) &&
                physicalSystems.TryGetValue(physicalSystemId, out PhysicalSystemWrapper physicalSystem) &&
                args.TryGetGuid("goalId", out Guid goalId) &&
                goalObjects.TryGetValue(goalId, out GoalObject goal))
            {
                if (goal is Angle2 angleGoal)
                {
                    // GetLines reads both lines from the current particle positions.
                    angleGoal.GetLines(physicalSystem.PhysicalSystem.Particles, out Line lineOne, out Line lineTwo);
                    args.Set("lineOne", lineOne);
                    args.Set("lineTwo", lineTwo);
                }
            }
        }

        public static void CreateParallelGoal(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetLine("lineOne", out Line lineOne) &&
               args.TryGetLine("lineTwo", out Line lineTwo))
            {
                // Uses the ParallelGoal defined in this namespace, whose four points are lineOne's
                // then lineTwo's endpoints, so the getter maps indices 0–1 and 2–3 back to the
                // lines.
                var parallelGoal = new ParallelGoal(lineOne, lineTwo, 1.0);

                Guid id = Guid.NewGuid();
                goalObjects.Add(id, parallelGoal);
                args.Set("goalId", id);
            }
        }

        public static void GetParallelGoalOutput(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid physicalSystemId) &&
                physicalSystems.TryGetValue(physicalSystemId, out PhysicalSystemWrapper physicalSystem) &&
                args.TryGetGuid("goalId", out Guid goalId) &&
                goalObjects.TryGetValue(goalId, out GoalObject goal))
            {
                if (goal is ParallelGoal parallelGoal)
                {
                    var particles = physicalSystem.PhysicalSystem.Particles;

                    Line lineOne = new Line(particles[parallelGoal.PIndex[0]].Position, particles[parallelGoal.PIndex[1]].Position);
                    Line lineTwo = new Line(particles[parallelGoal.PIndex[2]].Position, particles[parallelGoal.PIndex[3]].Position);

                    args.Set("lineOne", lineOne);
                    args.Set("lineTwo", lineTwo);
                }
            }
        }

        public static void CreateOnLineGoal(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetLine("lineOne", out Line lineOne) &&
               args.TryGetLine("lineTwo", out Line lineTwo))
            {
                // Only lineOne's two endpoints become goal points; lineTwo is passed as target
                // geometry, not as particles.
                var onLineGoal = new OnLine(new Point3d[] { lineOne.From, lineOne.To }, lineTwo, 1.0);

                Guid id = Guid.NewGuid();
                goalObjects.Add(id, onLineGoal);
                args.Set("goalId", id);
            }
        }

        public static void GetOnLineGoalOutput(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetGuid("physicalSystemId", out Guid physicalSystemId) &&
                physicalSystems.TryGetValue(physicalSystemId, out PhysicalSystemWrapper physicalSystem) &&
                args.TryGetGuid("goalId", out Guid goalId) &&
                goalObjects.TryGetValue(goalId, out GoalObject goal))
            {
                // Only the first two indices, lineOne's endpoints, are read back, and the result
                // is written under "line".
                if (goal is OnLine onLineGoal && onLineGoal.PIndex.Length >= 2)
                {
                    var particles = physicalSystem.PhysicalSystem.Particles;
                    var lineOne = new Line(particles[onLineGoal.PIndex[0]].Position, particles[onLineGoal.PIndex[1]].Position);
                    args.Set("line", lineOne);
                }
            }
        }
    }
}
