// The native core of ConnectionsUI: connections, their per-document store and geometry helpers.
#pragma once
#include "RhinoCore.h"

#define CONNECTIONS_C extern "C" RH_EXPORT

struct ConnectionObjectIdentifier
{
  ON_UUID m_object_id = ON_nil_uuid;
  ON_COMPONENT_INDEX m_component_index = { ON_COMPONENT_INDEX::invalid_type, -1 };
};

enum class ConnectionType { Length, Angle, Anchor, EqualLength, EqualAngle, TangentArc, Collinear, LengthRatio, Parallel, Perpendicular, OnLine };

class Connections;

class Connection
{
public:
  explicit Connection(ConnectionType type);
  ConnectionType m_type;
  ON_UUID m_id;
  unsigned int m_doc = 0;
  ON_wString m_name;
  Connections* m_owner = nullptr;
  // Identifiers in the order of the typed accessors (Anchor: the point object).
  ConnectionObjectIdentifier m_identifiers[4];
  double m_value = 0.0; // target length, target angle or length ratio
  ON_Line m_line = {};  // On Line: the line to stay on
  int IdentifierCount() const;
  const ON_UUID& TypeId() const;
  ON_wString TypeName() const;
  void Changed();
};

class Connections
{
public:
  unsigned int m_doc = 0;
  std::vector<Connection*> m_connections;
  std::map<int, int> m_counters; // per type: connections named so far
  static Connections* FromDoc(unsigned int doc, bool create = true);
};

// Geometry helpers shared with the solver
bool GetArc(const ON_Line& lineOne, const ON_Line& lineTwo, ON_Arc& arc);
bool ValidTangentArc(const ON_Line& lineOne, const ON_Line& lineTwo, const ON_Arc& arc);
bool OrientAwayFromMeeting(ON_Line& lineOne, ON_Line& lineTwo);
bool LineFromIdentifier(unsigned int doc, const ConnectionObjectIdentifier& identifier, ON_Line& line);
// Points closer than the model's absolute tolerance touch.
const double ConnectionTolerance = 0.001;
bool Touches(const ON_3dPoint& a, const ON_3dPoint& b);
