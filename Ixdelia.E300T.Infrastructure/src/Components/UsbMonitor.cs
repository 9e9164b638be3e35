/*
 * Tracks whether a removable drive is present and raises UsbChanged with the result whenever
 * UsbMonitorManager reports a volume change. A shared object is reached through Instance, and
 * constructing it runs Init, which creates the manager with the application's main window as read
 * at that moment and scans the drives once. ExistVolume rescans all drives, keeps the first
 * removable one for GetUsbRootPath and updates the bindable IsUsbExist. CopyDirectory copies a
 * folder tree recursively, for example onto that root path.
 */
using System;
using System.IO;
using System.Windows;
using Prism.Mvvm;
using UsbMonitor;

namespace Ixdelia.E300T.Infrastructure.Components;
///<summary>
/// U盘监测
///</summary>

public class UsbMonitor : BindableBase
{
    private static UsbMonitor _instance;
    /// <summary>
    /// This flag is static while IsUsbExist is an instance property, so every instance reads and
    /// writes the same value.
    /// </summary>
    private static bool _isUsbExist;

    private bool _isInit;
    private DriveInfo _drive;
    private UsbMonitorManager _manager;
    public static UsbMonitor Instance
    {
        get
        {
            // Created lazily on first read; the check is not locked, and the constructor is public
            // as well.
            if( _instance == null )
                _instance = new UsbMonitor();
            return _instance;
        }
    }

    public bool IsUsbExist
    {
        get => _isUsbExist;
        set => SetProperty( ref _isUsbExist, value );
    }

    public UsbMonitor()
    {
        Init();
    }

    public void Init()
    {
        if( !_isInit )
        {
            lock (this)
            {
                // Checked a second time inside the lock so that two callers racing past the outer
                // check create only one manager; _isInit is set last, after the first scan.
                if( !_isInit )
                {
                    var wnd = Application.Current.MainWindow;
                    _manager = new UsbMonitorManager( wnd, true );
                    _manager.UsbVolume += _manager_UsbVolume;
                    // The initial scan sets IsUsbExist before any change notification arrives.
                    ExistVolume();
                    _isInit = true;
                }
            }
        }
    }

    /// <summary>
    /// USB变化
    /// </summary>
    public event Action<bool> UsbChanged;

    private void _manager_UsbVolume( object sender, UsbEventVolumeArgs e )
    {
        // Every volume notification triggers a full rescan instead of reading the event arguments,
        // so UsbChanged carries the current presence, e.g. false once the last removable drive is
        // gone.
        UsbChanged?.Invoke( ExistVolume() );
    }

    /// <summary>
    /// 是否存在扩展磁盘
    /// </summary>
    /// <returns></returns>
    public bool ExistVolume()
    {
        DriveInfo[] drives = DriveInfo.GetDrives();
        // Only the first removable drive in GetDrives order is kept; with two sticks plugged in,
        // the later one is never reported.
        foreach (DriveInfo drive in drives)
        {
            if( drive.DriveType == DriveType.Removable )
            {
                if( !ReferenceEquals( this._drive, drive ) ) this._drive = drive;
                return this.IsUsbExist = true;
            }
        }

        // With no removable drive, _drive is cleared so GetUsbRootPath yields an empty string.
        this._drive = null;
        return this.IsUsbExist = false;
    }

    /// <summary>
    /// 获取可移动磁盘根路径
    /// </summary>
    public string GetUsbRootPath => _drive?.RootDirectory?.FullName ?? "";


    /// <summary>
    /// 复制文件夹
    /// </summary>
    /// <param name="sourceDirPath"></param>
    /// <param name="saveDirPath"></param>
    public void CopyDirectory( string sourceDirPath, string saveDirPath )
    {
        // Any exception ends the copy and is passed to the caller, and files copied before it stay in place.
        try
        {
            if( !Directory.Exists( saveDirPath ) )
            {
                Directory.CreateDirectory( saveDirPath );
            }

            String[] files = Directory.GetFiles( sourceDirPath );
            foreach (string file in files)
            {
                // Target paths are joined with a backslash; an existing target file is deleted
                // before the copy overwrites it.
                string pFilePath = saveDirPath + "\\" + Path.GetFileName( file );
                if( File.Exists( pFilePath ) ) File.Delete( pFilePath );
                File.Copy( file, pFilePath, true );
            }

            string[] dirs = Directory.GetDirectories( sourceDirPath );
            foreach (string dir in dirs)
            {
                // Recurses once per subdirectory, so the source tree is mirrored under saveDirPath
                // at any depth.
                CopyDirectory( dir, saveDirPath + "\\" + Path.GetFileName( dir ) );
            }
        }
        catch (Exception)
        {
            throw;
        }
    }
}
