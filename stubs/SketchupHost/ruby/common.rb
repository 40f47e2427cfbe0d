# Stand-in for the scatter plug-in's Ruby module Common (another extension in the host, not rebuilt):
# it keeps the instances it scatters, by model (its definitions' entityID), plug-in name and
# definition, each as { transformation: }, and tells its observers when one definition's change.
# Loaded by the steps or tests that scatter (from the host's Ruby folder); loading it again keeps what it holds.
module Common
  @observers ||= []
  @render_instances ||= {}

  class << self
    attr_reader :render_instances

    def add_observer(observer)
      @observers << observer unless @observers.include?(observer)
      true
    end

    def scatter(model, plugin, definition, transformations)
      id = model.definitions.entityID
      ((@render_instances[id] ||= {})[plugin] ||= {})[definition] = transformations.map { |t| { transformation: Geom::Transformation.new(t) } }
      @observers.each { |o| o.onRenderInstancesUpdated(id, plugin, definition) if o.respond_to?(:onRenderInstancesUpdated) }
    end
  end
end
