# Example steps for the host stand-in: draw a square in a group, start the renderer, switch live updates off
# and camera sync on (the toolbar's first, second and third buttons).
model = Sketchup.active_model
group = model.entities.add_group
face = group.entities.add_face([0, 0, 0], [100, 0, 0], [100, 100, 0], [0, 100, 0])
SketchupHost.click('Eltador', 0)
SketchupHost.click('Eltador', 1)
SketchupHost.click('Eltador', 2)
