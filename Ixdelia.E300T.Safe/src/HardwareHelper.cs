/*
 * Reads hardware identifiers on Windows by running command-line tools and parsing their text
 * output: the processor id, the first physical address, the baseboard serial and a disk serial.
 * Each working method throws PlatformNotSupportedException on other systems. Otherwise it starts
 * the tool with output redirected, reads all of the output and waits for the tool to exit. It then
 * removes every space and splits the text into non-empty lines. The wmic-based methods return the
 * second line, because the first line is the column header.
 */
namespace Ixdelia.E300T.Safe;

using System;
using System.Diagnostics;

public class HardwareHelper
{
    public static string GetCPU()
    {
        // Throws on every platform; GetCpu is the method that runs the query.
        throw new PlatformNotSupportedException("GetBoradNo is only supported on Windows."); ;
    }
    public static object GetCpu()
    {
        // 检查操作系统是否为Windows
        if (!OperatingSystem.IsWindows())
        {
            throw new PlatformNotSupportedException("This method is only supported on Windows.");
        }
        
        ProcessStartInfo start = new ProcessStartInfo
        {
            FileName = "wmic",
            Arguments = "cpu get ProcessorId",
            RedirectStandardOutput = true,
            UseShellExecute = false,
            CreateNoWindow = true,
        };

        Process process=Process.Start(start);
        string output=process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        // For example, output "ProcessorId  \r\nABC123  \r\n" becomes ["ProcessorId","ABC123"], so
        // lines[1] is the value; output with only the header line makes this index throw.
        string[] lines=output.Replace(" ", "").Trim().Split(new[] { "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
        string id = lines[1];
        return id; // 第二行是processor ID
    }
    public static string GetMacId()
    {
        // 检查操作系统是否为Windows
        if (!OperatingSystem.IsWindows())
        {
            throw new PlatformNotSupportedException("This method is only supported on Windows.");
        }

        ProcessStartInfo start = new ProcessStartInfo
        {
            FileName = "ipconfig",
            Arguments = "/all",
            RedirectStandardOutput = true,
            UseShellExecute = false,
            CreateNoWindow = true,
        };

        Process process=Process.Start(start);
        string output=process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        // Because spaces are removed first, the label and the value of an address line are joined
        // into one string with a colon between them.
        var lines=output.Replace(" ", "").Trim().Split(new[] { "\r","\n" },StringSplitOptions.RemoveEmptyEntries);
        foreach(var line in lines)
        {
            // Matches the English or the Chinese label, and returns the first matching line in the
            // order ipconfig prints it.
            if(line.Contains("Physical") || line.Contains("物理地址"))
            {
              // Takes the text after the first colon, which is the address.
              string mac=  line.Split(':')[1].Trim();
                return mac;
            }
        }
        // An empty string means no line carried either label.
        return string.Empty;
    }
    public static string GetBoradNo()
    {
      
        // 检查操作系统是否为Windows
        if (!OperatingSystem.IsWindows())
        {
            throw new PlatformNotSupportedException("This method is only supported on Windows.");
        }

        ProcessStartInfo start = new ProcessStartInfo
        {
            FileName = "wmic",
            Arguments = "baseboard get SerialNumber",
            RedirectStandardOutput = true,
            UseShellExecute = false,
            CreateNoWindow = true,
        };

        Process process=Process.Start(start);
        string output=process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        string[] lines=output.Replace(" ", "").Trim().Split(new[] { "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
        // As in GetCpu, line one is the SerialNumber header and line two is the value.
        string id = lines[1];
        return id;

    }
    public static string GetdiskSerialNumber()
    {
        // 检查操作系统是否为Windows
        if (!OperatingSystem.IsWindows())
        {
            throw new PlatformNotSupportedException("This method is only supported on Windows.");
        }

        Process process=Process.Start(new ProcessStartInfo("wmic", "diskdrive get SerialNumber") { RedirectStandardOutput = true, UseShellExecute = false, CreateNoWindow = true });
        string output=process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        // With several disks only the serial on the line after the header is returned.
        return output.Replace(" ", "").Trim().Split(new[] { "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries)[1]; // 第二行是第一块硬盘的序列号
    }
}
