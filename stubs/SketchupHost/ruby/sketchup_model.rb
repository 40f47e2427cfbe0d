# Stand-in for the CAD host's Ruby API, continued: scenes (pages), selection, tools, the view and
# the model, and the Sketchup module's application functions.
module Sketchup
  class Page < Entity
    attr_reader :name, :camera, :hidden_entities, :layers, :layer_folders, :rendering_options, :shadow_info,
                :style, :axes, :environment, :active_section_plane
    attr_accessor :transition_time

    FLAGS = %i[use_axes use_camera use_hidden_geometry use_hidden_objects use_hidden_layers use_rendering_options
               use_shadow_info use_section_planes use_style use_environment].freeze
    FLAGS.each do |flag|
      define_method("#{flag}?") { @flags[flag] }
      define_method("#{flag}=") { |value| @flags[flag] = value }
    end

    # A scene remembers the model's state when it is added.
    def initialize(model, pages, name)
      super(model, pages)
      @name = name
      @flags = FLAGS.to_h { |f| [f, true] }
      @camera = model.active_view.camera.copy
      @hidden_entities = model.all_entities.select(&:hidden?)
      @layers = model.layers.reject(&:visible?)
      @layer_folders = model.layers.all_folders.reject(&:visible?)
      @rendering_options = model.rendering_options.copy
      @shadow_info = model.shadow_info.copy
      @style = model.styles.selected_style
      @axes = model.axes.copy
      @environment = model.environments.current
      @active_section_plane = model.entities.active_section_plane
      @transition_time = -1.0
    end

    def name=(name)
      @name = name
      parent.notify(:onContentsModified, parent)
    end

    def environment=(environment)
      @environment = environment
    end
  end

  class Pages < Entity
    include Enumerable
    attr_reader :selected_page

    @@frame_change_observers = {}

    def self.add_frame_change_observer(observer)
      id = (@@frame_change_observers.keys.max || 0) + 1
      @@frame_change_observers[id] = observer
      id
    end

    def self.remove_frame_change_observer(id) = !@@frame_change_observers.delete(id).nil?

    def initialize(model)
      super
      @pages = []
    end

    def each(&block) = @pages.each(&block)
    def length = @pages.size
    def [](key) = key.is_a?(Integer) ? @pages[key] : @pages.find { |p| p.name == key }

    def add(name = nil)
      page = Page.new(model, self, name || "Scene #{length + 1}")
      @pages << page
      @selected_page = page
      notify(:onElementAdded, self, page)
      page
    end

    def erase(page)
      return false unless @pages.delete(page)
      @selected_page = @pages.first if @selected_page.equal?(page)
      page.erase!
      notify(:onElementRemoved, self, page)
      true
    end

    # Selecting a scene shows its hidden layers and folders at once; with scene transitions shown (the
    # page options' ShowTransition, and the page's transition time, or the options' one where the page
    # has -1, above 0) that is the transition's first frame, 0.0. Its camera, section plane and shadow
    # info are then applied and the last frame, 1.0, is reported (without a transition, only 1.0).
    def selected_page=(page)
      from = @selected_page
      @selected_page = page
      options = model.options['PageOptions']
      time = page.transition_time.negative? ? options['TransitionTime'] : page.transition_time
      if page.use_hidden_layers?
        model.layers.each { |l| l.visible = !page.layers.include?(l) if l.visible? == page.layers.include?(l) }
        model.layers.all_folders.each { |f| f.visible = !page.layer_folders.include?(f) if f.visible? == page.layer_folders.include?(f) }
      end
      frame_change(from, page, 0.0) if options['ShowTransition'] && time.positive?
      model.active_view.camera = page.camera if page.use_camera?
      model.entities.active_section_plane = page.active_section_plane if page.use_section_planes?
      if page.use_shadow_info?
        shadow_info = model.shadow_info
        (page.shadow_info.keys - ['SunDirection']).each { |k| shadow_info[k] = page.shadow_info[k] unless shadow_info[k] == page.shadow_info[k] }
      end
      frame_change(from, page, 1.0)
    end

    private

    def frame_change(from, page, percent_done)
      @@frame_change_observers.each_value { |o| o.onFrameChange(from, page, percent_done) if o.respond_to?(:onFrameChange) }
    end
  end

  class Selection
    include Observable
    include Enumerable
    attr_reader :model

    def initialize(model)
      @model = model
      @entities = []
    end

    def each(&block) = @entities.each(&block)
    def first = @entities.first
    def single_object? = @entities.size == 1
    def empty? = @entities.empty?

    def add(*entities) = change(entities.flatten) { |e| @entities << e unless @entities.include?(e) }
    def remove(*entities) = change(entities.flatten) { |e| @entities.delete(e) }
    def toggle(*entities) = change(entities.flatten) { |e| @entities.include?(e) ? @entities.delete(e) : @entities << e }

    def clear
      @entities.clear
      notify(:onSelectionCleared, self)
    end

    private

    def change(entities)
      before = @entities.dup
      entities.each { |e| yield e }
      if entities.size > 1
        notify(:onSelectionBulkChange, self)
      else
        (@entities - before).each { |e| notify(:onSelectionAdded, self, e) }
        (before - @entities).each { |e| notify(:onSelectionRemoved, self, e) }
      end
      @entities.size
    end
  end

  class Tools
    include Observable

    def initialize(model)
      @model = model
      @stack = []
    end

    def active_tool = @stack.last

    def push_tool(tool)
      active_tool.suspend(@model.active_view) if active_tool.respond_to?(:suspend)
      @stack.push(tool)
      activated
    end

    def pop_tool
      tool = @stack.pop
      tool.deactivate(@model.active_view) if tool.respond_to?(:deactivate)
      active_tool.resume(@model.active_view) if active_tool.respond_to?(:resume)
      notify(:onActiveToolChanged, self, active_tool.class.name.to_s, active_tool.object_id)
      tool
    end

    def select_tool(tool)
      @stack.pop.deactivate(@model.active_view) while active_tool.respond_to?(:deactivate)
      @stack.clear
      @stack.push(tool)
      activated
    end

    private

    def activated
      active_tool.activate if active_tool.respond_to?(:activate)
      notify(:onActiveToolChanged, self, active_tool.class.name.to_s, active_tool.object_id)
      true
    end
  end

  # What the user picks at a screen position: the nearest component instance on the view's ray.
  class PickHelper
    def initialize(view)
      @view = view
    end

    def do_pick(x, y)
      eye, direction = @view.pickray(x, y)
      hits = @view.model.entities.grep(ComponentInstance).select do |instance|
        box = instance.bounds
        !box.empty? && ray_hits_box?(eye, direction, box)
      end
      @best = hits.min_by { |i| eye.distance(i.bounds.min) }
      hits.size
    end

    def best_picked = @best

    private

    def ray_hits_box?(eye, direction, box)
      t_min, t_max = -Float::INFINITY, Float::INFINITY
      %i[x y z].each do |axis|
        o, d = eye.send(axis), direction.send(axis)
        lo, hi = box.min.send(axis), box.max.send(axis)
        if d.zero?
          return false if o < lo || o > hi
          next
        end
        t1, t2 = [(lo - o) / d, (hi - o) / d].minmax
        t_min, t_max = [t_min, t1].max, [t_max, t2].min
      end
      t_max >= [t_min, 0].max
    end
  end

  class View
    include Observable
    attr_reader :model, :camera, :drawn, :invalidations
    attr_accessor :drawing_color, :line_stipple, :line_width, :tooltip

    def initialize(model)
      @model = model
      @camera = Camera.new
      @drawn = []
      @invalidations = 0
    end

    def camera=(camera)
      @camera = camera.copy
      notify(:onViewChanged, self)
    end

    def vpwidth = 800
    def vpheight = 600
    def invalidate = @invalidations += 1
    def draw(mode, *points) = @drawn << [mode, points.flatten]
    def draw2d(mode, *points) = @drawn << [mode, points.flatten]
    def draw_lines(*points) = @drawn << [:lines, points.flatten]
    def draw_points(points, size = 6, style = 3, color = nil) = @drawn << [:points, [points].flatten, size, style, color]
    def set_color_from_line(p1, p2) = (@drawing_color = Color.new(p1.z < p2.z ? [0, 0, 255] : [255, 0, 0]))
    def lock_inference(*input_points) = (@locked = input_points)
    def pick_helper = PickHelper.new(self)

    # Screen coordinates: x right, y down, the view centre at the camera's target direction.
    def screen_coords(point)
      forward = @camera.direction
      right = forward.cross(@camera.up).normalize
      up = right.cross(forward)
      d = point - @camera.eye
      depth = d.dot(forward)
      scale = vpheight / 2.0 / Math.tan(@camera.fov * Math::PI / 360) / (depth.zero? ? 1 : depth)
      Geom::Point3d.new(vpwidth / 2.0 + d.dot(right) * scale, vpheight / 2.0 - d.dot(up) * scale, 0)
    end

    def pickray(x, y)
      forward = @camera.direction
      right = forward.cross(@camera.up).normalize
      up = right.cross(forward)
      focal = vpheight / 2.0 / Math.tan(@camera.fov * Math::PI / 360)
      direction = Geom::Vector3d.new(*(0..2).map { |i| forward.to_a[i] * focal + right.to_a[i] * (x - vpwidth / 2.0) + up.to_a[i] * (vpheight / 2.0 - y) })
      [@camera.eye, direction.normalize]
    end
  end

  # A picked point: where the view's ray meets the ground plane (z = 0).
  class InputPoint
    attr_reader :position, :transformation

    def initialize(point = nil)
      @position = point ? Geom::Point3d.new(*point.to_a) : Geom::Point3d.new
      @valid = !point.nil?
      @transformation = Geom::Transformation.new
    end

    def valid? = @valid
    def clear = initialize
    def copy!(other) = initialize(other.valid? ? other.position : nil)
    def degrees_of_freedom = 3
    def depth = 0
    def display? = @valid
    def draw(view) = view.draw_points([@position])
    def tooltip = @valid ? 'On Ground' : ''
    def edge = nil
    def face = nil
    def vertex = nil

    def pick(view, x, y, _other = nil)
      eye, direction = view.pickray(x, y)
      return (@valid = false) if direction.z.abs < 1e-12
      t = -eye.z / direction.z
      return (@valid = false) if t.negative?
      initialize(eye + direction * t)
      true
    end
  end

  # The host's component placement: each click puts an instance of the definition on the picked
  # point in one operation; without repeat the placement then ends (the select tool is active).
  class PlaceComponentTool
    def initialize(model, definition, repeat)
      @model = model
      @definition = definition
      @repeat = repeat
    end

    def onLButtonDown(_flags, x, y, view)
      point = InputPoint.new
      return unless point.pick(view, x, y)
      @model.start_operation('Place Component')
      @model.entities.add_instance(@definition, Geom::Transformation.new([1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, *point.position.to_a, 1]))
      @model.commit_operation
      @model.select_tool(nil) unless @repeat
    end
  end

  class Model
    include Observable
    include Attributes
    attr_reader :entities, :definitions, :materials, :layers, :pages, :selection, :shadow_info, :rendering_options,
                :options, :environments, :styles, :axes, :active_view, :tools, :path, :entityID

    def inspect = "#<#{self.class}:0x#{object_id.to_s(16)}>"

    def initialize(path = '')
      @entityID = object_id
      @path = path
      @layers = Layers.new(self)
      @entities = Entities.new(self, self)
      @definitions = DefinitionList.new(self)
      @materials = Materials.new(self)
      @selection = Selection.new(self)
      @shadow_info = ShadowInfo.new(self)
      @rendering_options = RenderingOptions.new(self)
      @options = OptionsManager.new(self)
      @environments = Environments.new(self)
      @styles = Styles.new
      @axes = Axes.new
      @active_view = View.new(self)
      @tools = Tools.new(self)
      @pages = Pages.new(self)
      @valid = true
    end

    def model = self
    def title = @path.empty? ? '' : File.basename(@path, '.*')
    def valid? = @valid
    def georeferenced? = @shadow_info['Latitude'] != 0.0 || @shadow_info['Longitude'] != 0.0
    def active_entities = @entities
    def active_path = nil
    def edit_transform = Geom::Transformation.new
    def close_active = false

    # Saving under a path: the model takes the path (and its title) between the two notifications.
    # The stand-in's model file keeps the model's attribute dictionaries only.
    def save(path)
      notify(:onPreSaveModel, self)
      @path = path.to_s
      File.binwrite(@path, Marshal.dump((@attribute_dictionaries || []).to_h { |d| [d.name, d.to_h] }))
      notify(:onPostSaveModel, self)
      true
    end

    # An empty file is an empty model.
    def load(path)
      return self if File.zero?(path)
      Marshal.load(File.binread(path)).each do |name, values|
        dictionary = attribute_dictionary(name, true)
        values.each { |key, value| dictionary[key] = value }
      end
      self
    end
    def bounds = @entities.bounds
    def select_tool(tool) = @tools.select_tool(tool)
    def place_component(definition, repeat = false) = @tools.select_tool(PlaceComponentTool.new(self, definition, repeat))
    def changed! = nil

    # Every entity of the model: the top level and the entities of every definition.
    def all_entities = @entities.to_a + @definitions.flat_map { |d| d.entities.to_a }

    def find_entity_by_id(*ids)
      ids.flatten.map { |id| (all_entities + @definitions.to_a).find { |e| e.entityID == id } }
    end

    def start_operation(name, _disable_ui = false, _next_transparent = false, _transparent = false)
      @operation = name
      @undo_log = []
      notify(:onTransactionStart, self)
      true
    end

    def commit_operation = finish(:onTransactionCommit)
    def abort_operation = finish(:onTransactionAbort)

    # The host holds back the observer events of changes made inside an operation until it ends,
    # after the code that made them has returned, in their order; here a material's addition and
    # changes are held back so.
    def notify_after_operation(owner, *args) = @operation ? (@deferred ||= []) << [owner, args] : owner.notify(*args)

    # The nearest face the ray meets: [point, [face]], or nil.
    def raytest(ray, _wysiwyg = true)
      origin, direction = ray
      hits = @entities.grep(Face).filter_map do |face|
        n = face.normal
        denominator = n.dot(direction)
        next if denominator.abs < 1e-12
        t = n.dot(face.vertices[0] - origin) / denominator
        next if t <= 0
        point = origin + direction * t
        [t, point, face] if inside?(face, point)
      end
      best = hits.min_by(&:first)
      best && [best[1], [best[2]]]
    end

    private

    def finish(event)
      return false unless @operation
      @operation = nil
      @last_undo_log, @last_redo_log = @undo_log, nil if event == :onTransactionCommit
      @deferred.to_a.tap { @deferred = nil }.each { |owner, args| owner.notify(*args) }
      notify(event, self)
      true
    end

    def inside?(face, point)
      n = face.normal
      face.vertices.each_with_index.all? do |a, i|
        b = face.vertices[(i + 1) % face.vertices.size]
        (b - a).cross(point - a).dot(n) >= -1e-9
      end
    end
  end

  # The host's list of extensions, looked up by name.
  class ExtensionsManager
    include Enumerable

    def initialize = @extensions = []
    def add(extension) = @extensions << extension
    def [](name) = @extensions.find { |e| e.name == name }
    def each(&block) = @extensions.each(&block)
  end

  # The host's base classes of observers.
  class AppObserver; end
  class CommonObserver; end
  class EntitiesObserver; end
  class DefinitionsObserver; end

  @models = [Model.new]
  @app_observers = []
  @status = {}

  class << self
    def active_model = @models.last
    def version = '23.0.0'
    def version_number = 2_300_000_000
    def app_name = 'CAD host stand-in'
    def extensions = (@extensions ||= ExtensionsManager.new)

    # The host loads a registered extension at once when asked to (load = true).
    def register_extension(extension, load)
      extensions.add(extension)
      extension.load if load
      true
    end
    def status_text(position = 0) = @status[position]

    def set_status_text(text = '', position = 0)
      @status[position] = text
      nil
    end

    def add_observer(observer)
      @app_observers << observer
      # The start-up model is reported once the host's start-up has ended (its event loop runs),
      # not inside this call.
      if observer.respond_to?(:expectsStartupModelNotifications) && observer.expectsStartupModelNotifications
        UI.start_timer(0) { observer.onNewModel(active_model) if observer.respond_to?(:onNewModel) && @app_observers.include?(observer) }
      end
      true
    end

    def remove_observer(observer) = !@app_observers.delete(observer).nil?

    # A new or opened model replaces the active one, whose tool ends.
    def file_new
      active_model.select_tool(nil)
      @models << Model.new
      notify_app(:onNewModel, active_model)
      active_model
    end

    def open_file(path)
      return false unless File.exist?(path)
      active_model.select_tool(nil)
      @models << Model.new(path).load(path)
      notify_app(:onOpenModel, active_model)
      true
    end

    def quit = notify_app(:onQuit)

    private

    def notify_app(event, *args)
      @app_observers.each { |o| o.__send__(event, *args) if o.respond_to?(event) }
    end
  end
end

# A length in inches (the host's internal unit), shown in inches.
class Length
  def initialize(inches)
    @inches = inches.to_f
  end

  def to_f = @inches
  def to_s = format('%g"', @inches)
end

# Undo of the last committed operation and redo of the last undo: what it changed (an entity's
# layer, material, hidden flag or transformation, added and erased entities) is put back and
# reported as the host does, the element callbacks first, then onTransactionUndo or -Redo.
module Sketchup
  class Model
    def remember(owner, value, kind = :set)
      @undo_log << [kind, owner, value, kind == :set ? owner.instance_variable_get(value) : nil] if @operation && !@undoing
    end

    def undo = replay(:@last_undo_log, :@last_redo_log, :onTransactionUndo)
    def redo = replay(:@last_redo_log, :@last_undo_log, :onTransactionRedo)

    private

    # Reverts the log (newest change first) and keeps the changes that revert it again.
    def replay(from, to, event)
      log = instance_variable_get(from)
      instance_variable_set(from, nil)
      return false unless log
      @undoing = true
      inverse = log.reverse.map do |kind, owner, value, old|
        case kind
        when :set then [:set, owner, value, owner.instance_variable_get(value)].tap { owner.instance_variable_set(value, old).then { owner.changed! } }
        when :added then owner.erase_entities(value).then { [:erased, owner, value] }
        when :erased then value.instance_variable_set(:@deleted, false).then { owner.notify(:onElementAdded, owner, value) }.then { [:added, owner, value] }
        end
      end
      @undoing = false
      instance_variable_set(to, inverse)
      notify(event, self)
      true
    end
  end

  def self.undo = active_model.undo
  def self.redo = active_model.redo
end
