// The native core's solver: one Kangaroo physical system per solve, built through the
// "Kangaroo.*" named callbacks that the plug-in registers, and the watch on deleted objects.
#include "Connections.h"

struct Goal
{
  Connection* connection;
  ON_UUID id;
  bool flipped[4]; // the lines handed to the goal were reversed from the object's direction
};

class PhysicalSystem
{
public:
  unsigned int m_doc;
  ON_UUID m_id = ON_nil_uuid;
  std::vector<Goal> m_goals;
  std::vector<std::pair<ON_UUID, ON_UUID>> m_locators; // polyline object, goal

  ON_NamedParameters GoalParameters(const ON_UUID& goal)
  {
    ON_NamedParameters params;
    params.SetValue(u"physicalSystemId", ON_NamedParameters::guid, m_id);
    params.SetValue(u"goalId", ON_NamedParameters::guid, goal);
    return params;
  }

  bool AddGoal(const char16_t* create, ON_NamedParameters& params, ON_UUID& goal)
  {
    if (!RhRunNamedCallback(create, params) || !params.GetValue(u"goalId", ON_NamedParameters::guid, goal))
      return false;
    ON_NamedParameters add = GoalParameters(goal);
    return RhRunNamedCallback(u"Kangaroo.AddGoalToPhysicalSystem", add);
  }

  void AddPolylineLocator(const ConnectionObjectIdentifier& identifier)
  {
    for (auto& locator : m_locators)
      if (locator.first == identifier.m_object_id)
        return;
    ON_Geometry* geometry = RhGetObjectGeometry(m_doc, identifier.m_object_id);
    if (geometry && geometry->m_type == ON_Geometry::polyline_curve)
    {
      ON_NamedParameters params;
      params.SetGeometry(u"polyline", *geometry);
      ON_UUID goal;
      if (AddGoal(u"Kangaroo.CreatePolylineLocatorGoal", params, goal))
        m_locators.push_back({ identifier.m_object_id, goal });
    }
    delete geometry;
  }

  // The line of an identifier; polylines touched get a locator so they stay joined.
  bool Line(const ConnectionObjectIdentifier& identifier, ON_Line& line)
  {
    if (!LineFromIdentifier(m_doc, identifier, line))
      return false;
    AddPolylineLocator(identifier);
    return true;
  }

  void WriteLine(const ConnectionObjectIdentifier& identifier, const ON_Line& line, bool flipped)
  {
    ON_Geometry* geometry = RhGetObjectGeometry(m_doc, identifier.m_object_id);
    if (geometry && geometry->m_type == ON_Geometry::line_curve && !identifier.m_component_index.IsSet())
    {
      ON_Geometry* result = ON_Geometry::FromLine(flipped ? line.Reversed() : line);
      RhReplaceObjectGeometry(m_doc, identifier.m_object_id, *result);
      delete result;
    }
    delete geometry;
  }

  bool AddConnection(Connection* c);
  void WriteBack(const Goal& goal);
};

static bool TwoLines(PhysicalSystem& system, Connection* c, ON_NamedParameters& params, ON_Line* lines)
{
  if (!system.Line(c->m_identifiers[0], lines[0]) || !system.Line(c->m_identifiers[1], lines[1]))
    return false;
  params.SetValue(u"lineOne", ON_NamedParameters::line, lines[0]);
  params.SetValue(u"lineTwo", ON_NamedParameters::line, lines[1]);
  return true;
}

static void Orient(const ON_Line* original, ON_Line* lines, Goal& goal, int count)
{
  for (int i = 0; i < count; i++)
    goal.flipped[i] = !Touches(original[i].from, lines[i].from);
}

bool PhysicalSystem::AddConnection(Connection* c)
{
  Goal goal = { c, ON_nil_uuid, { false, false, false, false } };
  ON_NamedParameters params;
  ON_Line lines[4], original[4];
  const char16_t* create = nullptr;
  switch (c->m_type)
  {
  case ConnectionType::Length:
    if (Line(c->m_identifiers[0], lines[0]))
    {
      params.SetValue(u"line", ON_NamedParameters::line, lines[0]);
      params.SetValue(u"targetLength", ON_NamedParameters::dbl, c->m_value);
      create = u"Kangaroo.CreateLengthGoal";
    }
    break;
  case ConnectionType::Angle:
  case ConnectionType::EqualAngle:
  {
    int count = c->m_type == ConnectionType::Angle ? 2 : 4;
    const char16_t* names[] = { u"lineOne", u"lineTwo", u"lineThree", u"lineFour" };
    bool ok = true;
    for (int i = 0; i < count && ok; i++)
      ok = Line(c->m_identifiers[i], lines[i]);
    if (!ok)
      break;
    std::copy(lines, lines + 4, original);
    for (int i = 0; i < count; i += 2)
      OrientAwayFromMeeting(lines[i], lines[i + 1]);
    Orient(original, lines, goal, count);
    for (int i = 0; i < count; i++)
      params.SetValue(names[i], ON_NamedParameters::line, lines[i]);
    if (count == 2)
      params.SetValue(u"targetAngle", ON_NamedParameters::dbl, c->m_value);
    create = count == 2 ? u"Kangaroo.CreateAngleGoal" : u"Kangaroo.CreateEqualAngleGoal";
    break;
  }
  case ConnectionType::Anchor:
  {
    ON_Geometry* geometry = RhGetObjectGeometry(m_doc, c->m_identifiers[0].m_object_id);
    ON_3dPoint point;
    if (geometry && geometry->GetPoint(point))
    {
      params.SetValue(u"point", ON_NamedParameters::point, point);
      create = u"Kangaroo.CreateAnchorGoal";
    }
    delete geometry;
    break;
  }
  case ConnectionType::EqualLength:
    if (TwoLines(*this, c, params, lines))
      create = u"Kangaroo.CreateEqualLengthGoal";
    break;
  case ConnectionType::TangentArc:
  {
    ON_Geometry* geometry = RhGetObjectGeometry(m_doc, c->m_identifiers[2].m_object_id);
    ON_Arc arc;
    if (geometry && geometry->GetArc(arc) && Line(c->m_identifiers[0], lines[0]) && Line(c->m_identifiers[1], lines[1]))
    {
      std::copy(lines, lines + 2, original);
      if (Touches(lines[0].from, arc.StartPoint()))
        lines[0] = lines[0].Reversed();
      if (Touches(lines[1].to, arc.EndPoint()))
        lines[1] = lines[1].Reversed();
      Orient(original, lines, goal, 2);
      params.SetValue(u"lineOne", ON_NamedParameters::line, lines[0]);
      params.SetValue(u"lineTwo", ON_NamedParameters::line, lines[1]);
      params.SetValue(u"arc", ON_NamedParameters::arc, arc);
      create = u"Kangaroo.CreateTangentArcGoal";
    }
    delete geometry;
    break;
  }
  case ConnectionType::Collinear:
    if (TwoLines(*this, c, params, lines))
      create = u"Kangaroo.CreateCollinearGoal";
    break;
  case ConnectionType::LengthRatio:
    if (TwoLines(*this, c, params, lines))
    {
      params.SetValue(u"ratio", ON_NamedParameters::dbl, c->m_value);
      create = u"Kangaroo.CreateLengthRatioGoal";
    }
    break;
  case ConnectionType::Parallel:
    if (TwoLines(*this, c, params, lines))
      create = u"Kangaroo.CreateParallelGoal";
    break;
  case ConnectionType::Perpendicular:
    if (TwoLines(*this, c, params, lines))
    {
      params.SetValue(u"angle", ON_NamedParameters::dbl, 0.5 * ON_PI);
      create = u"Kangaroo.CreateUnsignedAngleGoal";
    }
    break;
  case ConnectionType::OnLine:
    if (Line(c->m_identifiers[0], lines[0]))
    {
      params.SetValue(u"lineOne", ON_NamedParameters::line, lines[0]);
      params.SetValue(u"lineTwo", ON_NamedParameters::line, c->m_line);
      create = u"Kangaroo.CreateOnLineGoal";
    }
    break;
  }
  if (!create || !AddGoal(create, params, goal.id))
    return false;
  m_goals.push_back(goal);
  return true;
}

void PhysicalSystem::WriteBack(const Goal& goal)
{
  Connection* c = goal.connection;
  ON_NamedParameters params = GoalParameters(goal.id);
  ON_Line line;
  const char16_t* names[] = { u"lineOne", u"lineTwo", u"lineThree", u"lineFour" };
  const char16_t* outNames[] = { u"lineOneOut", u"lineTwoOut" };
  int count = 2;
  switch (c->m_type)
  {
  case ConnectionType::Length:
    if (RhRunNamedCallback(u"Kangaroo.GetLengthGoalLine", params) && params.GetValue(u"lineOut", ON_NamedParameters::line, line))
      WriteLine(c->m_identifiers[0], line, false);
    return;
  case ConnectionType::OnLine:
    if (RhRunNamedCallback(u"Kangaroo.GetOnLineGoalOutput", params) && params.GetValue(u"line", ON_NamedParameters::line, line))
      WriteLine(c->m_identifiers[0], line, false);
    return;
  case ConnectionType::Anchor:
  {
    ON_3dPoint point;
    if (RhRunNamedCallback(u"Kangaroo.AnchorGoalGetPoint", params) && params.GetValue(u"pointOut", ON_NamedParameters::point, point))
    {
      ON_Geometry result(ON_Geometry::point, { point.x, point.y, point.z });
      RhReplaceObjectGeometry(m_doc, c->m_identifiers[0].m_object_id, result);
    }
    return;
  }
  case ConnectionType::Angle: RhRunNamedCallback(u"Kangaroo.GetAngleGoalLines", params); names[0] = outNames[0]; names[1] = outNames[1]; break;
  case ConnectionType::EqualLength: RhRunNamedCallback(u"Kangaroo.GetEqualLengthGoalLines", params); names[0] = outNames[0]; names[1] = outNames[1]; break;
  case ConnectionType::EqualAngle: RhRunNamedCallback(u"Kangaroo.GetEqualAngleGoalLines", params); count = 4; break;
  case ConnectionType::Collinear: RhRunNamedCallback(u"Kangaroo.GetCollinearGoalOutput", params); break;
  case ConnectionType::LengthRatio: RhRunNamedCallback(u"Kangaroo.GetLengthRatioGoalOutput", params); break;
  case ConnectionType::Parallel: RhRunNamedCallback(u"Kangaroo.GetParallelGoalOutput", params); break;
  case ConnectionType::Perpendicular: RhRunNamedCallback(u"Kangaroo.GetUnsignedAngleGoalOutput", params); break;
  case ConnectionType::TangentArc:
  {
    ON_Arc arc;
    if (RhRunNamedCallback(u"Kangaroo.GetTangentArcGoalOutput", params) && params.GetValue(u"arc", ON_NamedParameters::arc, arc))
    {
      ON_Geometry* result = ON_Geometry::FromArc(arc);
      RhReplaceObjectGeometry(m_doc, c->m_identifiers[2].m_object_id, *result);
      delete result;
    }
    break;
  }
  }
  for (int i = 0; i < count; i++)
  {
    if (params.GetValue(names[i], ON_NamedParameters::line, line))
      WriteLine(c->m_identifiers[i], line, goal.flipped[i]);
  }
}

CONNECTIONS_C bool SolverSolveConnections(unsigned int doc)
{
  Connections* connections = Connections::FromDoc(doc, false);
  if (!connections || connections->m_connections.empty())
    return false;
  PhysicalSystem system;
  system.m_doc = doc;
  ON_NamedParameters params;
  if (!RhRunNamedCallback(u"Kangaroo.CreatePhysicalSystem", params) ||
    !params.GetValue(u"physicalSystemId", ON_NamedParameters::guid, system.m_id))
    return false;
  for (Connection* c : connections->m_connections)
    system.AddConnection(c);
  bool solved = !system.m_goals.empty();
  if (solved)
  {
    RhRunNamedCallback(u"Kangaroo.SolvePhysicalSystem", params);
    for (auto& goal : system.m_goals)
      system.WriteBack(goal);
    for (auto& locator : system.m_locators)
    {
      ON_NamedParameters output = system.GoalParameters(locator.second);
      ON_Geometry* polyline = nullptr;
      if (RhRunNamedCallback(u"Kangaroo.GetLocatorGoalPolyline", output) && (polyline = output.GetGeometry(u"polylineCurveOut")))
        RhReplaceObjectGeometry(doc, locator.first, *polyline);
      delete polyline;
    }
  }
  for (auto& goal : system.m_goals)
  {
    ON_NamedParameters release = system.GoalParameters(goal.id);
    RhRunNamedCallback(u"Kangaroo.ReleaseGoal", release);
  }
  for (auto& locator : system.m_locators)
  {
    ON_NamedParameters release = system.GoalParameters(locator.second);
    RhRunNamedCallback(u"Kangaroo.ReleaseGoal", release);
  }
  RhRunNamedCallback(u"Kangaroo.ReleasePhysicalSystem", params);
  RhRedraw(doc);
  return solved;
}

// An object that connections reference was deleted: ask the user which to remove.
static void OnObjectDeleted(unsigned int doc, const ON_UUID& id)
{
  Connections* connections = Connections::FromDoc(doc, false);
  if (!connections)
    return;
  std::vector<ON_UUID> ids;
  for (Connection* c : connections->m_connections)
  {
    for (int i = 0; i < c->IdentifierCount(); i++)
    {
      if (c->m_identifiers[i].m_object_id == id)
      {
        ids.push_back(c->m_id);
        break;
      }
    }
  }
  if (ids.empty())
    return;
  ON_NamedParameters params;
  params.SetValue(u"docSerial", ON_NamedParameters::uint, doc);
  params.SetGuids(u"connectionIds", ids);
  RhRunNamedCallback(u"Connections.ShowRemoveConnectionsDlg", params);
}

static struct DeletedObjectWatcher
{
  DeletedObjectWatcher() { RhAddObjectDeletedWatcher(OnObjectDeleted); }
} g_deletedObjectWatcher;
