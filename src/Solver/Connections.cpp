// The native core of ConnectionsUI: the per-document connection store and the exports
// that the managed half declares in src/ConnectionNativeMethods/UnsafeNativeMethods.cs.
#include "Connections.h"

struct ConnectionTypeInfo
{
  ON_UUID id;
  const char* name;
  const char* iconResourceId;
  int identifierCount;
};

// Indexed by ConnectionType; the ids are those of Connections.cs
static const ConnectionTypeInfo g_types[] = {
  { { 0xC9F91DF8, 0xB2C4, 0x41C7, { 0xBA, 0x98, 0x9B, 0xE1, 0xD6, 0x06, 0x72, 0x59 } }, "Length", "LengthConnectionSvg", 1 },
  { { 0xCD4BBE35, 0x8C28, 0x4AC4, { 0xB5, 0x60, 0x96, 0x30, 0xCB, 0xCD, 0x39, 0x28 } }, "Angle", "AngleConnectionSvg", 2 },
  { { 0x8AE0DDFE, 0x9A52, 0x486F, { 0x82, 0xDA, 0xCC, 0xB0, 0x2C, 0xCC, 0x28, 0x73 } }, "Anchor", "AnchorConnectionSvg", 1 },
  { { 0x47961ACC, 0x2FC3, 0x44C2, { 0xBA, 0x34, 0x2F, 0x06, 0x19, 0x68, 0xDA, 0xEB } }, "Equal Length", "EqualLengthConnectionSvg", 2 },
  { { 0xD94AA751, 0xECC5, 0x4E73, { 0xB5, 0x92, 0x48, 0x8C, 0xE6, 0xE5, 0x8A, 0xEE } }, "Equal Angle", "EqualAngleConnectionSvg", 4 },
  { { 0xE0543DF1, 0x53EF, 0x41BF, { 0x9B, 0x8B, 0xF9, 0xF5, 0xEA, 0xB1, 0xC1, 0x63 } }, "Tangent Arc", "TangentArcConnectionSvg", 3 },
  { { 0x2BB7A223, 0x0D62, 0x48F9, { 0xB9, 0xBC, 0x1A, 0xCC, 0x48, 0x7E, 0x9E, 0x28 } }, "Collinear", "CollinearConnectionSvg", 2 },
  { { 0x9538963F, 0xA0C1, 0x4468, { 0x9D, 0x95, 0x09, 0x79, 0xE9, 0x55, 0x0A, 0x2E } }, "Length Ratio", "LengthRatioConnectionSvg", 2 },
  { { 0x883160BD, 0x7F9B, 0x4C98, { 0xAD, 0xE5, 0x8F, 0xE2, 0xA2, 0xAC, 0xD3, 0x6E } }, "Parallel", "ParallelConnectionSvg", 2 },
  { { 0xCF5F7865, 0x9E77, 0x4458, { 0xAC, 0x64, 0x84, 0xAB, 0xA4, 0x6B, 0x5B, 0x89 } }, "Perpendicular", "PerpendicularConnectionSvg", 2 },
  { { 0xF7C6E72A, 0x0373, 0x4145, { 0xB1, 0xEC, 0x26, 0x8F, 0xFE, 0xDC, 0xC5, 0xB6 } }, "On Line", "OnLineConnectionSvg", 1 },
};

typedef void (*ConnectionsChangedProc)(Connections* connections, Connection* connection);
typedef void (*ConnectionChangedProc)(Connection* connection);
static ConnectionsChangedProc g_connectionAdded;
static ConnectionsChangedProc g_connectionRemoved;
static ConnectionChangedProc g_connectionChanged;

Connection::Connection(ConnectionType type) : m_type(type), m_id(ON_CreateUuid()) {}

int Connection::IdentifierCount() const { return g_types[(int)m_type].identifierCount; }
const ON_UUID& Connection::TypeId() const { return g_types[(int)m_type].id; }
ON_wString Connection::TypeName() const { return ON_wString(g_types[(int)m_type].name); }

void Connection::Changed()
{
  if (m_owner && g_connectionChanged)
    g_connectionChanged(this);
}

static std::map<unsigned int, Connections*> g_stores;

Connections* Connections::FromDoc(unsigned int doc, bool create)
{
  auto it = g_stores.find(doc);
  if (it != g_stores.end())
    return it->second;
  if (!create)
    return nullptr;
  auto connections = new Connections();
  connections->m_doc = doc;
  g_stores[doc] = connections;
  return connections;
}

bool Touches(const ON_3dPoint& a, const ON_3dPoint& b) { return a.DistanceTo(b) <= ConnectionTolerance; }

bool OrientAwayFromMeeting(ON_Line& lineOne, ON_Line& lineTwo)
{
  for (int i = 0; i < 4; i++)
  {
    ON_Line a = (i & 1) ? lineOne.Reversed() : lineOne;
    ON_Line b = (i & 2) ? lineTwo.Reversed() : lineTwo;
    if (Touches(a.from, b.from))
    {
      lineOne = a;
      lineTwo = b;
      return true;
    }
  }
  return false;
}

bool GetArc(const ON_Line& lineOne, const ON_Line& lineTwo, ON_Arc& arc)
{
  ON_Line a = lineOne, b = lineTwo;
  if (!OrientAwayFromMeeting(a, b))
    return false;
  ON_3dVector x = a.Direction().Unit(), d = b.Direction().Unit();
  ON_3dVector normal = ON_CrossProduct(x, d);
  if (normal.Length() <= ON_ZERO_TOLERANCE)
    return false;
  normal = normal.Unit();
  if (normal.z < 0.0)
    normal = -normal;
  ON_3dVector y = ON_CrossProduct(normal, x);
  double angle = atan2(d * y, d * x);
  if (angle <= 0.0)
    angle += 2.0 * ON_PI;
  arc.plane = { a.from, x, y, normal };
  arc.radius = 0.5 * std::min(a.Length(), b.Length());
  arc.angle = { 0.0, angle };
  return true;
}

bool ValidTangentArc(const ON_Line& lineOne, const ON_Line& lineTwo, const ON_Arc& arc)
{
  ON_3dPoint start = arc.StartPoint(), end = arc.EndPoint();
  return (Touches(lineOne.from, start) || Touches(lineOne.to, start)) &&
    (Touches(lineTwo.from, end) || Touches(lineTwo.to, end));
}

bool LineFromIdentifier(unsigned int doc, const ConnectionObjectIdentifier& identifier, ON_Line& line)
{
  ON_Geometry* geometry = RhGetObjectGeometry(doc, identifier.m_object_id);
  if (!geometry)
    return false;
  std::vector<ON_3dPoint> points;
  int index = 0;
  if (identifier.m_component_index.IsSet())
  {
    index = identifier.m_component_index.m_index;
    if (geometry->m_type == ON_Geometry::poly_curve)
    {
      ON_Geometry* segment = geometry->SegmentCopy(index);
      delete geometry;
      geometry = segment;
      index = 0;
    }
  }
  bool rc = geometry && geometry->GetPolyline(points) && index >= 0 && index + 1 < (int)points.size() &&
    (identifier.m_component_index.IsSet() || points.size() == 2);
  if (rc)
    line = { points[index], points[index + 1] };
  delete geometry;
  return rc;
}

// Store
CONNECTIONS_C Connections* FromDoc(unsigned int doc) { return Connections::FromDoc(doc); }

CONNECTIONS_C void AddConnectionCopy(Connections* connections, const Connection* connection)
{
  auto copy = new Connection(*connection);
  copy->m_doc = connections->m_doc;
  copy->m_owner = connections;
  if (copy->m_name.IsEmpty())
  {
    copy->m_name = copy->TypeName();
    copy->m_name += ON_wString((" " + std::to_string(++connections->m_counters[(int)copy->m_type])).c_str());
  }
  connections->m_connections.push_back(copy);
  if (g_connectionAdded)
    g_connectionAdded(connections, copy);
}

CONNECTIONS_C int CountConnections(const Connections* connections) { return (int)connections->m_connections.size(); }

CONNECTIONS_C Connection* ConnectionsConnectionAtIndex(const Connections* connections, int index)
{
  return index >= 0 && index < (int)connections->m_connections.size() ? connections->m_connections[index] : nullptr;
}

CONNECTIONS_C unsigned int ConnectionsDocSerialNumber(const Connections* connections) { return connections->m_doc; }

CONNECTIONS_C bool ConnectionsRemoveConnection(Connections* connections, ON_UUID id)
{
  auto& list = connections->m_connections;
  for (size_t i = 0; i < list.size(); i++)
  {
    if (list[i]->m_id == id)
    {
      Connection* connection = list[i];
      if (g_connectionRemoved)
        g_connectionRemoved(connections, connection);
      list.erase(list.begin() + i);
      delete connection;
      return true;
    }
  }
  return false;
}

CONNECTIONS_C void SetEventWatcherHooks(ConnectionsChangedProc added, ConnectionsChangedProc removed, ConnectionChangedProc changed)
{
  g_connectionAdded = added;
  g_connectionRemoved = removed;
  g_connectionChanged = changed;
}

// Connection
CONNECTIONS_C ON_UUID ConnectionId(const Connection* c) { return c->m_id; }
CONNECTIONS_C ON_UUID ConnectionTypeId(const Connection* c) { return c->TypeId(); }
CONNECTIONS_C unsigned int ConnectionDocAssociation(const Connection* c) { return c->m_doc; }
CONNECTIONS_C void DeleteConnection(Connection* c) { delete c; }
CONNECTIONS_C void ConnectionName(const Connection* c, ON_wString* name) { *name = c->m_name; }
CONNECTIONS_C void ConnectionTypeName(const Connection* c, ON_wString* name) { *name = c->TypeName(); }

CONNECTIONS_C void ConnectionSetName(Connection* c, const ON_wString* name)
{
  c->m_name = *name;
  c->Changed();
}

CONNECTIONS_C void ConnectionGetAssociatedObjects(const Connection* c, std::vector<ConnectionObjectIdentifier>* identifiers)
{
  for (int i = 0; i < c->IdentifierCount(); i++)
  {
    if (c->m_identifiers[i].m_object_id != ON_nil_uuid)
      identifiers->push_back(c->m_identifiers[i]);
  }
}

CONNECTIONS_C CRhinoDib* ConnectionGetIcon(const Connection* c, int width, int height)
{
  ON_NamedParameters params;
  params.SetString(u"resourceId", ON_wString(g_types[(int)c->m_type].iconResourceId));
  ON_wString svg;
  if (!RhRunNamedCallback(u"ConnectionsUI.GetSvgString", params) || !params.GetString(u"svg", svg))
    return nullptr;
  return RhSvgToDib(svg, width, height);
}

CONNECTIONS_C bool ConnectionSupportsWidget(const Connection* c)
{
  return c->m_type == ConnectionType::Length || c->m_type == ConnectionType::Angle;
}

CONNECTIONS_C void ConnectionShowWidget(const Connection* c)
{
  std::vector<ON_Line> lines;
  ON_Line one, two;
  if (c->m_type == ConnectionType::Length && LineFromIdentifier(c->m_doc, c->m_identifiers[0], one))
  {
    lines.push_back({ one.from, one.from + c->m_value * one.Direction().Unit() });
  }
  else if (c->m_type == ConnectionType::Angle && LineFromIdentifier(c->m_doc, c->m_identifiers[0], one) &&
    LineFromIdentifier(c->m_doc, c->m_identifiers[1], two))
  {
    ON_Arc arc;
    if (!GetArc(one, two, arc))
      return;
    arc.angle.t1 = c->m_value;
    const int segments = 32;
    for (int i = 0; i < segments; i++)
      lines.push_back({ arc.PointAt(c->m_value * i / segments), arc.PointAt(c->m_value * (i + 1) / segments) });
  }
  RhDrawWidgetLines(c->m_doc, lines.data(), (int)lines.size());
}

// Typed connections
static Connection* Create(ConnectionType type) { return new Connection(type); }

static void GetIdentifier(const Connection* c, int i, ON_UUID* id, ON_COMPONENT_INDEX* index)
{
  *id = c->m_identifiers[i].m_object_id;
  *index = c->m_identifiers[i].m_component_index;
}

static void SetIdentifier(Connection* c, int i, const ON_UUID& id, const ON_COMPONENT_INDEX* index)
{
  c->m_identifiers[i].m_object_id = id;
  c->m_identifiers[i].m_component_index = *index;
  c->Changed();
}

static void SetValue(Connection* c, double value)
{
  c->m_value = value;
  c->Changed();
}

#define IDENTIFIER_ACCESSORS(getter, setter, i) \
  CONNECTIONS_C void getter(const Connection* c, ON_UUID* id, ON_COMPONENT_INDEX* index) { GetIdentifier(c, i, id, index); } \
  CONNECTIONS_C void setter(Connection* c, ON_UUID id, const ON_COMPONENT_INDEX* index) { SetIdentifier(c, i, id, index); }

CONNECTIONS_C Connection* CreateLengthConnection() { return Create(ConnectionType::Length); }
IDENTIFIER_ACCESSORS(LengthConnectionGetObjectIdentifier, LengthConnectionSetObjectIdentifier, 0)
CONNECTIONS_C double LengthConnectionGetTargetLength(const Connection* c) { return c->m_value; }
CONNECTIONS_C void LengthConnectionSetTargetLength(Connection* c, double length) { SetValue(c, length); }

CONNECTIONS_C Connection* CreateAngleConnection() { return Create(ConnectionType::Angle); }
IDENTIFIER_ACCESSORS(AngleConnectionGetIdentifierOne, AngleConnectionSetIdentifierOne, 0)
IDENTIFIER_ACCESSORS(AngleConnectionGetIdentifierTwo, AngleConnectionSetIdentifierTwo, 1)
CONNECTIONS_C double AngleConnectionGetTargetAngle(const Connection* c) { return c->m_value; }
CONNECTIONS_C void AngleConnectionSetTargetAngle(Connection* c, double angle) { SetValue(c, angle); }

CONNECTIONS_C Connection* CreateAnchorConnection() { return Create(ConnectionType::Anchor); }
CONNECTIONS_C ON_UUID AnchorConnectionGetObjectId(const Connection* c) { return c->m_identifiers[0].m_object_id; }
CONNECTIONS_C void AnchorConnectionSetObjectId(Connection* c, ON_UUID id)
{
  c->m_identifiers[0].m_object_id = id;
  c->Changed();
}

CONNECTIONS_C Connection* CreateEqualLengthConnection() { return Create(ConnectionType::EqualLength); }
IDENTIFIER_ACCESSORS(EqualLengthConnectionGetIdentifierOne, EqualLengthConnectionSetIdentifierOne, 0)
IDENTIFIER_ACCESSORS(EqualLengthConnectionGetIdentifierTwo, EqualLengthConnectionSetIdentifierTwo, 1)

CONNECTIONS_C Connection* CreateEqualAngleConnection() { return Create(ConnectionType::EqualAngle); }
IDENTIFIER_ACCESSORS(EqualAngleConnectionGetAngleOneIdentifierOne, EqualAngleConnectionSetAngleOneIdentifierOne, 0)
IDENTIFIER_ACCESSORS(EqualAngleConnectionGetAngleOneIdentifierTwo, EqualAngleConnectionSetAngleOneIdentifierTwo, 1)
IDENTIFIER_ACCESSORS(EqualAngleConnectionGetAngleTwoIdentifierOne, EqualAngleConnectionSetAngleTwoIdentifierOne, 2)
IDENTIFIER_ACCESSORS(EqualAngleConnectionGetAngleTwoIdentifierTwo, EqualAngleConnectionSetAngleTwoIdentifierTwo, 3)

CONNECTIONS_C Connection* CreateTangentArcConnection() { return Create(ConnectionType::TangentArc); }
IDENTIFIER_ACCESSORS(TangentArcConnectionGetLineOneIdentifier, TangentArcConnectionSetLineOneIdentifier, 0)
IDENTIFIER_ACCESSORS(TangentArcConnectionGetLineTwoIdentifier, TangentArcConnectionSetLineTwoIdentifier, 1)
IDENTIFIER_ACCESSORS(TangentArcConnectionGetArcIdentifier, TangentArcConnectionSetArcIdentifier, 2)

CONNECTIONS_C Connection* CreateCollinearConnection() { return Create(ConnectionType::Collinear); }
IDENTIFIER_ACCESSORS(CollinearConnectionGetIdentifierOne, CollinearConnectionSetIdentifierOne, 0)
IDENTIFIER_ACCESSORS(CollinearConnectionGetIdentifierTwo, CollinearConnectionSetIdentifierTwo, 1)

CONNECTIONS_C Connection* CreateLengthRatioConnection() { return Create(ConnectionType::LengthRatio); }
IDENTIFIER_ACCESSORS(LengthRatioConnectionGetIdentifierOne, LengthRatioConnectionSetIdentifierOne, 0)
IDENTIFIER_ACCESSORS(LengthRatioConnectionGetIdentifierTwo, LengthRatioConnectionSetIdentifierTwo, 1)
CONNECTIONS_C double LengthRatioConnectionGetLengthRatio(const Connection* c) { return c->m_value; }
CONNECTIONS_C void LengthRatioConnectionSetLengthRatio(Connection* c, double ratio) { SetValue(c, ratio); }

CONNECTIONS_C Connection* CreateParallelConnection() { return Create(ConnectionType::Parallel); }
IDENTIFIER_ACCESSORS(ParallelConnectionGetIdentifierOne, ParallelConnectionSetIdentifierOne, 0)
IDENTIFIER_ACCESSORS(ParallelConnectionGetIdentifierTwo, ParallelConnectionSetIdentifierTwo, 1)

CONNECTIONS_C Connection* CreatePerpendicularConnection() { return Create(ConnectionType::Perpendicular); }
IDENTIFIER_ACCESSORS(PerpendicularConnectionGetIdentifierOne, PerpendicularConnectionSetIdentifierOne, 0)
IDENTIFIER_ACCESSORS(PerpendicularConnectionGetIdentifierTwo, PerpendicularConnectionSetIdentifierTwo, 1)

CONNECTIONS_C Connection* CreateOnLineConnection() { return Create(ConnectionType::OnLine); }
IDENTIFIER_ACCESSORS(OnLineConnectionGetIdentifier, OnLineConnectionSetIdentifier, 0)
CONNECTIONS_C void OnLineConnectionGetLine(const Connection* c, ON_Line* line) { *line = c->m_line; }
CONNECTIONS_C void OnLineConnectionSetLine(Connection* c, const ON_Line* line)
{
  c->m_line = *line;
  c->Changed();
}

// Geometry helpers
CONNECTIONS_C bool GetArc(const ON_Line* lineOne, const ON_Line* lineTwo, ON_Arc* arc) { return GetArc(*lineOne, *lineTwo, *arc); }
CONNECTIONS_C bool ValidTangentArc(const ON_Line* lineOne, const ON_Line* lineTwo, const ON_Arc* arc) { return ValidTangentArc(*lineOne, *lineTwo, *arc); }

CONNECTIONS_C ON_Geometry* CurveFromPolyCurveComponentIndex(const ON_Geometry* polyCurve, const ON_COMPONENT_INDEX* index)
{
  return polyCurve ? polyCurve->SegmentCopy(index->m_index) : nullptr;
}

// Identifier arrays
CONNECTIONS_C std::vector<ConnectionObjectIdentifier>* NewIdentifierArray() { return new std::vector<ConnectionObjectIdentifier>(); }
CONNECTIONS_C int IdentifierArrayCount(const std::vector<ConnectionObjectIdentifier>* a) { return (int)a->size(); }
CONNECTIONS_C void IdentifierArrayAt(const std::vector<ConnectionObjectIdentifier>* a, int i, ON_UUID* id, ON_COMPONENT_INDEX* index)
{
  *id = (*a)[i].m_object_id;
  *index = (*a)[i].m_component_index;
}
CONNECTIONS_C void DeleteIdentifierArray(std::vector<ConnectionObjectIdentifier>* a) { delete a; }
