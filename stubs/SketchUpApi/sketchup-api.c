/*
 * Stand-in for the CAD host's C SDK (the "SketchUpAPI" library that 021/023's NativeImpl imports):
 * only the functions the off-line model loading calls, over a plain text model file of this
 * stand-in's own. One line per item, '#' starts a comment:
 *   material <name> <r> <g> <b> <a>
 *   definition <name>            (the faces after it belong to this definition)
 *   face <material|-> x y z ...  (its corner points; "-" for no material)
 * Every handle is a pointer to one node; the To* conversions hand the same pointer on.
 * Names are ASCII.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

enum { OK = 0, NULL_INPUT = 1, INVALID_INPUT = 2, GENERIC = 6, SERIALIZATION = 7, NO_DATA = 9 };
enum { MAX_ITEMS = 256 };

typedef struct node node;
typedef struct { node *faces[MAX_ITEMS]; int64_t num_faces; } entities;
struct node {
  int32_t id;
  char name[128];
  unsigned char rgba[4];
  node *material;
  double min[3], max[3];
  entities entities;
};
typedef struct {
  entities entities;
  node layer;
  node *materials[MAX_ITEMS]; int64_t num_materials;
  node *definitions[MAX_ITEMS]; int64_t num_definitions;
  int32_t next_id;
} model;
typedef struct { char *text; } string;

static node *new_node(model *m, const char *name) {
  node *n = calloc(1, sizeof(node));
  n->id = ++m->next_id;
  snprintf(n->name, sizeof n->name, "%s", name);
  return n;
}

void SUInitialize(void) {}

int SUModelCreateFromFile(model **out, const char *path) {
  FILE *f = fopen(path, "r");
  if (!f) return NO_DATA;
  model *m = calloc(1, sizeof(model));
  snprintf(m->layer.name, sizeof m->layer.name, "Layer0");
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
      for (int64_t i = 0; i < m->num_materials; i++)
        if (!strcmp(m->materials[i]->name, name)) face->material = m->materials[i];
      char *p = rest + used, *end;
      for (int k = 0;; k++) {
        double v = strtod(p, &end);
        if (end == p) break;
        p = end;
        if (k < 3 || v < face->min[k % 3]) face->min[k % 3] = v;
        if (k < 3 || v > face->max[k % 3]) face->max[k % 3] = v;
      }
      target->faces[target->num_faces++] = face;
    } else { fclose(f); return SERIALIZATION; }
  }
  fclose(f);
  *out = m;
  return OK;
}

int SUModelRelease(model **m) {
  if (!m || !*m) return NULL_INPUT;
  for (int64_t i = 0; i < (*m)->num_materials; i++) free((*m)->materials[i]);
  for (int64_t i = 0; i < (*m)->num_definitions; i++) {
    for (int64_t j = 0; j < (*m)->definitions[i]->entities.num_faces; j++) free((*m)->definitions[i]->entities.faces[j]);
    free((*m)->definitions[i]);
  }
  for (int64_t j = 0; j < (*m)->entities.num_faces; j++) free((*m)->entities.faces[j]);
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
int SUEntitiesGetNumInstances(entities *e, int64_t *count) { *count = 0; return OK; }
int SUEntitiesGetInstances(entities *e, int64_t len, node **out, int64_t *count) { *count = 0; return OK; }
int SUEntitiesGetBoundingBox(entities *e, double box[6]) {
  if (!e->num_faces) return NO_DATA;
  for (int k = 0; k < 3; k++) { box[k] = e->faces[0]->min[k]; box[3 + k] = e->faces[0]->max[k]; }
  for (int64_t i = 1; i < e->num_faces; i++)
    for (int k = 0; k < 3; k++) {
      if (e->faces[i]->min[k] < box[k]) box[k] = e->faces[i]->min[k];
      if (e->faces[i]->max[k] > box[3 + k]) box[3 + k] = e->faces[i]->max[k];
    }
  return OK;
}

node *SUFaceToDrawingElement(node *n) { return n; }
node *SUComponentDefinitionToDrawingElement(node *n) { return n; }
node *SUDrawingElementToEntity(node *n) { return n; }
node *SUMaterialToEntity(node *n) { return n; }
node *SULayerToEntity(node *n) { return n; }
int SUEntityGetID(node *n, int32_t *id) { *id = n->id; return OK; }
int SUEntityGetPersistentID(node *n, int64_t *id) { *id = n->id; return OK; }
int SUDrawingElementGetMaterial(node *n, node **out) { *out = n->material; return n->material ? OK : NO_DATA; }
int SUFaceGetBackMaterial(node *n, node **out) { *out = NULL; return NO_DATA; }
int SUComponentDefinitionGetEntities(node *n, entities **out) { *out = &n->entities; return OK; }

static int set_name(string **out, const char *name) {
  if (!out || !*out) return NULL_INPUT;
  free((*out)->text);
  (*out)->text = strdup(name);
  return OK;
}
int SUComponentDefinitionGetName(node *n, string **out) { return set_name(out, n->name); }
int SUMaterialGetName(node *n, string **out) { return set_name(out, n->name); }
int SULayerGetName(node *n, string **out) { return set_name(out, n->name); }
int SUMaterialGetColor(node *n, unsigned char rgba[4]) { memcpy(rgba, n->rgba, 4); return OK; }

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
