/*
 * Creates the panel user control by loading its AXAML markup when it is constructed; the
 * constructor does nothing else, so no data context or other state is set here.
 */
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Reactive;
using System.Runtime.CompilerServices;
using System.Timers;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Chaos.Extensions.Avalonia;
using Chaos.Video.MetaData.Extensions;
using Eltador.Common.Commands;
using Eltador.Common.Dialogs;
using Eltador.Common.Diagnostics;
using Eltador.Common.MacInterop;
using Eltador.Common.States;
using Eltador.Common.Ui.ImageProcessing;
using Eltador.Core.Navigation;
using Eltador.FileFormats.Bcf;
using Eltador.Integration.Common.Windowing;
using Eltador.Localization;
using Eltador.Manage;
using Eltador.Renderer;
using Eltador.Renderer.Api;
using Eltador.Renderer.Api.State.Specific;
using Eltador.Settings;
using Eltador.ViewModelTypes.Commands;
using Eltador.ViewModelTypes.Extensions;
using Eltador.ViewModelTypes.Transactions;
using Eltador.ViewModels;
using Eltador.ViewModels.Cad;
using Eltador.ViewModels.Collaboration;
using Eltador.ViewModels.Discovery;
using Eltador.ViewModels.Platform.Transactions;
using Eltador.Views.Avalonia.Mac;
using static Eltador.Views.Avalonia.Mac.NativeInterop;
using static Eltador.Views.VectorFactory;
using Matrix4 = GlmSharpStd.Matrix4;
using Quaternion = GlmSharpStd.Quaternion;
using Vec3 = GlmSharpStd.Vec3;

namespace Eltador.Views.Collaboration
{
	public partial class CollaborationPanel : UserControl, INotifyPropertyChanged, IPromptSave
	{
		/// <summary>
		/// This public constructor takes no arguments, so the panel can be created from markup or
		/// code without any values being passed in, and nothing is supplied to it at this point.
		/// </summary>
		public CollaborationPanel()
		{
			// Loads the AXAML markup and builds the child controls; named elements can be used
			// only after this call returns, so any setup that touches them must come after it.
			InitializeComponent();
		}
	}
}
