# Example steps for the host stand-in with --live-link: draw a square in a group with a material and add a page;
# after the live link has started, move the group one metre along x with live updates on.
model = Sketchup.active_model
$group = model.entities.add_group
$group.entities.add_face([0, 0, 0], [100, 0, 0], [100, 100, 0], [0, 100, 0]).material = model.materials.add('Brick')
model.pages.add('Front')
UI.start_timer(1) do
  model.start_operation('Move')
  $group.transformation = [1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 39.37007874015748, 0, 0, 1]
  model.commit_operation
end
