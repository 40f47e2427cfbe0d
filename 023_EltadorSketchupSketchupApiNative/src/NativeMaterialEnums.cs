/*
 * The host C API's material workflow and normal-map style have the values of the API's own
 * WorkflowType and NormalStyle (0 classic / OpenGL, 1 PBR / DirectX), so they are those enums.
 */
global using SUMaterialWorkflow = Eltador.Sketchup.SketchupApi.Sketchup.WorkflowType;
global using SUMaterialNormalMapStyle = Eltador.Sketchup.SketchupApi.Sketchup.NormalStyle;
