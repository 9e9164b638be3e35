/*
 * Runs a dialog for browsing the Products folder under the application directory and picking a
 * product folder, with commands to create, rename and delete folders. OnDialogOpened takes the
 * operation type and initial folder and selects that folder. It then builds a folder tree through
 * LoadFileSystem and the recursive LoadDirectories, which expand and select nodes along the
 * current selection. SelectedItemChanged fills FileDetial with the chosen folder's subfolders and
 * .pdt files. After each folder change the tree is cleared and rebuilt from disk, and Confirm
 * returns the selected path and name to the caller.
 */
using Ixdelia.BendMaster.Infrastructure.Enums;
using Ixdelia.BendMaster.Infrastructure.FileManager;
using Ixdelia.BendMaster.Infrastructure.Models;
using Ixdelia.BendMaster.Infrastructure.ViewModelBase;
using Ixdelia.BendMaster.UI.Components;
using Ixdelia.BendMaster.UI.Interfaces;
using Prism.Commands;
using Prism.Ioc;
using Prism.Services.Dialogs;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Ixdelia.BendMaster.Module.Production.ViewModels
{
    public class SelectProductFolderViewModel : DetailPageViewModelBase, IDialogAware
    {
        #region //*******************************************************変数宣言**********************************************************************//

        /// <summary>
        /// Holder node whose Children hold the single "Products" root. LoadFileSystem appends to
        /// it, so every rebuild after the first clears Children beforehand to avoid a second root.
        /// </summary>
        private FileSystemNode _CurrentTree = new FileSystemNode();
        /// <summary>
        /// Shared selection. An empty FolderPath means nothing is selected, and rename and delete
        /// update this same object's path and name in place before refreshing.
        /// </summary>
        private FileSystemNode _CurrentSelectedNode = new FileSystemNode();
        private ObservableCollection<FileGrid> _FileDetial = new();

        private Visibility _OperationVisiblity;

        private string initialFolderPath = "";
        /// <summary>
        /// Set from the dialog parameters; it decides whether the folder operations are shown.
        /// </summary>
        private OperationType operationType = OperationType.Save;
        private readonly ITranslationManager translationManager;

        #endregion //*******************************************************変数宣言**********************************************************************//

        #region //*******************************************************プロパティ変数宣言************************************************************//

        public FileSystemNode CurrentTree
        {
            get { return _CurrentTree; }
            set { SetProperty(ref _CurrentTree, value); }
        }

        public FileSystemNode CurrentSelectedNode
        {
            get { return _CurrentSelectedNode; }
            set { SetProperty(ref _CurrentSelectedNode, value); }
        }

        public ObservableCollection<FileGrid> FileDetial
        {
            get { return _FileDetial; }
            set { SetProperty(ref _FileDetial, value); }
        }

        /// <summary>
        /// Visible only when the dialog was opened for Save, Collapsed for every other operation
        /// type.
        /// </summary>
        public Visibility OperationVisiblity
        {
            get { return _OperationVisiblity; }
            set { SetProperty(ref _OperationVisiblity, value); }
        }

        public ICommand CancelCommand { get; }
        public ICommand ConfirmCommand { get; }
        public ICommand SelectedItemChangedCommand { get; }
        public ICommand NewCommand { get; }
        public ICommand RenameCommand { get; }
        public ICommand DeleteCommand { get; }

        #endregion //*******************************************************プロパティ変数宣言************************************************************//

        #region //*******************************************************処理********************************************************//

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="provider"></param>
        public SelectProductFolderViewModel(IContainerProvider provider) : base(provider)
        {
            translationManager = provider.Resolve<ITranslationManager>();
            CancelCommand = new DelegateCommand(() =>
            {
                RequestClose.Invoke(new DialogResult(ButtonResult.Cancel));
            });
            ConfirmCommand = new DelegateCommand(Confirm);
            SelectedItemChangedCommand = new DelegateCommand<FileSystemNode>(SelectedItemChanged);

            NewCommand = new DelegateCommand(NewFolder);
            RenameCommand = new DelegateCommand(RenameFolder);
            DeleteCommand = new DelegateCommand(DeleteFolder);
        }


        /// <summary>
        /// 確定
        /// </summary>
        private void Confirm()
        {
            // Closes with OK only when the selection has a non-empty path, returning
            // "SelectedPath" and "FolderName"; otherwise the dialog stays open.
            if (CurrentSelectedNode?.FolderPath != "")
            {
                DialogParameters parameters = new();
                parameters.Add("SelectedPath", CurrentSelectedNode?.FolderPath);
                parameters.Add("FolderName", CurrentSelectedNode?.Name);
                RequestClose.Invoke(new DialogResult(ButtonResult.OK, parameters));
            }
        }

        /// <summary>
        /// フォルダー名の変更
        /// </summary>
        private void RenameFolder()
        {
            // Nothing happens when no folder is selected or the selection is the Products root
            // itself, so the root can't be renamed.
            if (CurrentSelectedNode.FolderPath == "" || CurrentSelectedNode.FolderPath == AppDomain.CurrentDomain.BaseDirectory + "Products") return;

            var param = new Parameter()
            {
                Description = "请输入文件夹名称",
                ParameterKey = "Enter new folder name",
                ParameterType = typeof(string),
                RangeText = translationManager.GetCurrentLanguage() == LangageType.zh_CN ? "请勿输入已有文件夹名称" : "Avoid existing folder names",
                Value = "",
                CheckValue = (str) =>
                {
                    try
                    {
                        // Input is rejected if it contains a dot, if a subfolder of that name
                        // already exists in the selected folder, or if the check throws.
                        if (str.Contains('.'))
                        {
                            return false;
                        }
                        else
                        {
                            return !Directory.Exists(Path.Combine(CurrentSelectedNode.FolderPath, str));
                        }
                    }
                    catch
                    {
                        return false;
                    }

                },
                EnterOperation = (str) =>
                {
                    try
                    {
                        // The new path replaces the old name at the end of the path:
                        // "<base>Products\Job1" with name "Job1" becomes "<base>Products\", and
                        // then "<base>Products\Job2" for the input "Job2".
                        string oldpath = CurrentSelectedNode.FolderPath;
                        string newpath = RemoveEndSubstring(oldpath, CurrentSelectedNode.Name);
                        newpath += str;

                        // The target path is checked again before moving; if a folder already
                        // exists there, a failure message with the name is shown instead.
                        if (!Directory.Exists(newpath))
                        {
                            Directory.Move(oldpath, newpath);
                            // The tree is rebuilt from disk after the move, then the selected node
                            // is pointed at the new path so the file list reloads from the renamed
                            // folder.
                            CurrentTree?.Children.Clear();
                            LoadFileSystem(AppDomain.CurrentDomain.BaseDirectory + "Products");

                            CurrentSelectedNode.FolderPath = newpath;
                            CurrentSelectedNode.Name = str;
                            SelectedItemChanged(CurrentSelectedNode);
                            MessageShow(MessageBoxStyle.Tip, "Message76");
                        }
                        else
                        {
                            MessageShow(MessageBoxStyle.Fail, "Message77", str);
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageShow(MessageBoxStyle.Fail, "Message78");
                    }

                }
            };
            CallKeyBoard(param);
        }
        /// <summary>
        /// 新規フォルダー
        /// </summary>
        private void NewFolder()
        {

            var param = new Parameter()
            {
                Description = "请输入文件夹名称",
                ParameterKey = "Enter new folder name",
                ParameterType = typeof(string),
                RangeText = translationManager.GetCurrentLanguage() == LangageType.zh_CN ? "请勿输入已有文件夹名称" : "Avoid existing folder names",
                Value = "",
                CheckValue = (str) =>
                {
                    try
                    {
                        // Same validation as rename: a dot, an existing subfolder of the selected
                        // folder, or any exception rejects the name.
                        if (str.Contains('.'))
                        {
                            return false;
                        }
                        else
                        {
                            return !Directory.Exists(Path.Combine(CurrentSelectedNode.FolderPath, str));
                        }
                    }
                    catch
                    {
                        return false;
                    }

                },
                EnterOperation = (str) =>
                {
                    try
                    {
                        // The new folder is created inside the selected folder; with nothing
                        // selected, it is created inside the Products folder.
                        string path = Path.Combine(CurrentSelectedNode.FolderPath == "" ? AppDomain.CurrentDomain.BaseDirectory + "Products" : CurrentSelectedNode.FolderPath, str);


                        if (!Directory.Exists(path))
                        {
                            Directory.CreateDirectory(path);
                            // On success the whole tree is rebuilt from disk so the new folder
                            // appears; the selection and file list are left as they were.
                            CurrentTree?.Children.Clear();
                            LoadFileSystem(AppDomain.CurrentDomain.BaseDirectory + "Products");
                            MessageShow(MessageBoxStyle.Tip, "Message79");
                        }
                        else
                        {
                            MessageShow(MessageBoxStyle.Fail, "Message77", str);
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageShow(MessageBoxStyle.Fail, "Message80");
                    }

                }
            };
            CallKeyBoard(param);


        }

        /// <summary>
        /// 削除
        /// </summary>
        private void DeleteFolder()
        {
            // Same guard as rename: an empty selection or the Products root is never deleted. The
            // user must confirm a prompt that shows the folder name.
            if (CurrentSelectedNode.FolderPath == "" || CurrentSelectedNode.FolderPath == AppDomain.CurrentDomain.BaseDirectory + "Products") return;
            if (MessageShow(MessageBoxStyle.Confirm, "Message65", CurrentSelectedNode.Name))
            {
                // The tree is cleared before deleting, so both the failure and the success paths
                // rebuild it.
                CurrentTree?.Children.Clear();

                string oldpath = CurrentSelectedNode.FolderPath;
                // Parent path without a trailing separator: "<base>Products\Job1" minus "\Job1"
                // gives "<base>Products", which becomes the selection after a successful delete.
                string newpath = RemoveEndSubstring(oldpath, "\\" + CurrentSelectedNode.Name);

                try
                {
                    // Deletes the folder and everything in it. IO and access errors rebuild the
                    // tree and leave the selection on the old folder; any other exception
                    // propagates.
                    Directory.Delete(oldpath, true);
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    LoadFileSystem(AppDomain.CurrentDomain.BaseDirectory + "Products");
                    SelectedItemChanged(CurrentSelectedNode);
                    return;
                }

                LoadFileSystem(AppDomain.CurrentDomain.BaseDirectory + "Products");

                CurrentSelectedNode.FolderPath = newpath;
                // The name is the last segment after a backslash, so the example above yields
                // "Products".
                CurrentSelectedNode.Name = newpath.Split('\\').Last();
                SelectedItemChanged(CurrentSelectedNode);
            }

        }
        /// <summary>
        /// 選択されたノードを変更する
        /// </summary>
        /// <param name="selectedItem"></param>
        private void SelectedItemChanged(FileSystemNode selectedItem)
        {
            // Ignores null and empty-path nodes. The list is cleared, then filled with subfolders
            // first and .pdt files after; an access or missing-folder error keeps whatever was
            // added before it.
            if (selectedItem != null && selectedItem.FolderPath != "")
            {
                var path = selectedItem.FolderPath;
                CurrentSelectedNode = selectedItem;
                FileDetial?.Clear();

                try
                {
                    string[] subdirs = Directory.GetDirectories(path);
                    foreach (string subdir in subdirs)
                    {
                        var subNode = new FileGrid()
                        {
                            Name = Path.GetFileName(subdir),
                            IsFolder = true,
                            IsFile = false
                        };
                        FileDetial.Add(subNode);
                    }

                    DirectoryInfo dirInfo = new DirectoryInfo(path);
                    // Only files matching *.pdt are listed; other files in the folder don't
                    // appear.
                    foreach (FileInfo file in dirInfo.GetFiles("*.pdt"))
                    {
                        var subNode = new FileGrid()
                        {
                            Name = file.Name,
                            IsFolder = false,
                            IsFile = true
                        };
                        FileDetial.Add(subNode);
                    }
                }
                catch (UnauthorizedAccessException ex)
                {
                }
                catch (DirectoryNotFoundException ex)
                {
                }
            }

        }

        #endregion

        #region //*******************************************************ダイヤログメソッド**********************************************************//
        public event Action<IDialogResult> RequestClose;
        public string Title { get { return string.Empty; } }
        public bool CanCloseDialog()
        {
            return true;
        }
        public void OnDialogClosed()
        {

        }
        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="parameters"></param>
        public void OnDialogOpened(IDialogParameters parameters)
        {
            // Both values come from the caller's parameters, and the initial folder becomes the
            // starting selection.
            operationType = parameters.GetValue<OperationType>("OperationType");
            initialFolderPath = parameters.GetValue<string>("InitialFolderPath");

            OperationVisiblity = operationType == OperationType.Save ? Visibility.Visible : Visibility.Collapsed;

            // Set before LoadFileSystem runs so LoadDirectories can mark nodes along this path as
            // expanded and the matching node as selected.
            CurrentSelectedNode.FolderPath = initialFolderPath;
            // The name is the text after the last backslash: "<base>Products\Job1" gives "Job1"; a
            // path ending in a backslash would give an empty name.
            CurrentSelectedNode.Name = initialFolderPath.Split('\\').Last();

            this.SelectedItemChanged(CurrentSelectedNode);
            LoadFileSystem(AppDomain.CurrentDomain.BaseDirectory + "Products");
        }

        /// <summary>
        /// Strips name from the end of oldpath only when oldpath ends with it; otherwise oldpath is
        /// returned unchanged. Rename passes the bare name, keeping the trailing separator, while
        /// delete passes a backslash plus the name, removing the separator too.
        /// </summary>
        private string RemoveEndSubstring(string oldpath, string name)
        {
            if (oldpath.EndsWith(name))
            {
                return oldpath.Substring(0, oldpath.Length - name.Length);
            }
            return oldpath;
        }


        /// <summary>
        /// The root's FolderPath is always the Products folder, while its children come from path;
        /// every caller passes that same folder.
        /// </summary>
        private void LoadFileSystem(string path)
        {

            var root = new FileSystemNode
            {
                Name = "Products",
                IsFolder = false,
                IsRoot = true,
                IsExpanded = true,
                FolderPath = AppDomain.CurrentDomain.BaseDirectory + "Products",
                IsSelected = false,
            };

            LoadDirectories(path, root);

            CurrentTree.Children.Add(root);
        }

        /// <summary>
        /// Depth-first walk that adds a node for each subfolder and then recurses into it. A
        /// subfolder is expanded when the selected path contains its path, so selecting "...\A\B"
        /// expands "...\A". A node is selected only on an exact match. An access error stops that
        /// folder's branch and shows no message.
        /// </summary>
        private void LoadDirectories(string path, FileSystemNode currentTree)
        {
            try
            {
                string[] subdirs = Directory.GetDirectories(path);
                foreach (string subdir in subdirs)
                {
                    var subNode = new FileSystemNode
                    {
                        Name = Path.GetFileName(subdir),
                        IsFolder = true,
                        FolderPath = subdir,
                        IsExpanded = CurrentSelectedNode.FolderPath.Contains(subdir),
                        IsSelected = CurrentSelectedNode.FolderPath == subdir
                    };
                    currentTree.Children.Add(subNode);
                    LoadDirectories(subdir, subNode);
                }

            }
            catch (UnauthorizedAccessException ex)
            {
            }
        }

        #endregion
    }
    /// <summary>
    /// Tree node bound to the folder view. FolderPath defaults to an empty string, which the view
    /// model treats as no folder, and Children starts empty so nodes can be added at once.
    /// </summary>
    public class FileSystemNode
    {
        public string Name { get; set; }
        public bool IsFolder { get; set; } = true;
        public bool IsRoot { get; set; }
        public bool IsUsb { get; set; }
        public bool IsExpanded { get; set; }
        public bool IsSelected { get; set; }
        public ObservableCollection<FileSystemNode> Children { get; set; } = new ObservableCollection<FileSystemNode>();
        public string FolderPath { get; set; } = "";
    }

    /// <summary>
    /// Row of the file list; SelectedItemChanged sets IsFolder and IsFile explicitly for both
    /// folders and .pdt files.
    /// </summary>
    public class FileGrid
    {
        public string Name { get; set; }
        public bool IsFolder { get; set; }
        public bool IsFile { get; set; } = true;
    }
}
