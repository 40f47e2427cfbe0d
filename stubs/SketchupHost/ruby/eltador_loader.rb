# Stand-in for the plug-in's Ruby loader, which the host runs before the plug-in's .NET part: the
# Eltador module with the observer classes the .NET part fills with its callbacks.
module Eltador
  module Sketchup
    class DefinitionsObserver < ::Sketchup::DefinitionsObserver; end
    class EntitiesObserver < ::Sketchup::EntitiesObserver; end
  end
end
