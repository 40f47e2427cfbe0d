# Steps for the host stand-in: the toolbar's About button (the plug-in's request opens the About window).
toolbar = UI.toolbars.find { |t| t.name == 'Eltador' }
SketchupHost.click('Eltador', toolbar.items.index { |item| item && item.menu_text == 'About' })
