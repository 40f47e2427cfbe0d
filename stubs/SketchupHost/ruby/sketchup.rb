# Stand-in for the CAD host's Ruby API (the Sketchup and UI modules): a real in-memory model that
# fires the observers on its changes, with only the classes and methods the plug-in's wrappers
# call. The host itself (window, renderer, file format) is not rebuilt; SketchupHost at the end
# plays the user and the event loop (clicks, timers, context menus).
require_relative 'geom'

module Sketchup
  # Observers are plain objects answering the event methods they want.
  module Observable
    def observers = (@observers ||= [])

    def add_observer(observer)
      observers << observer unless observers.include?(observer)
      true
    end

    def remove_observer(observer) = !observers.delete(observer).nil?

    def notify(event, *args)
      observers.dup.each { |o| o.__send__(event, *args) if o.respond_to?(event) }
    end
  end

  # Entities and the model carry named attribute dictionaries.
  module Attributes
    def attribute_dictionaries = @attribute_dictionaries

    def attribute_dictionary(name, create = false)
      @attribute_dictionaries ||= AttributeDictionaries.new(model, self) if create
      dictionary = @attribute_dictionaries && @attribute_dictionaries[name]
      dictionary ||= @attribute_dictionaries.add(name) if create
      dictionary
    end
  end

  class Entity
    include Observable
    include Attributes
    @@last_id = 0
    attr_reader :entityID, :model, :persistent_id

    # As the host shows an entity: its class and address, not the whole model it reaches.
    def inspect = "#<#{self.class}:0x#{object_id.to_s(16)}>"

    def initialize(model, parent = nil)
      @model = model
      @parent = parent
      @entityID = (@@last_id += 1)
      @persistent_id = @entityID + 1_000_000
      @deleted = false
    end

    def parent = @parent || @model
    def deleted? = @deleted
    def valid? = !@deleted
    def changed! = notify(:onChangeEntity, self)

    def erase!
      return if @deleted
      @deleted = true
      notify(:onEraseEntity, self)
    end
    # Marks the entity erased and tells its own observers only (what erase_entities and clear! do to each).
    alias_method :mark_erased, :erase!
  end

  class AttributeDictionaries < Entity
    include Enumerable

    def initialize(model, owner)
      super
      @dictionaries = {}
    end

    def [](name) = @dictionaries[name.to_s]
    def add(name) = (@dictionaries[name.to_s] ||= AttributeDictionary.new(model, self, name.to_s))
    def each(&block) = @dictionaries.values.each(&block)
  end

  class AttributeDictionary < Entity
    include Enumerable
    attr_reader :name

    def initialize(model, owner, name)
      super(model, owner)
      @name = name
      @values = {}
    end

    def [](key) = @values[key.to_s]
    def keys = @values.keys
    def each(&block) = @values.each(&block)

    def []=(key, value)
      @values[key.to_s] = value
      changed!
      parent.parent.changed! if parent.parent.respond_to?(:changed!)
    end

    def delete_key(key) = @values.delete(key.to_s).tap { changed! }
  end

  class Drawingelement < Entity
    attr_reader :material

    def layer = @layer || model.layers[0]
    def layer=(layer)
      model.remember(self, :@layer)
      @layer = layer
      changed!
    end

    def material=(material)
      model.remember(self, :@material)
      @material = material.is_a?(String) ? model.materials[material] : material
      changed!
    end

    def hidden? = !!@hidden
    def hidden=(hidden)
      model.remember(self, :@hidden)
      @hidden = hidden
      changed!
    end

    def visible? = !hidden? && layer.visible?
    def visible=(visible)
      self.hidden = !visible
    end

    def bounds = Geom::BoundingBox.new.add(points)
    def points = []

    # An element of an entities collection is erased through it, as erase_entities does: its observers
    # hear of it and the open operation records it for undo.
    def erase!
      entities = parent.entities if parent.respond_to?(:entities)
      entities&.include?(self) ? entities.erase_entities(self) : super
    end

    def changed!
      super
      parent.entities.notify(:onElementModified, parent.entities, self) if parent.respond_to?(:entities)
    end
  end

  class Edge < Drawingelement
    attr_reader :start, :end

    def initialize(model, parent, start_point, end_point)
      super(model, parent)
      @start = start_point
      @end = end_point
      @faces = []
    end

    def points = [@start, @end]
    def faces = @faces.reject(&:deleted?)
    def used_by(face) = @faces << face
  end

  class Face < Drawingelement
    attr_reader :vertices, :edges, :back_material

    def initialize(model, parent, points, edges)
      super(model, parent)
      @vertices = points
      @edges = edges
      edges.each { |e| e.used_by(self) }
    end

    def points = @vertices

    def back_material=(material)
      @back_material = material
      changed!
    end

    # Newell's method, so any planar polygon gives its unit normal.
    def normal
      n = Geom::Vector3d.new
      @vertices.each_with_index do |a, i|
        b = @vertices[(i + 1) % @vertices.size]
        n = Geom::Vector3d.new(n.x + (a.y - b.y) * (a.z + b.z), n.y + (a.z - b.z) * (a.x + b.x), n.z + (a.x - b.x) * (a.y + b.y))
      end
      n.normalize
    end

    # A fan of triangles with the face normal at every point; UVs are the point's coordinates in
    # the face plane divided by the texture size (1 inch without a texture).
    def mesh(_flags = 0)
      origin = @vertices[0]
      u = (@vertices[1] - origin).normalize
      v = normal.cross(u)
      mesh = Geom::PolygonMesh.new(@vertices.size, @vertices.size - 2)
      @vertices.each do |p|
        d = p - origin
        mesh.add_point(p, normal, uv(material, d.dot(u), d.dot(v)), uv(back_material, d.dot(u), d.dot(v)))
      end
      (2...@vertices.size).each { |i| mesh.add_polygon(1, i, i + 1) }
      mesh
    end

    private

    def uv(material, s, t)
      texture = material&.texture
      texture ? Geom::Point3d.new(s / texture.width, t / texture.height, 1) : Geom::Point3d.new(s, t, 1)
    end
  end

  class SectionPlane < Drawingelement
    def initialize(model, parent, plane)
      super(model, parent)
      @plane = plane.map(&:to_f)
    end

    def get_plane = @plane
  end

  class Behavior < Entity
    def initialize(model, definition)
      super
      @always_face_camera = false
      @shadows_face_sun = false
      @no_scale_mask = 0
    end

    def always_face_camera? = @always_face_camera
    def always_face_camera=(value)
      @always_face_camera = value
    end

    def shadows_face_sun? = @shadows_face_sun
    def shadows_face_sun=(value)
      @shadows_face_sun = value
    end

    def no_scale_mask? = @no_scale_mask
    def no_scale_mask=(mask)
      @no_scale_mask = mask
    end
  end

  class ComponentDefinition < Drawingelement
    attr_reader :name, :entities, :behavior, :path

    def initialize(model, name)
      super(model, nil)
      @name = name
      @path = ''
      @entities = Entities.new(model, self)
      @behavior = Behavior.new(model, self)
    end

    def name=(name)
      @name = name
      changed!
    end

    def instances = model.all_entities.select { |e| e.is_a?(ComponentInstance) && e.definition.equal?(self) }
    def bounds = @entities.bounds

    # Writes the definition as a model file of the C SDK stand-in (stubs/SketchUpApi): the
    # materials its faces use, then its faces (those of nested instances moved by their
    # transformation and painted with the instance's material where they have none).
    def save_as(path)
      faces = flat_faces(Geom::Transformation.new, nil)
      name = ->(material) { material ? material.name.tr(' ', '_') : '-' }
      lines = faces.map(&:last).compact.uniq.map { |m| "material #{name[m]} #{m.color.to_a[0, 3].join(' ')} #{(m.alpha * 255).round}" }
      lines += faces.map { |points, material| "face #{name[material]} #{points.flat_map(&:to_a).join(' ')}" }
      File.write(path, lines.map { |line| "#{line}\n" }.join)
      @path = path
      true
    end

    def flat_faces(transformation, inherited)
      @entities.flat_map do |e|
        case e
        when Face then [[e.points.map { |p| transformation * p }, e.material || inherited]]
        when ComponentInstance then e.definition.flat_faces(transformation * e.transformation, e.material || inherited)
        else []
        end
      end
    end

    def changed!
      notify(:onChangeEntity, self)
    end
  end

  class ComponentInstance < Drawingelement
    attr_reader :definition, :transformation, :glued_to
    attr_accessor :name

    def initialize(model, parent, definition, transformation)
      super(model, parent)
      @definition = definition
      @transformation = transformation
      @name = ''
    end

    def transformation=(transformation)
      model.remember(self, :@transformation)
      @transformation = transformation.is_a?(Geom::Transformation) ? transformation : Geom::Transformation.new(transformation)
      changed!
    end

    def glued_to=(element)
      @glued_to = element
    end

    def entities = @definition.entities

    def bounds
      box = @definition.bounds
      return Geom::BoundingBox.new if box.empty?
      corners = [box.min.x, box.max.x].product([box.min.y, box.max.y], [box.min.z, box.max.z])
      Geom::BoundingBox.new.add(corners.map { |c| @transformation * Geom::Point3d.new(*c) })
    end
  end

  class Group < ComponentInstance; end

  class Image < Drawingelement
    attr_reader :transformation

    def initialize(model, parent, transformation)
      super(model, parent)
      @transformation = transformation
    end
  end

  class Entities
    include Observable
    include Enumerable
    attr_reader :model, :parent, :active_section_plane

    def initialize(model, parent)
      @model = model
      @parent = parent
      @items = []
      @edges = {}
    end

    def each(&block) = @items.reject(&:deleted?).each(&block)
    def bounds = Geom::BoundingBox.new.add(to_a.map(&:bounds))

    def add_line(p1, p2)
      key = [p1.to_a, p2.to_a].sort
      edge = @edges[key]
      return edge if edge && !edge.deleted?
      @edges[key] = add(Edge.new(@model, owner, Geom::Point3d.new(*p1.to_a), Geom::Point3d.new(*p2.to_a)))
    end

    def add_face(*points)
      points = points.first if points.size == 1
      points = points.map { |p| Geom::Point3d.new(*p.to_a) }
      edges = points.each_index.map { |i| add_line(points[i], points[(i + 1) % points.size]) }
      add(Face.new(@model, owner, points, edges))
    end

    def add_faces_from_mesh(mesh, _smooth_flags = 0, _material = nil, _back_material = nil)
      mesh.polygons.each { |polygon| add_face(polygon.map { |i| mesh.points[i.abs - 1] }) }
      mesh.polygons.size
    end

    def add_instance(definition, transformation)
      transformation = Geom::Transformation.new(transformation) unless transformation.is_a?(Geom::Transformation)
      add(ComponentInstance.new(@model, owner, definition, transformation))
    end

    def add_group
      definition = @model.definitions.add('Group')
      add(Group.new(@model, owner, definition, Geom::Transformation.new))
    end

    def add_image(_path, transformation = Geom::Transformation.new) = add(Image.new(@model, owner, transformation))
    def add_section_plane(plane) = add(SectionPlane.new(@model, owner, plane))

    def active_section_plane=(plane)
      @active_section_plane = plane
    end

    def erase_entities(*entities)
      entities.flatten.each do |entity|
        next if entity.deleted?
        id = entity.entityID
        @model.remember(self, entity, :erased)
        entity.mark_erased
        notify(:onElementRemoved, self, id)
      end
      nil
    end

    def clear!
      to_a.each(&:mark_erased)
      @edges.clear
      notify(:onEraseEntities, self)
      true
    end

    private

    def owner = @parent.is_a?(Model) ? nil : @parent

    def add(entity)
      @items << entity
      @model.remember(self, entity, :added)
      notify(:onElementAdded, self, entity)
      entity
    end
  end

  class DefinitionList
    include Observable
    include Enumerable
    attr_reader :entityID

    def initialize(model)
      @model = model
      @entityID = model.entityID
      @definitions = []
    end

    def each(&block) = @definitions.each(&block)
    def length = @definitions.size
    def [](key) = key.is_a?(Integer) ? @definitions[key] : @definitions.find { |d| d.name == key }

    def add(name)
      name = "#{name}##{length + 1}" if self[name]
      definition = ComponentDefinition.new(@model, name)
      @definitions << definition
      notify(:onComponentAdded, self, definition)
      definition
    end

    def remove(definition)
      @definitions.delete(definition)
      definition.erase!
      notify(:onComponentRemoved, self, definition)
      true
    end
  end
end

# An extension as the host lists it; loading runs the loader given as a block (the real host
# requires the loader file instead).
class SketchupExtension
  attr_accessor :name, :version
  attr_reader :loaded

  def initialize(name, loader_path, &loader)
    @name = name
    @loader_path = loader_path
    @loader = loader
    @loaded = false
  end

  def load
    return true if @loaded
    @loaded = true
    @loader&.call
    true
  end
end

require_relative 'sketchup_settings'
require_relative 'sketchup_model'
require_relative 'ui'
