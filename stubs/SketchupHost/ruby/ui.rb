# Stand-in for the CAD host's UI module: commands, toolbars, menus, message boxes, cursors and
# timers. SketchupHost plays what the user and the host's event loop do with them.
module UI
  # MF_ENABLED 0, MF_GRAYED 1, MF_CHECKED 8: what a validation proc answers.
  class Command
    attr_accessor :menu_text, :status_bar_text, :tooltip, :small_icon, :large_icon
    attr_reader :state

    def initialize(menu_text, &block)
      @menu_text = menu_text
      @proc = block
      @state = 0
    end

    def set_validation_proc(&block)
      @validation_proc = block
      self
    end

    # What the host does before it shows the command: ask the validation proc for the state.
    def validate = @state = @validation_proc ? @validation_proc.call.to_i : 0

    # What the host does when the user picks the command; a greyed command does nothing.
    def invoke
      return false if validate & 1 == 1
      @proc&.call
      true
    end
  end

  class Toolbar
    attr_reader :name, :items

    def initialize(name)
      @name = name
      @items = []
      @visible = false
      UI.toolbars << self
    end

    def add_item(command) = (@items << command; self)
    def add_separator = (@items << nil; self)
    def show = @visible = true
    def hide = @visible = false
    def restore = @visible = true
    def visible? = @visible
  end

  class Menu
    attr_reader :title, :items

    def initialize(title)
      @title = title
      @items = []
    end

    def add_item(command, &block)
      @items << (command.is_a?(Command) ? command : Command.new(command, &block))
      @items.size
    end

    def add_separator = (@items << nil; nil)
    def add_submenu(title) = (@items << Menu.new(title)).last
  end

  @toolbars = []
  @menus = {}
  @messages = []
  @timers = {}
  @context_menu_handlers = []
  @cursors = []

  class << self
    attr_reader :toolbars, :messages, :timers, :context_menu_handlers, :cursor

    def menu(name = 'Extensions') = (@menus[name] ||= Menu.new(name))

    # The stand-in has no user to answer: every box is acknowledged with OK (1).
    def messagebox(message, _type = 0)
      @messages << message
      1
    end

    def create_cursor(path, _hot_x = 0, _hot_y = 0) = (@cursors << path).size
    def set_cursor(id) = @cursor = id
    def refresh_toolbars = @toolbars.each { |t| t.items.compact.each(&:validate) }
    def add_context_menu_handler(&block) = (@context_menu_handlers << block).size

    def start_timer(seconds, repeat = false, &block)
      id = (@timers.keys.max || 0) + 1
      @timers[id] = { interval: seconds.to_f, repeat: repeat, block: block, due: seconds.to_f }
      id
    end

    def stop_timer(id) = !@timers.delete(id).nil?
  end
end

# The user and the host's event loop, for the host program and the tests.
module SketchupHost
  class << self
    # A click on a toolbar button: the command is validated and, unless greyed, run.
    def click(toolbar_name, index)
      UI.toolbars.find { |t| t.name == toolbar_name }.items[index].invoke
    end

    # Lets the given seconds pass: every timer due in that time fires (repeating ones again).
    def advance(seconds)
      UI.timers.keys.each do |id|
        timer = UI.timers[id]
        next unless timer
        timer[:due] -= seconds
        while timer[:due] <= 0 && UI.timers.key?(id)
          timer[:block].call
          timer[:repeat] ? timer[:due] += [timer[:interval], 1e-3].max : UI.stop_timer(id)
        end
      end
    end

    # A right click: each handler adds its items to a new context menu.
    def context_menu
      menu = UI::Menu.new('Context')
      UI.context_menu_handlers.each { |h| h.call(menu) }
      menu
    end

    # The user's mouse and keys over the view go to the active tool; the host then has the tool
    # draw the view again (the view's `drawn` holds what it drew).
    def mouse_move(x, y, flags = 0) = tool_event(:onMouseMove, flags, x, y)

    def left_click(x, y, flags = 0)
      tool_event(:onLButtonDown, flags, x, y)
      tool_event(:onLButtonUp, flags, x, y)
    end

    def key_down(key, flags = 0) = tool_event(:onKeyDown, key, 1, flags)
    def escape = tool_event(:onCancel, 0)

    def tool_event(event, *args)
      view = Sketchup.active_model.active_view
      tool = Sketchup.active_model.tools.active_tool
      tool.__send__(event, *args, view) if tool.respond_to?(event)
      view.drawn.clear
      tool = Sketchup.active_model.tools.active_tool
      tool.draw(view) if tool.respond_to?(:draw)
    end
  end
end
