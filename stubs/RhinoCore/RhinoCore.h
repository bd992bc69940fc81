// Stand-in for the CAD host's C++ SDK (RhinoCore / OpenNURBS): only what the native core
// Connections.rhp calls. Struct layouts match the RhinoCommon stand-in's C# structs.
// Host services are function slots that the managed stand-in fills at start-up.
#pragma once
#include <string>
#include <vector>
#include <map>
#include <cstring>
#include <cmath>

#if defined(_WIN32)
#define RH_EXPORT __declspec(dllexport)
#else
#define RH_EXPORT __attribute__((visibility("default")))
#endif
#define RH_C extern "C" RH_EXPORT

#define ON_PI 3.141592653589793238462643
#define ON_ZERO_TOLERANCE 1.0e-6

struct ON_UUID { unsigned int Data1; unsigned short Data2, Data3; unsigned char Data4[8]; };
inline bool operator==(const ON_UUID& a, const ON_UUID& b) { return memcmp(&a, &b, sizeof(a)) == 0; }
inline bool operator!=(const ON_UUID& a, const ON_UUID& b) { return !(a == b); }
ON_UUID ON_CreateUuid();
extern const ON_UUID ON_nil_uuid;

struct ON_3dVector
{
  double x, y, z;
  double Length() const { return sqrt(x * x + y * y + z * z); }
  ON_3dVector Unit() const { double l = Length(); return l > 0 ? ON_3dVector{ x / l, y / l, z / l } : ON_3dVector{ 0, 0, 0 }; }
};
struct ON_3dPoint { double x, y, z; double DistanceTo(const ON_3dPoint& p) const; };
inline ON_3dVector operator-(const ON_3dPoint& a, const ON_3dPoint& b) { return { a.x - b.x, a.y - b.y, a.z - b.z }; }
inline ON_3dPoint operator+(const ON_3dPoint& a, const ON_3dVector& v) { return { a.x + v.x, a.y + v.y, a.z + v.z }; }
inline ON_3dVector operator*(double s, const ON_3dVector& v) { return { s * v.x, s * v.y, s * v.z }; }
inline ON_3dVector operator+(const ON_3dVector& a, const ON_3dVector& b) { return { a.x + b.x, a.y + b.y, a.z + b.z }; }
inline ON_3dVector operator-(const ON_3dVector& v) { return { -v.x, -v.y, -v.z }; }
inline double operator*(const ON_3dVector& a, const ON_3dVector& b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
inline ON_3dVector ON_CrossProduct(const ON_3dVector& a, const ON_3dVector& b) { return { a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x }; }
inline double ON_3dPoint::DistanceTo(const ON_3dPoint& p) const { return (p - *this).Length(); }

struct ON_Line
{
  ON_3dPoint from, to;
  ON_3dVector Direction() const { return to - from; }
  double Length() const { return from.DistanceTo(to); }
  ON_Line Reversed() const { return { to, from }; }
};
struct ON_Interval { double t0, t1; };
struct ON_Plane { ON_3dPoint origin; ON_3dVector xaxis, yaxis, zaxis; };
struct ON_Arc
{
  ON_Plane plane; double radius; ON_Interval angle;
  ON_3dPoint PointAt(double t) const { return plane.origin + radius * cos(t) * plane.xaxis + radius * sin(t) * plane.yaxis; }
  ON_3dPoint StartPoint() const { return PointAt(angle.t0); }
  ON_3dPoint EndPoint() const { return PointAt(angle.t1); }
};
struct ON_COMPONENT_INDEX
{
  enum TYPE { invalid_type = 0, polycurve_segment = 31 };
  int m_type; int m_index;
  bool IsSet() const { return m_type != invalid_type; }
};

class ON_wString
{
public:
  ON_wString() {}
  ON_wString(const char16_t* s) : m_s(s ? s : u"") {}
  ON_wString(const char* s) { while (s && *s) m_s.push_back((char16_t)*s++); }
  const char16_t* Array() const { return m_s.c_str(); }
  int Length() const { return (int)m_s.size(); }
  bool IsEmpty() const { return m_s.empty(); }
  ON_wString& operator+=(const ON_wString& o) { m_s += o.m_s; return *this; }
  std::u16string m_s;
};

// Geometry objects: a type code and the doubles that define the shape.
// Point {x,y,z}; LineCurve {line}; ArcCurve {arc}; PolylineCurve {points};
// PolyCurve {count, then per segment: type, size, doubles}; Mesh {nv, xyz..., nf, abcd...}.
class ON_Geometry
{
public:
  enum Type { unknown = 0, point = 1, line_curve = 2, arc_curve = 3, polyline_curve = 4, poly_curve = 5, mesh = 6 };
  ON_Geometry(int type, std::vector<double> data) : m_type(type), m_data(std::move(data)) {}
  static ON_Geometry* FromLine(const ON_Line& l);
  static ON_Geometry* FromArc(const ON_Arc& a);
  bool GetPoint(ON_3dPoint& p) const;
  bool GetArc(ON_Arc& a) const;
  bool GetPolyline(std::vector<ON_3dPoint>& pts) const; // polyline curve or line curve
  int SegmentCount() const;                              // poly curve
  ON_Geometry* SegmentCopy(int index) const;             // poly curve
  int m_type;
  std::vector<double> m_data;
};

// The host's parameter list for named callbacks: named values of a kind.
class ON_NamedParameters
{
public:
  enum Kind { guid = 1, guids = 2, uint = 3, dbl = 4, string = 5, point = 6, line = 7, arc = 8, geometry = 9 };
  void Set(const char16_t* name, int kind, const void* bytes, int count);
  int Get(const char16_t* name, int kind, void* bytes, int capacity) const;
  template <class T> void SetValue(const char16_t* name, int kind, const T& v) { Set(name, kind, &v, sizeof(T)); }
  template <class T> bool GetValue(const char16_t* name, int kind, T& v) const { return Get(name, kind, &v, sizeof(T)) == sizeof(T); }
  void SetGuids(const char16_t* name, const std::vector<ON_UUID>& ids) { Set(name, guids, ids.data(), (int)(ids.size() * sizeof(ON_UUID))); }
  void SetString(const char16_t* name, const ON_wString& s) { Set(name, string, s.Array(), s.Length() * 2); }
  bool GetString(const char16_t* name, ON_wString& s) const;
  void SetGeometry(const char16_t* name, const ON_Geometry& g);
  ON_Geometry* GetGeometry(const char16_t* name) const; // first geometry, caller deletes
private:
  std::map<std::u16string, std::pair<int, std::vector<unsigned char>>> m_values;
};

class CRhinoDib
{
public:
  CRhinoDib(int w, int h) : m_width(w), m_height(h), m_bits((size_t)w * h * 4, 0) {}
  int m_width, m_height;
  std::vector<unsigned char> m_bits; // BGRA rows, top down
};

// Host services (filled by the managed host at start-up)
bool RhRunNamedCallback(const char16_t* name, ON_NamedParameters& params);
ON_Geometry* RhGetObjectGeometry(unsigned int doc, const ON_UUID& id); // caller deletes
bool RhReplaceObjectGeometry(unsigned int doc, const ON_UUID& id, const ON_Geometry& geometry);
void RhRedraw(unsigned int doc);
void RhDrawWidgetLines(unsigned int doc, const ON_Line* lines, int count);
CRhinoDib* RhSvgToDib(const ON_wString& svg, int width, int height); // renderer stand-in: blank DIB
typedef void (*RhObjectDeletedProc)(unsigned int doc, const ON_UUID& id);
void RhAddObjectDeletedWatcher(RhObjectDeletedProc proc);
