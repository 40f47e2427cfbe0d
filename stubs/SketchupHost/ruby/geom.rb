# Stand-in for the CAD host's Ruby geometry API (Geom): points, vectors, column-major 4x4
# transformations, bounding boxes and polygon meshes, only what the plug-in's wrappers call.
module Geom
  class Point3d
    attr_accessor :x, :y, :z

    def initialize(x = 0.0, y = 0.0, z = 0.0)
      x, y, z = x.to_a if x.respond_to?(:to_a) && !x.is_a?(Numeric)
      @x, @y, @z = x.to_f, y.to_f, z.to_f
    end

    def to_a = [@x, @y, @z]
    def +(v) = self.class.new(@x + v.x, @y + v.y, @z + v.z)
    def -(o) = (o.is_a?(Point3d) ? Vector3d : Point3d).new(@x - o.x, @y - o.y, @z - o.z)
    def ==(o) = o.respond_to?(:to_a) && to_a == o.to_a
    alias eql? ==
    def hash = to_a.hash
    def distance(o) = (self - o).length
  end

  class Vector3d < Point3d
    def length = Math.sqrt(dot(self))
    def dot(v) = @x * v.x + @y * v.y + @z * v.z
    def cross(v) = Vector3d.new(@y * v.z - @z * v.y, @z * v.x - @x * v.z, @x * v.y - @y * v.x)
    def normalize = (l = length).zero? ? Vector3d.new : Vector3d.new(@x / l, @y / l, @z / l)
    def *(s) = Vector3d.new(@x * s, @y * s, @z * s)
  end

  # 16 values, column by column (origin at 12..14).
  class Transformation
    def initialize(values = nil)
      @m = values.is_a?(Array) && values.size == 16 ? values.map(&:to_f) : [1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1].map(&:to_f)
    end

    def to_a = @m.dup

    def *(o)
      if o.is_a?(Transformation)
        b = o.to_a
        Transformation.new((0..15).map { |i| c, r = i.divmod(4); (0..3).sum { |k| @m[k * 4 + r] * b[c * 4 + k] } })
      else
        w = o.is_a?(Vector3d) ? 0.0 : 1.0
        v = [o.x, o.y, o.z, w]
        r = (0..2).map { |row| (0..3).sum { |k| @m[k * 4 + row] * v[k] } }
        o.class.new(*r)
      end
    end
  end

  class BoundingBox
    attr_reader :min, :max

    def add(*points)
      points.flatten.each do |p|
        corners = p.is_a?(BoundingBox) ? (p.empty? ? [] : [p.min, p.max]) : [p]
        corners.each do |q|
          @min = @min ? Point3d.new([@min.x, q.x].min, [@min.y, q.y].min, [@min.z, q.z].min) : Point3d.new(*q.to_a)
          @max = @max ? Point3d.new([@max.x, q.x].max, [@max.y, q.y].max, [@max.z, q.z].max) : Point3d.new(*q.to_a)
        end
      end
      self
    end

    def empty? = @min.nil?
  end

  # Points and polygons numbered from 1, as in the host; normals and UVs per point.
  class PolygonMesh
    attr_reader :points, :polygons

    def initialize(_points = 0, _polygons = 0)
      @points = []
      @polygons = []
      @normals = []
      @uvs = { true => [], false => [] }
    end

    def add_point(point, normal = nil, front_uv = nil, back_uv = nil)
      @points << Point3d.new(*point.to_a)
      @normals << (normal || Vector3d.new(0, 0, 1))
      @uvs[true] << (front_uv || Point3d.new(0, 0, 1))
      @uvs[false] << (back_uv || Point3d.new(0, 0, 1))
      @points.size
    end

    def add_polygon(*indices)
      @polygons << indices.flatten
      @polygons.size
    end

    def count_points = @points.size
    def normal_at(index) = @normals[index - 1]
    def uvs(front) = @uvs[front ? true : false]
  end
end
