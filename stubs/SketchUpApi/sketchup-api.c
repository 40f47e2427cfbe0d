/*
 * Stand-in for the CAD host's C SDK (the "SketchUpAPI" library that 021/023's NativeImpl imports):
 * only the functions the off-line model loading and the export of a model file (its faces, meshes,
 * materials and instances) call, over a plain text model file of this stand-in's own. One line per
 * item, '#' starts a comment:
 *   material <name> <r> <g> <b> <a>
 *   definition <name>            (the faces and instances after it belong to this definition)
 *   face <material|-> x y z ...  (its corner points of a convex polygon; "-" for no material)
 *   instance <definition> t0 ... t15  (its transformation's 16 values, column by column)
 * Every element lies on the model's one layer, Layer0, visible and in no folder; nothing is hidden
 * and nothing has attribute dictionaries, textures or PBR settings. A face's mesh is a fan of
 * triangles over its corners, with one normal and its corners' plane coordinates as texture
 * coordinates. Every handle is a pointer to one node; the To* conversions hand the same pointer on,
 * and a face's mesh helper is the face itself. Names are ASCII.
 */
#include <math.h>
#include <stdbool.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

enum { OK = 0, NULL_INPUT = 1, INVALID_INPUT = 2, GENERIC = 6, SERIALIZATION = 7, NO_DATA = 9 };
enum { MAX_ITEMS = 256 };

typedef struct node node;
typedef struct { node *faces[MAX_ITEMS]; int64_t num_faces; node *instances[MAX_ITEMS]; int64_t num_instances; } entities;
struct node {
  int32_t id;
  char name[128];
  unsigned char rgba[4];
  node *material, *layer, *definition;
  double *points; int64_t num_points;
  double min[3], max[3];
  double transform[16];
  entities entities;
};
typedef struct {
  entities entities;
  node layer;
  node *materials[MAX_ITEMS]; int64_t num_materials;
  node *definitions[MAX_ITEMS]; int64_t num_definitions;
  node *instances[MAX_ITEMS]; int64_t num_instances;
  int32_t next_id;
} model;
typedef struct { char *text; } string;
typedef struct { int32_t snap_to; bool cuts_opening, always_face_camera, shadows_face_sun; int64_t no_scale_mask; } behavior;

static node *new_node(model *m, const char *name) {
  node *n = calloc(1, sizeof(node));
  n->id = ++m->next_id;
  n->layer = &m->layer;
  snprintf(n->name, sizeof n->name, "%s", name);
  return n;
}

static node *find(node **nodes, int64_t count, const char *name) {
  for (int64_t i = 0; i < count; i++)
    if (!strcmp(nodes[i]->name, name)) return nodes[i];
  return NULL;
}

void SUInitialize(void) {}

int SUModelRelease(model **m);

int SUModelCreateFromFile(model **out, const char *path) {
  FILE *f = fopen(path, "r");
  if (!f) return NO_DATA;
  model *m = calloc(1, sizeof(model));
  snprintf(m->layer.name, sizeof m->layer.name, "Layer0");
  m->layer.id = ++m->next_id;
  entities *target = &m->entities;
  char line[4096], word[128];
  while (fgets(line, sizeof line, f)) {
    int used = 0;
    if (sscanf(line, " %127s %n", word, &used) != 1 || word[0] == '#') continue;
    char *rest = line + used;
    char name[128];
    if (!strcmp(word, "material") && m->num_materials < MAX_ITEMS) {
      unsigned r, g, b, a;
      if (sscanf(rest, "%127s %u %u %u %u", name, &r, &g, &b, &a) != 5) { fclose(f); return SERIALIZATION; }
      node *mat = new_node(m, name);
      mat->rgba[0] = r; mat->rgba[1] = g; mat->rgba[2] = b; mat->rgba[3] = a;
      m->materials[m->num_materials++] = mat;
    } else if (!strcmp(word, "definition") && m->num_definitions < MAX_ITEMS) {
      if (sscanf(rest, "%127s", name) != 1) { fclose(f); return SERIALIZATION; }
      node *def = new_node(m, name);
      m->definitions[m->num_definitions++] = def;
      target = &def->entities;
    } else if (!strcmp(word, "face") && target->num_faces < MAX_ITEMS) {
      if (sscanf(rest, "%127s %n", name, &used) != 1) { fclose(f); return SERIALIZATION; }
      node *face = new_node(m, "");
      face->material = find(m->materials, m->num_materials, name);
      char *p = rest + used, *end;
      face->points = malloc(sizeof line / 2 * sizeof(double));
      for (int k = 0; k < (int)(sizeof line / 2); k++) {
        double v = strtod(p, &end);
        if (end == p) break;
        p = end;
        face->points[k] = v;
        face->num_points = (k + 1) / 3;
        if (k < 3 || v < face->min[k % 3]) face->min[k % 3] = v;
        if (k < 3 || v > face->max[k % 3]) face->max[k % 3] = v;
      }
      face->points = realloc(face->points, (3 * face->num_points + 1) * sizeof(double));
      target->faces[target->num_faces++] = face;
    } else if (!strcmp(word, "instance") && target->num_instances < MAX_ITEMS && m->num_instances < MAX_ITEMS) {
      node *instance = new_node(m, "");
      double *t = instance->transform;
      if (sscanf(rest, "%127s %lf %lf %lf %lf %lf %lf %lf %lf %lf %lf %lf %lf %lf %lf %lf %lf", name, &t[0], &t[1], &t[2], &t[3],
                 &t[4], &t[5], &t[6], &t[7], &t[8], &t[9], &t[10], &t[11], &t[12], &t[13], &t[14], &t[15]) != 17) {
        free(instance); fclose(f); return SERIALIZATION;
      }
      snprintf(instance->name, sizeof instance->name, "%s", name);   /* the definition's name until the file is read */
      m->instances[m->num_instances++] = instance;
      target->instances[target->num_instances++] = instance;
    } else { fclose(f); return SERIALIZATION; }
  }
  fclose(f);
  for (int64_t i = 0; i < m->num_instances; i++) {
    node *instance = m->instances[i];
    instance->definition = find(m->definitions, m->num_definitions, instance->name);
    instance->name[0] = 0;
    if (!instance->definition) { SUModelRelease(&m); return SERIALIZATION; }
  }
  *out = m;
  return OK;
}

int SUModelRelease(model **m) {
  if (!m || !*m) return NULL_INPUT;
  for (int64_t i = 0; i < (*m)->num_materials; i++) free((*m)->materials[i]);
  for (int64_t i = 0; i < (*m)->num_definitions; i++) {
    for (int64_t j = 0; j < (*m)->definitions[i]->entities.num_faces; j++) free((*m)->definitions[i]->entities.faces[j]->points), free((*m)->definitions[i]->entities.faces[j]);
    free((*m)->definitions[i]);
  }
  for (int64_t j = 0; j < (*m)->entities.num_faces; j++) free((*m)->entities.faces[j]->points), free((*m)->entities.faces[j]);
  for (int64_t i = 0; i < (*m)->num_instances; i++) free((*m)->instances[i]);
  free(*m);
  *m = NULL;
  return OK;
}

static int copy_out(node **from, int64_t have, int64_t len, node **to, int64_t *count) {
  if (!to || !count) return NULL_INPUT;
  *count = have < len ? have : len;
  memcpy(to, from, *count * sizeof(node *));
  return OK;
}

int SUModelGetEntities(model *m, entities **out) { *out = &m->entities; return OK; }
int SUModelGetNumMaterials(model *m, int64_t *count) { *count = m->num_materials; return OK; }
int SUModelGetMaterials(model *m, int64_t len, node **out, int64_t *count) { return copy_out(m->materials, m->num_materials, len, out, count); }
int SUModelGetNumComponentDefinitions(model *m, int64_t *count) { *count = m->num_definitions; return OK; }
int SUModelGetComponentDefinitions(model *m, int64_t len, node **out, int64_t *count) { return copy_out(m->definitions, m->num_definitions, len, out, count); }
int SUModelGetLayers(model *m, int64_t len, node **out, int64_t *count) { node *l = &m->layer; return copy_out(&l, 1, len, out, count); }
int SUModelGetNumScenes(model *m, int64_t *count) { *count = 0; return OK; }
int SUModelGetScenes(model *m, int64_t len, node **out, int64_t *count) { *count = 0; return OK; }

int SUEntitiesGetNumFaces(entities *e, int64_t *count) { *count = e->num_faces; return OK; }
int SUEntitiesGetFaces(entities *e, int64_t len, node **out, int64_t *count) { return copy_out(e->faces, e->num_faces, len, out, count); }
int SUEntitiesGetNumGroups(entities *e, int64_t *count) { *count = 0; return OK; }
int SUEntitiesGetGroups(entities *e, int64_t len, node **out, int64_t *count) { *count = 0; return OK; }
int SUEntitiesGetNumInstances(entities *e, int64_t *count) { *count = e->num_instances; return OK; }
int SUEntitiesGetInstances(entities *e, int64_t len, node **out, int64_t *count) { return copy_out(e->instances, e->num_instances, len, out, count); }

static void grow(double box[6], bool *have, const double p[3]) {
  for (int k = 0; k < 3; k++) {
    if (!*have || p[k] < box[k]) box[k] = p[k];
    if (!*have || p[k] > box[3 + k]) box[3 + k] = p[k];
  }
  *have = true;
}
/* The box of the faces and of each instance's definition box's corners, transformed. */
static bool bounds(entities *e, double box[6]) {
  bool have = false;
  for (int64_t i = 0; i < e->num_faces; i++) { grow(box, &have, e->faces[i]->min); grow(box, &have, e->faces[i]->max); }
  for (int64_t i = 0; i < e->num_instances; i++) {
    double inner[6], *t = e->instances[i]->transform;
    if (!bounds(&e->instances[i]->definition->entities, inner)) continue;
    for (int c = 0; c < 8; c++) {
      double p[3] = { inner[c & 1 ? 3 : 0], inner[c & 2 ? 4 : 1], inner[c & 4 ? 5 : 2] }, q[3];
      double w = t[3] * p[0] + t[7] * p[1] + t[11] * p[2] + t[15];
      for (int k = 0; k < 3; k++) q[k] = (t[k] * p[0] + t[4 + k] * p[1] + t[8 + k] * p[2] + t[12 + k]) / w;
      grow(box, &have, q);
    }
  }
  return have;
}
int SUEntitiesGetBoundingBox(entities *e, double box[6]) { return bounds(e, box) ? OK : NO_DATA; }

node *SUFaceToDrawingElement(node *n) { return n; }
node *SUComponentDefinitionToDrawingElement(node *n) { return n; }
node *SUComponentInstanceToDrawingElement(node *n) { return n; }
node *SUDrawingElementToEntity(node *n) { return n; }
node *SUMaterialToEntity(node *n) { return n; }
node *SULayerToEntity(node *n) { return n; }
int SUEntityGetID(node *n, int32_t *id) { if (!n) return INVALID_INPUT; *id = n->id; return OK; }
int SUEntityGetPersistentID(node *n, int64_t *id) { if (!n) return INVALID_INPUT; *id = n->id; return OK; }
int SUEntityGetNumAttributeDictionaries(node *n, int64_t *count) { *count = 0; return OK; }
int SUEntityGetAttributeDictionaries(node *n, int64_t len, node **out, int64_t *count) { *count = 0; return OK; }
int SUDrawingElementGetMaterial(node *n, node **out) { *out = n->material; return n->material ? OK : NO_DATA; }
int SUDrawingElementGetLayer(node *n, node **out) { *out = n->layer; return n->layer ? OK : NO_DATA; }
int SUDrawingElementGetHidden(node *n, bool *hidden) { *hidden = false; return OK; }
int SULayerGetVisibility(node *n, bool *visible) { *visible = true; return OK; }
int SULayerGetParentLayerFolder(node *n, node **out) { *out = NULL; return NO_DATA; }
int SUFaceGetBackMaterial(node *n, node **out) { *out = NULL; return NO_DATA; }
int SUComponentDefinitionGetEntities(node *n, entities **out) { *out = &n->entities; return OK; }
int SUComponentDefinitionGetBehavior(node *n, behavior *out) { memset(out, 0, sizeof *out); return OK; }
int SUComponentInstanceGetDefinition(node *n, node **out) { *out = n->definition; return OK; }
int SUComponentInstanceGetTransform(node *n, double transform[16]) { memcpy(transform, n->transform, sizeof n->transform); return OK; }

static int set_name(string **out, const char *name) {
  if (!out || !*out) return NULL_INPUT;
  free((*out)->text);
  (*out)->text = strdup(name);
  return OK;
}
int SUComponentDefinitionGetName(node *n, string **out) { return set_name(out, n->name); }
int SUComponentInstanceGetName(node *n, string **out) { return set_name(out, n->name); }
int SUMaterialGetName(node *n, string **out) { return set_name(out, n->name); }
int SULayerGetName(node *n, string **out) { return set_name(out, n->name); }
int SUMaterialGetColor(node *n, unsigned char rgba[4]) { memcpy(rgba, n->rgba, 4); return OK; }
int SUMaterialGetOpacity(node *n, double *alpha) { *alpha = n->rgba[3] / 255.0; return OK; }
int SUMaterialGetTexture(node *n, node **out) { *out = NULL; return NO_DATA; }
int SUMaterialIsMetalnessEnabled(node *n, bool *enabled) { *enabled = false; return OK; }
int SUMaterialIsRoughnessEnabled(node *n, bool *enabled) { *enabled = false; return OK; }
int SUMaterialIsNormalEnabled(node *n, bool *enabled) { *enabled = false; return OK; }

/* The face's plane: its normal (Newell's) and two axes in it, the first level (across the z axis). */
static void plane(node *face, double normal[3], double u[3], double v[3]) {
  double *p = face->points, length;
  normal[0] = normal[1] = normal[2] = 0;
  for (int64_t i = 0; i < face->num_points; i++) {
    double *a = p + 3 * i, *b = p + 3 * ((i + 1) % face->num_points);
    normal[0] += (a[1] - b[1]) * (a[2] + b[2]);
    normal[1] += (a[2] - b[2]) * (a[0] + b[0]);
    normal[2] += (a[0] - b[0]) * (a[1] + b[1]);
  }
  length = sqrt(normal[0] * normal[0] + normal[1] * normal[1] + normal[2] * normal[2]);
  for (int k = 0; k < 3; k++) normal[k] = length > 0 ? normal[k] / length : 0;
  length = sqrt(normal[0] * normal[0] + normal[1] * normal[1]);
  u[0] = length > 1e-9 ? -normal[1] / length : 1; u[1] = length > 1e-9 ? normal[0] / length : 0; u[2] = 0;
  v[0] = normal[1] * u[2] - normal[2] * u[1]; v[1] = normal[2] * u[0] - normal[0] * u[2]; v[2] = normal[0] * u[1] - normal[1] * u[0];
}
int SUMeshHelperCreate(node **out, node *face) { *out = face; return OK; }
int SUMeshHelperGetNumVertices(node *n, int64_t *count) { *count = n->num_points; return OK; }
int SUMeshHelperGetNumTriangles(node *n, int64_t *count) { *count = n->num_points > 2 ? n->num_points - 2 : 0; return OK; }
int SUMeshHelperGetVertexIndices(node *n, int64_t len, int64_t *out, int64_t *count) {
  for (*count = 0; *count + 3 <= len && *count / 3 + 2 < n->num_points; *count += 3) {
    out[*count] = 0; out[*count + 1] = *count / 3 + 1; out[*count + 2] = *count / 3 + 2;
  }
  return OK;
}
int SUMeshHelperGetVertices(node *n, int64_t len, double (*out)[3], int64_t *count) {
  *count = n->num_points < len ? n->num_points : len;
  memcpy(out, n->points, *count * sizeof *out);
  return OK;
}
int SUMeshHelperGetNormals(node *n, int64_t len, double (*out)[3], int64_t *count) {
  double normal[3], u[3], v[3];
  plane(n, normal, u, v);
  for (*count = 0; *count < len && *count < n->num_points; (*count)++) memcpy(out[*count], normal, sizeof normal);
  return OK;
}
static int stq(node *n, int64_t len, double (*out)[3], int64_t *count) {
  double normal[3], u[3], v[3];
  plane(n, normal, u, v);
  for (*count = 0; *count < len && *count < n->num_points; (*count)++) {
    double *p = n->points + 3 * *count;
    out[*count][0] = p[0] * u[0] + p[1] * u[1] + p[2] * u[2];
    out[*count][1] = p[0] * v[0] + p[1] * v[1] + p[2] * v[2];
    out[*count][2] = 1;
  }
  return OK;
}
int SUMeshHelperGetFrontSTQCoords(node *n, int64_t len, double (*out)[3], int64_t *count) { return stq(n, len, out, count); }
int SUMeshHelperGetBackSTQCoords(node *n, int64_t len, double (*out)[3], int64_t *count) { return stq(n, len, out, count); }

int SUStringCreate(string **out) { *out = calloc(1, sizeof(string)); (*out)->text = strdup(""); return OK; }
int SUStringCreateFromUTF16(string **out, const uint16_t *chars) {
  size_t n = 0;
  while (chars[n]) n++;
  *out = calloc(1, sizeof(string));
  (*out)->text = calloc(n + 1, 1);
  for (size_t i = 0; i < n; i++) (*out)->text[i] = (char)chars[i];
  return OK;
}
int SUStringRelease(string **s) {
  if (!s || !*s) return NULL_INPUT;
  free((*s)->text); free(*s); *s = NULL;
  return OK;
}
int SUStringGetUTF16Length(string *s, int64_t *length) { *length = (int64_t)strlen(s->text); return OK; }
int SUStringGetUTF16(string *s, int64_t len, uint16_t *out, int64_t *copied) {
  int64_t n = (int64_t)strlen(s->text);
  if (n > len) n = len;
  for (int64_t i = 0; i < n; i++) out[i] = (unsigned char)s->text[i];
  *copied = n;
  return OK;
}
