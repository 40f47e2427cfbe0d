# Steps for the host stand-in: a component with a face, one instance of it selected, and the right
# click's "save as external document" (the plug-in asks the renderer's UI for the file).
model = Sketchup.active_model
chair = model.definitions.add('Chair')
chair.entities.add_face([0, 0, 0], [10, 0, 0], [10, 20, 0])
model.selection.add(model.entities.add_instance(chair, Geom::Transformation.new))
SketchupHost.context_menu.items.find { |item| item.menu_text == 'Save as external document' }.invoke
