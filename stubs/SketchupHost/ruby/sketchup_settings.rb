# Stand-in for the CAD host's Ruby API, continued: materials and textures, layers (tags), the
# model's settings (shadow, rendering, options, environments, styles, axes) and cameras.
module Sketchup
  class Color
    attr_accessor :red, :green, :blue, :alpha

    def initialize(red = 0, green = 0, blue = 0, alpha = 255)
      red, green, blue, alpha = red if red.is_a?(Array)
      @red, @green, @blue, @alpha = red.to_i, green.to_i, blue.to_i, (alpha || 255).to_i
    end

    def to_a = [@red, @green, @blue, @alpha]
    def ==(other) = other.respond_to?(:to_a) && to_a == other.to_a
  end

  # Pixels as the host gives them: rows bottom-up, BGR(A), each row padded to 4 bytes. BMP files
  # are read and written here as uncompressed BMP; PNG and JPEG files go through the host
  # program's Eltador::Native (readImage, writeImage), which decodes and encodes them.
  class ImageRep
    attr_reader :width, :height, :bits_per_pixel, :row_padding, :data

    def initialize(path = nil)
      load_file(path) if path
    end

    def set_data(width, height, bits_per_pixel, row_padding, data)
      @width, @height, @bits_per_pixel, @row_padding = width, height, bits_per_pixel, row_padding
      @data = data.b
      self
    end

    def load_file(path)
      bytes = File.binread(path)
      unless bytes[0, 2] == 'BM'
        width, height, data = Eltador::Native.new.readImage(path)
        raise ArgumentError, "not a BMP, PNG or JPEG file: #{path}" unless data
        return set_data(width, height, 32, 0, data)
      end
      offset = bytes[10, 4].unpack1('V')
      width, height = bytes[18, 8].unpack('l<l<')
      bpp = bytes[28, 2].unpack1('v')
      stride = (width * bpp / 8 + 3) & ~3
      rows = (0...height.abs).map { |r| bytes[offset + r * stride, stride] }
      rows.reverse! if height.negative?
      set_data(width, height.abs, bpp, stride - width * bpp / 8, rows.join)
    end

    def save_file(path)
      if %w[.png .jpg .jpeg].include?(File.extname(path).downcase)
        return Eltador::Native.new.writeImage(path, @width, @height, @bits_per_pixel, @row_padding, @data) || raise(IOError, "cannot write #{path}")
      end
      size = 54 + @data.bytesize
      header = ['BM', size, 0, 54, 40, @width, @height, 1, @bits_per_pixel, 0, @data.bytesize, 2835, 2835, 0, 0]
      File.binwrite(path, header.pack('a2VVVVl<l<vvVVl<l<VV') + @data)
      true
    end

    def size = @data.bytesize

    # Mean of each channel over all pixels, as a Color.
    def average_color
      bytes_per_pixel = @bits_per_pixel / 8
      stride = @width * bytes_per_pixel + @row_padding
      sums = [0, 0, 0, 0]
      @height.times do |r|
        @width.times do |c|
          px = @data.byteslice(r * stride + c * bytes_per_pixel, bytes_per_pixel).bytes
          sums[0] += px[2]; sums[1] += px[1]; sums[2] += px[0]; sums[3] += px[3] || 255
        end
      end
      count = [@width * @height, 1].max
      Color.new(*sums.map { |s| s / count })
    end
  end

  class Texture < Entity
    attr_reader :filename, :width, :height

    def initialize(model, material, image_rep, filename)
      super(model, material)
      @image_rep = image_rep
      @filename = filename
      # One pixel is one inch until the size is set.
      @width = image_rep.width.to_f
      @height = image_rep.height.to_f
    end

    def image_width = @image_rep.width
    def image_height = @image_rep.height
    def average_color = @image_rep.average_color
    def image_rep(_colorize = false) = ImageRep.new.set_data(@image_rep.width, @image_rep.height, @image_rep.bits_per_pixel, @image_rep.row_padding, @image_rep.data)
    def write(path, _colorize = false) = @image_rep.save_file(path)

    def size=(size)
      @width, @height = size.is_a?(Array) ? size.map(&:to_f) : [size.to_f, size.to_f * @image_rep.height / @image_rep.width]
      parent.changed!
    end
  end

  class Material < Entity
    attr_reader :name, :color, :alpha, :texture, :colorize_type, :workflow, :ao_strength, :ao_texture,
                :metallic_factor, :metallic_texture, :normal_scale, :normal_style, :normal_texture,
                :roughness_factor, :roughness_texture

    def initialize(model, materials, name)
      super(model, materials)
      @name = name
      @color = Color.new(255, 255, 255)
      @alpha = 1.0
      @colorize_type = 0
      @workflow = 0
      @ao_strength = 1.0
      @metallic_factor = 0.0
      @normal_scale = 1.0
      @normal_style = 0
      @roughness_factor = 1.0
      @metalness_enabled = false
      @roughness_enabled = false
    end

    def display_name = @name
    def use_alpha? = @alpha < 1.0
    def materialType = @texture ? 1 : 0
    def colorize_deltas = [0.0, 0.0, 0.0]
    def ao_enabled? = !@ao_texture.nil?
    def normal_enabled? = !@normal_texture.nil?
    def metalness_enabled? = @metalness_enabled
    def roughness_enabled? = @roughness_enabled

    def name=(name); change { @name = name }; end
    def color=(color); change { @color = color.is_a?(Color) ? color : Color.new(color) }; end
    def alpha=(alpha); change { @alpha = alpha.to_f }; end
    def colorize_type=(type); change { @colorize_type = type }; end
    def texture=(source); change { @texture = load_texture(source) }; end
    def ao_strength=(value); pbr { @ao_strength = value.to_f }; end
    def ao_texture=(source); pbr { @ao_texture = load_texture(source) }; end
    def metalness_enabled=(value); pbr { @metalness_enabled = value }; end
    def metallic_factor=(value); pbr { @metallic_factor = value.to_f }; end
    def metallic_texture=(source); pbr { @metallic_texture = load_texture(source) }; end
    def normal_scale=(value); pbr { @normal_scale = value.to_f }; end
    def normal_style=(value); pbr { @normal_style = value }; end
    def normal_texture=(source); pbr { @normal_texture = load_texture(source) }; end
    def roughness_enabled=(value); pbr { @roughness_enabled = value }; end
    def roughness_factor=(value); pbr { @roughness_factor = value.to_f }; end
    # A roughness texture switches roughness on; clearing it switches roughness off.
    def roughness_texture=(source); pbr { @roughness_texture = load_texture(source); @roughness_enabled = !@roughness_texture.nil? }; end

    def changed!
      super
      model.notify_after_operation(parent, :onMaterialChange, parent, self)
    end

    private

    def change
      yield
      changed!
      nil
    end

    # Setting any physically-based value switches the material to the PBR workflow.
    def pbr(&block)
      @workflow = 1
      change(&block)
    end

    def load_texture(source)
      case source
      when nil then nil
      when ImageRep then Texture.new(model, self, source, '')
      else Texture.new(model, self, ImageRep.new(source.to_s), source.to_s)
      end
    end
  end

  class Materials < Entity
    include Enumerable
    attr_reader :current

    def initialize(model)
      super
      @materials = []
    end

    def each(&block) = @materials.each(&block)
    def length = @materials.size
    def at(index) = @materials[index]
    def [](key) = key.is_a?(Integer) ? @materials[key] : @materials.find { |m| m.name == key }

    def add(name)
      name = "#{name}#{length + 1}" if self[name]
      material = Material.new(model, self, name)
      @materials << material
      model.notify_after_operation(self, :onMaterialAdd, self, material)
      material
    end

    def remove(material)
      @materials.delete(material)
      material.erase!
      notify(:onMaterialRemove, self, material)
      true
    end

    def current=(material)
      @current = material
      notify(:onMaterialSetCurrent, self, material)
    end
  end

  # A layer or a layer folder: named, shown or hidden, maybe inside a folder.
  class LayerItem < Entity
    attr_reader :name, :folder

    def initialize(model, layers, name, folder = nil)
      super(model, layers)
      @name = name
      @folder = folder
      @visible = true
    end

    def visible? = @visible
    def visible=(visible)
      @visible = visible
      parent.notify(self.class::CHANGED, parent, self)
    end
  end

  class Layer < LayerItem
    CHANGED = :onLayerChanged

    def folder=(folder)
      @folder = folder
      parent.notify(:onParentFolderChanged, parent, self)
    end

    # nil stands for the default layer, as where the host takes nil for Layer0.
    def <=>(other) = name <=> (other || model.layers[0]).name
  end

  class LayerFolder < LayerItem
    CHANGED = :onLayerFolderChanged

    def layers = parent.to_a.select { |l| l.folder.equal?(self) }
    def folders = parent.all_folders.select { |f| f.folder.equal?(self) }
    def add_folder(name) = parent.add_folder(name, self)
  end

  class Layers < Entity
    include Enumerable

    def initialize(model)
      super
      @layers = [Layer.new(model, self, 'Layer0')]
      @folders = []
    end

    def each(&block) = @layers.each(&block)
    def length = @layers.size
    def at(index) = @layers[index]
    def [](key) = key.is_a?(Integer) ? @layers[key] : @layers.find { |l| l.name == key }
    def layers = @layers.select { |l| l.folder.nil? }
    def folders = @folders.select { |f| f.folder.nil? }
    def all_folders = @folders

    def add(name)
      self[name] || (@layers << Layer.new(model, self, name)).last.tap { |l| notify(:onLayerAdded, self, l) }
    end

    def add_folder(name, parent_folder = nil)
      (@folders << LayerFolder.new(model, self, name, parent_folder)).last
    end

    def remove(layer)
      @layers.delete(layer)
      layer.erase!
      notify(:onLayerRemoved, self, layer)
    end
  end

  # A string-keyed options object ([], []=, keys) that reports its changes.
  class OptionsProvider < Entity
    def initialize(model, parent, values, read_only = [])
      super(model, parent)
      @values = values
      @read_only = read_only
    end

    def keys = @values.keys
    def [](key) = @values[key]

    def []=(key, value)
      raise ArgumentError, "#{key} is read-only" if @read_only.include?(key)
      @values[key] = value
      changed_key(key)
    end

    def copy = self.class.new(model, parent, @values.dup)
    def changed_key(_key); end
  end

  class ShadowInfo < OptionsProvider
    # ShadowInfoChangeType: SunDirection 0, Lat 1, Lon 2, City 3, TZOffset 4, DST 5.
    CHANGE_TYPES = { 'ShadowTime_time_t' => 0, 'Latitude' => 1, 'Longitude' => 2, 'City' => 3, 'TZOffset' => 4, 'DaylightSavings' => 5 }.freeze

    def initialize(model, parent = nil, values = nil)
      super(model, parent, values || { 'City' => '', 'Latitude' => 0.0, 'Longitude' => 0.0, 'NorthAngle' => 0.0,
                                        'TZOffset' => 0.0, 'DaylightSavings' => false, 'DisplayShadows' => false,
                                        'ShadowTime_time_t' => Time.utc(2025, 6, 21, 12).to_i },
            ['SunDirection', 'SunRise', 'SunSet', 'SunRise_time_t', 'SunSet_time_t'])
    end

    def keys = super + ['SunDirection']
    def [](key) = key == 'SunDirection' ? sun_direction : super

    def changed_key(key)
      notify(:onShadowInfoChanged, self, CHANGE_TYPES.fetch(key, 0))
    end

    # Simple solar position: declination from the day of the year, hour angle from solar time.
    def sun_direction
      time = Time.at(@values['ShadowTime_time_t']).utc
      hours = time.hour + time.min / 60.0 + @values['Longitude'] / 15.0
      declination = -23.44 * Math.cos(2 * Math::PI / 365 * (time.yday + 10)) * Math::PI / 180
      hour_angle = (hours - 12) * 15 * Math::PI / 180
      latitude = @values['Latitude'] * Math::PI / 180
      east = -Math.cos(declination) * Math.sin(hour_angle)
      north = Math.sin(declination) * Math.cos(latitude) - Math.cos(declination) * Math.sin(latitude) * Math.cos(hour_angle)
      up = Math.sin(declination) * Math.sin(latitude) + Math.cos(declination) * Math.cos(latitude) * Math.cos(hour_angle)
      Geom::Vector3d.new(east, north, up).normalize
    end
  end

  class RenderingOptions < OptionsProvider
    def initialize(model, parent = nil, values = nil)
      super(model, parent, values || { 'DisplaySectionCuts' => true, 'DisplaySectionPlanes' => true, 'DrawHidden' => false,
                                        'DisplayFog' => false, 'EdgeColorMode' => 1 })
    end

    def changed_key(key) = notify(:onRenderingOptionsChanged, self, keys.index(key))
  end

  class OptionsManager
    def initialize(model)
      @providers = { 'PageOptions' => OptionsProvider.new(model, nil, { 'ShowTransition' => true, 'TransitionTime' => 2.0 }),
                     'UnitsOptions' => OptionsProvider.new(model, nil, { 'LengthUnit' => 0 }) }
    end

    def [](name) = @providers[name]
    def keys = @providers.keys
  end

  class Environment < Entity
    attr_reader :name, :linked_sun_position, :rotation

    def initialize(model, environments, name)
      super(model, environments)
      @name = name
      @linked_sun = false
      @linked_sun_position = Geom::Point3d.new
      @rotation = 0.0
    end

    def linked_sun? = @linked_sun
    def linked_sun=(value)
      @linked_sun = value
    end

    def linked_sun_position=(point)
      @linked_sun_position = point
    end

    def rotation=(value)
      @rotation = value.to_f
    end
  end

  class Environments < Entity
    include Enumerable
    attr_accessor :current

    def initialize(model)
      super
      @environments = []
    end

    def each(&block) = @environments.each(&block)
    def add(name) = (@environments << Environment.new(model, self, name)).last
  end

  class Style
    attr_reader :name

    def initialize(name)
      @name = name
    end
  end

  class Styles
    include Enumerable
    attr_accessor :selected_style

    def initialize
      @styles = [Style.new('Default Style')]
      @selected_style = @styles[0]
    end

    def each(&block) = @styles.each(&block)
  end

  class Axes
    attr_reader :origin, :xaxis, :yaxis, :zaxis

    def initialize
      set(Geom::Point3d.new, Geom::Vector3d.new(1, 0, 0), Geom::Vector3d.new(0, 1, 0), Geom::Vector3d.new(0, 0, 1))
    end

    def set(origin, xaxis, yaxis, zaxis)
      @origin, @xaxis, @yaxis, @zaxis = origin, xaxis, yaxis, zaxis
      self
    end

    def copy = Axes.new.set(@origin, @xaxis, @yaxis, @zaxis)
  end

  class Camera
    attr_reader :eye, :target, :up, :fov, :height
    attr_accessor :aspect_ratio

    def initialize(eye = Geom::Point3d.new(0, -1000, 500), target = Geom::Point3d.new, up = Geom::Vector3d.new(0, 0, 1))
      set(eye, target, up)
      @perspective = true
      @fov = 35.0
      @height = 1000.0
      @aspect_ratio = 0.0
    end

    # The target may also be given as a direction from the eye. Up is kept perpendicular to the
    # direction, in the plane of the given up, as the host keeps it.
    def set(eye, target, up)
      @eye = Geom::Point3d.new(*eye.to_a)
      @target = target.is_a?(Geom::Vector3d) ? @eye + target : Geom::Point3d.new(*target.to_a)
      @up = direction.cross(Geom::Vector3d.new(*up.to_a)).cross(direction).normalize
      self
    end

    def direction = (@target - @eye).normalize
    def perspective? = @perspective
    def perspective=(value)
      @perspective = value
    end

    def fov=(value)
      @fov = value.to_f
    end

    def height=(value)
      @height = value.to_f
    end

    def fov_is_height? = true
    def is_2d? = false

    def copy
      Camera.new(@eye, @target, @up).tap do |c|
        c.perspective = @perspective
        c.fov = @fov
        c.height = @height
        c.aspect_ratio = @aspect_ratio
      end
    end
  end
end
