# Stand-in for the plug-in's Ruby loader, which the host runs before the plug-in's .NET part: the
# Eltador module with the observer classes the .NET part fills with its callbacks, and the
# extension "Eltador For SketchUp", whose loading starts the .NET part through the native loader
# (Eltador::Native, defined by the host program before it loads the extension).
module Eltador
  module Sketchup
    class DefinitionsObserver < ::Sketchup::DefinitionsObserver; end
    class EntitiesObserver < ::Sketchup::EntitiesObserver; end
  end
end

# The loader block stands at the top level: Ruby the .NET part evaluates while it starts (for
# example `module Eltador ... end`) is read in the block's lexical scope.
Eltador::EXTENSION = SketchupExtension.new('Eltador For SketchUp', 'eltador/loader') { Eltador::Native.new.startPlugin }

# Registered without loading: the host program loads it once Eltador::Native exists.
Sketchup.register_extension(Eltador::EXTENSION, false)
