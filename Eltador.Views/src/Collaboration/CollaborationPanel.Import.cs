using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Autofac;
using Autofac.Core;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Platform.Storage;
using Eltador.AvaloniaTheme;
using Eltador.Collections;
using Eltador.ExtensionMethods;
using Eltador.ViewModels;
using Eltador.ViewModels.Collaboration;
using Eltador.ViewModels.Collaboration.Bcf;

namespace Eltador.Views.Collaboration;

using Localization = Eltador.Localization.Collaboration;

public partial class CollaborationPanel : UserControl, IPromptSave, INotifyPropertyChanged
{
    public async Task<bool> ImportIssuesFromBcfAsync(IEmbeddedCollaborationIssuesProvider issuesProvider)
    {
        string filename = await PromptForBcfProjectFileAsync();
        if (string.IsNullOrEmpty(filename))
        {
            return false;
        }
        string documentName = _rendererActiveDocumentObserver.Source.Name;
        BcfImportResult importResult = await _bcfImporterExporter.ImportAsync(issuesProvider, documentName, filename);
        if (importResult.State != BcfImportStates.Success)
        {
            if (importResult.State == BcfImportStates.IncompatibleWithActiveDocument)
            {
                await MessageBox.ShowAsync(EltadorWindow.GetWindow(this), Localization.Issue_ImportInvalidProject_Title, string.Format(Localization.Issue_ImportInvalidProject_Body, importResult.BcfProjectName, documentName), b => b.WithOkButton());
                return await ImportIssuesFromBcfAsync(issuesProvider);
            }
            await MessageBox.ShowAsync(EltadorWindow.GetWindow(this), Localization.Issue_ImportError_Title, Localization.Issue_ImportError_Body, b => b.WithOkButton());
            return false;
        }
        await DisplayInvalidIssuesIfAnyAsync(importResult.InvalidIssues, Path.GetFileName(filename));
        return true;
    }

    private async Task<string?> PromptForBcfProjectFileAsync()
    {
        string activeDocumentName = _rendererActiveDocumentObserver.Source.Name;
        IStorageProvider storageProvider = TopLevel.GetTopLevel(this).StorageProvider;
        IReadOnlyList<IStorageFile> bcfProjectFiles = await storageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            Title = Localization.Issue_ExportButton,
            FileTypeFilter = $"{Localization.Issue_BcfZipName}|*.bcfzip".GetFilePickerTypesList(),
            AllowMultiple = false,
            SuggestedStartLocation = await storageProvider.TryGetFolderFromPathAsync($"{activeDocumentName}.bcfzip")
        });
        if (!bcfProjectFiles.Any())
        {
            return null;
        }
        return bcfProjectFiles[0].TryGetLocalPath();
    }

    private async Task DisplayInvalidIssuesIfAnyAsync(IEnumerable<(Guid Id, string Title)> invalidIssues, string zipName)
    {
        if (invalidIssues.Any())
        {
            StringBuilder maliciousIssueMessageBuilder = new StringBuilder($"{string.Format(Localization.Issue_ImportInvalidTopics_Body, zipName)}\n\n");
            foreach (var (id, title) in invalidIssues)
            {
                maliciousIssueMessageBuilder.AppendLine($"{title}, {id}");
            }
            await MessageBox.ShowAsync(EltadorWindow.GetWindow(this), Localization.Issue_ImportError_Title, maliciousIssueMessageBuilder.ToString(), b => b.WithOkButton());
        }
    }

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.11.0")]
    [ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }
        INameScope? nameScope = this.FindNameScope();
        CollaborationPanelHost = nameScope?.Find<UserControl>("CollaborationPanelHost")!;
        AnnotationTooltip = nameScope?.Find<ToolTip>("AnnotationTooltip")!;
        IdSortButton = nameScope?.Find<Button>("IdSortButton")!;
        TitleSortButton = nameScope?.Find<Button>("TitleSortButton")!;
        StateSortButton = nameScope?.Find<Button>("StateSortButton")!;
        ShowAllIssues = nameScope?.Find<ToggleSwitch>("ShowAllIssues")!;
        IssuesSearch = nameScope?.Find<SearchBox>("IssuesSearch")!;
        IssuesList = nameScope?.Find<ListBox>("IssuesList")!;
        SingleIssue = nameScope?.Find<ContentControl>("SingleIssue")!;
        OperationOverlay = nameScope?.Find<ModalOperationPresenter>("OperationOverlay")!;
    }

    static CollaborationPanel()
    {
        IssuesProperty = AvaloniaProperty.RegisterDirect("Issues", (CollaborationPanel c) => c.Issues);
        RefreshButtonHelpTextProperty = AvaloniaProperty.RegisterDirect("RefreshButtonHelpText", (CollaborationPanel c) => c.RefreshButtonHelpText);
        EditingIssueProperty = AvaloniaProperty.RegisterDirect("EditingIssue", (CollaborationPanel c) => c.EditingIssue);
        ModalOperationProperty = AvaloniaProperty.RegisterDirect("ModalOperation", (CollaborationPanel c) => c.ModalOperation);
        SubscribedProperty = AvaloniaProperty.RegisterAttached<AvaloniaObject, CollaborationPanel, bool>("Subscribed");
    }

    private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        RoutedCommand.InvalidateRequerySuggested(TopLevel.GetTopLevel(this));
    }

    private string ClearIssuesSearch()
    {
        return IssuesSearch.Text = string.Empty;
    }

    private CollaborationIssueViewModel? CreateEditingIssue()
    {
        if (_viewModel.ActiveIssue == null)
        {
            return null;
        }
        return new CollaborationIssueViewModel(_viewModel.ActiveIssue, _viewModel.IssuesProvider, _viewModel.IssueValidator, _viewModel.CollaborationSnapshotData);
    }

    private async Task ShowDocumentClosedErrorAsync(string? documentName)
    {
        await ShowErrorAsync(string.Format(Localization.Issues_SaveError_DocumentClosed_Body, documentName ?? Eltador.Localization.Miscellaneous.Untitled_Name), Eltador.Localization.Collaboration.Settings_Title);
    }
}
