// Stand-in for the CAD host's C++ SDK: geometry objects, strings, parameter lists, DIBs
// and the host services that the managed RhinoCommon stand-in fills with delegates.
#include "RhinoCore.h"
#include <random>

const ON_UUID ON_nil_uuid = {};

ON_UUID ON_CreateUuid()
{
  static std::mt19937_64 rng(std::random_device{}());
  ON_UUID id;
  unsigned long long a = rng(), b = rng();
  memcpy(&id, &a, 8);
  memcpy(((unsigned char*)&id) + 8, &b, 8);
  id.Data3 = (unsigned short)((id.Data3 & 0x0FFF) | 0x4000);
  id.Data4[0] = (unsigned char)((id.Data4[0] & 0x3F) | 0x80);
  return id;
}

ON_Geometry* ON_Geometry::FromLine(const ON_Line& l)
{
  return new ON_Geometry(line_curve, { l.from.x, l.from.y, l.from.z, l.to.x, l.to.y, l.to.z });
}

ON_Geometry* ON_Geometry::FromArc(const ON_Arc& a)
{
  std::vector<double> d(15);
  memcpy(d.data(), &a, sizeof(ON_Arc));
  return new ON_Geometry(arc_curve, d);
}

bool ON_Geometry::GetPoint(ON_3dPoint& p) const
{
  if (m_type != point || m_data.size() != 3)
    return false;
  p = { m_data[0], m_data[1], m_data[2] };
  return true;
}

bool ON_Geometry::GetArc(ON_Arc& a) const
{
  if (m_type != arc_curve || m_data.size() != 15)
    return false;
  memcpy(&a, m_data.data(), sizeof(ON_Arc));
  return true;
}

bool ON_Geometry::GetPolyline(std::vector<ON_3dPoint>& pts) const
{
  if ((m_type != polyline_curve && m_type != line_curve) || m_data.size() % 3)
    return false;
  pts.resize(m_data.size() / 3);
  memcpy(pts.data(), m_data.data(), m_data.size() * sizeof(double));
  return pts.size() >= 2;
}

int ON_Geometry::SegmentCount() const
{
  return m_type == poly_curve && !m_data.empty() ? (int)m_data[0] : 0;
}

ON_Geometry* ON_Geometry::SegmentCopy(int index) const
{
  if (index < 0 || index >= SegmentCount())
    return nullptr;
  size_t at = 1;
  for (int i = 0; i < index; i++)
    at += 2 + (size_t)m_data[at + 1];
  auto size = (size_t)m_data[at + 1];
  return new ON_Geometry((int)m_data[at], std::vector<double>(m_data.begin() + at + 2, m_data.begin() + at + 2 + size));
}

void ON_NamedParameters::Set(const char16_t* name, int kind, const void* bytes, int count)
{
  auto p = (const unsigned char*)bytes;
  m_values[name] = { kind, std::vector<unsigned char>(p, p + count) };
}

int ON_NamedParameters::Get(const char16_t* name, int kind, void* bytes, int capacity) const
{
  auto it = m_values.find(name);
  if (it == m_values.end() || it->second.first != kind)
    return -1;
  auto& v = it->second.second;
  if (bytes)
    memcpy(bytes, v.data(), std::min((int)v.size(), capacity));
  return (int)v.size();
}

bool ON_NamedParameters::GetString(const char16_t* name, ON_wString& s) const
{
  int n = Get(name, string, nullptr, 0);
  if (n < 0)
    return false;
  s.m_s.assign(n / 2, u'\0');
  Get(name, string, &s.m_s[0], n);
  return true;
}

// A geometry array value: count, then per geometry: size, type, doubles.
void ON_NamedParameters::SetGeometry(const char16_t* name, const ON_Geometry& g)
{
  std::vector<double> d = { 1, (double)g.m_data.size() + 1, (double)g.m_type };
  d.insert(d.end(), g.m_data.begin(), g.m_data.end());
  Set(name, geometry, d.data(), (int)(d.size() * sizeof(double)));
}

ON_Geometry* ON_NamedParameters::GetGeometry(const char16_t* name) const
{
  int n = Get(name, geometry, nullptr, 0);
  if (n < (int)(3 * sizeof(double)))
    return nullptr;
  std::vector<double> d(n / sizeof(double));
  Get(name, geometry, d.data(), n);
  if (d[0] < 1)
    return nullptr;
  return new ON_Geometry((int)d[2], std::vector<double>(d.begin() + 3, d.begin() + 2 + (size_t)d[1]));
}

// Host services
typedef int (*RunNamedCallbackProc)(const char16_t* name, ON_NamedParameters* params);
typedef ON_Geometry* (*GetObjectGeometryProc)(unsigned int doc, const ON_UUID* id);
typedef int (*ReplaceObjectGeometryProc)(unsigned int doc, const ON_UUID* id, const ON_Geometry* geometry);
typedef void (*RedrawProc)(unsigned int doc);
typedef void (*DrawWidgetLinesProc)(unsigned int doc, const ON_Line* lines, int count);

static RunNamedCallbackProc g_runNamedCallback;
static GetObjectGeometryProc g_getObjectGeometry;
static ReplaceObjectGeometryProc g_replaceObjectGeometry;
static RedrawProc g_redraw;
static DrawWidgetLinesProc g_drawWidgetLines;
static std::vector<RhObjectDeletedProc> g_deletedWatchers;

bool RhRunNamedCallback(const char16_t* name, ON_NamedParameters& params)
{
  return g_runNamedCallback && g_runNamedCallback(name, &params) != 0;
}

ON_Geometry* RhGetObjectGeometry(unsigned int doc, const ON_UUID& id)
{
  return g_getObjectGeometry ? g_getObjectGeometry(doc, &id) : nullptr;
}

bool RhReplaceObjectGeometry(unsigned int doc, const ON_UUID& id, const ON_Geometry& geometry)
{
  return g_replaceObjectGeometry && g_replaceObjectGeometry(doc, &id, &geometry) != 0;
}

void RhRedraw(unsigned int doc)
{
  if (g_redraw)
    g_redraw(doc);
}

void RhDrawWidgetLines(unsigned int doc, const ON_Line* lines, int count)
{
  if (g_drawWidgetLines)
    g_drawWidgetLines(doc, lines, count);
}

CRhinoDib* RhSvgToDib(const ON_wString&, int width, int height)
{
  return width > 0 && height > 0 ? new CRhinoDib(width, height) : nullptr;
}

void RhAddObjectDeletedWatcher(RhObjectDeletedProc proc)
{
  g_deletedWatchers.push_back(proc);
}

// Exports for the managed host
RH_C void RhSetHostServices(RunNamedCallbackProc run, GetObjectGeometryProc get, ReplaceObjectGeometryProc replace,
  RedrawProc redraw, DrawWidgetLinesProc widgets)
{
  g_runNamedCallback = run;
  g_getObjectGeometry = get;
  g_replaceObjectGeometry = replace;
  g_redraw = redraw;
  g_drawWidgetLines = widgets;
}

RH_C void RhObjectDeleted(unsigned int doc, const ON_UUID* id)
{
  for (auto proc : g_deletedWatchers)
    proc(doc, *id);
}

RH_C ON_wString* ON_wString_New(const char16_t* s) { return new ON_wString(s); }
RH_C void ON_wString_Delete(ON_wString* s) { delete s; }
RH_C const char16_t* ON_wString_Get(const ON_wString* s, int* length) { *length = s->Length(); return s->Array(); }

RH_C ON_NamedParameters* ON_NamedParameters_New() { return new ON_NamedParameters(); }
RH_C void ON_NamedParameters_Delete(ON_NamedParameters* p) { delete p; }
RH_C void ON_NamedParameters_Set(ON_NamedParameters* p, const char16_t* name, int kind, const void* bytes, int count) { p->Set(name, kind, bytes, count); }
RH_C int ON_NamedParameters_Get(const ON_NamedParameters* p, const char16_t* name, int kind, void* bytes, int capacity) { return p->Get(name, kind, bytes, capacity); }

RH_C ON_Geometry* ON_Geometry_New(int type, const double* data, int count) { return new ON_Geometry(type, std::vector<double>(data, data + count)); }
RH_C void ON_Geometry_Delete(ON_Geometry* g) { delete g; }
RH_C int ON_Geometry_Get(const ON_Geometry* g, int* type, double* data, int capacity)
{
  *type = g->m_type;
  if (data)
    memcpy(data, g->m_data.data(), std::min((int)g->m_data.size(), capacity) * sizeof(double));
  return (int)g->m_data.size();
}

RH_C void CRhinoDib_Get(const CRhinoDib* dib, int* width, int* height, const unsigned char** bits)
{
  *width = dib->m_width;
  *height = dib->m_height;
  *bits = dib->m_bits.data();
}
RH_C void CRhinoDib_Delete(CRhinoDib* dib) { delete dib; }
