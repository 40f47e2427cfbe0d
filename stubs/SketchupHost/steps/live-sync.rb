# Example steps for the host stand-in's live sync: a group and two instances of one component, one
# on a layer; start the renderer, then move an instance in one operation, undo it, and hide the layer.
model = Sketchup.active_model
walls = model.layers.add('Walls')
group = model.entities.add_group
group.entities.add_face([0, 0, 0], [100, 0, 0], [100, 100, 0], [0, 100, 0]).material = model.materials.add('Brick')
chair = model.definitions.add('Chair')
chair.entities.add_face([0, 0, 0], [10, 0, 0], [10, 10, 0], [0, 10, 0]).layer = walls
first = model.entities.add_instance(chair, Geom::Transformation.new([1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 39.37, 0, 0, 1]))
model.entities.add_instance(chair, Geom::Transformation.new([1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 78.74, 1]))
SketchupHost.click('Eltador', 0)
model.start_operation('Move')
first.transformation = [1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 78.74, 0, 0, 1]
model.commit_operation
Sketchup.undo
model.start_operation('Hide')
walls.visible = false
model.commit_operation
